/*
 * Raises static OnFinishLoading after the loading screen finishes hiding at start.
 */
using Midelio;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FinishedLoading : MonoBehaviour
{
	public static System.Action OnFinishLoading;

	private void Start()
	{
		BFHelpers.HideLoading(() =>
		{
			OnFinishLoading?.Invoke();
		});
	}
}
