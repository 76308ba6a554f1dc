using UnityEngine;

public class PauseMeni : MonoBehaviour {

  private Canvas pauseMeni;
  public bool IsPause;
  private bool runLock;

  void Start () {
    runLock = false;
    IsPause = false;
    pauseMeni = GameObject.Find ("PauseMeni").GetComponent<Canvas>();
    if (pauseMeni) { // we are dealing with gameObject
      pauseMeni.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Applied every frame from IsPause, so setting the flag is enough to pause or resume. This
  /// frame's timeScale also freezes gameplay while the menu shows.
  /// </summary>
  void Update() {
    if(IsPause) {
      pauseMeni.gameObject.SetActive(true);
      Time.timeScale = 0;
      Camera.main.GetComponent<BGMusicPlayer>().Running = false; // need to pause background music in this case
    } else {
      pauseMeni.gameObject.SetActive(false);
      Time.timeScale = 1;
      Camera.main.GetComponent<BGMusicPlayer>().Running = true;
    }
  }

  public bool isMeniSetupOK() {
    if ( pauseMeni != null ) {
      return true;
    }
    return false;
  }

  public void RestartApp() {
    if (!runLock) {
      // timeScale is reset before loading because it persists across scenes, and a restart while
      // paused would otherwise start frozen; IsPause is cleared so this frame's Update keeps it at 1.
      IsPause = false;
      Time.timeScale = 1;
      Application.LoadLevel(0);
      // Set after the call so repeated button presses during the load are ignored.
      runLock = true;
    }

  }
  public void ExitApp() {
    if (!runLock) {
      try {
      	Application.Quit();
      } catch (UnityException) {
        // Silent running
      }
      runLock = true;
    }
  }
  public void ContinueApp() {
    IsPause = false;
  }
}
