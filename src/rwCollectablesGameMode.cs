/*
 * Declares a game mode type that adds no members or behavior of its own to rwGameMode.
 */
using UnityEngine;

public class rwCollectablesGameMode : rwGameMode
{
}
