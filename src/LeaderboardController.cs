/*
 * Fills a leaderboard panel. Each call destroys the rows made by the previous call and sets the
 * title. It then instantiates one row per PlayFab entry under the grid, passing the name, score
 * and zero-based position but no picture.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LeaderboardController : MonoBehaviour
{
    public GameObject PlayerLeaderboardPrefab;

    public Transform LeaderboardGrid;

    public TextMeshProUGUI Title;

    private List<GameObject> _players;

    public void ConfigLeaderboard(string title, List<PlayerLeaderboardEntry> leaderboard)
    {
        if (_players == null)
        {
            _players = new List<GameObject>();
        }
        else
        {
            foreach (GameObject go in _players)
            {
                // Destroy takes effect at the end of the frame, so old rows can stay in the grid
                // until then.
                Destroy(go);
            }

            _players.Clear();
        }

        Title.text = title;

        foreach (PlayerLeaderboardEntry player in leaderboard)
        {
            GameObject entry = Instantiate(PlayerLeaderboardPrefab, LeaderboardGrid);
            
            entry.GetComponent<PlayerLeaderboardUI>().ConfigPlayerUI(player.DisplayName, player.StatValue, null, player.Position);

            _players.Add(entry);
        }
    }
}
