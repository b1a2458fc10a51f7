/*
 * A slugger whose frame and physics updates forward to rwSlugger's handlers.
 */
using UnityEngine;

public class rwMace : rwSlugger
{
	void Update () 
	{
        OnUpdate();
    }

    void FixedUpdate()
    {
        OnFixedUpdate();
    }
}
