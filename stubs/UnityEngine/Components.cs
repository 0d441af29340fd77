// Stand-in for the Unity engine (UnityEngine), written for this project: holds values, draws nothing. Renderers, particles, physics, audio and settings.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; }
    }

    public class Canvas : Behaviour
    {
        public float planeDistance { get; set; } = 100f;
    }

    public class Renderer : Component
    {
        Material shared;
        [Fresh] bool ownCopy;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                shared = value;
                ownCopy = false;
            }
        }

        public Material material
        {
            get
            {
                if (!ownCopy && shared != null)
                {
                    shared = new Material(shared);
                    ownCopy = true;
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }

        /// <summary>
        /// Both properties share one mesh object here; in Unity, reading mesh gives the filter its
        /// own copy of the shared mesh.
        /// </summary>
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        Shader()
        {
        }

        /// <summary>
        /// Any name gives a shader in this stub, created on first request and reused after; Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader s))
            {
                found[name] = s = new Shader { name = name };
            }
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors;

        public Material(Shader shader)
        {
            this.shader = shader;
            colors = new Dictionary<string, Color>();
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => colors["_Color"] = value;
        }

        /// <summary>
        /// True only for colors set on this material or on the material it was copied from, not for
        /// the shader's properties as in Unity.
        /// </summary>
        public bool HasProperty(string name) => colors.ContainsKey(name);
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class ParticleSystem : Component
    {
        Color startColor = Color.white;
        bool playing;

        public bool isPlaying => playing;
        public MainModule main => new MainModule(this);
        public void Play() => playing = true;
        public void Stop() => playing = false;

        /// <summary>
        /// Empty body: no particles are made, unlike Unity.
        /// </summary>
        public void Emit(int count)
        {
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;
            public Color startColor { get => system.startColor; set => system.startColor = value; }
        }
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public struct ClothSphereColliderPair
    {
        public SphereCollider first, second;
    }

    public class Cloth : Component
    {
        public ClothSphereColliderPair[] sphereColliders { get; set; } = new ClothSphereColliderPair[0];
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    public class AudioClip : Object
    {
        AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public float pitch { get; set; } = 1f;

        /// <summary>
        /// Always false, since no sound plays; PlayOneShot only logs the clip name.
        /// </summary>
        public bool isPlaying => false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
            {
                Host.Log("sound: " + clip.name);
            }
        }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = Color.gray;
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static void OpenURL(string url) => Host.Log("open url: " + url);
    }

    public static class SystemInfo
    {
        public static string deviceModel => "PC";
    }

    public static class Handheld
    {
        public static void Vibrate() => Host.Log("vibrate");
    }
}
