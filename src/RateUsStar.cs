/*
 * One star in the rating row. ConfigRateUsStar must run first to cache the panel and Image,
 * because SetStarColor and ClickStar use them.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsStar : MonoBehaviour {

    public int StarIndex;

    RateUsPanel _panel;
    Image _star;

    public void ConfigRateUsStar(RateUsPanel panel)
    {
        _panel = panel;
        _star = GetComponent<Image>();
    }

    public void SetStarColor(Color color)
    {
        _star.color = color;
    }

    public void ClickStar()
    {
        _panel.UpdateStarsOn(StarIndex);
    }
}
