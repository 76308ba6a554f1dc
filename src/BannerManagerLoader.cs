/*
 * Makes sure each shared manager exists by instantiating its prefab when that manager's static
 * instance is still null.
 */
using UnityEngine;

public class BannerManagerLoader : MonoBehaviour {
    public GameObject addManager;
    public GameObject fileManager;
    public GameObject scoreManager;
    public GameObject leaderBoardManager;
    public GameObject toastManager;
    // Use this for initialization
    void Awake()
    {
        // Doing this in Awake lets later code use the managers; AddManager sets instance in its
        // own Awake and keeps itself across scene loads.
        if (AddManager.instance == null)
        {
            Instantiate(addManager);
        }

        if (IniFileManager.instance == null)
        {
            Instantiate(fileManager);
        }

        if (ScoreManager.instance == null)
        {
            Instantiate(scoreManager);
        }
        if (LeaderBoardManager.instance == null)
        {
            Instantiate(leaderBoardManager);
        }
        if (ToastManager.instance == null)
        {
            Instantiate(toastManager);
        }

    }
}
