// The scene builders: one per scene name that the game loads, each creating the objects that scene's
// jobs use, with their inspector fields set as the scene would set them.
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        public const string First = LoaderScene.Name;

        public static void RegisterAll()
        {
            SceneManager.RegisterBuilder(LoaderScene.Name, LoaderScene.Build);
            SceneManager.RegisterBuilder(MapScene.Name, MapScene.Build);
            SceneManager.RegisterBuilder(GameScene.Name, GameScene.Build);
            GameScene.RegisterScenarios();
            GameScene.RegisterTutorial();
            MapScene.RegisterTutorial();
        }

        /// <summary>A new scene object, under parent when given.</summary>
        public static GameObject New(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>A new scene object holding one component.</summary>
        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return New(name, parent, active).AddComponent<T>();
        }

        /// <summary>A plain UI object: a RectTransform with an Image.</summary>
        public static Image Image(string name, Transform parent, bool active = true)
        {
            var go = New(name, parent, active);
            go.AddComponent<RectTransform>();
            return go.AddComponent<Image>();
        }

        /// <summary>
        /// Sets each unset inspector reference of a script to a plain object (a GameObject, or an
        /// engine component such as Image, TextMeshProUGUI, Transform) on children named after the field.
        /// </summary>
        public static T Ui<T>(T script) where T : Component
        {
            for (var type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(script) as Object) continue;
                    var ft = f.FieldType;
                    var engine = typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft.Namespace != null
                        && (ft.Namespace.StartsWith("UnityEngine") || ft.Namespace.StartsWith("TMPro") || ft.Namespace.StartsWith("Spine"));
                    if (ft != typeof(GameObject) && !engine) continue;
                    var go = New(f.Name, script.transform);
                    go.AddComponent<RectTransform>();
                    f.SetValue(script, ft == typeof(GameObject) ? go : (object)go.GetComponent(ft) ?? go.AddComponent(ft));
                }
            }
            return script;
        }

        /// <summary>The scene's orthographic main camera.</summary>
        public static Camera Camera(Transform parent = null)
        {
            var cam = Add<Camera>("Main Camera", parent);
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0f, 0f, -10f);
            return cam;
        }
    }
}
