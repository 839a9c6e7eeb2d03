/*
 * Opens the offer popup for the first offer listing AreaId in its popup areas, but only when that
 * offer's popup interval has passed; passing true also records the show time.
 */
using System;
using System.Linq;
using Midelio;
using UnityEngine;

public class COfferPopup : MonoBehaviour {
  public string AreaId;
  
  // Start is called before the first frame update
  void Start() {
    MOffer offer = COfferManager.GetOffers().Where(o => o.ShowMode.ShowPopup != null && o.ShowMode.ShowPopup.Contains(AreaId)).FirstOrDefault();
    if (offer != null && COfferManager.ShowOfferPopup(offer, $"offer_popup_controller_{AreaId}", true)) {
      BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.PopUp, go => go.GetComponent<VOfferPopup>().ConfigureOfferPopup(offer));
    }
  }
}
