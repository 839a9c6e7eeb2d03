/*
 * Switches a reward tile's background to its unlocked sprite and, if asked, activates the particle
 * effect object. Nothing here switches it back.
 */
using UnityEngine;

namespace Midelio
{
    public class RewardGridElement : MonoBehaviour
    {
        public Sprite LockedRewardSprite;
        public Sprite UnlockedRewardSprite;
        public UnityEngine.UI.Image BackgroundSprite;
        public GameObject ParticleEffect;

        public void UnlockReward(bool showParticle)
        {
            BackgroundSprite.sprite = UnlockedRewardSprite;
            if (showParticle)
            {
                ParticleEffect.SetActive(true);
            }
        }
    }
}
