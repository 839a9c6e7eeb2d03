/*
 * Tutorial stage that hides Hand on GameEvents.OnGoToBuyBase and shows it half a second after
 * OnCancelBuyBase, whatever world id is passed.
 */
using Midelio;
using UnityEngine;

public class BuyBaseState : BFTutorialStage
{
    public GameObject Hand;
    protected override void OnEnable()
    {
        base.OnEnable();
        GameEvents.OnCancelBuyBase += CancelBuyBase;
        GameEvents.OnGoToBuyBase += GoToBuyBase;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameEvents.OnCancelBuyBase -= CancelBuyBase;
        GameEvents.OnGoToBuyBase -= GoToBuyBase;
    }

    private void GoToBuyBase(int w)
    {
        Hand.SetActive(false);
    }

    private void CancelBuyBase(int w)
    {
        // Invoke finds ShowHand by its name string, so renaming that method silently breaks the
        // delayed call.
        Invoke("ShowHand",.5f);
    }

    private void ShowHand()
    {
        Hand.SetActive(true);
    }
}
