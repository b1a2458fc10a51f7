/*
 * An explosion spawned as part of an effect. On Start, once the spawner has had the chance to set
 * its originator, it plays the explosion cue and goes once over everything within radius: each
 * object is pushed away from the centre, and each character that has health takes damage, both
 * falling off linearly to nothing at the edge. Damage is credited to the originator, or to the explosion
 * itself when nobody set one off.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwExplosion : rwBase
{
    public float radius = 5f;
    public float pushForce = 20f;
    public float upwardPush = 0.5f;
    public float damage = 100f;

    protected rwBase explosionOriginator;
    protected bool hasExploded;

    public void SetOriginator(rwBase originatorBase)
    {
        explosionOriginator = originatorBase;
    }

    protected override void OnStart()
    {
        Explode();
    }

    public void Explode()
    {
        if (hasExploded)
        {
            return;
        }
        hasExploded = true;

        rwAudioMaster.PlayClip(rwCueName.EXPLOSION, this);

        Vector3 center = transform.position;
        rwBase credit = explosionOriginator ? explosionOriginator : this;
        List<rwBase> hitBases = new List<rwBase>();
        List<Rigidbody> hitBodies = new List<Rigidbody>();

        Collider[] colliders = Physics.OverlapSphere(center, radius);
        for (int i = 0; i < colliders.Length; ++i)
        {
            if (colliders[i] == null)
            {
                continue;
            }

            Vector3 away = colliders[i].transform.position - center;
            float falloff = Mathf.Clamp01(1f - away.magnitude / radius);
            away.y = 0f;
            Vector3 pushDir = (away.sqrMagnitude > 0.0001f ? away.normalized : Vector3.zero) + Vector3.up * upwardPush;

            rwBase hitBase = colliders[i].GetComponentInParent<rwBase>();
            if (hitBase)
            {
                if (hitBase == this || hitBase.IsMarkedForDestroy || hitBases.Contains(hitBase))
                {
                    continue;
                }
                hitBases.Add(hitBase);

                if (hitBase.HasPhysicsController)
                {
                    hitBase.AddForce(pushDir * pushForce * falloff, ForceMode.VelocityChange);
                }

                rwCharacter character = hitBase as rwCharacter;
                if (character && character.characterHealth > 0f && damage > 0f)
                {
                    character.TakeDamage(damage * falloff, credit, true);
                }
            }
            else
            {
                Rigidbody body = colliders[i].GetComponentInParent<Rigidbody>();
                if (body && !hitBodies.Contains(body))
                {
                    hitBodies.Add(body);
                    body.AddForce(pushDir * pushForce * falloff, ForceMode.VelocityChange);
                }
            }
        }
    }
}
