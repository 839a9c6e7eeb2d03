/*
 * Component that opens a store link in the device browser or store app when clicked.
 */
using UnityEngine;

namespace Midelio
{
    /*
     * This class opens the store url of the platform it is built for (IosURL, WP8URL, else AndroidURL) when clicked.
     * 
     * instance it somewhere (doesn't have to be persistent), fill the links in the inspector.
     */
    public class UrlButtonStoreDependant : MonoBehaviour
    {
        public string AndroidURL;
        public string IosURL;
        public string WP8URL;

        private void OnClick()
        {

#if UNITY_IOS
            Application.OpenURL(IosURL);
#elif UNITY_WP8
            Application.OpenURL(WP8URL);
#else
            Application.OpenURL(AndroidURL);
#endif
        }


    }
}
