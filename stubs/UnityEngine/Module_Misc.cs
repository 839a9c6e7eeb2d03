// Stand-in for smaller Unity APIs: Handheld (vibration), SystemInfo (device id), AndroidJavaClass/AndroidJavaObject (the
// Android bridge, absent off Android), Terrain, WWW/WWWForm and UnityEngine.Networking (no
// network: web addresses fail, local files are read), and UnityEngine.U2D sprite atlases.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Handheld
    {
        /// <summary>Vibrates the device; there is none here.</summary>
        public static void Vibrate()
        {
        }
    }

    /// <summary>A Java object seen through JNI; there is no Java VM here, so every call fails as it does off Android.</summary>
    public class AndroidJavaObject
    {
        protected static Exception NoJava() => new PlatformNotSupportedException("AndroidJavaObject needs the Android Java VM.");

        public T Call<T>(string methodName, params object[] args) => throw NoJava();

        public T GetStatic<T>(string fieldName) => throw NoJava();

        public T CallStatic<T>(string methodName, params object[] args) => throw NoJava();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw NoJava();
        }
    }

    public static class SystemInfo
    {
        /// <summary>Like Unity on desktops: a SHA-1 hex of this machine's identity, the same on every run.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = System.Security.Cryptography.SHA1.Create())
                {
                    var hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }

    public sealed class Terrain : Behaviour
    {
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    /// <summary>A download done at once: local paths and file:// addresses are read from disk; any
    /// other address fails, as there is no network.</summary>
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url) : this(url, null)
        {
        }

        /// <summary>Each form sent, as "address name=value&amp;…" (it goes nowhere: there is no network).</summary>
        public static readonly List<string> SentForms = new List<string>();

        public WWW(string url, WWWForm form)
        {
            if (form != null) SentForms.Add(url + " " + string.Join("&", form.Fields.ConvertAll(f => f.Key + "=" + f.Value)));
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://")) error = "Cannot connect to destination host";
            else if (!File.Exists(path)) error = "Cannot open file " + path;
            else bytes = File.ReadAllBytes(path);
        }

        public bool isDone => true;
        public string error { get; }
        public byte[] bytes { get; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => !isDone;
    }
}

namespace UnityEngine.Networking
{
    /// <summary>The code only imports this namespace; there is no network.</summary>
    internal static class NetworkingNamespace
    {
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        /// <summary>The packed sprite of that name; no art is packed here, so it is a blank sprite of that name.</summary>
        public Sprite GetSprite(string name)
        {
            var sprite = Sprite.Create(null, new Rect(), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }

    public static class SpriteAtlasManager
    {
        /// <summary>Raised when a sprite needs a late-bound atlas; nothing here loads such sprites, so it is never raised.</summary>
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>The code only imports this namespace.</summary>
    internal static class SerializationNamespace
    {
    }
}
