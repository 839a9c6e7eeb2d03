/*
 * Shows a stat as a fraction of its maximum. A CurrentValue of 30 with a MaxValue of 120 gives
 * 0.25.
 */
using UnityEngine;

namespace Midelio
{
    public class BFStatViewer : MonoBehaviour
    {
        public IXTERELStatKeys StatKey;
        public float CurrentValue;
        public float NextValue;
        public string Name;
        
        public void UpdateUI(BF_Stat stat)
        {
            Name = stat.Name;
            CurrentValue = stat.CurrentValue / stat.MaxValue;
        }

    }
}
