// "03 Game", the screen shake and the in-game help: the main camera shakes when the hammer smashes
// (unless the player switched it off), and the in-game help's hand and hammer (hidden until the help
// points at an enemy the player doesn't know yet) play their hint animations.
using Midelio;
using Spine.Unity;
using UnityEngine;

namespace Host
{
    public static partial class GameScene
    {
        private static void ShakeAndHelp()
        {
            Camera.main.gameObject.AddComponent<ScreenShake>();
            var help = GameObject.Find("InGameHelp").transform;
            foreach (var name in new[] { "_handAnimation", "_hammerAnimation" })
            {
                var hint = help.Find(name).GetComponent<SkeletonAnimation>();
                hint.gameObject.AddComponent<MeshRenderer>();
                hint.skeletonDataAsset = Skeleton(new[] { "spinner", "Hold", "Hold2", "Swipe" });
                hint.gameObject.SetActive(false);
            }
        }
    }
}
