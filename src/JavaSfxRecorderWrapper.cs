using UnityEngine;

/// <summary>
/// C# side of the phone's sound recorder, media player, vibrator and toasts. Each member forwards
/// to the Java plug-in; the recorder calls carry the file the sound is recorded to.
/// </summary>
public class JavaSfxRecorderWrapper {
    private const string JAVA_CLASS = "sfxrecorder.SfxRecorder";

    private string fileName;
    private AndroidJavaObject recorder;
    private AndroidJavaClass pluginClass;

    public JavaSfxRecorderWrapper(string fileName)
    {
        this.fileName = fileName;
        pluginClass = new AndroidJavaClass(JAVA_CLASS);
        // Toasts need no file, so a null name makes no recorder.
        if (fileName != null)
        {
            recorder = new AndroidJavaObject(JAVA_CLASS);
        }
    }

    public void perepareForPlay()
    {
        recorder.Call("perepareForPlay", fileName);
    }

    public void setVolume(float volume)
    {
        recorder.Call("setVolume", fileName, volume);
    }

    public void playSfx()
    {
        recorder.Call("playSfx", fileName);
    }

    public void stopSfx()
    {
        recorder.Call("stopSfx", fileName);
    }

    public void playRecordedSfx()
    {
        recorder.Call("playRecordedSfx", fileName);
    }

    public void recSfx()
    {
        recorder.Call("recSfx", fileName);
    }

    public void vibrate()
    {
        pluginClass.CallStatic("vibrate");
    }

    public void callLongToast(string message)
    {
        pluginClass.CallStatic("callLongToast", message);
    }

    public void callshortToast(string message)
    {
        pluginClass.CallStatic("callshortToast", message);
    }
}
