// "03 Game", the in-game help: its hand and hammer (hidden until the help points at an enemy the
// player doesn't know yet) play their hint animations.
using Midelio;
using Spine.Unity;
using UnityEngine;

namespace Host
{
    public static partial class GameScene
    {
        private static void ShakeAndHelp()
        {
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
