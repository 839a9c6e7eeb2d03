// Stand-in for Unity's Camera and Screen. Cameras are orthographic: screen pixels map linearly onto
// the view of height 2*orthographicSize around the camera, looking along its forward. Screen is a
// fixed-size display (1080x1920). Each frame, scripts on
// an enabled camera's object get OnPostRender; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public sealed class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static int sleepTimeout { get; set; } = -2;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
    }

    public sealed class Camera : Behaviour
    {
        private const float k_NearClip = 0.3f;

        public Camera()
        {
            FrameHooks.Register(this);
        }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect, (position.y / pixelHeight - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth, (local.y / (2f * orthographicSize) + 0.5f) * pixelHeight, local.z);
        }

        /// <summary>A ray from the near plane at that screen point along the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, k_NearClip)), transform.forward);
        }

        internal static void SendPostRender()
        {
            foreach (var cam in Object.FindObjectsOfType<Camera>().Where(c => c.enabled))
            {
                foreach (var mb in cam.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) mb.SendMessageToSelf("OnPostRender");
            }
        }
    }
}
