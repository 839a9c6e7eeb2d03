/*
 * Only holds an inspector-assigned array of energy bars.
 */
using UnityEngine;
using Midelio;

namespace Midelio {
	public class EnergySystemController : MonoBehaviour {
		public EnergyBar[] Bars;

	}
}
