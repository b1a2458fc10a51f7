// Stand-in for the Unity engine: Animator and ParticleSystem. No clips or particles run; the
// animator keeps the parameters set on it.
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

        Dictionary<string, bool> Bools { get { if (bools == null) bools = new Dictionary<string, bool>(); return bools; } }
        Dictionary<string, int> Ints { get { if (ints == null) ints = new Dictionary<string, int>(); return ints; } }

        public void SetBool(string name, bool value) { Bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return Bools.TryGetValue(name, out value) && value;
        }

        public void SetTrigger(string name) { Bools[name] = true; }

        public void SetInteger(string name, int value) { Ints[name] = value; }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public class ParticleSystem : Component
    {
        public float time;

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (withChildren) return GetComponentsInChildren<ParticleSystem>(true);
            return new ParticleSystem[] { this };
        }

        public void Play() { Play(true); }

        // There are no particles to emit.
        public void Play(bool withChildren)
        {
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.time = 0f;
        }

        // There are no live particles to remove.
        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
        }
    }
}
