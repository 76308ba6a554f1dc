/*
 * Moves one shark sprite across the scene and plays its sounds. Awake registers the shark with the
 * SharkSapwner on the main camera. Each frame, Update picks one target: the fly position, the
 * player while chasing, or EndPosition, where the shark is removed and destroyed or, when
 * patrolling, turns around. Outside code starts chases, attack animations, sounds and death
 * through the public methods. Each sound call rolls against the stored custom ratio to choose
 * between the inspector clips and recorded files played through JavaSfxRecorderWrapper.
 */
using UnityEngine;

public class SharkAI : MonoBehaviour
{
    public Vector3 EndPosition;
    public Vector3 FlyPosition;
    public Vector3 PlayerPosition;

    public SharkSapwner SharkSpawner;

    public bool SmartShark = false;
    public bool IsMegaShark = false;

    public bool DoWeGoToFly = false;

    private Rigidbody2D rb2D;
    private float sqrRemainingDistance;
    /// <summary>
    /// Speed in units per second for MoveTowards; a MoveTime of 0.1 gives 10 units per second.
    /// </summary>
    private float inverseMoveTime;

    public float MaxSpeed = 5f;
    public float MinSpeed = 1f;
    public float RoatationAngle;
    public float MoveTime = 0.1f;

    public bool isOnPatrol = false;
    bool reachedFly = false;
    bool reachedPlayer = false;

    public int HaveChasedPlayerNbTimes;
    /// <summary>
    /// Holds the other end of the patrol route and is swapped with EndPosition each time a
    /// patrolling shark arrives.
    /// </summary>
    public Vector3 startPosition;

    public bool InIntro;

    #region sfx variables

    public AudioSource SharkSfxAudioSource;
    public AudioClip SharkSfxAttack;
    public AudioClip SharkSfxGrowl_1;
    public AudioClip SharkSfxGrowl_2;

    float volume = 0.7f;
    /// <summary>
    /// Threshold for choosing built-in clips over recorded sounds, loaded from IniFileManager in
    /// Start.
    /// </summary>
    float customDefault = 1.0f;

    #endregion

    #region sfx attack bloc variables

    bool isDead = false;

    private Animator animator;
    private Color defaultColor;
    /// <summary>
    /// Toggles between 0 and 1 to drive the red blink while chasing.
    /// </summary>
    private int flipColor;

    private float currentTime;
    private float previousTime;

    private float animCurrentTime;
    private float animPreviousTime;

    JavaSfxRecorderWrapper sharkAttackSfx;
    JavaSfxRecorderWrapper sharkGrowlSfx;

    #endregion

    #region Init

    void Awake()
    {
        this.SharkSpawner = Camera.main.GetComponent<SharkSapwner>();
        // Registering in Awake puts the shark on the spawner's list before any Start runs; Update
        // removes it again when the shark leaves.
        this.SharkSpawner.SharksList.Add(this);
    }

    // Use this for initialization
    void Start()
    {
        this.rb2D = this.GetComponent<Rigidbody2D>();
        this.startPosition = this.gameObject.transform.position;
        this.inverseMoveTime = 1f / this.MoveTime;
        this.reachedFly = false;
        this.reachedPlayer = false;
        this.HaveChasedPlayerNbTimes = 0;
        this.isDead = false;

        // attack animation
        this.animator = this.GetComponent<Animator>();
        this.defaultColor = this.GetComponent<SpriteRenderer>().color;
        this.flipColor = 0;

        this.currentTime = 0.0f;
        this.previousTime = 0.0f;

        this.animCurrentTime = 0.0f;
        this.animPreviousTime = 0.0f;

        this.volume = IniFileManager.instance.getSfxVolume();
        this.customDefault = IniFileManager.instance.getCustomSfxRatio();

        sharkAttackSfx = new JavaSfxRecorderWrapper("sharkSFX_attack.3gp");
        sharkGrowlSfx = new JavaSfxRecorderWrapper("sharkSFX_grawl.3gp");
        // Both recorded sounds are prepared and given the stored volume once, so later sound calls
        // only need stopSfx and playSfx.
        sharkAttackSfx.perepareForPlay();
        sharkGrowlSfx.perepareForPlay();
        sharkAttackSfx.setVolume(volume);
        sharkGrowlSfx.setVolume(volume);
    }

