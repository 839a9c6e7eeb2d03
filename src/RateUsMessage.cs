/*
 * Feedback form shown after a rating. Send plays the click sound and passes the input text to the
 * FeedbackPanel on the same object; Cancel plays the sound and goes back.
 */
using Midelio;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;

public class RateUsMessage : MonoBehaviour {

    public TMP_InputField RateInput;

    int _stars;

    public string ClickSound = "boton";

    public void ConfigRateUsMessage(int stars) {
        _stars = stars;
    }

    public void ButtonSend()
    {
        MasterAudio.PlaySound(ClickSound);
        
        SendFeedback(RateInput.text);
    }

    public void ButtonCancel()
    {
        MasterAudio.PlaySound(ClickSound);
        
        BFEventsGameFlow.Back();
    }

    void SendFeedback(string msg)
    {
        GetComponent<FeedbackPanel>().SendFeedback(msg);
    }
}
