/*
 * Plays the game's sound cues. Each cue has its own clip; PlayClip plays it, after the given delay,
 * on a free AudioSource from a small pool under this object, moved to the position of the rwBase
 * that made the sound (or left here when there is none). Sounds follow the audio settings: nothing
 * plays while audio is off, and each plays at the audio volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rwAudioMaster : MonoBehaviour
{
    private static rwAudioMaster instance;

    public int maxSources = 16;

    private Dictionary<rwCueName, AudioClip> cueClips = new Dictionary<rwCueName, AudioClip>();
    private List<AudioSource> sources = new List<AudioSource>();
    private int nextReusedSource;

    void Awake()
    {
        instance = this;
        LoadClips();
    }

    private void LoadClips()
    {
        // no sounds ship with the game yet: each cue gets a short silent clip named after it
        for (int i = (int)rwCueName.CUE_NONE + 1; i < (int)rwCueName.CUE_MAX; ++i)
        {
            rwCueName cue = (rwCueName)i;
            cueClips[cue] = AudioClip.Create(cue.ToString(), 11025, 1, 44100, false);
        }
    }

    public static void PlayClip(rwCueName cue, rwBase src = null, float delay = 0)
    {
        if (instance == null)
        {
            return;
        }

        if (delay > 0.0f)
        {
            Vector3 position = (src != null) ? src.transform.position : instance.transform.position;
            instance.StartCoroutine(instance.PlayDelayed(cue, position, delay));
        }
        else
        {
            instance.Play(cue, (src != null) ? src.transform.position : instance.transform.position);
        }
    }

    private IEnumerator PlayDelayed(rwCueName cue, Vector3 position, float delay)
    {
        yield return new WaitForSeconds(delay);
        Play(cue, position);
    }

    private void Play(rwCueName cue, Vector3 position)
    {
        AudioClip clip;
        if (!rwSettingsManager.Settings.EnableAudio || !cueClips.TryGetValue(cue, out clip))
        {
            return;
        }

        AudioSource source = GetFreeSource();
        source.transform.position = position;
        source.clip = clip;
        source.volume = rwSettingsManager.Settings.AudioVolume;
        source.Play();
    }

    private AudioSource GetFreeSource()
    {
        for (int i = 0; i < sources.Count; ++i)
        {
            if (!sources[i].isPlaying)
            {
                return sources[i];
            }
        }

        if (sources.Count < maxSources)
        {
            GameObject sourceObject = new GameObject(string.Format("AudioSource_{0}", sources.Count));
            sourceObject.transform.SetParent(transform, false);
            AudioSource source = sourceObject.AddComponent<AudioSource>();
            sources.Add(source);
            return source;
        }

        // every source is busy: cut the sources off in turn
        AudioSource reused = sources[nextReusedSource];
        nextReusedSource = (nextReusedSource + 1) % sources.Count;
        reused.Stop();
        return reused;
    }
}
