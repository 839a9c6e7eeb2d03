/*
 * Multiplies Target's scale by 16/9 times the camera aspect and broadcasts that factor, on Start
 * unless Config.WideAspectRatio is set.
 */
using UnityEngine;
using Midelio;

public class GameplayCameraResize : MonoBehaviour
{
    private Camera _gameCamera;
    public Transform Target;

    void Start ()
	{
		_gameCamera = GetComponent <Camera>();
        if (!Config.WideAspectRatio)
		{
			UpdateCameraSize();
		}
	}

	[ContextMenu("UpdateSize")]
	void UpdateCameraSize()
	{
		_gameCamera = GetComponent <Camera>();
        // For example, a 4:3 aspect gives about 2.37.
        var ratio = 1.7777778f * _gameCamera.aspect;
		if(Target != null){ Target.localScale *= ratio; }
        GameEvents.ScaleFactor(ratio);
	}
}
