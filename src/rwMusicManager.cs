/*
 * Plays background music from a queue on an AudioSource that is created in Start, so the other
 * methods must not be called before Start has run. SetContext and PlayMusicImmediate only fill or
 * clear the queue and stop the source; Update starts the next clip once nothing is playing. The
 * volume follows the music settings every frame, and nothing new starts while music is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rwMusicManager : MonoBehaviour
{
    AudioSource musicSource;

    private static rwMusicManager instance;
    public static rwMusicManager Instance { get { return instance; } }

    public rwMusicContext context;


    void Awake()
    {
        // Each new instance overwrites the static instance, and the object survives scene loads.
        instance = this;
        context = rwMusicContext.NONE;
        DontDestroyOnLoad( gameObject );
    }

    void Start()
    {
        musicSource = gameObject.AddComponent<AudioSource>();  
    }

    Queue<AudioClip> clips = new Queue<AudioClip>();


    public void ClearMusicContext(){
        clips.Clear();
        musicSource.Stop();
    }

    public void SetContext( rwMusicContext inContext ){
        // A repeated context is ignored, so the menu track does not restart when menus set their
        // context again.
        if ( context != inContext ){
            context = inContext;
            switch ( context ){
                case rwMusicContext.MAIN_MENU:
                    PlayMusicImmediate( rwStaticLoading.GetLoadedMusic("menu_screen") );
                    break;
                case rwMusicContext.MENUS:
                    PlayMusicImmediate( rwStaticLoading.GetLoadedMusic("menus") );
                    break;
                case rwMusicContext.IN_GAME:
                    clips.Clear();
                    musicSource.Stop();
                    break;
            }
        }
    }

    public void PlayMusicImmediate( AudioClip pending ){
        // Asking for the clip that is already playing does nothing, so it keeps playing. Otherwise
        // the queue is replaced and the source is stopped, so Update starts the new clip on the
        // next frame.
        if ( pending != musicSource.clip || !musicSource.isPlaying ){
            clips.Clear();
            clips.Enqueue( pending );
            musicSource.Stop();
        }  
    }

    public void QueueMusic( AudioClip pending ){
        clips.Enqueue( pending );
        musicSource.loop = false;
    }

    void Update()
    {
        // Stopping the source here is what lets queued music start: a clip only begins when
        // nothing is playing.
        if ( !musicSource.isPlaying && clips.Count > 0 && rwSettingsManager.Settings.EnableMusic ) {
            musicSource.volume = rwSettingsManager.Settings.MusicVolume;
            musicSource.clip = clips.Dequeue();
            musicSource.Play(); 
            // Only the last clip in the queue loops. A clip with more clips queued behind it plays
            // once, and Update then moves on to the next.
            musicSource.loop = clips.Count == 0;
        } else if ( musicSource.volume != rwSettingsManager.Settings.MusicVolume ){
            musicSource.volume = rwSettingsManager.Settings.MusicVolume;
        }
    }
}
