/*
 * On enable, stretches this rect over its parent and shows Flash fully white. After StayWhiteTime
 * it fades Flash to transparent over TimeToFade, then destroys the whole object, so each flash
 * needs a new instance.
 */
using Midelio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WhiteOverlay : MonoBehaviour
{
    public Image Flash;

    public float TimeToFade = .25f;
    public float StayWhiteTime = 0.1f;

    void OnEnable()
    {
        RectTransform rect = GetComponent<RectTransform>();

        rect.anchoredPosition = Vector2.zero;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;


        Flash.gameObject.SetActive(true);
        Flash.color = Color.white;
        Flash.DOColor(new Color(1, 1, 1, 0), TimeToFade).SetDelay(StayWhiteTime).OnComplete(() =>
        {

            Destroy(gameObject);

        });
    }
}
