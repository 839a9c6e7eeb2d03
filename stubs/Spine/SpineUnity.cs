// Stand-in for the Spine Unity runtime (Spine.Unity): SkeletonDataAsset, and the renderers
// SkeletonAnimation (world) and SkeletonGraphic (UI). Each holds a Skeleton and an AnimationState
// made from its data asset and advances the state in its Update (so while it is active and enabled),
// by the frame's scaled time; the animation events fire from there. They draw nothing.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>
    /// A skeleton's exported data. The host gives it its animations through
    /// GetSkeletonData(true).Animations.Add(new Spine.Animation(name, seconds)) (and Slots, Skins).
    /// </summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        private SkeletonData m_Data;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            return m_Data ?? (m_Data = new SkeletonData());
        }

        /// <summary>The data here is the exported file itself; there is no loaded copy to drop.</summary>
        public void Clear()
        {
        }
    }

    /// <summary>The skeleton and animation state of one renderer.</summary>
    internal sealed class SkeletonPlayer
    {
        internal readonly Behaviour Owner;
        internal readonly Skeleton Skeleton;
        internal readonly AnimationState State;
        internal readonly Dictionary<Slot, Material> CustomSlotMaterials = new Dictionary<Slot, Material>();

        private SkeletonPlayer(Behaviour owner, SkeletonData data)
        {
            Owner = owner;
            Skeleton = new Skeleton(data);
            State = new AnimationState(data);
        }

        /// <summary>The owner's player, made anew when it has none, when asked to, or when the one it
        /// holds was copied from another renderer by Instantiate. No data asset: a blank one.</summary>
        internal static SkeletonPlayer Ensure(Behaviour owner, ref SkeletonPlayer player, ref SkeletonDataAsset asset, bool overwrite)
        {
            if (player != null && player.Owner == owner && !overwrite) return player;
            if (asset == null) asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            return player = new SkeletonPlayer(owner, asset.GetSkeletonData(false));
        }

        /// <summary>Advances the owner's animations by the frame's scaled time (its Update).</summary>
        internal static void Tick(Behaviour owner, SkeletonPlayer player)
        {
            if (player != null && player.Owner == owner) player.State.Update(Time.deltaTime);
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        /// <summary>Whether disabling it puts the skeleton back in its setup pose (not computed here).</summary>
        public bool clearStateOnDisable;
        private SkeletonPlayer m_Player;

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        public AnimationState state
        {
            get { return SkeletonPlayer.Ensure(this, ref m_Player, ref skeletonDataAsset, false).State; }
        }

        public AnimationState AnimationState
        {
            get { return state; }
        }

        public Skeleton skeleton
        {
            get { return SkeletonPlayer.Ensure(this, ref m_Player, ref skeletonDataAsset, false).Skeleton; }
        }

        /// <summary>Materials that replace a slot's own when drawn.</summary>
        public Dictionary<Slot, Material> CustomSlotMaterials
        {
            get { return SkeletonPlayer.Ensure(this, ref m_Player, ref skeletonDataAsset, false).CustomSlotMaterials; }
        }

        /// <summary>Builds the skeleton and a fresh animation state from the data asset.</summary>
        public void Initialize(bool overwrite)
        {
            SkeletonPlayer.Ensure(this, ref m_Player, ref skeletonDataAsset, overwrite);
        }

        /// <summary>Drops the drawn state: the skeleton goes back to its setup pose.</summary>
        public void ClearState()
        {
            skeleton.SetToSetupPose();
        }

        private void Update()
        {
            SkeletonPlayer.Tick(this, m_Player);
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        private SkeletonPlayer m_Player;

        public AnimationState AnimationState
        {
            get { return SkeletonPlayer.Ensure(this, ref m_Player, ref skeletonDataAsset, false).State; }
        }

        public Skeleton Skeleton
        {
            get { return SkeletonPlayer.Ensure(this, ref m_Player, ref skeletonDataAsset, false).Skeleton; }
        }

        public void Initialize(bool overwrite)
        {
            SkeletonPlayer.Ensure(this, ref m_Player, ref skeletonDataAsset, overwrite);
        }

        private void Update()
        {
            SkeletonPlayer.Tick(this, m_Player);
        }

        /// <summary>Applies the animation state to the skeleton and rebuilds the mesh: nothing is drawn here.</summary>
        public void LateUpdate()
        {
        }
    }

    public static class SkeletonExtensions
    {
        /// <summary>Poses the skeleton as the named animation stands at that time (the pose is not computed here).</summary>
        public static void PoseWithAnimation(this Skeleton skeleton, string animationName, float time, bool loop = false)
        {
        }
    }
}
