/*
 * Records in Config whether the main camera's width/height ratio is at least 9:16.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResolutionListener : MonoBehaviour
{

    void Awake()
    {
        float tooWideRatio = 9f / 16f;

        // The check is inclusive: a 1080x1920 screen gives 0.5625 and sets the flag true.
        if (tooWideRatio <= Camera.main.aspect)
        {
            Config.WideAspectRatio = true;
        }
        else
        {
            Config.WideAspectRatio = false;
        }

    }
}
