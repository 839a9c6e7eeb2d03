/*
 * Draws one hammer card or an empty slot. ConfigHammerCardUI fills in the level, stars, icon, an
 * affinity background and rarity border materials, and stores the click handler. A null hammer
 * shows the empty slot and drops the handler. SelectHammer and DeselectHammer toggle the selection
 * frame, while the ForUpgrade pair swaps the empty-slot image and the info widget.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HammerCardUI : MonoBehaviour
{
    public Image HammerSprite;
    public TextMeshProUGUI HammerLevel;
    public Transform StarsGrid;
    public GameObject[] HammerStars;
    public Image HammerBackground;

    public Sprite[] HammerBackgrounds;

    public Image HammerEmptySlot;
    public GameObject InfoWidget;

    public GameObject SelectedFrame;
    public GameObject Border;
    public GameObject StarsBackground;

    public Material[] BorderHueShift;

    private Hammer_Instance _hammerInstance;

    public Hammer_Instance Model { get { return _hammerInstance; } }

    System.Action<HammerCardUI, Hammer_Instance> _callback;

    public void ConfigHammerCardUI(Hammer_Instance hammerInstance, System.Action<HammerCardUI, Hammer_Instance> onClick)
    {
        if (SelectedFrame != null)
        {
            SelectedFrame.SetActive(false);
        }

        if (hammerInstance != null)
        {
            _callback = onClick;
            _hammerInstance = hammerInstance;
            if (HammerLevel != null)
            {
                HammerLevel.text = _hammerInstance.Level.ToString();
            }


            if (HammerStars != null)
            {
                // Stars up to the count are shown and the rest, up to six, are hidden, so
                // HammerStars needs six entries and Stars may not exceed six. With 3 stars,
                // entries 0 to 2 are shown and 3 to 5 hidden.
                for (int i = 0; i < _hammerInstance.Stars; i++)
                {
                    HammerStars[i].SetActive(true);
                }
                for (int i = _hammerInstance.Stars; i < 6; i++)
                {
                    HammerStars[i].SetActive(false);
                }
            }

            InfoWidget.SetActive(true);

            HammerEmptySlot.enabled = false;

            if (HammerSprite != null)
            {
                HammerSprite.sprite = SAssetBundles.LoadHammerIcon(_hammerInstance.ItemId);
            }

            // The affinity and rarity enum values index the sprite and material arrays, which need
            // one entry per value.
            HammerBackground.sprite = HammerBackgrounds[(int)_hammerInstance.BaseHammer.Affinity];

            Border.GetComponent<Image>().material = BorderHueShift[(int)hammerInstance.BaseHammer.Rarity];
            StarsBackground.GetComponent<Image>().material = BorderHueShift[(int)hammerInstance.BaseHammer.Rarity];
        }
        else
        {
            _callback = null;
            HammerEmptySlot.enabled = true;
            InfoWidget.SetActive(false);
        }
    }

    void OnClick()
    {
        // Empty slots have no handler, so clicking them does nothing.
        if (_callback != null)
        {
            _callback(this, _hammerInstance);
        }
    }

    public void SelectHammer()
    {
        if (SelectedFrame != null)
        {
            SelectedFrame.SetActive(true);
        }
    }

    public void DeselectHammer()
    {
        if (SelectedFrame != null)
        {
            SelectedFrame.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the info widget and shows the empty-slot image; DeselectForUpgrade reverses this.
    /// </summary>
    public void SelectForUpgrade()
    {
        HammerEmptySlot.enabled = true;
        InfoWidget.SetActive(false);
    }

    public void DeselectForUpgrade()
    {
        HammerEmptySlot.enabled = false;
        InfoWidget.SetActive(true);
    }
}
