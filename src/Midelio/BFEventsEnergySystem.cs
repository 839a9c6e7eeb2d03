/*
 * Static relay for energy gains and losses: EnergyWon and EnergyLost pass the amount and bar id to
 * subscribers, skipping the call when there are none.
 */
using UnityEngine;
using System;

namespace Midelio {
	public class BFEventsEnergySystem  {

		public static Action<int, int> OnEnergyWon;
		public static void EnergyWon(int amountEnergy, int barId) {
			if (OnEnergyWon != null) {
				OnEnergyWon(amountEnergy, barId);
			}
		}

		public static Action<int, int>  OnEnergyLost;
		public static void EnergyLost(int amountEnergy, int barId) {
			if (OnEnergyLost != null) {
				OnEnergyLost(amountEnergy, barId);
			}
		}
	}
}
