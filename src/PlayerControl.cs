/*
 * Drives a touch-controlled character that clings to net segments and leaps toward the touched
 * point. Each frame, Update first stops on game over, on pause or when Energy (held with
 * AntiStuckTime and PlayerUntouched on the main camera's SharkSapwner) reaches zero. It then
 * decides whether the character is on a net, and calls FixedUpd for gravity, drag, jumps and speed
 * caps, then computePlayerOrientation and setAnimations. RopeSegment triggers send OnEnterRope and
 * OnExitRope, which parent the character to a segment and unparent it. Trigger callbacks wrap the
 * character between paired edge markers, apply shark hits with energy loss and brief immunity, and
 * count flies.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerControl : MonoBehaviour {
	/// <summary>
	/// Set by Update when a touch arrives while on a net, and consumed once by FixedUpd.
	/// </summary>
	private bool Jump;
	public GameObject StartPoint;
	public bool OnNet;
	public Vector3 MousePosWorld;
	public float BodyVelX;
	public float BodyVelY;
	public Vector3 CharWorldCoordiantes;
	public float XDir;
	public float YDir;
	public bool InIntro;
	
	
	public AudioSource PlayerSfxAudioSource;
	public AudioClip PlayerSfxNetSound;
	public AudioClip PlayerSfxFlySound;
	public AudioClip PlayerSfxHitSound;
	/// <summary>
	/// Shared game state: Energy, AntiStuckTime and PlayerUntouched are read and written here.
	/// </summary>
	private SharkSapwner sharkSpawn;
	public bool EnterdRope;
	public float MaxSpeed = 3f;
	public float MaxGravitySpeed = 3f;
	private float inverseMoveTime;
	public float Drag = 0.8f;
	public float JumpEnergyCost = 0.5f;
	public float MoveTime = 0.01f;
	public float OnNetRelaxation =0.4f;
	private Animator animator;
	private Collider2D col2D;
	private bool isImmune;
	public bool GmOver;
	/// <summary>
	/// Seconds since the last rope attach; OnEnterRope refuses a new attach until this exceeds
	/// OnNetRelaxation.
	/// </summary>
	private float onTheNetTimer;
	/// <summary>
	/// Latch so that one edge crossing causes one wrap; it is cleared on leaving the destination
	/// marker or on respawn.
	/// </summary>
	private bool enterEndOfScene;
	private float leftMarkerX;
	private float rightMarkerX;
	private float upMarkerY;
	private float downMarkerY;
	private Vector3 dlMarker;
	private Vector3 drMarker;
	private Vector3 ulMarker;
	private Vector3 urMarker;
	/// <summary>
	/// Index into targetMarkerList of the marker the last wrap moved the character to; the indices
	/// set in OnTriggerEnter2D depend on the order of the Add calls in Start.
	/// </summary>
	private int targetMarker;
	private List<string> targetMarkerList = new List<string>(); 
	/// <summary>
	/// postJump is armed by a jump, and canPostJump by a touch in the air; together they allow one
	/// weaker follow-up jump.
	/// </summary>
	private bool postJump;
	private bool canPostJump;
	public int CollectedFlyes;
	private int lastCollectedFlyes;
	/// <summary>
	/// While true, setAnimations leaves the animator alone so the hit state 3 stays visible.
	/// </summary>
	private bool stopAnims;
	private Color defaultColor;
	private ParticleSystem pS;
	private float volume = 0.7f;
	/// <summary>
	/// Chance of playing an AudioClip rather than the JavaSfxRecorderWrapper sound.
	/// </summary>
	private float customDefault=1f;
	
	private JavaSfxRecorderWrapper spiderMoveSfx;
	private JavaSfxRecorderWrapper spiderHitSfx;
	
	// Use this for initialization
	void Start () {
		sharkSpawn =  Camera.main.GetComponent<SharkSapwner>();
		inverseMoveTime = 1 / MoveTime;
		if (StartPoint !=null)
			transform.position = StartPoint.transform.position;
		
		animator = GetComponent<Animator>();
		col2D = GetComponent<Collider2D>();
		
		GmOver = false;
		// Every marker must exist by this exact name, since GameObject.Find returns null and the
		// .transform access would throw.
		leftMarkerX = GameObject.Find("LeftMarker").transform.position.x;
		rightMarkerX = GameObject.Find("RightMarker").transform.position.x;
		upMarkerY = GameObject.Find("UpMarker").transform.position.y;
		downMarkerY = GameObject.Find("DownMarker").transform.position.y;
		dlMarker = GameObject.Find("DLMarker").transform.position;
		drMarker = GameObject.Find("DRMarker").transform.position;
		ulMarker = GameObject.Find("ULMarker").transform.position;
		urMarker = GameObject.Find("URMarker").transform.position;
		// The order fixes the indices: LeftMarker 0, RightMarker 1, UpMarker 2, DownMarker 3,
		// DLMarker 4, DRMarker 5, ULMarker 6, URMarker 7.
		targetMarkerList.Add("LeftMarker");
		targetMarkerList.Add("RightMarker");
		targetMarkerList.Add("UpMarker");
		targetMarkerList.Add("DownMarker");
		targetMarkerList.Add("DLMarker");
		targetMarkerList.Add("DRMarker");
		targetMarkerList.Add("ULMarker");
		targetMarkerList.Add("URMarker");
		CollectedFlyes =0;
		lastCollectedFlyes=0;
		defaultColor = GetComponent<SpriteRenderer>().color;
		volume = IniFileManager.instance.getSfxVolume();
		customDefault = IniFileManager.instance.getCustomSfxRatio();
		
		pS= GetComponentInChildren<ParticleSystem>();
		
		sharkSpawn.PlayerUntouched = true;
		
		
		spiderMoveSfx = new JavaSfxRecorderWrapper("spiderSFX_move.3gp");
		spiderHitSfx = new JavaSfxRecorderWrapper("spiderSFX_hit.3gp");
		
		spiderMoveSfx.perepareForPlay();
		spiderHitSfx.perepareForPlay();
		spiderMoveSfx.setVolume(volume);
		spiderHitSfx.setVolume(volume);
	}
	
	// Update is called once per frame
	void Update () {
		// After game over the body is held still every frame, and nothing else runs.
		if(GmOver)
		{
			GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
			OnNet = false;
			return;
		}
		if(Time.timeScale==0)
		{
			return;
		}
		onTheNetTimer += Time.deltaTime;
		// Negative energy left by a hit is clamped so that the equality test below catches it.
		if(sharkSpawn.Energy<=0)
		{
			sharkSpawn.Energy = 0;
		}
		if(sharkSpawn.Energy==0)
		{
			GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
			animator.SetInteger("AnimState", 2);
			GmOver = true;
			OnNet=false;
			return;
		}
		// On a net means the collider touches any of the four net layers (their bits are OR-ed
		// into one mask) or the character is parented to a rope segment.
		OnNet = Physics2D.IsTouchingLayers(col2D, (1<< LayerMask.NameToLayer("NetLayerH")) | (1<< LayerMask.NameToLayer("NetLayerV")) | (1<< LayerMask.NameToLayer("NetLayer45")) | (1<< LayerMask.NameToLayer("NetLayer135")) )
			|| (transform.parent != null);
		// Resting on a net resets the fly count and the anti-stuck counter, so only time spent off
		// the net builds toward a respawn.
		if(OnNet)
		{
			CollectedFlyes =0;
			sharkSpawn.AntiStuckTime = 0;
		}
		// Once AntiStuckTime passes 6, the character is stopped and sent back to StartPoint, and
		// the wrap latch is cleared.
		if(sharkSpawn.AntiStuckTime>6)
		{
			GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
			transform.position = StartPoint.transform.position;
			sharkSpawn.AntiStuckTime =0;
			enterEndOfScene=false;
		}
		
		// A touch while on a net detaches the character from its rope and flattens z to 0 before
		// the jump is applied.
		if(Input.touchCount>0 && OnNet)
		{
			Jump = true;
			transform.parent = null;
			transform.position = new Vector3(transform.position.x,transform.position.y,0);
		}
		
		// A touch while airborne arms the one-time follow-up jump.
		if(Input.touchCount>0 && !OnNet)
		{
			canPostJump = true;
		}
		
		FixedUpd();
		computePlayerOrientation();
		setAnimations();
		if(CollectedFlyes>1 && lastCollectedFlyes!=CollectedFlyes)
		{
			lastCollectedFlyes = CollectedFlyes;
		}	
	}
	
	void FixedUpd () {
		// Only touches that begin this frame update the target, and the last such touch wins.
		if(Input.touchCount>0)
		{
			foreach(Touch t in Input.touches)
			{
				if (t.phase == TouchPhase.Began) {
					MousePosWorld = Camera.main.ScreenToWorldPoint(t.position);
		    	}
			}
	  	    
		}
		
		// Free fall only: drag opposes the x direction and gravity lowers y, both scaled by frame
		// time; with Drag 0.8 and a 0.02 s frame, x speed loses 0.016.
		if (transform.parent ==null && !OnNet) {
			float Xdrag = -Mathf.Sign(GetComponent<Rigidbody2D>().velocity.x)*Drag* Time.deltaTime;			
			GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x + Xdrag, GetComponent<Rigidbody2D>().velocity.y -MaxGravitySpeed* Time.deltaTime);
		}
		// Set by OnEnterRope, so the body stops and shows idle state 0 on the frame after it grabs
		// a rope.
		if(EnterdRope)
		{
			GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
			EnterdRope = false;
			animator.SetInteger("AnimState", 0);
		}
		// A full jump sets the velocity toward the target and arms postJump for one follow-up.
		if (Jump) {
			computeJump();
			computePlayerOrientation();
			GetComponent<Rigidbody2D>().velocity = new Vector2(BodyVelX, BodyVelY);
			Jump = false;
			postJump = true;
			PlayJumpMove();
		}
		// POST JUMP HELPS YOU ADD MORE ANGLE RREACH BETWEEN JUMPS
		else if(postJump && canPostJump)
		{
			computeJump();
			GetComponent<Rigidbody2D>().velocity = new Vector2(BodyVelX*0.8f, BodyVelY*0.8f);
			postJump = false;
			canPostJump = false;
			PlayJumpMove();
		}
		// Horizontal speed is capped at MaxSpeed in either direction.
		if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x)> MaxSpeed)
		{
			GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Sign(GetComponent<Rigidbody2D>().velocity.x)*MaxSpeed,GetComponent<Rigidbody2D>().velocity.y);
		}
		// Only upward vertical speed is capped; falling speed is not limited here.
		if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.y)> MaxSpeed)
		{
			if (GetComponent<Rigidbody2D>().velocity.y > 0f)
				GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x,Mathf.Sign(GetComponent<Rigidbody2D>().velocity.y)*MaxSpeed);
		}
	}
	
	/// <summary>
	/// Animator states: 2 off the net, 1 moving on the net, 0 still on the net.
	/// </summary>
	private void setAnimations()
	{
		float velocityX = GetComponent<Rigidbody2D>().velocity.x;
		float velocityY = GetComponent<Rigidbody2D>().velocity.y;
		if(stopAnims)
		{
			return;
		}
		if(!OnNet)
		{
			animator.SetInteger("AnimState", 2);
			return;
		}
		else if(OnNet)
		{
			if(velocityX!=0|| velocityY!=0)
			{
				animator.SetInteger("AnimState", 1);
				return;
			}
		}
		animator.SetInteger("AnimState", 0);
	}
	
	private void computeJump()
	{
		// The offset from the character to the touch point, multiplied by inverseMoveTime and the
		// frame time, gives the velocity, so the result scales with frame time.
		CharWorldCoordiantes = transform.localPosition;
		if (transform.parent != null) {
				CharWorldCoordiantes = transform.localToWorldMatrix.MultiplyPoint (transform.localPosition);
		}
		XDir = MousePosWorld.x - CharWorldCoordiantes.x;
		YDir = MousePosWorld.y - CharWorldCoordiantes.y;
		inverseMoveTime = 1.0f/MoveTime;
		// With MoveTime 0.01 and a 0.02 s frame the factor is 2: an offset of (1, 0.5) gives (2,
		// 1), whose length of 2.24 is under MaxSpeed 3.
		BodyVelX = XDir * inverseMoveTime * Time.deltaTime;
		BodyVelY = YDir * inverseMoveTime * Time.deltaTime;
		// Clamp movement vector length to MaxSpeed
		float speedSquaredX = BodyVelX*BodyVelX;
		float speedSquaredY = BodyVelY*BodyVelY;
		float speedSquaredSum = speedSquaredX +speedSquaredY;
		float maxSpeedSquared = MaxSpeed * MaxSpeed;
		// The vector is scaled to length MaxSpeed while keeping its direction: (6, 8) has a
		// squared length of 100, so each component is scaled by sqrt(9/100), giving (1.8, 2.4).
		if(speedSquaredSum> maxSpeedSquared)
		{
			BodyVelX = Mathf.Sign(BodyVelX)* Mathf.Sqrt(speedSquaredX* (maxSpeedSquared/speedSquaredSum));
			BodyVelY = Mathf.Sign(BodyVelY)* Mathf.Sqrt(speedSquaredY* (maxSpeedSquared/speedSquaredSum));
		}
	}
	
	/// <summary>
	/// While parented, the rotation follows the parent's net layer and the direction of the
	/// velocity. The local x is snapped to 0 so the character sits on the segment's axis.
	/// </summary>
	private void computePlayerOrientation()
	{
		Quaternion rot = Quaternion.identity;
		if(transform.parent !=null)
		{
			if (transform.parent.gameObject.layer == LayerMask.NameToLayer("NetLayerH"))
			{
				// The cast to int truncates, so any speed below 1 counts as zero. In that case the
				// current rotation is kept if it is already one of the layer's two angles;
				// otherwise it snaps to a default.
				if ((int)BodyVelX ==0)
				{
					rot = transform.rotation;
					if ((int)rot.eulerAngles.z !=90  && (int)rot.eulerAngles.z !=270  )
						rot.eulerAngles = new Vector3 (0, 0, -90);
				}
				else if (BodyVelX > 0) {
					rot.eulerAngles = new Vector3 (0, 0, -90);
				} else {
					rot.eulerAngles = new Vector3 (0, 0, 90);
				}
				transform.localPosition = new Vector3(0,transform.localPosition.y,transform.localPosition.z);
				transform.rotation = rot;
			}
			if (transform.parent.gameObject.layer == LayerMask.NameToLayer("NetLayerV"))
			{
				if ((int)BodyVelY ==0)
				{
					rot = transform.rotation;
					if ((int)rot.eulerAngles.z !=0  && (int)rot.eulerAngles.z !=180  )
						rot.eulerAngles = new Vector3 (0, 0, 0);
				}
				else if (BodyVelY > 0) {
					rot.eulerAngles = new Vector3 (0, 0, 0);
				} else {
					rot.eulerAngles = new Vector3 (0, 0, 180);
				}
				transform.localPosition = new Vector3(0,transform.localPosition.y,transform.localPosition.z);
			}
			if (transform.parent.gameObject.layer == LayerMask.NameToLayer("NetLayer45"))
			{
				if ((int)BodyVelX ==0)
				{
					rot = transform.rotation;
					if ((int)rot.eulerAngles.z !=45  && (int)rot.eulerAngles.z !=225  )
						rot.eulerAngles = new Vector3 (0, 0, 45);
				}
				else if (BodyVelX > 0) {
					rot.eulerAngles = new Vector3 (0, 0, 225);
				} else {
					rot.eulerAngles = new Vector3 (0, 0, 45);
				}
				transform.localPosition = new Vector3(0,transform.localPosition.y,transform.localPosition.z);
			}
			if (transform.parent.gameObject.layer == LayerMask.NameToLayer("NetLayer135"))
			{
				if ((int)BodyVelX ==0)
				{
					rot = transform.rotation;
					if ((int)rot.eulerAngles.z !=135  && (int)rot.eulerAngles.z !=315  )
						rot.eulerAngles = new Vector3 (0, 0, 315);
				}
				else if (BodyVelX > 0) {
					rot.eulerAngles = new Vector3 (0, 0, 315);
				} else {
					rot.eulerAngles = new Vector3 (0, 0, 135);
				}
				transform.localPosition = new Vector3(0,transform.localPosition.y,transform.localPosition.z);
			}
			// Starts the particle system on the parent's first child if it has stopped.
			ParticleSystem ps = transform.parent.GetChild(0).GetComponent<ParticleSystem>();
			if(ps!=null)
			{
				if(ps.isStopped)
				{
					ps.Play();
				}
			}

			transform.rotation = rot;
			
			
		}
		else if (!OnNet)
		{
			rot = Quaternion.identity;
			transform.rotation = rot;
		}
		
	}
	
	
	void OnEnterRope(GameObject rope){
		// Attaches only when free and after the relaxation time, so the character cannot re-grab a
		// segment immediately after leaving one.
		if(transform.parent ==null && onTheNetTimer>OnNetRelaxation)
		{
			onTheNetTimer =0;
			transform.parent = rope.transform;
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
			// Read by FixedUpd to stop the body on the next call.
			EnterdRope = true;
			computePlayerOrientation();
		}
	}
	
	void OnExitRope(GameObject rope)
	{
		// Leaving any segment's trigger unparents the character, even if that segment is not the
		// current parent.
		if(transform.parent !=null )
		{
			transform.parent = null;
			
		}
	}
	
	
	private void PlaySfx(AudioClip aC, bool forcePlay)
	{
		
			// An unset clip is skipped. The clip plays only when the source is idle unless
			// forcePlay is set, with its pitch randomised between 0.9 and 1.1.
			if(!aC) return;
			if(!PlayerSfxAudioSource.isPlaying || forcePlay)
			{
				PlayerSfxAudioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
				PlayerSfxAudioSource.clip = aC;
				PlayerSfxAudioSource.volume = volume;
				PlayerSfxAudioSource.Play();
			}
		
	}
	
	public void PlayNetMove()
	{
		spiderMoveSfx.stopSfx();
		spiderHitSfx.stopSfx();
		PlaySfx(PlayerSfxNetSound, true);
	}
	
	public void PlayJumpMove()
	{	
		try {
			spiderHitSfx.stopSfx();
			// The clip plays unforced, so it does not cut a sound already playing; a customDefault
			// of 0 always uses the wrapper sound instead.
			if (UnityEngine.Random.Range(0f, 1f) < customDefault)
			{
			PlaySfx(PlayerSfxFlySound, false);
			}
			else
			spiderMoveSfx.playSfx();
		} catch(UnityException e)
		{
			Debug.LogErrorFormat("P LA YER   CO NTOROL {0}",e.Message);
		}
	}
	
	
	public void PlayHitMove()
	{
		spiderMoveSfx.stopSfx();
		// Unlike the jump sound, the hit clip is forced and interrupts whatever is playing.
		if (UnityEngine.Random.Range(0f, 1f) < customDefault)
		{
			PlaySfx(PlayerSfxHitSound, true);
		}
		else
		spiderHitSfx.playSfx();
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		// Each edge marker moves the character to its opposite: straight edges keep the other
		// coordinate, and diagonal corners move to the opposite corner. The speed along the
		// crossed axis is set to full MaxSpeed in its current direction. For example, LeftMarker
		// moves x to rightMarkerX and records target 1.
		if(( other.tag == "EndOfScene" ) && !enterEndOfScene)
		{
			enterEndOfScene = true;
			Vector2 vel = GetComponent<Rigidbody2D>().velocity;
			Vector3 pos = this.gameObject.transform.position;
			float velXSign = Mathf.Sign(GetComponent<Rigidbody2D>().velocity.x);
			float velYSign = Mathf.Sign(GetComponent<Rigidbody2D>().velocity.y);
			if(other.gameObject.name=="LeftMarker")
			{
				this.gameObject.transform.position = new Vector3(rightMarkerX, pos.y, pos.z);
				GetComponent<Rigidbody2D>().velocity = new Vector3(velXSign*MaxSpeed, vel.y);
				targetMarker = 1;
			}
			if(other.gameObject.name=="RightMarker")
			{
				this.gameObject.transform.position = new Vector3(leftMarkerX, pos.y, pos.z);
				GetComponent<Rigidbody2D>().velocity = new Vector3(velXSign*MaxSpeed, vel.y);
				targetMarker = 0;
			}
			if(other.gameObject.name=="UpMarker")
			{
				this.gameObject.transform.position = new Vector3(pos.x ,downMarkerY, pos.z);
				GetComponent<Rigidbody2D>().velocity = new Vector3(vel.x, velYSign*MaxSpeed);
				targetMarker = 3;
			}
			if(other.gameObject.name=="DownMarker")
			{
				this.gameObject.transform.position = new Vector3(pos.x ,upMarkerY, pos.z);
				GetComponent<Rigidbody2D>().velocity = new Vector3(vel.x, velYSign*MaxSpeed);
				targetMarker = 2;
			}
			if(other.gameObject.name=="DLMarker")
			{
				this.gameObject.transform.position = new Vector3(urMarker.x ,urMarker.y, pos.z);
				GetComponent<Rigidbody2D>().velocity = new Vector3(velXSign*MaxSpeed, velYSign*MaxSpeed);
				targetMarker = 7;
			}
			if(other.gameObject.name=="DRMarker")
			{
				this.gameObject.transform.position = new Vector3(ulMarker.x ,ulMarker.y, pos.z);
				GetComponent<Rigidbody2D>().velocity = new Vector3(velXSign*MaxSpeed, velYSign*MaxSpeed);
				targetMarker = 6;
			}
			if(other.gameObject.name=="ULMarker")
			{
				this.gameObject.transform.position = new Vector3(drMarker.x ,drMarker.y, pos.z);
				GetComponent<Rigidbody2D>().velocity = new Vector3(velXSign*MaxSpeed, velYSign*MaxSpeed);
				targetMarker = 5;
			}
			if(other.gameObject.name=="URMarker")
			{
				this.gameObject.transform.position = new Vector3(dlMarker.x ,dlMarker.y, pos.z);
				GetComponent<Rigidbody2D>().velocity = new Vector3(velXSign*MaxSpeed, velYSign*MaxSpeed);
				targetMarker = 4;
			}
		}
		// A hit costs 20 energy, with the shark's velocity as knockback, or 64 energy with doubled
		// knockback when IsMegaShark is set.
		if ((other.tag == "Shark" )&& !isImmune)
		{
			SharkAI sharkScript = other.gameObject.GetComponent<SharkAI>();
			Vector2 sharkVel = other.gameObject.GetComponent<Rigidbody2D>().velocity;
			animator.SetInteger("AnimState", 3);
			sharkSpawn.PlayerUntouched = false;
			PlayHitMove();
			sharkScript.PlayHitMove();
			sharkScript.SharkAttackAnim();
			GetComponent<SpriteRenderer>().color = Color.red;
			if(sharkScript.IsMegaShark)
			{
				sharkSpawn.Energy -=64;
				GetComponent<Rigidbody2D>().velocity = sharkVel*2;
			}
			else
			{
				sharkSpawn.Energy -=20;
				GetComponent<Rigidbody2D>().velocity = sharkVel;
			}
			spiderHitSfx.vibrate();
			// During the intro, a fatal hit leaves 50 energy instead, and only once, because
			// InIntro is then cleared.
			if(sharkSpawn.Energy<=0)
			{
				sharkSpawn.Energy = 0;
				if(InIntro)
				{
					sharkSpawn.Energy = 50;
					InIntro=false;
				}
			}
			if(sharkSpawn.Energy==0)
			{
				GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
				other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
				animator.SetInteger("AnimState", 3);
				stopAnims = true;
				GmOver = true;
			}
			else
			{
				isImmune = true;
				stopAnims = true;
				Invoke("cancelImmune",1);
				Invoke("startAnims",0.3f);
			}
		}
		if(other.tag =="SharkNose")
		{
			SharkAI sharkScript = other.gameObject.GetComponentInParent<SharkAI>();
			sharkScript.PlayGrowl();
		}
		if(other.tag =="Fly")
		{
			if(pS)
			{
				pS.Play();
			}
			else
			{
				Debug.LogFormat("PS == null");
			}
		}
		// Sends the character back to StartPoint and resets the anti-stuck state, as the
		// anti-stuck respawn does.
		if(other.tag =="EndOfGame")
		{
			GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
			transform.position = StartPoint.transform.position;
			sharkSpawn.AntiStuckTime =0;
			enterEndOfScene=false;
		}
	}
	
	void OnTriggerExit2D(Collider2D other) {
		// The red hit tint is removed on leaving any trigger.
		GetComponent<SpriteRenderer>().color = defaultColor;
		// The latch clears only when leaving the marker the character was moved to, so the arrival
		// trigger cannot send it back.
		if((other.tag == "EndOfScene") &&  other.gameObject.name == targetMarkerList[targetMarker])
		{
			enterEndOfScene= false;
		}
		// A fly is counted when the character leaves its trigger, not when it enters.
		if(other.tag =="Fly")
		{
			PlayNetMove();
			CollectedFlyes++;
		}
	}
	
	void cancelImmune()
	{
		isImmune=false;
	}
	
	void startAnims()
	{
		stopAnims=false;
	}
	
	void exitEndOfScene()
	{
		enterEndOfScene=false;
	}
	
}
