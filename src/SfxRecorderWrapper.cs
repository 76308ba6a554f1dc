/*
 * Gives scene objects a component that wraps one recorded sound file. It forwards play, stop,
 * record, vibrate and volume calls to a JavaSfxRecorderWrapper that Start builds from FileName.
 * Because of the null checks, any call made before Start has run is ignored.
 */
using UnityEngine;

public class SfxRecorderWrapper : MonoBehaviour
{
    #region Variables

    public string FileName;

    private JavaSfxRecorderWrapper sfxWrapper;

    #endregion

    #region Unity Method
    void Start()
    {
        sfxWrapper = new JavaSfxRecorderWrapper(FileName);
    }

    #endregion

    #region Sfx wrapper Interface

    public void playSfx()
    {
        if (sfxWrapper != null)
        {
            sfxWrapper.playSfx();
        }
    }
    public void stopSfx()
    {
        if (sfxWrapper != null)
        {
            sfxWrapper.stopSfx();
        }
    }
    public void playRecordedSfx()
    {
        if (sfxWrapper != null)
        {
            sfxWrapper.playRecordedSfx();
        }
    }

    public void recSfx()
    {
        if (sfxWrapper != null)
        {
            sfxWrapper.recSfx();
            // Each recording is also reported to LeaderBoardManager under this file name.
            LeaderBoardManager.instance.ReportSfxRecording(FileName);
        }

    }

    public void vibrate()
    {
        if (sfxWrapper != null)
        {
            sfxWrapper.vibrate();
        }
    }

    public void setVolume(float value)
    {
        if (sfxWrapper != null)
        {
            sfxWrapper.setVolume(value);
        }
    }

    #endregion  
}
