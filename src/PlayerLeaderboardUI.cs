/*
 * Shows one leaderboard row's name, score and position, and sets a picture only when one is given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLeaderboardUI : MonoBehaviour
{
    public TextMeshProUGUI PositionLabel;

    public TextMeshProUGUI UsernameLabel;

    public TextMeshProUGUI ScoreLabel;

    public Image PictureRenderer;

    public void ConfigPlayerUI(string name, int score, Sprite picture, int position)
    {
        UsernameLabel.text = name;

        ScoreLabel.text = score.ToString();

        if (picture != null)
        {
            PictureRenderer.sprite = picture;
        }

        // Position arrives zero-based, so the top entry shows as 1.
        PositionLabel.text = (position + 1).ToString();
    }
}
