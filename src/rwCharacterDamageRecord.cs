/*
 * Holds one damage event: the amount dealt, its damage type and whether it killed.
 */
using UnityEngine;

public struct rwCharacterDamageRecord {
    public float damageDealt;
    public rwDamageType damageType;
    public bool didDamageKill;

    public rwCharacterDamageRecord(float dmg, bool didKill, rwDamageType type)
    {
        damageType = type;
        damageDealt = dmg;
        didDamageKill = didKill;
    }
}
