/*
 * Implements a crowned ball worth two points that shows a random uppercase phrase from hails above
 * itself, with a speech sound, keeping only one display at a time. Once SetExplodeOnContact
 * enables it, any surface impact or continued contact makes it shout a final line, spawn an
 * explosion and destroy itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwEmporerBall : rwBall
{
    public GameObject decreePrefab;

    public Color decreeColor;
    public float hailHeight = 1.25f;

    public float decreeTimer;
    public GameObject decreeText;

    public List<string> hails;

    public float hailMin, hailMax;

    public string explosionPrefabName = "explosion";

    bool bCanExplodeOnContact;

    private rwCardNameDisplay currentDisplay;

    protected override void OnStart()
    {
        base.OnStart();

        scoreValue = 2;

        ballRigidbody = GetComponent<Rigidbody>();
        AddContainedObject<rwEmporerBall>(this);
        GetReferences();
        ballAppearance = ballTypesContained[0].name;
        rwBallBehaviorBase goalBehave = gameObject.AddComponent<rwBallBehaviorBase>();
        goalBehave.AssignTarget(this);

        AddAttachment("crown");
    }

    void Update()
    {
        DoUpdate();

        // A new decree waits until the timer runs out and the previous decree object is gone; the
        // timer keeps dropping while it waits.
        if (decreeTimer <= 0 && decreeText == null)
        {
            RoyalDecree();
        }
        else
        {
            decreeTimer -= DeltaTime;
        }
    }

    string GetHailPhrase()
    {
        // Integer Random.Range excludes the upper bound, so any entry can be chosen; the list must
        // not be empty.
        return hails[Random.Range(0, hails.Count)].ToUpper();
    }

    void Shout(string line)
    {
        if (currentDisplay)
        {
            // Removing the previous display first keeps at most one decree on screen.
            Destroy(currentDisplay.gameObject);
            currentDisplay = null;
        }

        GameObject decree = rwStaticLoading.InstantiateInPool(rwPoolType.VFX, decreePrefab, transform.position + (Vector3.up * hailHeight), transform.rotation);

        currentDisplay = decree.GetComponent<rwCardNameDisplay>();
        currentDisplay.speechCompleteCallback += OnDecreeComplete;

        // Pointing the decree away from the camera turns its face toward the viewer.
        decree.transform.LookAt(decree.transform.position + (decree.transform.position - rwCamera.MainCamera.transform.position));

        currentDisplay.SetTextAndColor(line, decreeColor);
        currentDisplay.target = this;
        currentDisplay.offset = Vector3.up * hailHeight;

        decreeText = decree;
        // Each shout, including the final one in Detonate, starts a new random wait between
        // hailMin and hailMax.
        decreeTimer = Random.Range(hailMin, hailMax);

        rwAudioMaster.PlayClip(rwCueName.SPEAK_EMPORERBALL, this);
    }

    void RoyalDecree()
    {
        Shout(string.Format("{0}!", GetHailPhrase()));
    }

    public void SetExplodeOnContact(bool bCanBoomBoom)
    {
        bCanExplodeOnContact = bCanBoomBoom;
    }

    protected override void BallSurfaceImpact()
    {
        if (bCanExplodeOnContact)
            Detonate();
    }

    protected override void BallSurfaceStay()
    {
        if (bCanExplodeOnContact)
            Detonate();
    }

    public void Detonate()
    {
        Shout("NOOOOOOOOOOOOOOOOOOOOOOOOOO!");

        rwStaticLoading.SpawnItem(explosionPrefabName, transform.position, transform.rotation);

        DestroySelf();
    }

    public void OnDecreeComplete()
    {
        // Clearing the reference here keeps Shout from destroying a display that has already
        // finished.
        currentDisplay = null;
    }
}
