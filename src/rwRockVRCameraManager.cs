using UnityEngine;

public class rwRockVRCameraManager : MonoBehaviour
{
    private rwCamera capturingCam = null;

    /*JAPAN HACK - ROCK VR*/
    private void BarkVideoCaptureStatusChange()
    {
        
    }
    /********************/

    // Update is called once per frame
    void Update()
    {
    }

    public void Init()
    {
        /*JAPAN HACK - ROCK VR*/
        return;
        /********************/
    }

    public rwCamera CapturingCamera
    {
        get
        {
            return capturingCam;
        }
    }

    public void StartCapture(rwCamera captureCamera)
    {
        /*JAPAN HACK - ROCK VR*/
        return;
        /********************/
    }

    public void StopCapture(rwCamera captureCamera)
    {
        /*JAPAN HACK - ROCK VR*/
        return;
        /********************/
    }

    public bool CanCapture()
    {
        /*JAPAN HACK - ROCK VR*/
        return false;
        /********************/
    }

    public bool IsCapturing(rwCamera current)
    {
        /*JAPAN HACK - ROCK VR*/
        return false;
        /********************/
    }
}
