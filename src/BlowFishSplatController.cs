/*
 * Shows a splat fish in one of four screen quadrants whenever a tentacle attack is announced, and
 * can turn a shown fish's first child into a lasting crack. TentacleAttacked and ShowCrack are
 * static, so any code can raise them, and each enabled instance handles them through ShowFish and
 * TryShowCrack. A fish leaves its quadrant list while it is visible and a fade tween puts it back,
 * so each list holds only fish that are free to show. ShowCrack only arms a flag, and the next
 * fish shown that has a child consumes it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlowFishSplatController : MonoBehaviour {

	public static System.Action<int> OnTentacleAttacked;
    public static System.Action OnShowCrack;

    /// <summary>
    /// Invokes only when there is a subscriber; values 1 to 4 select the four quadrant lists.
    /// </summary>
    public static void TentacleAttacked(int quadrant) {
        if(OnTentacleAttacked != null) {
            OnTentacleAttacked.Invoke(quadrant);
        }
    }

    public static void ShowCrack() {
        if(OnShowCrack != null) {
            OnShowCrack.Invoke();
        }
    }

	public List<GameObject> BlowFishesQuadrant1;
    public List<GameObject> BlowFishesQuadrant2;
    public List<GameObject> BlowFishesQuadrant3;
    public List<GameObject> BlowFishesQuadrant4;

    List<GameObject> _usedFish;

    void OnEnable() {
        OnTentacleAttacked += ShowFish;
        OnShowCrack += TryShowCrack;
    }

    void OnDisable() {
        OnTentacleAttacked -= ShowFish;
        OnShowCrack -= TryShowCrack;
    }

    bool _shouldShowCrack;
    private void TryShowCrack() {
        _shouldShowCrack = true;
    }

    void Start() {
        _usedFish = new List<GameObject>();
    }

    public void ShowFish(int quadrant) {
        List<GameObject> currentQuadrantList = GetFishesFromQuadrant(quadrant);
        if(currentQuadrantList.Count > 0) {
            // With int arguments Random.Range excludes the upper bound, so the index is always
            // valid. Removing the fish keeps it from being picked again until StoreFish returns
            // it.
            GameObject go = currentQuadrantList[Random.Range(0, currentQuadrantList.Count)];
            currentQuadrantList.Remove(go);

            go.SetActive(true);
            float time = 2.0f;
            go.transform.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
            // A fish without children leaves the flag set, so the crack waits for the next fish
            // that has one.
            if(this._shouldShowCrack && go.transform.childCount > 0) {
                Transform crack = go.transform.GetChild(0);
                crack.gameObject.SetActive(true);
                // Reparenting to this object's parent detaches the crack from the fish, so it
                // stays visible after the fish is hidden.
                crack.transform.parent = transform.parent;
                this._shouldShowCrack = false;
            }

            StartCoroutine(StoreFish(go, time, quadrant));
        }
    }

    IEnumerator StoreFish(GameObject fish, float delay, int quadrant) {
        var img = fish.GetComponent<Image>();
        // With a delay of 2.0 the fade starts after 2.1 s and lasts 0.25 s. On completion the
        // colour goes back to opaque white and the fish returns to its list.
        img.DOColor(new Color(1, 1, 1, 0), 0.25f).SetDelay(delay + 0.1f).OnComplete(delegate {
            img.color = Color.white;
            fish.SetActive(false);
            GetFishesFromQuadrant(quadrant).Add(fish);
        });

        yield return null;
    }

    /// <summary>
    /// Returns null for any quadrant other than 1 to 4.
    /// </summary>
    List<GameObject> GetFishesFromQuadrant(int q) {
        List<GameObject> currentQuadrantList = null;
        switch(q) {
            case 1:
                currentQuadrantList = BlowFishesQuadrant1;
            break;
            case 2:
                currentQuadrantList = BlowFishesQuadrant2;
            break;
            case 3:
                currentQuadrantList = BlowFishesQuadrant3;
            break;
            case 4:
                currentQuadrantList = BlowFishesQuadrant4;
            break;
        }
        return currentQuadrantList;
    }
}
