/*
 * One map tile built from stacked sprites, working in the editor as well as at runtime. The
 * ground, water, grass and dirt setters restyle the tile's own SpriteRenderer. Roads, decorations,
 * treasure and cliffs each add a child sprite on its own sorting layer, and SetBase first removes
 * every child. Overlay calls tint every sprite that is not on the "bases" sorting layer, either at
 * once or through a coroutine that flashes an additive colour. Sprites holds the renderers the
 * tint applies to and is rebuilt before each overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class Hexagon : MonoBehaviour
{
    /// <summary>
    /// GetAllSprites and GetAllSpritesExceptBases overwrite this array, and the second leaves out
    /// renderers on the "bases" sorting layer.
    /// </summary>
    public SpriteRenderer[] Sprites;

    [HideInInspector]
    public Terrain Edit;
    [HideInInspector]
    public TerrainExtra Extras;

    /// <summary>
    /// The terrain setters cache the renderer here, but GetRenderer itself does not store what it
    /// finds.
    /// </summary>
    private SpriteRenderer _renderer;
    public Material AddMaterial;
    /// <summary>
    /// The material of this tile's own renderer is captured before the flash and given back to
    /// every sprite in Sprites afterwards.
    /// </summary>
    private Material _defaultMaterial;

    [Range(50f, 150f)]
    public float IconSize = 100;

    public Color AnimationAddColor = Color.white;

    public SpriteRenderer GetRenderer()
    {
        // When nothing is cached, the component is looked up again on every call.
        if (_renderer == null)
            return GetComponent<SpriteRenderer>();
        else if (_renderer != null)
            return _renderer;

        return null;
    }

    public void ClearAllChilds()
    {
        // Walks from the last child down because destroying a child shifts the indices of later
        // ones. DestroyImmediate is used because Destroy cannot run in edit mode.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        // Sprites is refreshed so it no longer refers to destroyed renderers, and then the tint is
        // reset to white.
        GetAllSprites();
        SetOverlayStatus(OverlayValues.DISABLED);
    }

    private SpriteRenderer CreateChild(string name)
    {
        GameObject newChild = new GameObject(name);
        newChild.transform.SetParent(transform);
        // Children sit at the tile centre and differ only by sorting layer.
        newChild.transform.localPosition = Vector3.zero;

        SpriteRenderer sprite = newChild.AddComponent<SpriteRenderer>();
        return sprite;
    }

    public Sprite LoadMapSprite(string name)
    {
        return null;
    }

    //WATER
    public void SetWater(int variant)
    {
        _renderer = GetRenderer();

        _renderer.color = Color.white;
        _renderer.sortingLayerName = "water";

        // The sprite name is built from the prefix and variant, so variant 2 gives "water_2".
        _renderer.sprite = LoadMapSprite($"water_{variant}");
    }

    //GRASS
    public void SetGrass(int variant)
    {
        _renderer = GetRenderer();

        _renderer.color = Color.white;
        _renderer.sortingLayerName = "terrain";

        _renderer.sprite = LoadMapSprite($"grass_{variant}");
    }

    //DIRT
    public void SetDirt(int variant)
    {
        _renderer = GetRenderer();

        _renderer.color = Color.white;
        _renderer.sortingLayerName = "terrain";

        _renderer.sprite = LoadMapSprite($"dirt_{variant}");
    }

    //ROADS
    public void SetRoads(int variant)
    {
        SpriteRenderer newroad = CreateChild("Road");
        newroad.sortingLayerName = "roads";

        newroad.sprite = LoadMapSprite($"road_{variant}");
    }

    public void SetDecorations(int variant)
    {
        SpriteRenderer newDeco = CreateChild("Decoration");
        newDeco.sortingLayerName = "decorations";

        newDeco.sprite = LoadMapSprite($"deco_{variant}");
    }

    public void SetTreasure(int variant)
    {
        SpriteRenderer newTreasure = CreateChild("Treasure");
        newTreasure.sortingLayerName = "decorations";

        newTreasure.sprite = LoadMapSprite($"treasure_{variant}");
    }

    public void SetCliffs(int variant)
    {
        SpriteRenderer newCliff = CreateChild("Cliff");
        newCliff.sortingLayerName = "decorations";

        newCliff.sprite = LoadMapSprite($"cliff_{variant}");
    }

    public void SetBase(int variant)
    {
        // Removes roads, decorations and any earlier base, so the tile has a single base child.
        ClearAllChilds();

        SpriteRenderer newBase = CreateChild("Base");
        newBase.sortingLayerName = "bases";

        newBase.sprite = LoadMapSprite($"base_{variant}");
    }

    public void SetGround(int variant)
    {
        _renderer = GetRenderer();

        _renderer.color = Color.white;
        _renderer.sortingLayerName = "terrain";

        _renderer.sprite = LoadMapSprite($"ground_{variant}");
    }

    public void SetOverlay(int variant)
    {
        // Ammount of overlay to use
        //hard : 1, soft :2, nothing = 3
        if (variant == 1) {
            GetAllSpritesExceptBases();
            SetOverlayStatus(OverlayValues.HARD);
        }

        if(variant == 2) {
            GetAllSpritesExceptBases();
            SetOverlayStatus(OverlayValues.SOFT);
        }

        if (variant == 3)
        {
            GetAllSpritesExceptBases();
            SetOverlayStatus(OverlayValues.DISABLED);
        }
    }

    public void SetOverlay(OverlayValues variant)
    {
        GetAllSpritesExceptBases();
        SetOverlayStatus(variant);
    }



    [ContextMenu("GetAllSprites")]
    public void GetAllSprites()
    {
        Sprites = GetComponentsInChildren<SpriteRenderer>();
    }

    public void GetAllSpritesExceptBases()
    {
        SpriteRenderer[] allSprites = GetComponentsInChildren<SpriteRenderer>();
        List<SpriteRenderer> withoutBases = new List<SpriteRenderer>();

        for (int i = 0; i < allSprites.Length; i++)
        {
            if (allSprites[i].sortingLayerID != SortingLayer.NameToID("bases"))
            {
                withoutBases.Add(allSprites[i]);
            }
        }

        Sprites = withoutBases.ToArray();
    }

    public void SetOverlayStatus(OverlayValues type, bool withAnim = false, float animTime = 0f)
    {
        GetAllSpritesExceptBases();

        Color finalColor = Color.white;

        if (type == OverlayValues.HARD)
        {
            // The hard overlay multiplies sprite colours by 100/255, about 0.39, and the soft one
            // by 140/255, about 0.55.
            finalColor = new Color(100.0f / 255, 100.0f / 255, 100.0f / 255);
        }

        if (type == OverlayValues.SOFT)
        {
            finalColor = new Color(140.0f / 255, 140.0f / 255, 140.0f / 255);
        }

        if (type == OverlayValues.DISABLED)
        {
            finalColor = Color.white;
        }


        if (withAnim)
        {
            // The animated path applies the tint halfway through the flash.
            StartCoroutine(SetOverlayStatusCoroutine(finalColor,animTime));
        }
        else
        {
            SetFinalColor(finalColor);
        }
    }

    private void SetFinalColor(Color finalColor)
    {
        for (int i = 0; i < Sprites.Length; i++)
        {
            Sprites[i].color = finalColor;
        }
    }

    private IEnumerator SetOverlayStatusCoroutine(Color finalColor, float animTime)
    {
        if(_renderer == null)
        {
            _renderer = GetRenderer();
        }

        // sharedMaterial is used, so the _AddColor writes below change the AddMaterial asset
        // itself, which every renderer sharing it shows.
        _defaultMaterial = _renderer.sharedMaterial;

        for(int i =0; i < Sprites.Length; i++)
        {
            Sprites[i].sharedMaterial = AddMaterial;
        }

        float currentTime = 0;
        // Example: animTime 1 gives two halves of 0.5 s, rising from black to AnimationAddColor
        // and then back. With animTime 0 both loops are skipped, and only the material swap and
        // tint happen.
        float halfTime = animTime / 2;

        while(currentTime < halfTime)
        {
            float t = currentTime / halfTime;
            Color color = Color.Lerp(Color.black, AnimationAddColor, t);

            for(int i =0; i < Sprites.Length; i++)
            {
                Sprites[i].sharedMaterial.SetColor("_AddColor", color);
            }

            yield return null;
            // Time is added after the yield, so the first frame of each half uses t = 0.
            currentTime += Time.deltaTime;
        }

        SetFinalColor(finalColor);

        currentTime = 0;

        while (currentTime < halfTime)
        {
            float t = currentTime / halfTime;
            Color color = Color.Lerp(AnimationAddColor, Color.black, t);

            for (int i = 0; i < Sprites.Length; i++)
            {
                Sprites[i].sharedMaterial.SetColor("_AddColor", color);
            }

            yield return null;
            currentTime += Time.deltaTime;
        }

        for(int i =0; i < Sprites.Length; i++)
        {
            Sprites[i].sharedMaterial = _defaultMaterial;
        }
    }
}
