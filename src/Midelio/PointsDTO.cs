/*
 * Stores a level score and turns it into zero to three stars, raising the level-completed event
 * with the result each time the score is set.
 */
using UnityEngine;

namespace Midelio
{
    [System.Serializable]
    public class PointsDTO : MonoBehaviour
    {
        public int minScore;
        public int mediumScore;
        public int maxScore;

        [HideInInspector] private int userScore;

        /// <summary>
        /// Return the total score.
        /// </summary>
        /// <returns>The user score.</returns>
        public int GetUserScore()
        {
            return userScore;
        }

        /// <summary>
        /// Set the user score and check the level complete .
        /// </summary>
        /// <param name="score">Score.</param>
        public void SetUserScore(int score)
        {
            userScore = score;
            int levelComplete = 0;
            // Thresholds are strict. With min 100, medium 200 and max 300, a score of 300 gives 2
            // stars, 250 gives 2, and 100 gives 0.
            if (userScore > maxScore)
            {
                levelComplete = 3;
            }
            else if (userScore > mediumScore)
            {
                levelComplete = 2;
            }
            else if (userScore > minScore)
            {
                levelComplete = 1;
            }

            BFEVentsPointsSystem.LevelCompleted(levelComplete);
        }
    }
}
