/*
 * What a player spawn point keeps beside each queued player: who it is, how long to wait before
 * spawning, and the player's persistent record.
 */
public struct PlayerAdditonalInfo
{
    public int playerId;
    public float spawnDelay;
    public rwPlayerPersistance persistance;
}
