/*
 * Holds a team's bot materials and returns one picked at random.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwTeamMaterialList : MonoBehaviour
{
	public string teamName;
	public List<Material> botMaterials;

	public Material GetMaterial()
	{
		// The integer Random.Range excludes its maximum, so every index from 0 to Count - 1 can be
		// picked.
		return botMaterials[Random.Range(0, botMaterials.Count)];
	}
}
