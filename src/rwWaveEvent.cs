/*
 * Base wave event holding the wave second it should fire at and a fired flag. Derived events call
 * ExecuteEvent on this base to set the flag. ShouldExecute is true once the floored seconds reach
 * waveExecutionTime and the event has not fired. SetWaveComplete flags the event when its wave
 * ends.
 */
using UnityEngine;

// Absract class, bcause we have to derive from monobehavior
public class rwWaveEvent : MonoBehaviour
{
    public int waveExecutionTime = 0;
    protected bool eventHasFired = false;
    bool editorHasShown = false;
    bool waveComplete = false;

    public bool HasFired
    {
        get
        {
            return eventHasFired;
        }
    }


    private void OnDrawGizmos()
    {
    }

    public virtual void SetWaveComplete()
    {
        waveComplete = true;
    }

    public bool IsWaveComplete
    {
        get
        {
            return waveComplete;
        }
    }

    public virtual string GetEventDescription()
    {
        return "Generic Wave Event";
    }

    public int ExecutionTime
    {
        get
        {
            return waveExecutionTime;
        }
    }

    public virtual bool ShouldExecute(float seconds)
    {
        bool bCanExecute = false;
        if (waveExecutionTime <= Mathf.Floor(seconds))
        {
            bCanExecute = !eventHasFired;

        }
        return bCanExecute;
    }

    public virtual void ExecuteEvent()
    {
        eventHasFired = true;
    }

 }
