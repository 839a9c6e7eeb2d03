/*
 * On Awake, sets a 60 fps frame rate target and keeps the app running while it is in the
 * background.
 */
using UnityEngine;

namespace Midelio
{
    public class IosSerializeHack : MonoBehaviour
    {
        private void Awake()
        {
            Application.targetFrameRate = 60;
            Application.runInBackground = true;
        }
    }
}
