/*
 * Runs countdown callbacks and tracks minutes of play for the shared manager object, which adds
 * this component at startup. Each frame Update first drops the timers that fired last frame, then
 * advances the minute counter, then counts down every timer and calls those that reach zero. Each
 * whole minute starts an asynchronous read of the global save file; when it comes back,
 * OnGlobalSaveFileReceived adds the minutes counted since the last write and saves the file. A
 * static counter gives every timer a unique ID, and callers use that ID to cancel it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class rwGlobalTimerCallbackManager : MonoBehaviour
{
    // a class for assotiating a float with a deleagte
    public class TimerDedicatedItem
    {
        public TimerDedicatedItem( TimerTriggeredDelegate delegateF, float time ){
            delegateFunc = delegateF;
            remainingTime = time;
            // IDs start at 1 and are shared by all instances, so no two timers ever share an ID
            // and 0 is never issued.
            timerID = timerIDGen++;
        }

        public TimerTriggeredDelegate delegateFunc;
        public float remainingTime;
        public int timerID;

        private static int timerIDGen = 1;
    }

    // a delegate to call when the specified amount of time has elapsed
    public delegate void TimerTriggeredDelegate( float timeOverdue );

    private uint currentMinutesPlayed;
    private uint sinceLastSaveOut;
    private float currentSeconds;

    /// <summary>
    /// IDs of timers that fired this frame; they are removed at the start of the next Update, so
    /// each timer calls back exactly once.
    /// </summary>
    List<int> toRemoveIDs = new List<int>();
    public List<TimerDedicatedItem> timers = new List<TimerDedicatedItem>();

    private bool isSavingMinutes = false;

    /// <summary>
    /// Init
    /// </summary>
    void Start()
    {
        CheckTimeForAch();
    }

    private void Update()
    {
        // Removal runs before the countdown, so a fired timer is gone before its time could be
        // subtracted again.
        for ( int i = toRemoveIDs.Count - 1; i >= 0; i-- ){
            ClearTimerByID( toRemoveIDs[i] );
        }
        toRemoveIDs.Clear();

        // Play minutes use Unity's Time.deltaTime, while timers below use rwGameTime.DeltaTime, so
        // the two clocks are separate.
        currentSeconds += Time.deltaTime;
        if ( currentSeconds >= 60.0f ){
            currentMinutesPlayed++;
            sinceLastSaveOut++;
            // Subtracting keeps the remainder: 59.9 s plus a 0.2 s frame gives 60.1, one minute is
            // counted and 0.1 s carries over.
            currentSeconds -= 60.0f;
            AddCurrentMinutesPlayedToTotal();
        }

        // The loop re-reads timers.Count, so a timer added from inside a callback is counted down
        // in this same frame.
        for ( int timerIndex = 0; timerIndex < timers.Count; timerIndex++ ){
            timers[timerIndex].remainingTime -= rwGameTime.DeltaTime;

            if ( timers[timerIndex].remainingTime <= 0.0f ){
                toRemoveIDs.Add( timers[timerIndex].timerID );

                // Delegates whose Target is null, such as static methods, are never called, though
                // their timer is still removed.
                if ( timers[timerIndex].delegateFunc != null && timers[timerIndex].delegateFunc.Target != null ){
                    // The callback receives how far past zero the timer went: 0.1 s left with a
                    // 0.25 s frame gives -0.15, passed as 0.15.
                    timers[timerIndex].delegateFunc( Mathf.Abs( -timers[timerIndex].remainingTime ) );
                }
            }
        }
    }

    protected void CheckTimeForAch()
    {
        // UP! 
        if ( DateTime.Now.Hour < 3 ){
            rwPersistanceManager.Achievements.Unlock( pcAchievements.ACH_U_UP );
        }
    }

    /// <summary>
    /// Adds a callback function onto the common timer manager object
    /// </summary>
    /// <param name="func"></param>
    /// <param name="time"></param>
    public int AddGlobalTimerCallback( TimerTriggeredDelegate func, float time ) {
        TimerDedicatedItem newItem = new TimerDedicatedItem( func, time );
        timers.Add( newItem );
        return newItem.timerID;
    }

    public uint GetMinutesPlayed() { 
        return currentMinutesPlayed;
    }
    public uint GetMinutesSinceTimeSave() { 
        return sinceLastSaveOut;
    }

    public void AddCurrentMinutesPlayedToTotal(){

        // Only one save-file request is in flight at a time; minutes that end while it is pending
        // keep adding to sinceLastSaveOut and go out with the next request. The flag is set before
        // asking, as the answer may come at once.
        if ( !isSavingMinutes ){
            isSavingMinutes = true;
            rwPersistanceManager.GetSDM().GetGlobalStats( OnGlobalSaveFileReceived );

            // check every minute's end
            CheckTimeForAch();
        }
    }

    public void OnGlobalSaveFileReceived( bool succeeded, rwJSONObj globalSaveData ){
        isSavingMinutes = false;

        // On failure sinceLastSaveOut is kept, so those minutes are added on the next successful
        // read.
        if ( !succeeded ){
            return;
        }

        int currentSaveMinutesPlayed = globalSaveData.GetAsInt( rwGlobalSaveData.minutesPlayed );
        // Adds only the unsaved minutes, not currentMinutesPlayed, so no minute is counted twice
        // across writes.
        globalSaveData.SetAsInt( rwGlobalSaveData.minutesPlayed, currentSaveMinutesPlayed + (int)sinceLastSaveOut );
        sinceLastSaveOut = 0;

        Debug.LogFormat( "Minutes Played So Far: {0}", globalSaveData.GetAsInt( rwGlobalSaveData.minutesPlayed ) );
    
        rwGlobalSaveData.CheckSaveDataForAch( globalSaveData );
        rwPersistanceManager.GetSDM().SaveFile( globalSaveData );
    }

    public bool ClearTimerByID( int timerID ){
        bool removed = false;

        // IDs are unique, so the loop stops at the first match; it returns false when the timer
        // has already fired or was never added.
        for ( int i = timers.Count - 1; i >= 0; i-- ){
            if ( timers[i].timerID == timerID ){
                timers.RemoveAt( i );
                removed = true;
                break;
            }
        }

        return removed;
    }

    public void ClearTimers(){
        timers.Clear();
    }
}
