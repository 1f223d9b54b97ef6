// Stand-in for the Unity engine (UnityEngine): what the scripts set on renderers, lights, particle
// systems, animations and sounds. Nothing is drawn; sounds and animations are printed or recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; color = source.color; foreach (var p in source.colors) colors[p.Key] = p.Value; }
        public void SetColor(string property, Color value) { if (property == "_Color") color = value; else colors[property] = value; }
        public Color GetColor(string property) => property == "_Color" ? color : colors.TryGetValue(property, out var c) ? c : Color.black;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool ownMaterial;
        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get { if (!ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; } return sharedMaterial; }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Light : Behaviour
    {
        public float range = 10;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        readonly Color[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var result = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) result[j * w + i] = pixels[(y + j) * width + x + i];
            return result;
        }
        public void Apply() { }

        /// <summary>Takes the size from a PNG header; the pixels are left blank (nothing is decoded).</summary>
        internal static Texture2D FromBytes(byte[] data)
        {
            bool png = data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            if (!png) return new Texture2D(8, 8);
            int Read(int at) => data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
            return new Texture2D(Math.Min(Read(16), 1024), Math.Min(Read(20), 1024));
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = "sprite" };
    }

    public class ParticleSystem : Component
    {
        bool playing;
        float rateOverTime = 10, rateOverDistance, radius = 1, lifetime = 1, sizeMultiplier = 1;
        int maxParticles = 1000;
        MinMaxGradient startColor = Color.white, lifetimeColor = new MinMaxGradient(new Gradient());

        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public MinMaxCurve startLifetime { get => new MinMaxCurve(ps.lifetime); set => ps.lifetime = value.constant; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => new MinMaxCurve(ps.rateOverTime); set => ps.rateOverTime = value.constant; }
            public MinMaxCurve rateOverDistance { get => new MinMaxCurve(ps.rateOverDistance); set => ps.rateOverDistance = value.constant; }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float radius { get => ps.radius; set => ps.radius = value; }
        }
        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient color { get => ps.lifetimeColor; set => ps.lifetimeColor = value; }
        }
        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal SizeOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve size { get => new MinMaxCurve(1) { curveMultiplier = ps.sizeMultiplier }; set => ps.sizeMultiplier = value.curveMultiplier; }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public float curveMultiplier;
            public MinMaxCurve(float constant) { this.constant = constant; curveMultiplier = 1; }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }

    /// <summary>Records the state that was asked to play.</summary>
    public class Animator : Behaviour
    {
        public string playing;
        public void Play(string state) { playing = state; }
        public void Play(string state, int layer, float normalizedTime) { playing = state; }
        public void StopPlayback() { }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    public enum ShadowQuality { Disable, HardOnly, All }

    public static class QualitySettings
    {
        public static ShadowQuality shadows = ShadowQuality.All;
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        public float length;
        public AudioDataLoadState loadState = AudioDataLoadState.Loaded;
        internal AudioClip(string name) { this.name = name; }
    }

    /// <summary>Prints what it plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Console.WriteLine("music: play " + clip?.name); }
        public void Stop() { if (isPlaying) Console.WriteLine("music: stop " + clip?.name); isPlaying = false; }
        public void PlayOneShot(AudioClip sound) { Console.WriteLine("sound: " + sound?.name); }
    }
}
