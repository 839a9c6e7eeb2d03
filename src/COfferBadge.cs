/*
 * Spawns one badge for each offer that asks for a badge in this area. At Start it filters the
 * manager's offers by AreaId, loads the badge prefab once, and instantiates a configured copy
 * under BadgeLayout for each match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class COfferBadge : MonoBehaviour {
  public string AreaId;
  public Transform BadgeLayout;
  private List<MOffer> _offers;
  private GameObject _badgePrefab;
  
  // Start is called before the first frame update
  void Start() {
    // Offers with no ShowBadge list are skipped.
    _offers = COfferManager.GetOffers().Where(offer => offer.ShowMode.ShowBadge != null && offer.ShowMode.ShowBadge.Contains(AreaId)).ToList();
    _badgePrefab = SAssetBundles.LoadFromAssetBundle<GameObject>("ui/menu", "OfferBadge", ".prefab");
    InstantiateBadges();
  }

  private void InstantiateBadges() {
    for (int i = 0; i < _offers.Count; i++)
    {
      MOffer offer = _offers[i];
      GameObject badge = Instantiate(_badgePrefab, BadgeLayout);
      badge.GetComponent<VOfferBadge>().ConfigureOfferBadge(offer);
    }
  }
}
