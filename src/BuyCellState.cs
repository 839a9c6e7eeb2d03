/*
 * Tutorial stage that hides Hand on GameEvents.OnGoToBuyCell and shows it half a second after
 * OnCancelBuyCell, ignoring both world and level index.
 */
using UnityEngine;
using Midelio;
public class BuyCellState : BFTutorialStage
{
    public GameObject Hand;
    protected override void OnEnable()
    {
        base.OnEnable();
        GameEvents.OnCancelBuyCell += CancelBuyCell;
        GameEvents.OnGoToBuyCell += GoToBuyCell;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameEvents.OnCancelBuyCell -= CancelBuyCell;
        GameEvents.OnGoToBuyCell -= GoToBuyCell;
    }

    private void GoToBuyCell(int w,int l)
    {
        Hand.SetActive(false);
    }

    private void CancelBuyCell(int w, int l)
    {
        // Invoke finds ShowHand by its name string, so renaming that method silently breaks the
        // delayed call.
        Invoke("ShowHand", .5f);
    }

    private void ShowHand()
    {
        Hand.SetActive(true);
    }
}