    #endregion

    #region Update
    // Update is called once per frame
    void Update()
    {
        if (this.isDead)
        {
            return;
        }

        // Heading to the fly takes priority, but it is skipped on patrol and once the fly is
        // reached; after that the chase or end branch runs.
        if (this.DoWeGoToFly && !this.reachedFly && !isOnPatrol)
        {
            this.reachedFly = this.SmoothMovement(this.FlyPosition);
            GetComponent<SpriteRenderer>().color = defaultColor;
        }
        else if (!this.reachedPlayer && this.SmartShark == true && !InIntro)
        {
            // The chase lasts until the player is reached, the chase is ended, or the intro is
            // running; with no object tagged Player, the shark heads for the stored
            // PlayerPosition.
            this.sharkBlink();
            GameObject target = GameObject.FindGameObjectWithTag("Player");
            if (target != null)
            {
                this.reachedPlayer = this.SmoothMovement(target.transform.position);
            }
            else
            {
                this.reachedPlayer = this.SmoothMovement(this.PlayerPosition);
            }
        }
        else
        {
            // Once the player has been reached, reachedPlayer stays true, so a chasing shark
            // carries on to EndPosition from here.
            bool arrived = this.SmoothMovement(this.EndPosition);
            GetComponent<SpriteRenderer>().color = defaultColor;

            if (arrived)
            {
                if (!isOnPatrol)
                {
                    // A non-patrolling shark leaves the game on arrival, lowering the spawner's
                    // count before it is destroyed.
                    this.SharkSpawner.SharkNumber--;
                    this.SharkSpawner.SharksList.Remove(this);
                    Destroy(this.gameObject);
                }
                else
                {
                    switchEndAndStartPos();
                }
            }
        }

        this.animCurrentTime = Time.timeSinceLevelLoad;
        // Returns the animator from attack state 1 to 0 about half a second after SharkAttackAnim;
        // a dead shark returns early above, so its state stays at 1.
        if (this.animCurrentTime - this.animPreviousTime > 0.5f)
        {
            if (this.animator.GetInteger("AnimState") == 1)
            {
                this.animator.SetInteger("AnimState", 0);
            }
            this.animPreviousTime = this.animCurrentTime;
        }
    }

    #endregion

    #region Intra Behaviour

    bool SmoothMovement(Vector3 end)
    {
        Vector2 p1 = new Vector2(this.transform.position.x, this.transform.position.y);
        Vector2 p2 = new Vector2(end.x, end.y);
        this.sqrRemainingDistance = (p1 - p2).sqrMagnitude;
        // The arrival radius is rolled again each frame as a squared distance of 0.2 to 0.8,
        // roughly 0.45 to 0.89 units, so stopping points vary slightly.
        float factor = Random.Range(0.2f, 0.8f);

        if (this.sqrRemainingDistance > factor)
        {
            // Steps at most inverseMoveTime times deltaTime toward the target; at 60 frames per
            // second and 10 units per second, that is about 0.17 units per frame.
            Vector3 newPosition = Vector3.MoveTowards(rb2D.position, end, this.inverseMoveTime * Time.deltaTime);
            this.doRotation();
            rb2D.MovePosition(newPosition);
            return false;
        }

        return true;
    }

    private void doRotation()
    {
        Quaternion rotation = Quaternion.identity;

        // Mathf.Sign returns 1 for zero, so a shark with no x velocity also faces the 180-degree
        // side.
        if (Mathf.Sign(this.GetComponent<Rigidbody2D>().velocity.x) > 0)
        {
            rotation.eulerAngles = new Vector3(0, 180f, 0);
        }
        else
        {
            rotation.eulerAngles = new Vector3(0, 0, 0);
        }

        this.transform.rotation = rotation;
    } 

