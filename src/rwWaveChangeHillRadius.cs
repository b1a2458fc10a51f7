/*
 * Once fired, eases the King of the Hill radius from its value at firing time to newHillRaidus
 * over duration seconds, shaped by RaidusChangeRate sampled from 0 to 1.
 */
using UnityEngine;

public class rwWaveChangeHillRadius : rwWaveEvent
{
    public float duration = 1.0f;
    public AnimationCurve RaidusChangeRate = null;
    public float newHillRaidus = 10.0f;
    private float activeDuration = 0.0f;
    private float startingHillRadius = 0.0f;
    private rwKingOfTheHillMode KotHMode = null;
    bool bHasTriggered = false;

    public override void ExecuteEvent()
    {
        bHasTriggered = true;
        KotHMode = rwGameMode.Instance as rwKingOfTheHillMode;
        startingHillRadius = KotHMode.hillRadius;
        base.ExecuteEvent();
    }

    private void Update()
    {
        if (bHasTriggered)
        {
            if (activeDuration < duration)
            {
                // Halfway through a 2-second change from 10 to 4 on a linear curve gives 10 + (-6
                // × 0.5) = 7.
                float newRadius = startingHillRadius + (newHillRaidus - startingHillRadius) * RaidusChangeRate.Evaluate(activeDuration / duration);
                KotHMode.SetHillRadius(newRadius);
                activeDuration += rwGameTime.DeltaTime;
            }
        }
    }
}
