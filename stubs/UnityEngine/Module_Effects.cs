// Stand-in for Unity's ParticleSystem (with its main, emission and shape modules), Animator, and
// the audio module (AudioSource, AudioClip, UnityEngine.Audio.AudioMixer). They hold the state the
// code sets and report playing for the clip's length (or the system's duration unless looping);
// nothing is drawn or heard. An Animator state that the scene gave a clip (its length and events)
// sends each event's method to the object's scripts when the playing state reaches its time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;
        private float m_Start;
        internal float Duration = 5f;
        internal bool Loop = true;
        internal MinMaxCurve StartLifetime = 5f;
        internal float StartSizeX = 1f, StartSizeY = 1f;
        internal int MaxParticles = 1000;
        internal bool EmissionEnabled = true;
        internal float ShapeRadius = 1f;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public bool isPlaying => m_Playing && (Loop || Time.time - m_Start < Duration);

        public void Play()
        {
            m_Playing = true;
            m_Start = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        /// <summary>Removes the live particles (there are none to draw here).</summary>
        public void Clear()
        {
        }

        /// <summary>Emits particles with the given overrides; they are not simulated.</summary>
        public void Emit(EmitParams emitParams, int count)
        {
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        public struct EmitParams
        {
            public Vector3 velocity { get; set; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxCurve startLifetime
            {
                get { return m_System.StartLifetime; }
                set { m_System.StartLifetime = value; }
            }

            public float startSizeX
            {
                get { return m_System.StartSizeX; }
                set { m_System.StartSizeX = value; }
            }

            public float startSizeY
            {
                get { return m_System.StartSizeY; }
                set { m_System.StartSizeY = value; }
            }

            public int maxParticles
            {
                get { return m_System.MaxParticles; }
                set { m_System.MaxParticles = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.EmissionEnabled; }
                set { m_System.EmissionEnabled = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float radius
            {
                get { return m_System.ShapeRadius; }
                set { m_System.ShapeRadius = value; }
            }
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, (float length, AnimationEvent[] events)> m_Clips = new Dictionary<string, (float, AnimationEvent[])>();
        private string m_State;
        private int m_Layer;
        private float m_NormalizedTime;
        private int m_Plays;

        /// <summary>The clip of a state, as the scene's animator controller gives it: its length and its events.</summary>
        public void AddState(string stateName, float length, params AnimationEvent[] events)
        {
            m_Clips[stateName] = (length, events);
        }

        /// <summary>Switches to the named state and plays its clip from the normalized time (the start if none).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_State = stateName;
            m_Layer = layer;
            m_NormalizedTime = normalizedTime;
            if (!m_Clips.TryGetValue(stateName, out var clip)) return;
            var play = ++m_Plays;
            var t = Mathf.Clamp01(normalizedTime) * clip.length;
            var due = new List<AnimationEvent>(clip.events.Where(e => e.time >= t));
            EngineLoop.AddTicker(() =>
            {
                if (Destroyed || play != m_Plays) return false;
                if (!isActiveAndEnabled) return true;
                t += Time.deltaTime;
                foreach (var e in due.Where(e => e.time <= t).OrderBy(e => e.time).ToList())
                {
                    due.Remove(e);
                    FrameHooks.Send(gameObject, e.functionName);
                }
                return due.Count > 0;
            });
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_End, m_OneShotEnd;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public bool isPlaying =>
            m_Playing && clip != null && (loop || Time.unscaledTime < m_End) || Time.unscaledTime < m_OneShotEnd;

        public void Play()
        {
            m_Playing = true;
            m_End = Time.unscaledTime + (clip != null ? clip.length : 0f);
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.unscaledTime + clip.length);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter (e.g. a group's volume in dB).</summary>
        public bool SetFloat(string name, float value)
        {
            m_Params[name] = value;
            return true;
        }
    }
}
