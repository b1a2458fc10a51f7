/*
 * Reuses the fan coordinator's splitting behaviour unchanged under its own component type.
 */
using UnityEngine;

public class rwFireAndIceFanCoordinator : rwFanBotCoordinator
{
}
