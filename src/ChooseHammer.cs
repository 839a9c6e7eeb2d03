/*
 * Hammer selection screen. On enable it remembers the current hammer and rebuilds the grid with
 * one card per owned hammer item, marking the current one. Clicking a different card moves the
 * selection mark, updates the local choice and leaves the screen. On disable, the final choice is
 * sent with SPlayfab.SelectHammer.
 */
using System.Collections;
using System.Collections.Generic;
using Midelio;
using PlayFab.ClientModels;
using UnityEngine;

using Transform = UnityEngine.Transform;

public class ChooseHammer : MonoBehaviour
{
    public Transform HammersGrid;
    public GameObject HammerCard;

    /// <summary>
    /// The marked card and its hammer are kept so the next pick can unmark the card.
    /// </summary>
    private HammerCardUI _selectedHammerCard;
    private Hammer_Instance _selectedHammer;

    private void OnEnable()
    {
        _selectedHammer = SPlayfab.GetCurrentHammer();
        StartCoroutine(InstanciateHammers());
    }

    private void OnDisable()
    {
        if (_selectedHammer != null)
        {
            SPlayfab.SelectHammer(_selectedHammer);
        }
    }

    /// <summary>
    /// Orders cards by more stars first, then higher level, then higher rarity; a card without a
    /// model goes after one with a model.
    /// </summary>
    private int SortHammer(Transform x, Transform y)
    {
        var hammer1 = x.GetComponent<HammerCardUI>().Model;
        var hammer2 = y.GetComponent<HammerCardUI>().Model;

        if (hammer1 == null) { return 1; }
        if (hammer2 == null) { return -1; }

        if (hammer1.Stars > hammer2.Stars) { return -1; }
        if (hammer1.Stars < hammer2.Stars) { return 1; }

        if (hammer1.Level > hammer2.Level) { return -1; }
        if (hammer1.Level < hammer2.Level) { return 1; }

        if (hammer1.BaseHammer.Rarity > hammer2.BaseHammer.Rarity) { return -1; }
        else { return 1; }
    }

    private IEnumerator InstanciateHammers()
    {
        foreach (Transform child in HammersGrid)
        {
            Destroy(child.gameObject);
        }

        // Waits until the deferred Destroy calls have run, so the old cards are gone before new
        // ones are added.
        yield return new WaitForEndOfFrame();

        var hammers = PFPlayerData.GetAllItemsOfClass("hammer");
        foreach (var hammer in hammers)
        {
            InstanciateHammerCard(hammer);
        }

        yield return new WaitForEndOfFrame();
    }

    void InstanciateHammerCard(ItemInstance hammer)
    {
        var cardUI = Instantiate(HammerCard, HammersGrid).GetComponent<HammerCardUI>();
        var instance = Hammer_Instance.GetInstance(hammer);
        cardUI.ConfigHammerCardUI(instance, HammerSelected);
        // Cards are matched by InstanceId, because each card gets a new Hammer_Instance object.
        if (_selectedHammer != null && _selectedHammer.InstanceId == instance.InstanceId)
        {
            _selectedHammerCard = cardUI;
            cardUI.SelectHammer();
        }
    }

    void HammerSelected(HammerCardUI cardUI, Hammer_Instance hammer)
    {
        // Clicking the hammer that is already selected does nothing.
        if (_selectedHammer == null || _selectedHammer.InstanceId != hammer.InstanceId)
        {
            if (_selectedHammerCard != null)
            {
                _selectedHammerCard.DeselectHammer();
            }

            _selectedHammer = hammer;
            _selectedHammerCard = cardUI;
            cardUI.SelectHammer();
            SPlayfab.SelectHammerLocal(this._selectedHammer);
            BFEventsGameFlow.Back();
        }
    }
}
