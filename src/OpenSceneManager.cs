/*
 * Drives the opening menu. Its public methods are button handlers that load the game (scene 1) or
 * the sound options (scene 3) behind a loading overlay, or pass sign-in, leaderboard and
 * achievement requests to LeaderBoardManager. Update quits on Escape and refreshes the sign-in
 * button label once per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenSceneManager : MonoBehaviour {
  
  private Image loadImage;
  private Text imageText;
  private Text loginLogoutBtnText;
  private float previousTime;
  private float currentTime;
  /// <summary>
  /// Each handler sets and clears this around its own call, so it only stops a handler from
  /// re-entering while that call runs.
  /// </summary>
  private bool loadLock;
  private const string LOAD_TEXT = "L O A D I N G...";
  private const string SIGN_IN = "Sign in";
  private const string SIGN_OUT = "Sign out";

  void Start() {
    // The UI objects are looked up by name in the scene, and the overlay image stays hidden until
    // a scene load shows it.
    loadImage = GameObject.Find("LoadImage").GetComponent<Image>();
    imageText = GameObject.Find("ImageText").GetComponent<Text>();
    loginLogoutBtnText = GameObject.Find("LoginLogoutBtn").GetComponentInChildren<Text>();
    previousTime = 0f;
    currentTime = 0f;
    if (loadImage) { // we are dealing with gameObject
    	loadImage.gameObject.SetActive(false);
    }
    AddManager.instance.showBanner ();
  }

  public void startGame() {
    if (!loadLock) {
      loadLock = true;
      // The loading text and overlay are set before the level load is requested.
      if (imageText) { // we are dealing with gameObject
        imageText.text = LOAD_TEXT;
      }
      if (loadImage) { // we are dealing with gameObject
      	loadImage.gameObject.SetActive(true);
      }
      Application.LoadLevel(1);
      loadLock = false;
    }
  }

  public void LoginLogout() {
    if (!loadLock) {
      loadLock = true;
      LeaderBoardManager.instance.LoginInLogOut ();
      loadLock = false;
    }
  }

  public void openLeaderboard() {
    if (!loadLock) {
      loadLock = true;
      LeaderBoardManager.instance.OpenLeaderboardScore();
      loadLock = false;
    }
  }

  public void openAchievements() {
    if (!loadLock) {
      loadLock = true;
      LeaderBoardManager.instance.OpenAchievementsPanel();
      loadLock = false;
    }
  }
  
  public void sfxOptions() {
    if (!loadLock) {
      loadLock = true;
      if (imageText) { // we are dealing with gameObject
        imageText.text = LOAD_TEXT;
      }
      if (loadImage) { // we are dealing with gameObject
        loadImage.gameObject.SetActive(true);
      }
      Application.LoadLevel(3);
      loadLock = false;
    }
  }
  
  public void exitGame() {
  	Application.Quit();
  }

	void Update () {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      exitGame ();
    }
    // timeSinceLevelLoad restarts with each scene, matching the 0 that Start gives previousTime,
    // so IsSignIn is polled at most about once per second rather than every frame.
    currentTime = Time.timeSinceLevelLoad;
    if ( (currentTime - previousTime) > 1f ) {
      // The label update is skipped when the button text was not found.
      if (loginLogoutBtnText != null) {
        if ( LeaderBoardManager.instance.IsSignIn () ) {
          loginLogoutBtnText.text = SIGN_OUT;
        } else {
          loginLogoutBtnText.text = SIGN_IN;
        }
      }
      previousTime = currentTime;
    }
	}
  
}
