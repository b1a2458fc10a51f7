/*
 * Relays FireCard calls to refBot, which releases its next queued card.
 */
using UnityEngine;

public class rwRefBotAnimEvents : MonoBehaviour
{
	public rwRefBot refBot;

	public void FireCard()
	{
		refBot.DequeueAndTossCard();
	}
}
