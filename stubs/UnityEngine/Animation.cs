// Stand-in for the Unity engine: Animator and ParticleSystem. No clips or particles run; the
// animator keeps the parameters set on it and a particle system keeps its play state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        // Bools and triggers share one table, as in Unity; a trigger stays set until reset.
        [NonSerialized] Dictionary<string, bool> bools;
        [NonSerialized] Dictionary<string, int> ints;
        [NonSerialized] Dictionary<string, float> floats;

        Dictionary<string, bool> Bools { get { if (bools == null) bools = new Dictionary<string, bool>(); return bools; } }
        Dictionary<string, int> Ints { get { if (ints == null) ints = new Dictionary<string, int>(); return ints; } }
        Dictionary<string, float> Floats { get { if (floats == null) floats = new Dictionary<string, float>(); return floats; } }

        public void SetBool(string name, bool value) { Bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return Bools.TryGetValue(name, out value) && value;
        }

        public void SetTrigger(string name) { Bools[name] = true; }
        public void ResetTrigger(string name) { Bools[name] = false; }

        public void SetInteger(string name, int value) { Ints[name] = value; }

        public int GetInteger(string name)
        {
            int value;
            return Ints.TryGetValue(name, out value) ? value : 0;
        }

        public void SetFloat(string name, float value) { Floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return Floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public float time;

        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (withChildren) return GetComponentsInChildren<ParticleSystem>(true);
            return new ParticleSystem[] { this };
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = true;
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.time = 0f;
            }
        }

        // There are no live particles to remove.
        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
        }
    }
}
