/*
 * Editor helper that lays out a grid of hexagon prefabs under Parent and runs bulk operations on
 * the Hexagon children found there. CreateHexagonGrid places Width columns of Height tiles each.
 * The other methods first rebuild Hexagons from Parent's direct children through ListHexagons.
 * They then change renderer colours, refresh sprite lists, swap one colour for another or destroy
 * the tiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapEditor : MonoBehaviour
{

    public GameObject Prefab;
    public Transform Parent;
    public Vector2 StartPosition;

    [Space]
    public int Height;
    public int Width;

    public List<Hexagon> Hexagons;
    /// <summary>
    /// Step from one tile to the next within a column.
    /// </summary>
    private Vector2 _stackPos = new Vector2(0.555f, 1.221f);

    /// <summary>
    /// Column steps: even columns advance by _tr and odd columns by _br, so columns zigzag up and
    /// down.
    /// </summary>
    private Vector2 _tr = new Vector2(2.115f, 0.329f);
    private Vector2 _br = new Vector2(1.558f, -0.894f);

    private Vector2 _startPos;

    public Color Origin;
    public Color Target;

    [Space]
    [Range(100f, 400f)]
    public float ButtonSize = 300;

    public void CreateHexagonGrid()
    {
        _startPos = StartPosition;
        for (int i = 0; i < Width; i++)
        {
            
            // The step is added before the first tile is placed, so column 0 already starts one
            // _tr away from StartPosition.
            if (i % 2 == 0)
            {
                _startPos += _tr;
            }
            else 
            {
                _startPos += _br;
            }
            

            for (int j = 0; j < Height; j++)
            {
                // Example: StartPosition (0, 0), column 0 and row 2 give (2.115 + 1.11, 0.329 +
                // 2.442) = (3.225, 2.771), and column 1 starts at (3.673, -0.565).
                Vector2 position = _startPos + new Vector2(_stackPos.x * j, _stackPos.y * j);

                GameObject hex = Instantiate(Prefab, Parent);
                hex.transform.localPosition = position;
                // The prefab must carry a SpriteRenderer, and each tile gets a random red between
                // 0.25 and 0.75 with no green or blue.
                hex.GetComponent<SpriteRenderer>().color = new Color(UnityEngine.Random.Range(0.25f, 0.75f), 0, 0);
            }
        }
    }

    public void ListHexagons()
    {
        Hexagons = new List<Hexagon>();

        // Only direct children are checked, and children without a Hexagon are skipped.
        for (int i = 0; i < Parent.childCount; i++)
        {
            Transform child = Parent.GetChild(i);
            Hexagon hex = child.GetComponent<Hexagon>();

            if(hex != null)
            {
                Hexagons.Add(hex);
            }
        }
    }

    public void ClearList()
    {
        Hexagons = new List<Hexagon>();
    }

    public void ReduceColor()
    {
        float Opacity = 0.5f;
        ListHexagons();

        foreach (Hexagon Hex in Hexagons)
        {
            SpriteRenderer renderer = Hex.GetRenderer();
            // Sets each root renderer to half-transparent white, replacing any earlier tint.
            if (renderer != null) renderer.color = new Color(1, 1, 1, Opacity);
        }
    }

    public void RestoreColor()
    {
        ListHexagons();

        foreach (Hexagon Hex in Hexagons)
        {
            SpriteRenderer renderer = Hex.GetRenderer();
            // Restores full opacity as plain white, so a tint set before ReduceColor does not come
            // back.
            if (renderer != null) renderer.color = new Color(1, 1, 1, 1f);
        }
    }

    public void EraseAll()
    {
        ListHexagons();

        foreach (Hexagon Hex in Hexagons)
        {
            // DestroyImmediate removes the objects at once, even in edit mode, and the list is
            // then emptied so it keeps no destroyed references.
            DestroyImmediate(Hex.gameObject);
        }
        ClearList();
    }

    [ContextMenu("SetAllSpritesRefs")]
    public void SetAllSpritesRef()
    {
        ListHexagons();
        foreach(Hexagon hex in Hexagons)
        {
            hex.GetAllSprites();
        }
    }


    [ContextMenu("ReplaceOverlayColor")]
    public void ReplaceOverlayColor()
    {
        ListHexagons();
        foreach(Hexagon hex in Hexagons)
        {
            SpriteRenderer[] renderers = hex.GetComponentsInChildren<SpriteRenderer>();
            for(int i =0; i < renderers.Length; i++)
            {
                // Checks every SpriteRenderer under each tile, including nested ones, and
                // recolours only those whose colour equals Origin.
                if(renderers[i].color == Origin)
                {
                    renderers[i].color = Target;
                }
            }
        }
    }

    private GameObject HasOldOverlay(Hexagon hex)
    {
        GameObject hex_object = hex.gameObject;
        Transform hex_children = hex_object.transform;

        for(int i =0; i < hex_children.childCount; i++)
        {
            if(hex_children.GetChild(i).name == "OVERLAY")
            {
                Debug.Log("HAS OLD OVERLAY");
                return hex_children.GetChild(i).gameObject;
            }
        }

        return null;
    }
}
