/*
 * Implements a ball worth minus one point whose ScoreOnGoalsTeam is always true. It shouts a
 * random uppercase phrase from hails above itself, with a speech sound, at random intervals.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwNegaBall : rwBall
{
    public GameObject hailPrefab;

    public Color hailColor;
    public float hailHeight = 1.25f;

    public float hailTimer;
    public GameObject hailText;

    public List<string> hails;

    public float hailMin, hailMax;

    public override bool ScoreOnGoalsTeam { get { return true; } }

    void Start()
    {
        ballRigidbody = GetComponent<Rigidbody>();
        AddContainedObject<rwNegaBall>(this);
        ballAppearance = ballTypesContained[0].name;
		GetReferences();
        SetupBehaviorComponent();
        scoreValue = -1;
    }

    void Update()
    {
        DoUpdate();

        // A new phrase waits for both the timer to run out and the previous display to be gone;
        // this ball never removes an earlier display itself.
        if (hailTimer <= 0 && hailText == null)
        {
            HailSatan();
        }
        else
        {
            hailTimer -= DeltaTime;
        }
    }

    string GetHailPhrase()
    {
        return hails[Random.Range(0, hails.Count)].ToUpper();
    }

    void HailSatan()
    {
        GameObject hail = rwStaticLoading.InstantiateInPool(rwPoolType.VFX, hailPrefab, transform.position + (Vector3.up * hailHeight), transform.rotation);

        rwCardNameDisplay hailer = hail.GetComponent<rwCardNameDisplay>();

        hail.transform.LookAt(hail.transform.position + (hail.transform.position - rwCamera.MainCamera.transform.position));

        hailer.SetTextAndColor(GetHailPhrase() + "!", hailColor);
        hailer.target = this;
        hailer.offset = Vector3.up * hailHeight;

        hailText = hail;
        // Resets the wait to a random span between hailMin and hailMax.
        hailTimer = Random.Range(hailMin, hailMax);

        rwAudioMaster.PlayClip(rwCueName.SPEAK_NEGABALL, this);
    }
}
