/*
 * One energy bar, known by BarId. It follows the energy won and lost for its id through
 * BFEventsEnergySystem, keeps the amount between 0 and MaxEnergy and shows it as the fill of
 * Fill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Midelio
{
    public class EnergyBar : MonoBehaviour
    {
        public int BarId;
        public int MaxEnergy = 10;
        public int Energy = 10;
        public Image Fill;

        private void OnEnable()
        {
            BFEventsEnergySystem.OnEnergyWon += EnergyWon;
            BFEventsEnergySystem.OnEnergyLost += EnergyLost;
            Refresh();
        }

        private void OnDisable()
        {
            BFEventsEnergySystem.OnEnergyWon -= EnergyWon;
            BFEventsEnergySystem.OnEnergyLost -= EnergyLost;
        }

        private void EnergyWon(int amount, int barId)
        {
            if (barId == BarId)
            {
                Energy = Mathf.Min(MaxEnergy, Energy + amount);
                Refresh();
            }
        }

        private void EnergyLost(int amount, int barId)
        {
            if (barId == BarId)
            {
                Energy = Mathf.Max(0, Energy - amount);
                Refresh();
            }
        }

        private void Refresh()
        {
            if (Fill != null)
            {
                Fill.fillAmount = MaxEnergy > 0 ? (float)Energy / MaxEnergy : 0f;
            }
        }
    }
}
