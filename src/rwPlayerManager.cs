/*
 * A MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using Rewired;

public class rwPlayerManager : MonoBehaviour {
}
