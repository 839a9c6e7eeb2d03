/*
 * Moves this object every frame by the linked controller's synced input axes, scaled by speed and
 * frame time. For example, an axis value of 1 at speed 5 moves it 5 units per second.
 */
using BeardedManStudios.Network;

using UnityEngine;

public class ForgeExample_AuthoritativeControllerBody : NetworkedMonoBehavior
{
	public float horizontal;
	public float vertical;

	public ForgeExample_AuthoritativeControllerFloats inputController;

	public float speed = 5.0f;

	private void Update()
	{
		horizontal = inputController.horizontal * speed * Time.deltaTime;
		vertical = inputController.vertical * speed * Time.deltaTime;

		transform.position += new Vector3(horizontal, vertical, 0);
	}
}
