// Stands in for the engine's sound, animation, rendering, navigation and device types; they record state and render nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that does not loop, where the engine
        /// clears it once the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        /// <summary>
        /// The delay is ignored: isPlaying turns true at once instead of after the delay.
        /// </summary>
        public void PlayDelayed(float delay) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public enum WrapMode
    {
        Default = 0,
        Loop = 2
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public float speed = 1f;
        public float normalizedSpeed;
        public int layer;
    }

    // Holds the clips a view lists (copies keep them); playing only records the clip name.
    public class Animation : Behaviour
    {
        [SerializeField]
        private AnimationClip[] m_Animations = new AnimationClip[0];
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (_states.Count == 0)
                    foreach (var clip in m_Animations)
                        _states[clip.name] = new AnimationState { clip = clip };
                return _states;
            }
        }

        public string playing { get; private set; }

        public AnimationState this[string name]
        {
            get { return States.TryGetValue(name, out var state) ? state : null; }
        }

        public AnimationClip GetClip(string name)
        {
            return this[name]?.clip;
        }

        public bool Play(string animation)
        {
            if (!States.ContainsKey(animation)) return false;
            playing = animation;
            return true;
        }

        public void CrossFade(string animation, float fadeLength)
        {
            // No fade takes place and fadeLength is ignored; the clip is recorded as playing at
            // once.
            Play(animation);
        }

        public AnimationState PlayQueued(string animation)
        {
            // The clip starts only when nothing is playing; otherwise nothing is queued, so the
            // clip never starts after the current one ends.
            if (playing == null) Play(animation);
            return this[animation];
        }

        public void Stop()
        {
            playing = null;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        /// <summary>
        /// Parameters are only stored and drive no state machine, so no transition or clip ever
        /// follows from them.
        /// </summary>
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new Shader here, where the engine returns null for a shader it
            // cannot find.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Shader shader = Shader.Find("Standard");

        public Color color
        {
            get { return _properties.TryGetValue("_Color", out var c) ? (Color)c : Color.white; }
            set { SetColor("_Color", value); }
        }

        /// <summary>
        /// True only after a Set call for that name, whereas the engine answers from the shader's
        /// declared properties.
        /// </summary>
        public bool HasProperty(string name) { return _properties.ContainsKey(name); }
        public float GetFloat(string name) { return _properties.TryGetValue(name, out var f) ? (float)f : 0f; }
        public void SetFloat(string name, float value) { _properties[name] = value; }
        public void SetColor(string name, Color value) { _properties[name] = value; }
        public void SetTextureOffset(string name, Vector2 offset) { _properties[name + "_ST"] = offset; }
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uv;
        public int[] triangles;

        /// <summary>
        /// Empty body: normals keep whatever was assigned, where the engine computes them from the
        /// triangles.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        [SerializeField]
        private Material _material;

        // Like the engine, a renderer always has a material.
        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying never turns false once duration has passed, unlike the engine.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    // Walks straight toward its destination at its speed.
    public class NavMeshAgent : Behaviour
    {
        private Vector3? _destination;

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float radius = 0.5f;
        public float height = 2f;

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            // Always reports success, with no check that the target can be reached; Update also
            // never turns the object to face its path.
            return true;
        }

        public void ResetPath()
        {
            _destination = null;
        }

        private void Update()
        {
            if (_destination == null) return;
            var diff = _destination.Value - transform.position;
            var step = speed * Time.deltaTime;
            if (diff.magnitude <= step)
            {
                transform.position = _destination.Value;
                _destination = null;
            }
            else
                transform.position += diff.normalized * step;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values here, whatever machine runs the code.
        /// </summary>
        public static string deviceModel { get { return "PC"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
    }

    public static class QualitySettings
    {
        private static int _level;

        public static int GetQualityLevel() { return _level; }
        public static void SetQualityLevel(int index) { _level = index; }
    }

    public static class Profiler
    {
        public static uint usedHeapSize { get { return (uint)GC.GetTotalMemory(false); } }
    }
}
