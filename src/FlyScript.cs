/*
 * Drives one collectible fly that jitters around a summon point. When the player touches it, the
 * fly raises energy or difficulty through SharkSapwner, may turn the net on, re-rolls whether it
 * is a health fly, and gets a new summon point.
 */
using UnityEngine;

public class FlyScript : MonoBehaviour
{
    public GameObject UpLeftCorner;
    public GameObject DownRightCorner;
    public float XSummon = 0;
    public float YSummon = 0;
    public bool isHealthFly;
    private bool DisableRandomMove;
    public float MinX = 0;
    public float MaxX = 0;
    public float MinY = 0;
    public float MaxY = 0;
    public float Y = 0;
    public float X = 0;
    public bool FlyTouchedSinceLast_DisableRandomMove = false; // Jest potzrebna pojedyńczo dla każdej muchy, aby tylko ta która się nie poruszała dostała punkty a nie wszystkie jednocześnie
    public float RespawnDelay = 1f;

    /// <summary>
    /// While true, Update skips the jitter, so the fly stays still until a summon point is set.
    /// </summary>
    private bool respawning = true;
    private bool firstRun = true;
    private SharkSapwner sharkSpawner;
    private NetLayouter netController;
    private Color defaultColor;
    /// <summary>
    /// Alternates between 0 and 1 on each health-fly catch. Every second health catch also raises
    /// difficulty.
    /// </summary>
    private int flip;

    private ParticleSystem energyBarPS;
    private GameObject playerStartPos;

    void Awake()
    {
        sharkSpawner = Camera.main.GetComponent<SharkSapwner>();
        netController = Camera.main.GetComponent<NetLayouter>();
    }


    public void setHealthFly()
    {
        isHealthFly = true;
        GetComponent<SpriteRenderer>().color = Color.green;
    }

    public void setNormalFly()
    {
        isHealthFly = false;
        GetComponent<SpriteRenderer>().color = defaultColor;
    }

    // używane do testów pozycji much
    public void setPosition(Vector3 position)
    {
        this.transform.position = position;
    }


    void Start()
    {
        isHealthFly = false;
        defaultColor = this.GetComponent<SpriteRenderer>().color;


        // StartPoint is looked up first, so a missing EnergyBarParticle only leaves energyBarPS
        // unset. energyBarPS is checked before use.
        try
        {
            playerStartPos = GameObject.Find("StartPoint");
            energyBarPS = GameObject.Find("EnergyBarParticle").GetComponent<ParticleSystem>();
        }
        catch { }


        // On the first Start the fly is summoned 2.5 units above StartPoint, and after that
        // RandomPosition is used.
        if (playerStartPos != null && !firstRun)
        {
            RandomPosition();
        }
        else
        {
            XSummon = this.transform.localToWorldMatrix.MultiplyVector(playerStartPos.transform.position).x;
            YSummon = this.transform.localToWorldMatrix.MultiplyVector(playerStartPos.transform.position).y + 2.5f;
            firstRun = false;
            RadnomMove();
            respawning = false;
        }

        flip = 0;
    }

    void Update()
    {
        if (!respawning && !DisableRandomMove) { RadnomMove(); }
    }

    private void spawnNormalOrHealth(int chanceToSpawnHealth)
    {
        if (Random.Range(0, 100) < chanceToSpawnHealth)
        {
            setHealthFly();
        }
        else
        {
            setNormalFly();
        }
    }

    private void RandomPosition()
    {
        // Picks a point in the rectangle spanned by the two corner objects. Random.Range returns a
        // value between its bounds whatever their order.
        XSummon = Random.Range(UpLeftCorner.transform.position.x, DownRightCorner.transform.position.x);
        YSummon = Random.Range(UpLeftCorner.transform.position.y, DownRightCorner.transform.position.y);
        respawning = false;
    }

    private void RadnomMove()
    {
        // Random.Range with ints returns 0 to 99, so 71 to 99 pass, a 29% chance per frame to
        // jump.
        if (UnityEngine.Random.Range(0, 100) > 70)
        {
            // The spread is ±2% of the summon coordinates, so it grows with distance from the
            // origin. XSummon 5 gives 4.9 to 5.1, and XSummon 0 gives no horizontal motion.
            MinX = XSummon * 0.98f;
            MaxX = XSummon * 1.02f;
            MinY = YSummon * 0.98f;
            MaxY = YSummon * 1.02f;

            X = UnityEngine.Random.Range(MinX, MaxX);
            Y = UnityEngine.Random.Range(MinY, MaxY);

            this.transform.position = new Vector3(
                X,
                Y,
                this.transform.position.z
            );
        }
    }

    //Wyłącza losowy ruch muchy
    public void setDisableRandomMove(bool disableRandomMove)
    {
        // Freezing the fly clears the touched flag, so only a catch made while frozen sets it
        // again.
        if (disableRandomMove == true)
        {
            FlyTouchedSinceLast_DisableRandomMove = false;
        }

        this.DisableRandomMove = disableRandomMove;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            if (isHealthFly)
            {
                // On a health fly the first catch adds energy only. The next catch adds energy and
                // also difficulty, because flip is 1 by then.
                sharkSpawner.IncreaseEnergy();
                if (flip == 1)
                {
                    sharkSpawner.IncreaseDifficulty();
                }
                flip = 1 - flip;

                if (energyBarPS)
                {
                    energyBarPS.Play();
                }
            }
            else
            {
                sharkSpawner.IncreaseDifficulty();
                //second one necessary to make it invisible after fly - catches
                netController.ActivateNetSegment();
                netController.ActivateNetSegment();
            }
            respawning = true;
            // Random.Range(0, 100) is below 5 for 5 of its 100 values, so the respawned fly has a
            // 5% chance of being a health fly.
            spawnNormalOrHealth(5);
            RandomPosition();


            // Only a fly that is frozen when it is caught gets the flag, so other flies are not
            // counted.
            if (DisableRandomMove)
            {
                FlyTouchedSinceLast_DisableRandomMove = true;
            }
        }


    }
}
