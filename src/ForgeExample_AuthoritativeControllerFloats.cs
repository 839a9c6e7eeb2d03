/*
 * Only the owner samples the horizontal and vertical input axes, and the NetSync fields carry
 * these values to the other peers.
 */
using BeardedManStudios.Network;

using UnityEngine;

public class ForgeExample_AuthoritativeControllerFloats : NetworkedMonoBehavior
{
	[NetSync]
	public float horizontal;

	[NetSync]
	public float vertical;

	protected override void OwnerUpdate()
	{
		horizontal = Input.GetAxis("Horizontal");
		vertical = Input.GetAxis("Vertical");
	}
}
