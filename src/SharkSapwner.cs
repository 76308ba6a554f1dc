/*
 * Runs one round of the shark game. Awake creates the player and the shark move-time table, and
 * Start finds the tutorial pointers. Each frame, unless the round has ended or the pause menu is
 * open, Update runs the tutorial tips, refreshes the stats and then either queues the first flies
 * or, once spawning has started, runs the patrol-batch shark spawner. Net progress comes from the
 * NetLayouter on the main camera: the round is lost when Energy reaches zero and won when no net
 * segment is inactive, and GameOver then stops Update and reloads scene 0 seven seconds later. The
 * public IncreaseEnergy and IncreaseDifficulty raise Energy and step SharkMoveTime along the
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SharkSapwner : MonoBehaviour
{
public List<SharkAI> SharksList = new List<SharkAI>();

public int MaxCount = 3;
/// <summary>
/// Move time given to each new shark; Awake and IncreaseDifficulty overwrite it from lookupTable,
/// so this initial value is replaced before any shark uses it.
/// </summary>
public float SharkMoveTime = 0.1f;
/// <summary>
/// Bounds passed to fillLookupTable; with 0.3 and 0.6 the table runs from 0.675 down to 0.3.
/// </summary>
public float MinSharkMoveTime = 0.3f;
public float MaxSharkMoveTime = 0.6f;
public float EnergyIncByFly = 7f;
/// <summary>
/// A percentage, not a fraction: a float roll in 0..100 must exceed 100 minus this value, so 0.3
/// means about a 0.3% chance per roll. sharkSmartChanceGen rewrites it from net progress before
/// each roll.
/// </summary>
public float ChanceToSpawnSmartShark = 0.3f;
/// <summary>
/// Also a percentage: an integer roll of 0..99 must exceed 100 minus this value. With 4, only 97,
/// 98 and 99 pass, which is a 3% chance.
/// </summary>
public int ChanceOfSpawnMegaShark = 4;


/// <summary>
/// Lane anchors: SpawnShark picks its start and end from indices 0 to 6, and spawn uses 0 to 2 for
/// horizontal lanes and 1 to 3 for vertical ones.
/// </summary>
public GameObject[] SpawnPositions = new GameObject[8];

public int MaxSpawnDelay = 5;
public int MinSpawnDelay = 3;

public int FlyNumber = 2;
/// <summary>
/// The two corners given to every fly as UpLeftCorner and DownRightCorner.
/// </summary>
public GameObject[] FlyPilars = new GameObject[2];

public float MaxEnergy = 60f;
public int MaxNbOfFlyes = 80;

public bool PlayerUntouched = true;
public float Energy = 20f; //Kolko enegrie postava ma

/// <summary>
/// Compared with timerTime, which adds up Time.deltaTime, so it works as a number of seconds
/// between batch requests.
/// </summary>
public int FlyToCatchBeforeSpwn = 1;

//#########################################################################################
private const string END_GAME_LOSE = "GAME OVER :(";
private const string END_GAME_WIN = "GAME OVER :)";
private const float TIME_BETWEEN_INTRO = 7f;
private const string HIGH_SCORE_FILE = "SVS_HS_FILE";
private const string HIGH_SCORE_KEY = "SvsBestTime";

public SharkAI Shark;
public PlayerControl Player;

/// <summary>
/// Counts sharks scheduled by randomSharkSpawnAlg, up to MaxCount.
/// </summary>
public int SharkNumber;

//Flies
public FlyScript Fly;
/// <summary>
/// One slot per fly, sized from FlyNumber in Awake; null means an empty slot. instanceFly and
/// destroyFly change nbOfSpawnedFlyes as they fill and clear slots.
/// </summary>
private FlyScript[] flyInstance;
private PlayerControl playerInstance;

public GameObject PlayerStartPos;

/// <summary>
/// Goes up by one each time updateStats sees more than a second pass.
/// </summary>
public float AntiStuckTime;
public bool IsIntroScene;

public Vector3 EndPosition;

/// <summary>
/// True only while SpawnShark runs; randomSharkSpawnAlg does not schedule while it is set.
/// </summary>
private bool spawning;
private float currentTime;
private float previousTime;
private int flysCollected;

/// <summary>
/// Shark move times indexed by flysCollected: 35 entries written by fillLookupTable.
/// </summary>
private float[] lookupTable;

private Text gameOverText; //text na konci hry

private Text timeText;
private Text netText;
private Text rankText;
private UIBarScript energyBar;
//Win and Lose

private bool gmOver;

//Spawn algs
private int previousSpwanPoint;

/// <summary>
/// False until the first patrolSharkSpawnAlg call, which then queues a batch request without
/// waiting for the timer.
/// </summary>
private bool sharkBatchCalled;
private float timerTime;
/// <summary>
/// Pending batch requests: the timer in patrolSharkSpawnAlg adds them, and each batch that starts
/// uses one.
/// </summary>
private uint shouldBeCalled;
private int currentIntroTip;
/// <summary>
/// Set after the current tip's first frame so switchIntroTip is scheduled only once per tip;
/// switchIntroTip clears it.
/// </summary>
private bool lockIntroSM;

private Vector3 pointerPos;
private Vector3 upointerPos;

private GameObject pointer;
private GameObject enePoint;
private GameObject lpointer;
private GameObject rpointer;
private GameObject upointer;
private GameObject dpointer;

private bool loadLock;

private NetLayouter netGenerator;
private PauseMeni pauseMeni;

/// <summary>
/// The score is the elapsed time in seconds, copied from currentTime only outside the tutorial.
/// </summary>
private float highScore;

private bool startSpawning;

private int nbOfSpawnedFlyes;

private ParticleSystem playerParticle;
/// <summary>
/// Share of net segments that are active, from 0 to 1. In the tutorial it stays at the 0 set by
/// Start.
/// </summary>
private float precentage;

private bool sharkBatchClened = true;
/// <summary>
/// Starts at uint.MaxValue. The first request step increments it, and C#'s default unchecked
/// arithmetic wraps it to 0, so no cleanup runs before the timer queues one.
/// </summary>
private uint shouldBeCleaned = 0xFFFFFFFF;

//#########################################################################################

    void Awake()
    {
        AddManager.instance.hideBanner();
        Application.targetFrameRate = 30;
        QualitySettings.vSyncCount = 2;

        flyInstance = new FlyScript[FlyNumber];
        playerInstance = Instantiate(Player);
        playerInstance.StartPoint = PlayerStartPos;

        // The array must exist before fillLookupTable, which writes by its Length. Index 0 then
        // gives the starting value, 0.675 with the default bounds.
        lookupTable = new float[35];
        fillLookupTable(MinSharkMoveTime, MaxSharkMoveTime, 8);
        SharkMoveTime = lookupTable[flysCollected];

        gameOverText = GameObject.Find("GameOverTxt").GetComponent<Text>();
        energyBar = GameObject.Find("EnergyBar").GetComponent<UIBarScript>();
        // Time, net and rank texts exist only outside the tutorial. In the intro these fields stay
        // null, so each later use is guarded by !IsIntroScene.
        if (!IsIntroScene)
        {
            timeText = GameObject.Find("TimeTxt").GetComponent<Text>();
            netText = GameObject.Find("NetTxt").GetComponent<Text>();
            rankText = GameObject.Find("RankTxt").GetComponent<Text>();
            //Reset Counters
            timeText.text = "0.00";
            netText.text = "0%";
            rankText.text = "1";
        }
        //Hide text 
        gameOverText.gameObject.SetActive(false);
        energyBar.UpdateValue(Energy/MaxEnergy);
        SharksList.Clear();

        // Net progress, the win check and the smart-shark odds all read this component, so the
        // main camera must carry a NetLayouter.
        netGenerator = Camera.main.GetComponent<NetLayouter>();
    }

    void Start()
    {
        gmOver = false;
        // Update reads pauseMeni every frame, so the main camera must also carry a PauseMeni.
        pauseMeni = Camera.main.GetComponent<PauseMeni>();
        playerInstance.InIntro = false;

        startSpawning = false;
        nbOfSpawnedFlyes = 0;

        precentage = 0f;


        if (IsIntroScene)
        {
            // The pointers are found here while they are still active. GameObject.Find skips
            // inactive objects, and basicMovementTip deactivates all of them on the tutorial's
            // first Update.
            pointer = GameObject.Find("Pointer");
            enePoint = GameObject.Find("EnergyPointer");
            lpointer = GameObject.Find("LPointer");
            rpointer = GameObject.Find("RPointer");
            upointer = GameObject.Find("UPointer");
            dpointer = GameObject.Find("DPointer");
            // Base positions from which the tutorial flies are offset.
            pointerPos = pointer.transform.position;
            upointerPos = upointer.transform.position;
            playerInstance.InIntro = true;
            // The tutorial's sharks come with its shark tip.
            StartCoroutine(sharkSpawnDelay());
        }

        // The Player-tagged object's child particle system is what doNetCompleteTextEffects checks
        // each frame.
        GameObject p = GameObject.FindGameObjectWithTag("Player");
        playerParticle = p.GetComponentInChildren<ParticleSystem>();
    }

    void Update()
	{
        // After GameOver nothing here runs; the scene reload is left to the clenupScene Invoke.
        if (gmOver)
        {
            return;
        }
        handleUIstuff();
        // Escape is handled before this check so the menu can be opened; while paused, the tips,
        // stats and spawning all stop.
        if (pauseMeni.IsPause && pauseMeni.isMeniSetupOK())
            return;
        if (IsIntroScene)
            introStateMachine();

        updateStats();
        if (!IsIntroScene)
            doNetCompleteTextEffects();
        // Until spawning starts, a new delayed fly-spawn coroutine starts every frame, and the
        // count check inside it stops the slots being refilled once they are full. In the tutorial
        // each one waits 6993 s, and the tip methods create the flies instead.
        if(startSpawning)
            patrolSharkSpawnAlg();
        else
            StartCoroutine(flySpawnWithDelay());
		
    }

    /// <summary>
    /// Once the player holds more than 60 flies, schedules one SpawnShark after a random delay;
    /// with the defaults 3 and 5, the integer Range gives 3 or 4 seconds. SharkNumber goes up when
    /// the shark is scheduled, so MaxCount limits scheduled sharks.
    /// </summary>
    private void randomSharkSpawnAlg()
    {
        if(playerInstance.CollectedFlyes > 60 && !spawning &&  SharkNumber < MaxCount)
        {
            SharkNumber++;
            Invoke("SpawnShark", UnityEngine.Random.Range(MinSpawnDelay, MaxSpawnDelay));
        }
    }

    /// <summary>
    /// Per-frame bookkeeping: updates the energy bar and, outside the tutorial, the time, net and
    /// rank texts, then checks the lose and win conditions.
    /// </summary>
    private void updateStats()
    {
        currentTime = Time.timeSinceLevelLoad;
        energyBar.UpdateValue(Energy/MaxEnergy);

        if (!IsIntroScene)
        {
            highScore = currentTime;
            timeText.text = highScore.ToString("0.00");

            // Active share of the net: with 200 segments, 150 of them inactive, (200 - 150) / 200
            // = 0.25, shown as 25%. At 0.15 or more, Update switches from fly spawning to shark
            // batches.
            precentage = (netGenerator.MaxNumberOfSegements - netGenerator.NumberOfInactiveSegments) / (float)netGenerator.MaxNumberOfSegements;
            netText.text = precentage.ToString("0%");

            if (precentage >= 0.15f)
                startSpawning = true;
        }
            
        if (Energy <= 0)            //Konec hry prehra
        {
            GameOver(false);
        }

        // Win when no segment is inactive. The score is saved before GameOver runs, so it holds
        // the final time.
        if (netGenerator.MaxNumberOfSegements - netGenerator.NumberOfInactiveSegments == netGenerator.MaxNumberOfSegements)
        {
            //POkial vyhra
            StartCoroutine(saveHighScore());
            GameOver(true);
        }

        // When more than a second has passed since the last refresh, AntiStuckTime ticks and the
        // rank text updates: -1 shows --, values below 10 show the number, and 10 or more show
        // 10+.
        if(currentTime - previousTime > 1)
        {
            AntiStuckTime++;

            if (!IsIntroScene)
            {
                int currRank = LeaderBoardManager.instance.GetCurrentRank(highScore);
                if (currRank == -1)
                {
                    rankText.text = "--";
                }
                else if (currRank < 10)
                {
                    rankText.text = currRank.ToString("0");
                }
                else
                {
                    rankText.text = "10+";
                }
            }
            previousTime = currentTime;
        }
    }

    /// <summary>
    /// Scales the net percentage text to 1.5 while the player's particle system plays, and back to
    /// 1 otherwise; it is set every frame.
    /// </summary>
    private void doNetCompleteTextEffects()
    {
        if (playerParticle != null && playerParticle.isPlaying)
        {
            netText.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        }
        else
        {
            netText.transform.localScale = new Vector3(1.0f, 1.0f, 1f);
        }
    }

    /// <summary>
    /// Runs the batch spawner with two request counters. Every FlyToCatchBeforeSpwn seconds the
    /// timer adds one batch request and one cleanup request. A batch starts only when SharksList is
    /// empty, and the next cleanup takes the listed sharks off patrol and turns every fly into a
    /// health fly. Meanwhile, while three or more sharks are listed and none is smart, a percentage
    /// roll may send a random one after the player.
    /// </summary>
    private void patrolSharkSpawnAlg()
    {
        //handle reset after batch
        if (shouldBeCleaned > 0 && !sharkBatchClened)
        {
            foreach(SharkAI patroSharko in SharksList)
            {
                patroSharko.isOnPatrol = false;
            }
            shouldBeCleaned--;
            sharkBatchClened = true;
            setFlyToHealthFlyes();
        }

        //spawn new batch
        if(shouldBeCalled > 0 && SharksList.Count == 0)
        {
            StartCoroutine(SpawnSharkBatch());
            shouldBeCalled--;
            timerTime = 0f;
            sharkBatchClened = false;
        }

        //smart chnace
        //only one smart at a time

        bool smartSharkInGame = true;
     
        // FindAll runs at once, while smartSharkInGame is still true, so it collects the sharks
        // whose SmartShark flag is set.
        List<SharkAI> smartSharks = SharksList.FindAll(delegate (SharkAI shark) { return shark.SmartShark == smartSharkInGame; });

        if (smartSharks.Count == 0)
        {
            smartSharkInGame = false;
        }
        if (SharksList.Count >= 3 && !smartSharkInGame)
        {
            sharkSmartChanceGen();
            // With the chance at 0.3 the float roll must exceed 99.7, about 0.3% per frame. The
            // integer Range(1, 3) passes 1 or 2 to startChasePlayer.
            if (UnityEngine.Random.Range(0f, 100f) > 100 - ChanceToSpawnSmartShark)
            {
                SharkAI huntingSharko = SharksList[UnityEngine.Random.Range(0, SharksList.Count)];
                huntingSharko.startChasePlayer(UnityEngine.Random.Range(1, 3));
            }
        }

        //Batch UI controls
        if (timerTime > FlyToCatchBeforeSpwn || !sharkBatchCalled)
        {
            // The first call gets here through !sharkBatchCalled and queues a request at once.
            // After that, one is queued each time timerTime goes past FlyToCatchBeforeSpwn.
            timerTime = 0f;
            shouldBeCalled++;
            shouldBeCleaned++;
            sharkBatchCalled = true;
        }

        timerTime += Time.deltaTime;
    }

    /// <summary>
    /// Invoked by name from randomSharkSpawnAlg. Places one shark at a spawn point other than the
    /// previous start, aims it at a different point, and gives it a random fly's position and the
    /// player's position. Every fly slot must be filled, since any of them may be picked.
    /// </summary>
    private void SpawnShark()
    {
        if (gmOver)
            return;
        spawning = true;
        // Integer Range(0, 7) yields 0 to 6, so the eighth spawn position is not drawn here. The
        // loop rerolls until the start differs from the previous start.
        int startIndex = UnityEngine.Random.Range(0, 7);
        while (previousSpwanPoint == startIndex)
            startIndex = UnityEngine.Random.Range(0, 7);
        SharkAI nShark = Instantiate(Shark, new Vector3(SpawnPositions[startIndex].transform.position.x, SpawnPositions[startIndex].transform.position.y, 0), Quaternion.identity) as SharkAI;
        nShark.MoveTime = SharkMoveTime;
        nShark.InIntro = IsIntroScene;
        int endIndex = UnityEngine.Random.Range(0, 7);
        nShark.EndPosition = new Vector3(SpawnPositions[endIndex].transform.position.x, SpawnPositions[endIndex].transform.position.y, nShark.transform.position.z);

        // The end is rerolled until it differs from the start, and EndPosition is rewritten each
        // time.
        while (endIndex == startIndex)
        {
            endIndex = UnityEngine.Random.Range(0, 7);
            nShark.EndPosition = new Vector3(SpawnPositions[endIndex].transform.position.x, SpawnPositions[endIndex].transform.position.y, nShark.transform.position.z);
        }

        nShark.FlyPosition = flyInstance[UnityEngine.Random.Range(0, flyInstance.Length)].transform.position;

        EndPosition = nShark.EndPosition;
        nShark.PlayerPosition = playerInstance.transform.position;
        sharkSmartChanceGen();
        if (UnityEngine.Random.Range(0f, 100f) > 100 - ChanceToSpawnSmartShark)
        {
            nShark.SmartShark = true;
        }

        //Check for mega shark
        if(!nShark.SmartShark && UnityEngine.Random.Range(0, 100) > 100 - ChanceOfSpawnMegaShark)
        {
            // Reached only by non-smart sharks whose 0..99 roll beat 100 minus
            // ChanceOfSpawnMegaShark, 3 in 100 with the default 4. A mega shark is 2.4 times wider
            // and taller, with double the collider radius.
            nShark.transform.localScale = new Vector3(nShark.transform.localScale.x * 2.4f, nShark.transform.localScale.y * 2.4f, nShark.transform.localScale.z);
            nShark.GetComponent<CircleCollider2D>().radius = nShark.GetComponent<CircleCollider2D>().radius * 2f;
            nShark.IsMegaShark = true;
        }

        spawning = false;
        previousSpwanPoint = startIndex;
    }

    /// <summary>
    /// Returns the index of the spawn position nearest the Fly field's position. It compares
    /// squared distances to avoid square roots, ties keep the lower index, and SpawnPositions must
    /// have at least one entry.
    /// </summary>
    private int findEndPostion()
    {
        int targetIndex = 0;
        Vector3 targetPosition = Fly.transform.position;
        float minDiatance = (SpawnPositions[0].transform.position - targetPosition).sqrMagnitude;
        for (int i = 1; i < SpawnPositions.Length; i++)
        {   
            float temp = (SpawnPositions[i].transform.position - targetPosition).sqrMagnitude;
            if( temp < minDiatance)
            {
                minDiatance = temp;
                targetIndex = i;
            }
                
        }

        return targetIndex;
    }

    /// <summary>
    /// Adds EnergyIncByFly and caps the result at MaxEnergy: with the defaults, 55 + 7 = 62 becomes
    /// 60.
    /// </summary>
    public void IncreaseEnergy()
    {
        Energy += EnergyIncByFly;
        if(Energy > MaxEnergy)
        {
            Energy = MaxEnergy;
        }
    }

    /// <summary>
    /// Moves one step along lookupTable and stops at the last index, 34, so further calls keep the
    /// last value.
    /// </summary>
    public void IncreaseDifficulty()
    {
        flysCollected++;
        if (flysCollected > (lookupTable.Length - 1))
            flysCollected = lookupTable.Length - 1;
        SharkMoveTime = lookupTable[flysCollected];
    }

    /// <summary>
    /// Fills the table from its end in bands of steps entries. stepD uses integer division: 35 / 8
    /// = 4, so with 0.3 to 0.6 each band adds 0.075. Walking down from 34, cStep grows at 32, 24,
    /// 16, 8 and 0. That gives 0.3 at 33 to 34, 0.375 at 25 to 32, 0.45 at 17 to 24, 0.525 at 9 to
    /// 16, 0.6 at 1 to 8 and 0.675 at 0.
    /// </summary>
    private void fillLookupTable(float min, float max, int steps)
    {
        float stepD = (max - min) / (lookupTable.Length / steps);
        float cStep = 0;
        for(int i = (lookupTable.Length - 1); i >= 0; i--)
        {
            if(i % steps == 0)
            {
                cStep += stepD;
            }
            lookupTable[i] = min + cStep;
        }
    }

    /// <summary>
    /// Sets the smart-shark percentage from the active segment count (maximum minus inactive). The
    /// tests run in rising order and each match overwrites the one before, so the highest threshold
    /// passed wins. With 100 segments, 5 active gives 0, 50 gives 0.5, 75 gives 1.7 and 85 gives
    /// 4.0. A count exactly at the 8% threshold passes neither of the first two tests and keeps the
    /// previous value.
    /// </summary>
    private void sharkSmartChanceGen()
    {
        int nbOfFreeSpaces = netGenerator.MaxNumberOfSegements - netGenerator.NumberOfInactiveSegments;

        if (nbOfFreeSpaces < (int)(netGenerator.MaxNumberOfSegements * 0.08f))
        {
            ChanceToSpawnSmartShark = 0.0f;
        }
        if (nbOfFreeSpaces > (int)(netGenerator.MaxNumberOfSegements * 0.08f))
        {
            ChanceToSpawnSmartShark = 0.3f;
        }

        if (nbOfFreeSpaces > (int)(netGenerator.MaxNumberOfSegements * 0.3f))
        {
            ChanceToSpawnSmartShark = 0.4f;
        }

        if (nbOfFreeSpaces > (int)(netGenerator.MaxNumberOfSegements * 0.4f))
        {
            ChanceToSpawnSmartShark = 0.5f;
        }

        if(nbOfFreeSpaces > (int)(netGenerator.MaxNumberOfSegements * 0.6f))
        {
            ChanceToSpawnSmartShark = 1.3f;
        }

        if (nbOfFreeSpaces > (int)(netGenerator.MaxNumberOfSegements * 0.7f))
        {
            ChanceToSpawnSmartShark = 1.7f;
        }

        if (nbOfFreeSpaces > (int)(netGenerator.MaxNumberOfSegements * 0.8f))
        {
            ChanceToSpawnSmartShark = 4.0f;
        }
    }


    /// <summary>
    /// Sets gmOver so Update stops, then shows the result. A win looks up the leaderboard rank (-1
    /// is shown as --) and calls SharkDeath on every Shark-tagged object that has a SharkAI. A loss
    /// sets GmOver on the player's PlayerControl and shows the net percentage completed.
    /// </summary>
    public void GameOver(bool win)
    {
        gmOver = true;
        gameOverText.gameObject.SetActive(true);
        if (win)
        {
            int currRank = LeaderBoardManager.instance.GetCurrentRank(highScore);
            
            string currRankTxt = currRank.ToString();
            if(currRank == -1)
            {
                currRankTxt = "--";
            }
            gameOverText.text = END_GAME_WIN + "\n\nCongratulations!" +  "\n\nWorld rank: " +currRankTxt;
            GameObject[] sharkfins = GameObject.FindGameObjectsWithTag("Shark");

            foreach(GameObject sharko in sharkfins)
            {
                SharkAI sharkScript = sharko.GetComponent<SharkAI>();
                if (sharkScript)
                {
                    sharkScript.SharkDeath();
                }
            }
        }
        else
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                PlayerControl playeScript = player.GetComponent<PlayerControl>();
                if (playeScript != null)
                {
                    playeScript.GmOver = true;
                }
            }
            gameOverText.text = END_GAME_LOSE + "\n\n" + precentage.ToString("0%") + " net completed";
        }

        // Invoke finds the method by its name string, so renaming clenupScene means changing this
        // string too.
        Invoke("clenupScene", 7f);
    }

    /// <summary>
    /// Destroys the player, the first Fly-tagged object found and every Shark-tagged object, then
    /// loads scene 0.
    /// </summary>
    private void clenupScene()
    {
        Destroy(GameObject.FindGameObjectWithTag("Player"));
        Destroy(GameObject.FindGameObjectWithTag("Fly"));
        GameObject[] sharkfins = GameObject.FindGameObjectsWithTag("Shark");

        foreach(GameObject sharko in sharkfins)
        {
            Destroy(sharko);
        }

        Application.LoadLevel(0);
    }

    /// <summary>
    /// Spawns up to four patrol sharks, waiting 0, 1 or 2 whole seconds between them (integer
    /// Range(0, 3)). gmOver is checked after each wait so none appear after the round ends. The
    /// first may be mega only above 0.5 progress. The next two need over 0.25 and 0.3 progress and
    /// may be mega only if the previous spawn was, because its result is passed on. The vertical
    /// shark above 0.6 may always be mega.
    /// </summary>
    private IEnumerator SpawnSharkBatch()
    {
        bool haveMegaShark = false;
        if (!gmOver)
        {
            haveMegaShark = spawn(0.5f, (precentage > 0.5f), true);
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 3));

        if (!gmOver && precentage > 0.25f)
        {
            haveMegaShark = spawn(3.9f, haveMegaShark, true);
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 3));

        if (!gmOver && precentage > 0.3f)
        {
            haveMegaShark = spawn(-2.7f, haveMegaShark, true);
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 3));

        if (!gmOver && precentage > 0.6f)
        {
            spawn(0f, true, false);
        }
    }

    /// <summary>
    /// Creates one patrol shark that crosses the screen. Horizontal lanes run from
    /// SpawnPositions[0] to [2], shifted up or down by Offset; vertical lanes run from [1] to [3],
    /// shifted sideways. Move time is a random float from SharkMoveTime to 0.4 above it. Returns
    /// true only if this shark became mega, which needs the caller's permission and the same
    /// 3-in-100 roll.
    /// </summary>
    private bool spawn(float Offset, bool canMegaSharkBeSpwned, bool horizontal)
    {
        Vector2 startPos;
        Vector2 endPos;

        if (horizontal)
        {
            startPos = new Vector2(SpawnPositions[0].transform.position.x, SpawnPositions[0].transform.position.y + Offset);
            endPos = new Vector2(SpawnPositions[2].transform.position.x, SpawnPositions[2].transform.position.y + Offset);
        }
        else
        {
            startPos = new Vector2(SpawnPositions[1].transform.position.x + Offset, SpawnPositions[1].transform.position.y);
            endPos = new Vector2(SpawnPositions[3].transform.position.x + Offset, SpawnPositions[3].transform.position.y);

        }

        SharkAI nShark = Instantiate(Shark, new Vector3(startPos.x, startPos.y, 0), Quaternion.identity) as SharkAI;
        nShark.isOnPatrol = true;
        nShark.MoveTime = UnityEngine.Random.Range(SharkMoveTime, SharkMoveTime + 0.4f);
        nShark.EndPosition = new Vector3(endPos.x, endPos.y, nShark.transform.position.z);
        nShark.PlayerPosition = playerInstance.transform.position;
        nShark.InIntro = IsIntroScene;

        if (UnityEngine.Random.Range(0, 100) > 100f - ChanceOfSpawnMegaShark && canMegaSharkBeSpwned)
        {
            nShark.transform.localScale = new Vector3(nShark.transform.localScale.x * 2.4f, nShark.transform.localScale.y * 2.4f, nShark.transform.localScale.z);
            nShark.IsMegaShark = true;
            return true;
        }
        return false;
    }


    /// <summary>
    /// Called by Invoke after TIME_BETWEEN_INTRO. Moves to the next tip and unlocks the state
    /// machine so the next tip schedules its own switch.
    /// </summary>
    private void switchIntroTip()
    {
        currentIntroTip++;
        lockIntroSM = false;
    }

    /// <summary>
    /// Runs the current tip every frame. Only on a tip's first frame, while lockIntroSM is false,
    /// does it schedule switchIntroTip, so each tip lasts seven seconds. The default case keeps
    /// doing this after the last tip, with endIntro only hiding the text.
    /// </summary>
    private void introStateMachine()
    {
        switch (currentIntroTip)
        {
            //move
            case 0: basicMovementTip();
                if (!lockIntroSM)
                {
                    // On the first movement frame the player is stopped and moved back to the
                    // start point.
                    playerInstance.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                    playerInstance.transform.position = PlayerStartPos.transform.position;
                    Invoke("switchIntroTip", TIME_BETWEEN_INTRO);
                }
                break;
            //loop
            case 1: loopAroundTip();
                if (!lockIntroSM)
                {
                    Invoke("switchIntroTip", TIME_BETWEEN_INTRO);
                }
                break;
            case 2: energyTip();
                if (!lockIntroSM)
                {
                    Invoke("switchIntroTip", TIME_BETWEEN_INTRO);
                }
                break;
            //energy for fly
            case 3: flyTip();
                if (!lockIntroSM)
                {
                    Invoke("switchIntroTip", TIME_BETWEEN_INTRO);
                }
                break;
            //end tip
            default: endIntro();
                if (!lockIntroSM)
                {
                    Invoke("switchIntroTip", TIME_BETWEEN_INTRO);
                }
                break;
        }
        lockIntroSM = true;
    }

    /// <summary>
    /// Hides every pointer and shows the fly-catching text. pointerPos shifts by (2, 2.95) on each
    /// call, but only its value on the call that creates fly 0 places that fly. The fly stays still
    /// until it has been touched, and then random movement is turned back on.
    /// </summary>
    private void basicMovementTip()
    {
        pointer.SetActive(false);
        enePoint.SetActive(false);
        lpointer.SetActive(false);
        rpointer.SetActive(false);
        upointer.SetActive(false);
        dpointer.SetActive(false);

        pointerPos = new Vector3(pointerPos.x + 2.0f, pointerPos.y + 2.95f, pointerPos.z);
        if (flyInstance[0] == null)
        {
            instanceFly(0);
            flyInstance[0].setDisableRandomMove(true);
            flyInstance[0].setPosition(pointerPos);

        }
        else if (flyInstance[0].FlyTouchedSinceLast_DisableRandomMove)
        {
            flyInstance[0].setDisableRandomMove(false);
        }

        gameOverText.text = "C A T C H  A  F L Y!";
        gameOverText.gameObject.SetActive(true);
    }

    private void energyTip()
    {
        gameOverText.text = "S H A R K  A T A C K!";
        gameOverText.gameObject.SetActive(true);

    }

    /// <summary>
    /// Makes fly 0 a health fly and fly 1 a normal fly; either slot may be empty, hence the null
    /// checks.
    /// </summary>
    private void flyTip()
    {
        if (flyInstance[0] != null)
        {
            flyInstance[0].setHealthFly();

        }
        if (flyInstance[1] != null)
        {
            flyInstance[1].setNormalFly();
        }

        gameOverText.text = "G R E E N   F L Y  =  E N E R G Y!";
        gameOverText.gameObject.SetActive(true);

    }

    /// <summary>
    /// Works like basicMovementTip for fly 1: upointerPos rises by 0.85 per call, and the fly is
    /// placed at its value when created and held still until touched.
    /// </summary>
    private void loopAroundTip()
    {
        upointerPos = new Vector3(upointerPos.x, upointerPos.y + 0.85f, upointerPos.z);
        if (flyInstance[1] == null)
        {
            instanceFly(1);
            flyInstance[1].setDisableRandomMove(true);
            flyInstance[1].setPosition(upointerPos);
        }
        else if (flyInstance[1].FlyTouchedSinceLast_DisableRandomMove)
        {
            flyInstance[1].setDisableRandomMove(false);
        }

        gameOverText.text = "T R Y  L O O P  A R O U N D  A  S C R E E N!";
        gameOverText.gameObject.SetActive(true);
    }

    private void endIntro()
    {
        gameOverText.gameObject.SetActive(false);
    }


    /// <summary>
    /// On about 29% of calls (an integer roll of 71 to 99 out of 0..99), moves the object to a
    /// random height between 97% and 101% of the original y. It keeps the current x and the
    /// original z; for y = 10 the range is 9.7 to 10.1.
    /// </summary>
    private void RadnomMove(GameObject gameObj, Vector3 originalPos)
    {
        float origY = originalPos.y;

        if (UnityEngine.Random.Range(0, 100) > 70)
        {
            float downLimit = origY * 0.97f;
            float upLimit = origY * 1.01f;

            float posX = gameObj.transform.position.x;
            float newY = UnityEngine.Random.Range(downLimit, upLimit);

            gameObj.transform.position = new Vector3(posX, newY, originalPos.z);
        }
    }

    /// <summary>
    /// Loads scene 2, only from the tutorial; loadLock stops a second load starting while the call
    /// is in progress.
    /// </summary>
    public void skipTutorial()
    {
        if (!loadLock && IsIntroScene)
        {
            loadLock = true;
            Application.LoadLevel(2);
            loadLock = false;
        }
    }

    /// <summary>
    /// Opens the pause menu on Escape, but not if it is already open or not yet set up.
    /// </summary>
    private void handleUIstuff()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !pauseMeni.IsPause && pauseMeni.isMeniSetupOK())
        {
            pauseMeni.IsPause = true;
        }
    }

    /// <summary>
    /// All the work comes before the yield, so it finishes inside StartCoroutine, before
    /// GameOver(true) runs. The elapsed time goes to the leaderboard with the PlayerUntouched flag
    /// and to the local score table, which is then saved.
    /// </summary>
    IEnumerator saveHighScore()
    {
        LeaderBoardManager.instance.ReportScore(highScore, PlayerUntouched, false);
        ScoreManager.instance.AddScoreToTable(highScore);
        ScoreManager.instance.SaveScoreData();
        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// Sets startSpawning after 14 s in the tutorial or 9 s otherwise, which switches Update from
    /// fly spawning to shark batches.
    /// </summary>
    IEnumerator sharkSpawnDelay()
    {
        if (IsIntroScene)
        {
            yield return new WaitForSeconds(14f);
        }
        else
        {
            yield return new WaitForSeconds(9f);
        }
        
        startSpawning = true;
    }

    /// <summary>
    /// After the delay, fills every fly slot, but only if fewer flies than slots have been counted.
    /// instanceFly raises the count, so later copies of this coroutine do nothing.
    /// </summary>
    IEnumerator flySpawnWithDelay()
    {
        if (IsIntroScene)
        {
            yield return new WaitForSeconds(6993f);
        }
        else
        {
            yield return new WaitForSeconds(1.5f);
        }

        if (nbOfSpawnedFlyes < flyInstance.Length)
        {
            for (int i = 0; i < flyInstance.Length; i++)
                instanceFly(i);
        }
    }

    /// <summary>
    /// Runs after each batch cleanup; empty slots are skipped.
    /// </summary>
    private void setFlyToHealthFlyes()
    {
        for (int i = 0; i < flyInstance.Length; i++)
        {
            if (flyInstance[i] != null)
            {
                flyInstance[i].setHealthFly();
            }
        }
    }

    /// <summary>
    /// Overwrites slot i with a new fly kept between the two FlyPilars corners, and counts it.
    /// </summary>
    private void instanceFly(int i)
    {
        flyInstance[i] = Instantiate(Fly);
        flyInstance[i].UpLeftCorner = FlyPilars[0];
        flyInstance[i].DownRightCorner = FlyPilars[1];
        nbOfSpawnedFlyes++;
    }

    /// <summary>
    /// Empties slot i and lowers the count so flySpawnWithDelay can fill slots again; an already
    /// empty slot is left alone.
    /// </summary>
    private void destroyFly(int i)
    {
        if (flyInstance[i] != null)
        {
            Destroy(flyInstance[i]);
            System.GC.Collect();
            flyInstance[i] = null;
            nbOfSpawnedFlyes--;
        }
    }
}
