/*
 * Keeps one ToastManager alive across scene loads and passes long and short toast messages to a
 * JavaSfxRecorderWrapper created in Start; calls made before Start do nothing.
 */
using UnityEngine;

public class ToastManager : MonoBehaviour
{
public static ToastManager instance = null;

private JavaSfxRecorderWrapper sfxWrapper;
// Use this for initialization
void Awake () 
    {
        initSingelton();
    }

    void Start()
    {
        sfxWrapper = new JavaSfxRecorderWrapper(null);
    }

    public void LongToast(string message)
    {
        if (sfxWrapper != null)
        {
            sfxWrapper.callLongToast(message);
        }
    }

    public void ShortToast(string message)
    {
        if (sfxWrapper != null)
        {
            sfxWrapper.callshortToast(message);
        }
    }

    /// <summary>
    /// The first instance is kept, and any later instance destroys its own GameObject.
    /// </summary>
    private void initSingelton()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
    }

}
