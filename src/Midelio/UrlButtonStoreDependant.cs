/*
 * Component that opens a store link in the device browser or store app when clicked.
 */
using UnityEngine;

namespace Midelio
{
    /*
     * This class opens the store url set in AndroidURL when clicked.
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

            // AndroidURL is opened whichever platform the game runs on.
            Application.OpenURL(AndroidURL);
        }


    }
}
