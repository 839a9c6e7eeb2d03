/*
 * A world-map marker drawn with sprite renderers. Configuration picks a background from the
 * difficulty and attack flag, sets the main icon and hides the second icon. LoadSecondIcon greys
 * the marker and shows the extra icon. Show and Hide play Animator states, and Hide pools the
 * object one second later, raising MapBubbleHidden and restoring the saved material. Clicks are
 * passed on to the IClickableMap given at configuration.
 */
using Midelio;
using System;
using UnityEngine;

public class VMapBubbleV2 : MonoBehaviour, IClickableMap
{
    public SpriteRenderer Bg;
    public SpriteRenderer Icon;
    public SpriteRenderer Icon2;
    public Animator Anim;
    public Material GrayMat;

    private Material _originalMat;
    private IClickableMap _clickcable;
    private bool _movingToGame;

    public void ConfigVMapBubbleV2(string iconName, LevelDifficulty difficulty, bool attack, IClickableMap clickable)
    {
        _clickcable = clickable;

        // NONE leaves no background; non-attack bubbles always use the "gold" background whatever
        // their difficulty.
        if(difficulty == LevelDifficulty.NONE)
        {
            Bg.sprite = null;
        }
        else
        {
            if(attack)
            {
                Bg.sprite = SAssetBundles.LoadEnemyIcon(difficulty.ToString().ToLower());
            }
            else
            {
                Bg.sprite = SAssetBundles.LoadEnemyIcon("gold");
            }
        }

        Icon.sprite = SAssetBundles.LoadEnemyIcon(iconName);
        Icon2.enabled = false;
    }

    public void LoadSecondIcon(string iconName)
    {
        // The original material is saved only here, so PoolThisObject restores materials only
        // after a second icon has been loaded.
        _originalMat = Icon.sharedMaterial;
        Icon.sharedMaterial = GrayMat;
        Bg.sharedMaterial = GrayMat;
        Icon2.sprite = SAssetBundles.LoadEnemyIcon(iconName);
        Icon2.enabled = true;
    }

    public void Show(bool withAnim)
    {
        if (withAnim)
            Anim.Play("Show");
        else
            Anim.Play("Default");
    }

    public void ShowForTime(float time)
    {
        Show(false);
        // Hide is invoked by name; it then schedules pooling, so the object leaves the map about
        // time plus one second after this call.
        Invoke("Hide", time);
    }

    public void Hide()
    {
        Anim.Play("Hide");
        Invoke("PoolThisObject", 1f);
    }

    private void PoolThisObject()
    {
        GameEvents.MapBubbleHidden();
        ObjectPool.Instance.PoolObject(gameObject);

        if (_originalMat != null)
        {
            Icon.sharedMaterial = _originalMat;
            // Bg gets Icon's saved material back, not a material saved from Bg itself.
            Bg.sharedMaterial = _originalMat;
        }
    }

    public void OnClick()
    {
        // Needs ConfigVMapBubbleV2 to have run first, since _clickcable is only set there.
        _clickcable.OnClick();
    }
}
