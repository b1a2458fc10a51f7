/*
 * Base component for a game rule. BeginRule loads settings through the RegisterAndUpdateFromConfig
 * hook and resets the elapsed timer. While the rule is active, UpdateTimeLimits adds up elapsed
 * time and calls the RevertRule hook once the limit is reached.
 */
using UnityEngine;

public class ruleBase : MonoBehaviour
{
    public string ruleName;

    public bool isTimeLimited;
    public float timeLimit;
    protected float timeCurrent;

    public bool isActive = true;

    protected virtual void RegisterAndUpdateFromConfig(){
    }

    protected virtual void RevertRule(){
    }

    public virtual void BeginRule(){
        RegisterAndUpdateFromConfig();
        timeCurrent = 0f;
    }

    public virtual void EndRule(){
    }

    public void UpdateTimeLimits(float deltaTime) {
        if(isActive == false){
            return;
        }

        timeCurrent += deltaTime;

        // A limit of zero or less, the default that SetActiveAndDeactivateOthers stores, means
        // RevertRule is never called.
        if(timeCurrent >= timeLimit && timeLimit > 0f){
            Debug.Log("reverting...: " + timeCurrent);

            RevertRule();
        }
    }

    /// <summary>
    /// This base version only resets the timer and stores the new limit.
    /// </summary>
    public virtual void SetActiveAndDeactivateOthers(rwRuleMaster master, float timeLimit = 0f)
    {
        timeCurrent = 0f;
        this.timeLimit = timeLimit;
    }
}
