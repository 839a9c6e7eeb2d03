/*
 * One of the energy bars that EnergySystemController holds.
 */
using UnityEngine;

namespace Midelio
{
    public class EnergyBar : MonoBehaviour
    {
    }
}