    public void startChasePlayer(float chaseForTime)
    {
        this.HaveChasedPlayerNbTimes++;
        this.SmartShark = true;
        // A time of zero or less starts a chase with no scheduled end, so only endChasePlayer or
        // reaching the player stops it.
        if (chaseForTime > 0.0)
        {
            this.Invoke("endChasePlayer", chaseForTime);
        }
    }

    public void endChasePlayer()
    {
        this.SmartShark = false;
    }

    private void switchEndAndStartPos()
    {
        Vector3 temp = this.startPosition;
        this.startPosition = this.EndPosition;
        this.EndPosition = temp;
    }

    #endregion

    #region Sfx Bloc

    private void PlaySfx(params AudioClip[] aC)
    {
        if (aC.Length < 1)
        {
            return;
        }
        // The integer Random.Range excludes the upper bound, so the index is always valid; the
        // pitch varies by up to 10 percent either way.
        int clipToPlay = Random.Range(0, aC.Length);
        float randomPitch = Random.Range(0.9f, 1.1f);
        // A new sound is dropped while the source is still playing, so clips on this source never
        // cut each other off.
        if (!this.SharkSfxAudioSource.isPlaying)
        {
            this.SharkSfxAudioSource.pitch = randomPitch;
            this.SharkSfxAudioSource.clip = aC[clipToPlay];
            this.SharkSfxAudioSource.volume = this.volume;
            this.SharkSfxAudioSource.Play();
        }
    }

    private void sharkBlink()
    {
        this.currentTime = Time.timeSinceLevelLoad;
        // Flips the colour every 0.2 seconds of level time, so a chasing shark blinks red.
        if (this.currentTime - this.previousTime > 0.2f)
        {
            this.flipColor = 1 - this.flipColor;
            this.previousTime = this.currentTime;
        }
        if (this.flipColor == 1)
        {
            GetComponent<SpriteRenderer>().color = Color.red;
        }
        else
        {
            GetComponent<SpriteRenderer>().color = defaultColor;
        }
    }

    public void PlayGrowl()
    {
        try
        {
            // Stops the attack recording first so the growl and attack recordings do not overlap.
            sharkAttackSfx.stopSfx();

            // With customDefault at 0.3, about 30 percent of calls use the inspector clips and the
            // rest play the recording; 0 gives only recordings.
            if (Random.Range(0.0f, 1.0f) < customDefault)
            {
                // Both growl clips must be assigned, or this branch plays nothing.
                if (this.SharkSfxGrowl_1 && this.SharkSfxGrowl_2)
                {
                    PlaySfx(this.SharkSfxGrowl_1, this.SharkSfxGrowl_2);
                }
            }
            else
            {
                sharkGrowlSfx.playSfx();
            }
        }
        catch (UnityException e)
        {
            Debug.LogErrorFormat("S H A R K   C O N T R O L {0}", e.Message);
        }
    }

    public void PlayHitMove()
    {
        try
        {
            sharkGrowlSfx.stopSfx();

            if (Random.Range(0.0f, 1.0f) < customDefault)
            {
                if (this.SharkSfxAttack)
                {
                    PlaySfx(this.SharkSfxAttack);
                }
            }
            else
            {
                sharkAttackSfx.playSfx();
            }
        }
        catch (UnityException e)
        {
            Debug.LogErrorFormat("S H A R K   C O N T R O L {0}", e.Message);
        }
    }

    public void SharkAttackAnim()
    {
        this.animator.SetInteger("AnimState", 1);
        // Resets the timer so Update returns the state to 0 half a second from now.
        this.animPreviousTime = Time.timeSinceLevelLoad;
    }

    public void SharkDeath()
    {
        this.isDead = true;
        this.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        Quaternion rotation = Quaternion.identity;
        // Rolls the sprite 180 degrees to show it upside down, and isDead then stops all movement
        // and animation resets in Update.
        rotation.eulerAngles = new Vector3(rotation.eulerAngles.x, rotation.eulerAngles.y, 180f);
        this.transform.rotation = rotation;
        this.animator.SetInteger("AnimState", 1);
    }
    #endregion  
}
