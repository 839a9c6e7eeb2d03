/*
 * On the server, the number keys 0 to 2 pass ownership of this object to the matching id.
 * Whichever peer owns the object can then move it one unit up or down with the arrow keys.
 */
using UnityEngine;
using BeardedManStudios.Network;

namespace BeardedManStudios.Forge.Examples
{
	public class ForgeChangeOwner : NetworkedMonoBehavior
	{
		private void Update()
		{
			if (this.OwningNetWorker.IsServer)
			{
				if (Input.GetKeyDown(KeyCode.Alpha0))
					ChangeOwner(0);
				else if (Input.GetKeyDown(KeyCode.Alpha1))
					ChangeOwner(1);
				else if (Input.GetKeyDown(KeyCode.Alpha2))
					ChangeOwner(2);
			}
		}

		protected override void OwnerUpdate()
		{
			base.OwnerUpdate();

			if (Input.GetKeyDown(KeyCode.UpArrow))
				this.transform.position += Vector3.up;

			if (Input.GetKeyDown(KeyCode.DownArrow))
				this.transform.position += Vector3.down;
		}
	}
}
