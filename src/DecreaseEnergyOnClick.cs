/*
 * Each click sends a loss of one energy for bar BarId.
 */
using UnityEngine;
using Midelio;

public class DecreaseEnergyOnClick : MonoBehaviour {
	public int BarId;

	void OnClick () {
		BFEventsEnergySystem.EnergyLost(1, BarId);
	}
}
