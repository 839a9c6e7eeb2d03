/*
 * Base view for an offer that reacts to in-app purchases and shows a countdown. Subclasses set
 * _offer before calling AddTimerIfAvailable, and BoughtIAP reads it whenever the shop reports a
 * purchase. The countdown comes from a start/end window if one is still open, otherwise from a
 * per-player counter, and when it expires the view is hidden.
 */
using System;
using System.Globalization;
using System.Linq;
using Midelio;
using UnityEngine;

public class VOffer : MonoBehaviour {

	protected MOffer _offer;

    public Timer OfferTimer;

    bool _addLocalizationText;

    protected virtual void OnEnable() {
        // Subscribes only if the shop singleton exists when the view is enabled.
        if(Singleton<CShop>.Instance != null) Singleton<CShop>.Instance.OnBoughtIAP += this.BoughtIAP;
    }

    protected virtual void OnDisable() {
        if(Singleton<CShop>.Instance != null) Singleton<CShop>.Instance.OnBoughtIAP -= this.BoughtIAP;
    }

    #region CALLBACKS

    void BoughtIAP(string id, MRewardResult reward, string origin) {
        if(_offer.IdIAP == id) {
            // Shows the reward over the current panel; ShowRewardCallback lets subclasses act once
            // the reward has been seen.
            BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.ChestOpenUI, delegate (GameObject go) {
                go.GetComponent<ChestOpen>().ConfigChestOpen(reward, true, null, ShowRewardCallback);
            });
        }
    }

    protected virtual void ShowRewardCallback() {

    }

    #endregion

    #region LOCALIZATION

    protected bool AddTimerIfAvailable(bool addLocalizationText = false) {
        _addLocalizationText = addLocalizationText;
        // Returns true when a countdown was started; an open window takes precedence over the
        // timer prerequisite.
        if(CheckStartEnd()) return true;

        if(CheckTimer()) return true;

        OfferTimer.gameObject.SetActive(false);
        return false;
    }

    bool CheckStartEnd() {
        if(_offer.Prereqs != null) {
            MPrereq prereqStart = _offer.Prereqs.Where(p => p.Id == "start").FirstOrDefault();
            MPrereq prereqEnd = _offer.Prereqs.Where(p => p.Id == "end").FirstOrDefault();

            DateTime serverTime = SPlayfab.GetServerUtcTime();

            // Both prerequisites must exist, but only the end value is parsed, as MM/dd/yyyy
            // HH:mm:ss in the invariant culture. An end time already past falls through to the
            // timer check.
            if(prereqStart != null && prereqEnd != null) {
                DateTime endTime = DateTime.ParseExact(prereqEnd.String, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                if(endTime > serverTime) {
                    TimeSpan remaining = endTime - SPlayfab.GetServerUtcTime();
                    StartTimer(remaining);
                    return true;
                }
            }
        }

        return false;
    }

    bool CheckTimer() {
        if(_offer.Prereqs == null) return false;

        MPrereq prereqTime = _offer.Prereqs.Where(p => p.Id == "timer").FirstOrDefault();
        if(prereqTime != null) {
            int seconds = prereqTime.Int;
            string counter = prereqTime.String;

            TimeSpan time = new TimeSpan(0, 0, seconds);

            // The counter stores when the countdown began. A start of 10:00, an Int of 3600 and a
            // server time of 10:20 leave 40 minutes. With no stored value, the current time is
            // saved and the full duration starts.
            string storedCounter = PFPlayerData.GetCounter(counter);
            if(!String.IsNullOrEmpty(storedCounter)) {
                DateTime storedTime = DateTime.Parse(storedCounter);
                DateTime endTime = storedTime.Add(time);
                TimeSpan remaining = endTime - SPlayfab.GetServerUtcTime();
                StartTimer(remaining);
            }
            else {
                MCounter c = new MCounter {
                    Type = counter,
                        Amount = SPlayfab.GetServerUtcTime().ToString()
                };

                PFPlayerData.SetCounter(c, false);
                StartTimer(time);
            }

            // Returns true whenever the timer prerequisite exists, whatever time remains.
            return true;
        }

        return false;
    }

    void StartTimer(TimeSpan time) {
        if(_addLocalizationText) {
            string s = Localization.Get("offer_timer_label");
            // The localized label's {0} receives the timer's hour, minute and second placeholders.
            OfferTimer.Template = string.Format(s, "{h}:{m}:{s}");
        }
        OfferTimer.StartTimer(time, delegate () {
            gameObject.SetActive(false);
        });
    }

    #endregion
}
