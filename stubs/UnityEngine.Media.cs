// Stand-in for the Unity engine (UnityEngine): the camera, sprites, animators, audio and particles.
// Nothing is drawn or heard: each keeps the state the scripts read, and a sound that starts says
// so in the log.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The camera on the active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        /// <summary>Orthographic: pixels from the bottom left to world units around the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(
                c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize,
                c.z + p.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] System.Collections.Generic.Dictionary<string, int> ints = new System.Collections.Generic.Dictionary<string, int>();

        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
    }

    /// <summary>A blank clip of a given length.</summary>
    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>Plays on the audio clock (unscaled time) until its clip's length has run out.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        [NonSerialized] double end = -1;

        public bool isPlaying { get { return clip != null && AudioSettings.dspTime < end; } }

        public void Play() { PlayScheduled(AudioSettings.dspTime); }

        public void PlayScheduled(double time)
        {
            if (clip == null)
                return;
            end = time + clip.length;
            starts.Add((this, clip, time));
        }

        internal static readonly System.Collections.Generic.List<(AudioSource, AudioClip, double)> starts =
            new System.Collections.Generic.List<(AudioSource, AudioClip, double)>();

        /// <summary>At the end of a frame, the sounds started in it, at the volume they then have.</summary>
        internal static void LogStarts()
        {
            System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
            foreach ((AudioSource source, AudioClip played, double time) in starts)
                Engine.Log("audio", string.Format(invariant, "{0} plays {1} at volume {2:0.00}{3}", source.name, played.name, source.volume,
                    time > AudioSettings.dspTime ? string.Format(invariant, " from {0:0.0} s", time) : ""));
            starts.Clear();
        }

        public void Stop() { end = -1; }
    }

    /// <summary>Plays for its duration in game (scaled) time.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        [NonSerialized] float until = -1;

        public bool isPlaying { get { return Time.time < until; } }
        public bool isStopped { get { return !isPlaying; } }

        public void Play() { until = Time.time + duration; }
    }
}
