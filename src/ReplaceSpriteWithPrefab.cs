/*
 * Editor helper for swapping sprites for a prefab. Find collects every active SpriteRenderer
 * showing exactly SpriteToFind. Replace then puts a Prefab instance in place of each match and
 * deletes the original object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReplaceSpriteWithPrefab : MonoBehaviour {
    public Sprite                  SpriteToFind;
    public GameObject              Prefab;
    [Space]
    public List<SpriteRenderer>    RenderersFound;
    public List<SpriteRenderer>    Matches;

    [ContextMenu("Find")]
    public void Find() {
        RenderersFound = FindObjectsOfType<SpriteRenderer>().ToList();
        Matches        = new List<SpriteRenderer>();
        foreach (var r in RenderersFound) {
            if (r.sprite == SpriteToFind) {
                Matches.Add(r);
            }
        }
    }
    [ContextMenu("Replace")]
    public void Replace() {
        foreach (var m in Matches) {
            // The new instance gets the old object's parent and world position; rotation and scale
            // come from the prefab.
            GameObject go = Instantiate(Prefab, m.transform.parent);
            go.transform.position = m.transform.position;
            // DestroyImmediate is used because this runs from the context menu, outside play mode.
            DestroyImmediate(m.gameObject);
        }
    }
}
