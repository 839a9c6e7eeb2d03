/*
 * Sets a sprite's draw order from its world height so that lower sprites draw in front, in edit
 * mode as well as play mode. For example, y = 1.25 gives -12.5, which the cast truncates to -12.
 */
using UnityEngine;

namespace Midelio
{
    [ExecuteInEditMode]
    public class IsometricSpriteRenderer : MonoBehaviour
    {
        public bool ExecuteInUpdate;

        void Start()
        {
            GetComponent<Renderer>().sortingOrder = (int)(transform.position.y * -10.0f);
        }


        void Update()
        {
            // The order is refreshed every frame only when this flag is set, and that refresh
            // overwrites the fixed 200 or -200 chosen from the context menu.
            if (ExecuteInUpdate)
            {
                GetComponent<Renderer>().sortingOrder = (int)(transform.position.y * -10.0f);
            }
        }


        [ContextMenu("Bring to Front")]
        private void BringToFront()
        {
            GetComponent<Renderer>().sortingOrder = 200;
        }


        [ContextMenu("Bring to Back")]
        private void BringToBack()
        {
            GetComponent<Renderer>().sortingOrder = -200;
        }
    }
}
