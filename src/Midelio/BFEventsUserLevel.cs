/*
 * Static event hub: XpWon and LevelUp pass their number on to subscribers, and do nothing when
 * there are none.
 */
using System;

namespace Midelio
{
	public class BFEventsUserLevel
	{
		public static Action<int> OnXpWon;

		public static Action<int> OnLevelUp;

		public static void XpWon(int amountXp)
		{
			OnXpWon?.Invoke(amountXp);
		}

		public static void LevelUp(int levelNumber)
		{
			OnLevelUp?.Invoke(levelNumber);
		}
	}
}
