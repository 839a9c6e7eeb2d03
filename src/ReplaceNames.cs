/*
 * Editor helper run from the context menu in two steps. Find collects every active SpriteRenderer
 * in the scene whose object name contains NameToFound. Replace then renames each collected object
 * to its sprite's name, so Find must run first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReplaceNames : MonoBehaviour {
    public List<SpriteRenderer> AllSprites;
    public List<SpriteRenderer> ObjsFound;
    public string NameToFound = "Road";

    [ContextMenu("Find")]
    public void FindObjects() {
        AllSprites = FindObjectsOfType<SpriteRenderer>().ToList();
        ObjsFound  = new List<SpriteRenderer>();
        foreach (var s in AllSprites) {
            // The match is an ordinal, case-sensitive substring test, so "Road" matches
            // "MainRoad2" but not "road".
            if (s.gameObject.name.Contains(NameToFound)) {
                ObjsFound.Add(s);
            }
        }
    }

    [ContextMenu("Replace with sprite name")]
    public void ReplaceNameToSpriteName() {
        foreach (var o in ObjsFound) {
            o.gameObject.name = o.sprite.name;
        }
    }
}
