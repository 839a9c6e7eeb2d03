/*
 * Serializable settings record for one UI panel: its key, prefab, loading type, position and
 * whether it waits for the previous panel's animations or accepts the hardware back button. It
 * holds data only and has no behavior of its own.
 */
using System;
using UnityEngine;

namespace Midelio
{
    [Serializable]
    public class Panel
    {
        [Tooltip("Panel Key")] public string PanelName;

        [Tooltip("Panel Prefab")] public GameObject Prefab;

        public PanelLoadingType LoadingType;

        [Tooltip("Panel route")] public MidelioPrefab BFPrefab;

        public GameObject PanelGO;

        [Tooltip("Whether or not, the panel position below is Global or Local")] public bool GlobalPosition;

        [Tooltip("Panel Position")] public Vector3 Position;

        [Tooltip("Wether or not it has to wait for the previous panel to hide before showing up")]
        public bool WaitForPanelAnimations;

        public bool AcceptHardwareBack = true;

        /// <summary>
        /// Prefab, BFPrefab and Position are not set here and keep their defaults.
        /// </summary>
        public Panel(string name, GameObject panelGo, PanelLoadingType loadingType, bool globalPosition, bool waitForPanelAnimations, bool acceptHardwareBack)
        {
            AcceptHardwareBack = acceptHardwareBack;
            WaitForPanelAnimations = waitForPanelAnimations;
            PanelName = name;
            PanelGO = panelGo;
            LoadingType = loadingType;
            GlobalPosition = globalPosition;

        }

        /// <summary>
        /// Declaring the constructor above removes the implicit parameterless one; this restores
        /// it, so a Panel can still be created without arguments and keeps AcceptHardwareBack true
        /// from its initializer.
        /// </summary>
        public Panel()
        {

        }

    }
}
