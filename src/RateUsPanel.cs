/*
 * Two-step rating prompt: the first view asks the player to rate, then a row of stars is shown. On
 * enable each star is linked back to this panel, and when clicked it reports its StarIndex to
 * UpdateStarsOn.
 */
using Midelio;
using DarkTonic.MasterAudio;
using UnityEngine;

public class RateUsPanel : MonoBehaviour {

    public GameObject PanelRate;
    public GameObject PanelStars;

    public RateUsStar[] Stars;
    public Color StarOff;

    int _starsOn;

    public int IntialStarsOn;

    [Space]
    public string IOSStoreUrl;

    public string ClickSound = "boton";

    private void OnEnable()
    {
        foreach (var star in Stars)
        {
            star.ConfigRateUsStar(this);
        }
    }

    public void ButtonRateGame()
    {
        MasterAudio.PlaySound(ClickSound);
        
        PanelRate.SetActive(false);
        PanelStars.SetActive(true);
    }

    public void ButtonCancel()
    {
        MasterAudio.PlaySound(ClickSound);
        
        BFEventsGameFlow.Back();
    }

    public void UpdateStarsOn(int index)
    {
        MasterAudio.PlaySound(ClickSound);

        _starsOn = index;

        // The value acts as a count: stars before it are lit white and the rest are dimmed, so
        // index 3 lights Stars[0] to Stars[2].
        for (int i = 0; i < index; i++)
        {
            Stars[i].SetStarColor(Color.white);
        }
        for (int i = index; i < Stars.Length; i++)
        {
            Stars[i].SetStarColor(StarOff);
        }

        // Five stars opens the Google Play page for this app's identifier and closes the panel.
        // Any other count closes it, shows the feedback form configured with the count, and
        // reports the rating through GameEvents.Rate.
        if (_starsOn == 5)
        {
            Debug.Log("<color=white> RATE 5 STARS </color>");
            Application.OpenURL ("http://play.google.com/store/apps/details?id=" + Application.identifier);
            BFEventsGameFlow.Back();
        }
        else
        {
            Debug.Log($"<color=white> RATE {_starsOn} STARS ==> SHOWING RATE US MESSAGE</color>");
            BFEventsGameFlow.Back();
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.RateUsMessageUI, x => x.GetComponent<RateUsMessage>().ConfigRateUsMessage(_starsOn));
            GameEvents.Rate(_starsOn);
        } 
    }
}
