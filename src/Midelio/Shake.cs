/*
 * Holds the strength and the length in seconds of one screen shake, with serialized defaults.
 */
using System;

namespace Midelio
{

    [Serializable]
    public class Shake
    {
        public float shakeAmount = 0.05f;
        public float shakeDuration = 0.2f;

        public Shake(float shakeAmount, float shakeDuration)
        {
            this.shakeAmount = shakeAmount;
            this.shakeDuration = shakeDuration;
        }
    }
}
