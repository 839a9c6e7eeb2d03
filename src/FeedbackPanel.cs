/*
 * Sends player feedback with a star rating to a URL. Ratings arrive through GameEvents.OnRate.
 * SendFeedback posts the message as JSON and disables the OK button until the panel is enabled
 * again. The reply, whether success or error, hides the spinner and goes back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Midelio;
using Application = UnityEngine.Application;
using Collider = UnityEngine.Collider;
using JsonUtility = UnityEngine.JsonUtility;
using WWW = UnityEngine.WWW;
using WWWForm = UnityEngine.WWWForm;

public class FeedbackPanel : MonoBehaviour
{
    public string Url;

    int _starsRated = 0;
    public Collider OkButton;

    void Awake()
    {
        // Subscribed for the object's whole life, not only while enabled, so a rating given while
        // the panel is hidden is kept.
        GameEvents.OnRate += SetStars;
    }

    void OnDestroy()
    {
        GameEvents.OnRate -= SetStars;
    }

    void SetStars(int stars)
    {
        _starsRated = stars;
    }

    void OnEnable()
    {
        OkButton.enabled = true;
    }

    public void SendFeedback(string msg)
    {
        // Empty or null messages send nothing and leave the button enabled.
        if (!String.IsNullOrEmpty(msg))
        {
            var reqInfo = new BFUserSentFeedbackResponse
            {
                Feedback = msg,
                GameName = Application.productName,
                PlayfabID = PFPlayerData.GetPlayerId(),
                Stars = _starsRated
            };

            var json = JsonUtility.ToJson(reqInfo);

            var form = new WWWForm();
            // The whole JSON goes in a single form field named data.
            form.AddField("data", json);

            BFHelpers.ShowSpinner();
            StartCoroutine(this.CallURLWithPostCoroutine(form, result =>
            {
                BFHelpers.HideSpinner();
                BFEventsGameFlow.Back();
            }));

            OkButton.enabled = false;
        }
    }

    public void Cancel()
    {
    }

    IEnumerator CallURLWithPostCoroutine(WWWForm form, System.Action<string> result)
    {
        WWW www = new WWW(this.Url, form);

        yield return www;

        // Both branches call result, so the caller's cleanup also runs on errors.
        if (string.IsNullOrEmpty(www.error))
        {
            result(www.text);
        }
        else
        {
            Debug.Log(www.error);
            result(www.error);
        }
        
    }
}

/// <summary>
/// Payload serialized by JsonUtility, which writes these public fields as JSON keys.
/// </summary>
public class BFUserSentFeedbackResponse
{
    public string GameName;
    public string PlayfabID;
    public string Feedback;
    public int Stars;
}
