// "00b Loaders", the system parts: the force-update panel shown when title data names a newer
// version (its button opens the store), the reconnect button of the no-connection panel, and, on the
// managers kept across scenes, the Facebook SDK's start and the Branch deep-link session.
using Midelio;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class LoaderScene
    {
        private static void ForceUpdate()
        {
            var canvas = Scenes.New("ForceUpdateCanvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            var forceUpdate = canvas.AddComponent<CForceUpdate>();
            forceUpdate.AndroidURL = "market://details?id=" + Application.identifier;
            forceUpdate.IosURL = "itms-apps://itunes.apple.com/app/" + Application.identifier;
            forceUpdate.Panel = Scenes.Image("ForceUpdatePanel", canvas.transform, false).gameObject;
            forceUpdate.Panel.AddComponent<PanelAnimator>();
            Scenes.Image("GoToStore", forceUpdate.Panel.transform).gameObject.AddComponent<Button>().onClick.AddListener(forceUpdate.GoToStore);
        }
    }

    public static partial class Managers
    {
        private static void SystemParts(Transform root, CNoConnection noConnection)
        {
            var reconnect = Scenes.Image("Reconnect", noConnection.Panel.transform);
            reconnect.rectTransform.anchoredPosition = new Vector2(0f, -300f);
            reconnect.gameObject.AddComponent<Button>().onClick.AddListener(noConnection.Reconnect);
            Scenes.Add<CFacebook>("CFacebook", root);
            Scenes.Add<CBranch>("CBranch", root);
        }
    }
}
