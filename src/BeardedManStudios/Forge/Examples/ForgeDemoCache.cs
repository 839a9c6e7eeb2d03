/*
 * The server stores dummyData in the network cache under a fixed key and logs it. Clients request
 * that key, log the value when the callback delivers it, and compare it with their own dummyData.
 */
using UnityEngine;
using BeardedManStudios.Network;

namespace BeardedManStudios.Forge.Examples
{
	public class ForgeDemoCache : MonoBehaviour
	{
		public string dummyData = string.Empty;

		private string dummyCacheKey = "dummyData";

		private void Start()
		{
			if (NetworkingManager.Instance.OwningNetWorker.IsServer)
			{
				Cache.Set(dummyCacheKey, dummyData);
				Debug.Log(dummyData.Length);
				Debug.Log(dummyData);
			}
			else
			{
				Cache.Request<string>(dummyCacheKey, (x) =>
				{
					string data = (string)x;

					Debug.Log(data.Length);
					Debug.Log(data);

					if (data == dummyData)
						Debug.Log("Contents are identical");
				});
			}
		}
	}
}
