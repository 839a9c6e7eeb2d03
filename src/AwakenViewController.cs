/*
 * Rebuilds the awaken materials grid: it shows the panel that matches the awakened state, clears
 * the old rows, then creates one AwakenMatView per config.
 */
using System.Collections.Generic;

using UnityEngine;

using Transform = UnityEngine.Transform;

public class AwakenViewController : MonoBehaviour
{
    public Transform Grid;
    public GameObject AwakenViewPrefab;
    public GameObject NotAwakenedPanel;
    public GameObject AlreadyAwakenedPanel;

    public void Config(List<AwakenViewConfig> awakenList, bool isAwakened)
    {
        if (isAwakened)
        {
            AlreadyAwakenedPanel.SetActive(true);
            NotAwakenedPanel.SetActive(false);
        }
        else
        {
            AlreadyAwakenedPanel.SetActive(false);
            NotAwakenedPanel.SetActive(true);
        }


        // Destroy takes effect at the end of the frame, so the old rows still exist while the new
        // ones are added.
        foreach (Transform child in Grid.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var item in awakenList)
        {
            var obj = Instantiate(AwakenViewPrefab, Grid);
            var awakenMatView = obj.GetComponent<AwakenMatView>();
            // Rows made from a prefab that lacks AwakenMatView stay unconfigured.
            if (awakenMatView != null)
            {
                awakenMatView.ConfigAwakenMatView(item);
            }
        }
    }
}
