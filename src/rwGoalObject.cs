/*
 * Colors a goal for its owning team when the scene starts. The goal profile is looked up by name,
 * and every child renderer has one material slot replaced with the team's goal material, tinted
 * with the team's goal color.
 */
using UnityEngine;

public class rwGoalObject : rwBase
{

    public string goalProfileName;
    rwGoalProfile goalProfile;
    public rwScoreZone owningZone;

    public int colorMat;

    public rwFeildEyeEmotionalState eyeEmotionalState;

    // Use this for initialization
    void Start()
    {

        GetReferences(false);
        goalProfile = rwStaticLoading.GetGoalProfile(goalProfileName);

        if (owningZone == null)
        {
            Debug.LogErrorFormat("{0}: No owning zone!", gameObject.name);
        }
        else if(owningZone.owningTeam == null)
        {
            Debug.LogErrorFormat("{0}: Owning zone has no team!!", gameObject.name);
        }

        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            var materials = renderers[i].materials;
            // Renderers with fewer material slots than colorMat keep their materials.
            if (colorMat < materials.Length)
            {
                materials[colorMat] = owningZone.owningTeam.GetGoalMaterial(goalProfile.goalMaterialIndex);
                materials[colorMat].color = owningZone.owningTeam.GetGoalColor();
            }

            // Renderer.materials returns a copy of the array, so the edits only take effect once
            // the array is assigned back.
            renderers[i].materials = materials;
        }
    }

    public void ShowScoredOnEmotion()
    {
        if(eyeEmotionalState)
        {
            eyeEmotionalState.ScoredOn();
        }
        else
        {
            Debug.LogWarningFormat("{0} has no eye emotional state", gameObject.name);
        }
    }
}
