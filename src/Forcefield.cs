/*
 * The shield of the item denial field: Forcefield_Mobile's hit marks, with the number of marks
 * one hit lays down.
 */
using UnityEngine;

public class Forcefield : Forcefield_Mobile
{
    public void OnHit(Vector3 hitPoint, float hitAlpha, int hitCount)
    {
        for (int i = 0; i < hitCount; i++)
        {
            OnHit(hitPoint, hitAlpha);
        }
    }
}
