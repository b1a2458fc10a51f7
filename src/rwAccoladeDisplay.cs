/*
 * Shows an accolade in world space next to a player, then spawns its 2D canvas card later.
 * SetAccolade stores and shows the texts. SetPlayer places the object facing the camera and
 * schedules DoAccoladeCanvasSetup on a global timer. That callback passes the stored strings, the
 * team colors and the render segment to a new rwAccoladeCanvasDisplay. Both setters need to run
 * before the timer fires.
 */
using UnityEngine;

public class rwAccoladeDisplay : MonoBehaviour
{
	public TextMesh accoladeName;
	public TextMesh accoladeDesc;

	private string accoladeNameString;
    private string playerNameString;
    private string accoladeDescString;

	public GameObject accolade2DUIObj;

    private rwAccoladeCanvasDisplay canvasDisp;

    [Tooltip("Offset from where the player is spawned in the Game Over match Manager")]
	public Vector3 offset;

    private int renderSeg;

    private rwPlayer playerFor;

    private float displayDelay = 1.0f;
    private float perPlaceDipsplayLag = 0.2f;

    public void SetAccolade(rwAccolade accolade)
	{
        accoladeNameString = accolade.accoladeName;
        accoladeDescString = accolade.accoladeDesc;

        if(accoladeName)
		{
			accoladeName.text = accolade.accoladeName;
			accoladeName.color = rwPersistantGameManager.Instance.GetColorScheme().GetColor(0);
		}

		if(accoladeDesc)
		{
			accoladeDesc.text = accolade.accoladeDesc;
			accoladeDesc.color = rwPersistantGameManager.Instance.GetColorScheme().GetColor(1);
		}
	}

	public void SetPlayer(rwPlayer player, int renderSegment)
	{
        playerFor = player;
        playerNameString = string.Format("P{0}", player.GetPersistantPlayer().GetPlayerIDString());

        // The offset is converted from player-local to world space, so it turns with the player.
        transform.position = player.transform.position + player.transform.TransformVector(offset);
        transform.LookAt(rwCamera.MainCamera.transform.position);

        renderSeg = renderSegment;
        // The delay grows with place, so cards appear one after another: place 3 waits 1.0 + 3 ×
        // 0.2 = 1.6 seconds.
        rwPersistanceManager.Instance.GetTimerManager().AddGlobalTimerCallback(DoAccoladeCanvasSetup, displayDelay + (player.GetPersistantPlayer().GetCurrentPlace() * perPlaceDipsplayLag));
	}

    public void DoAccoladeCanvasSetup(float timeOver)
    {
        if (accolade2DUIObj != null)
        {
            GameObject uiObj = Instantiate(accolade2DUIObj, rwGameMode.Instance.GameCanvas.transform);
            canvasDisp = uiObj.GetComponent<rwAccoladeCanvasDisplay>();
            canvasDisp.SetAccoladeDisplayData(playerNameString, accoladeNameString, accoladeDescString, playerFor.team.GetTeamColors(), renderSeg);
        }
    }
}
