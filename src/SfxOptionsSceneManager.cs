/*
 * Drives two option scenes: in scene 3 it binds a slider for the ratio between built-in and
 * recorded sound effects, and in scene 4 it binds the sound and music volume sliders. Start uses
 * the loaded scene index to pick which sliders to find, then fills them from IniFileManager. The
 * save handlers write slider values back and apply them to the preview audio sources, while
 * exitScene, soundVolume and customSfx switch scenes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SfxOptionsSceneManager : MonoBehaviour
{
    bool loadLock = false;
    
    Slider customDefaultBar;
    Slider sfxBar;
    Slider musicBar;
    /// <summary>
    /// Lets the hint toast show once per scene load; Update clears it the first frame it fires in
    /// scene 3.
    /// </summary>
    bool showCustomBarToast = true;
    
    public AudioSource SfxSource = new AudioSource();
    public AudioSource MusicSource = new AudioSource();

    // Use this for initialization
    void Start()
    {
        // Only the current scene's sliders are assigned, so each save, load or button handler
        // expects the scene holding its slider to be loaded.
        if (Application.loadedLevel == 3)
        {
            customDefaultBar = GameObject.Find("customDefaultBar").GetComponent<Slider>();
            loadCustomDefaultBar();
            showCustomBarToast = true;
        }
        if (Application.loadedLevel == 4)
        {
            sfxBar = GameObject.Find("sfxVolumeBar").GetComponent<Slider>();
            musicBar = GameObject.Find("musicVolumeBar").GetComponent<Slider>();
            loadSfxBar();
            loadMusicBar();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            exitScene();
        }
        if (Application.loadedLevel == 3 && showCustomBarToast)
        {
            ToastManager.instance.LongToast("Move slider more to the left if custom SFX do no play during game.");
            showCustomBarToast = false;
        }
    }
    
    public void exitScene()
    {
        if (!this.loadLock)
        {
            this.loadLock = true;
            Application.LoadLevel(0);
            this.loadLock = false;
        }
    }

    public void soundVolume()
    {
        if (!this.loadLock)
        {
            this.loadLock = true;
            Application.LoadLevel(4);
            this.loadLock = false;
        }
    }

    public void customSfx()
    {
        if (!this.loadLock)
        {
            this.loadLock = true;
            Application.LoadLevel(3);
            this.loadLock = false;
        }
    }

    public void saveCustomDefaultBar()
    {
        // Stores the ratio SharkAI compares a random roll against: values near 1 favour built-in
        // clips, and 0 selects the recorded sounds.
        IniFileManager.instance.setCustomSfxRatio(customDefaultBar.value);
    }

    public void loadCustomDefaultBar()
    {
        customDefaultBar.value = IniFileManager.instance.getCustomSfxRatio();
    }

    public void saveSfxBar()
    {
        IniFileManager.instance.setSfxVolume(sfxBar.value);
        // Unity objects test false when unassigned or destroyed, so a missing source only skips
        // the preview while the value is still saved.
        if (this.SfxSource)
        {
            this.SfxSource.volume = sfxBar.value;
            // Starts the preview only when idle, so dragging the slider adjusts the running sound
            // instead of restarting it.
            if (!this.SfxSource.isPlaying)
            {
                this.SfxSource.Play();
            }
        }
    }

    public void loadSfxBar()
    {
        sfxBar.value = IniFileManager.instance.getSfxVolume();
        if (this.SfxSource)
        {
            this.SfxSource.volume = sfxBar.value;
        }
    }

    public void saveMusicBar()
    {
        IniFileManager.instance.setMusicVolume(musicBar.value);
        if (this.MusicSource)
        {
            this.MusicSource.volume = musicBar.value;
        }
    }

    public void loadMusicBar()
    {
        musicBar.value = IniFileManager.instance.getMusicVolume();
        if (this.MusicSource)
        {
            this.MusicSource.volume = musicBar.value;
        }
    }

    public void handleCustomButton()
    {
        // A ratio of 0 means the roll in SharkAI is never below it, so the recorded sounds are
        // used every time.
        customDefaultBar.value = 0.0f;
        IniFileManager.instance.setCustomSfxRatio(0.0f);
    }

    public void handleDefaultButton()
    {
        // A ratio of 1.0 selects the built-in clips for practically every roll.
        customDefaultBar.value = 1.0f;
        IniFileManager.instance.setCustomSfxRatio(1.0f);
    }
}
