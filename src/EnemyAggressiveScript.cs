/*
 * Runs an enemy's combat mode while this component is enabled. A repeating half-second check sorts
 * the player's distance into four bands and picks a movement direction and an action: punch, step,
 * idle or back off. FixedUpdate then turns that choice into rigidbody velocity. The canDoAction
 * flag is cleared when an action starts and set again by a delayed AllowAction, or by Update once
 * no clip plays, so it limits how often actions begin. Damage arrives through Bitten, and at zero
 * health Killed cancels pending timers, reports experience, sinks the body and returns it to the
 * pool.
 */
using UnityEngine;

public class EnemyAggressiveScript: MonoBehaviour {
	/// <summary>
	/// Distance bands are assigned by UpdateReactions as offsets from attackDistance.
	/// </summary>
	public enum Distance{ tooclose, close, medium, far}
	public enum Directions{ forward, backward, left, right, still}
	public enum FightState{ punching, blocking, moving, still, beaten}

	private Distance playerDistance = Distance.far;
	[SerializeField] private Animation myAnimation;
	private Directions enemyMovementState = Directions.still;
	public FightState curFightState = FightState.still;
	private Transform playerTransform;
	private Transform myTransform;
	private Rigidbody myRigidbody;
	/// <summary>
	/// Cleared when an attack or timed step starts, and set again by AllowAction or by Update when
	/// the animation has finished.
	/// </summary>
	private bool canDoAction;
	public bool dead;
	public string enemyName;
	[SerializeField] private int maxHealth;
	private int curHealth;
	
	[SerializeField] private string animationPrefix;

	[SerializeField] private string idleAnimationName;
	[SerializeField] private string walkForwardAnimationName;
	[SerializeField] private string walkBackwardAnimationName;
	[SerializeField] private string walkLeftAnimationName;
	[SerializeField] private string walkRightAnimationName;
	[SerializeField] private string hitAnimationName;
	[SerializeField] private string attackAnimationName;
	[SerializeField] private string deathAnimationName;
	[SerializeField] private AudioClip deathSound;
	[SerializeField] private AudioClip attackSound;
	
	/// <summary>
	/// Set by ReturnToBase; while true, UpdateReactions does nothing and EnemyBehaviorController's
	/// wall handling leaves this component alone.
	/// </summary>
	public bool lockedOn;
	/// <summary>
	/// Until the first punch, the medium band always walks forward and the close band attacks at
	/// once, ignoring canDoAction.
	/// </summary>
	bool firstApproach = true;

	[SerializeField] private int myExperience = 150;
	[SerializeField] private float attackDistance = 3;
	[SerializeField] private int attackDamage = 5;
	[SerializeField] private float movementSpeed = 10;

	Vector3 initBoxColSize = Vector3.zero;
	Vector3 initBoxColPos = Vector3.zero;

	/// <summary>
	/// Unscaled stats captured by the first UpdateStatsForLevel, so later calls scale from the base
	/// instead of compounding.
	/// </summary>
	private int initHealth;
	private int initAttack;
	private int initExperience;

	[SerializeField] Transform myDamageTextPosition;
	private HUDText myDamageText;
	private UIFollowTarget myDamageTextFollowScript;

	[SerializeField] private ParticleSystem myStunnedParticleEffect;
	private bool stunned;

	void Start(){
		myTransform = transform;
		myRigidbody = rigidbody;
	}
 
	/// <summary>
	/// Runs every time the component is switched on, including reuse of a pooled enemy, so the
	/// per-fight state is reset here; health takes the current, possibly level-scaled, maxHealth.
	/// </summary>
	void OnEnable () {
		curHealth = maxHealth;
		dead = false;
		firstApproach = true;
		canDoAction = true;
		curFightState = FightState.moving;
		playerTransform = SimManager.instance.curPlayer.transform;
		GetComponent<SmoothLookAt>().target = playerTransform;
		GetComponent<SmoothLookAt>().enabled = true;
		// Starts the reaction loop: the first check runs after 0.5 s, then one every 0.5 s.
		InvokeRepeating ("UpdateReactions", 0.5f, 0.5f);
	}

	void OnDisable () {
		// Unhooks the pooled damage label so another enemy can take it.
		if(myDamageText != null){
			myDamageTextFollowScript.enabled = false;
			myDamageTextFollowScript.target = null;
			myDamageTextFollowScript = null;
			myDamageText = null;
		}
		CancelInvoke ("UpdateReactions");
	}

	public void UpdateStatsForLevel(int playerLevel){
		// A zero base means the base stats have not been captured yet, so they are taken now, before
		// any scaling.
		if(initHealth == 0){
			initHealth = maxHealth;
			initAttack = attackDamage;
			initExperience = myExperience;
		}
		// Level 1 gives factor 1 and level 11 gives factor 2, so a base health of 25 becomes 50.
		// Experience uses /20, so level 11 gives 1.5 and 150 becomes 225. Ceil rounds fractions
		// up: base damage 5 at level 2 is 5.5, which becomes 6.
		maxHealth = Mathf.CeilToInt(initHealth * (1 + ((playerLevel - 1) / 10f)));
		attackDamage = Mathf.CeilToInt(initAttack * (1 + ((playerLevel - 1) / 10f)));
		myExperience = Mathf.CeilToInt(initExperience * (1 + ((playerLevel - 1) / 20f)));
		dead = false;
		ResetCollider ();
	}

	void Update () {
		// Once an attack or hit clip has ended, this frees the enemy to act and blends back to
		// idle. It is skipped while dead or stunned, so the death pose and the stun freeze stay.
		if(!myAnimation.isPlaying && !dead && !stunned){
			canDoAction = true;
			myAnimation.CrossFade(animationPrefix + idleAnimationName, 1.0f);
		}
	}

	void FixedUpdate () {
		if(!dead && !stunned){
			Vector3 targetVelocity = Vector3.zero;
			switch (enemyMovementState) {
				case Directions.forward:
					// The z speed is local forward, turned into world space by WalkForward; y
					// carries the current vertical velocity so falling is not overwritten.
					targetVelocity = new Vector3(0.0f, myRigidbody.velocity.y, movementSpeed);
					WalkForward(targetVelocity);
					break;
				case Directions.backward:
					targetVelocity = new Vector3(0.0f, myRigidbody.velocity.y, -movementSpeed);
					WalkBackward(targetVelocity);
					break;
				case Directions.still:
					// Standing still zeroes every axis, vertical included.
					myRigidbody.velocity = Vector3.zero;
					break;
			}	
		}
	}

	public void ReturnToIdle(){
		lockedOn = false;
		// With no argument this drops every pending invoke on this component: the reaction loop,
		// AllowAction, AttackHitCheck and stun recovery.
		CancelInvoke();
		SimManager.instance.LoseTarget();
		firstApproach = true;
		GetComponent<EnemyIdleBehavior>().enabled = true;
		GetComponent<EnemyAggressiveScript>().enabled = false;
		GetComponent<SmoothLookAt>().enabled = false;
	}

	/// <summary>
	/// Freezes decision making through lockedOn and faces lookTarget; the last movement state stays
	/// in effect until ReturnToIdle runs 4 s later.
	/// </summary>
	public void ReturnToBase (Transform lookTarget) {
		lockedOn = true;
		playerDistance = Distance.far;
		GetComponent<SmoothLookAt>().target = lookTarget;
		Invoke ("ReturnToIdle", 4f);
	}

	public void UpdateReactions () {
		if(!dead && !lockedOn && !stunned){
			float dist = Vector3.Distance(playerTransform.position, myTransform.position);
			// With attackDistance 3: above 13 is far, above 6 up to 13 is medium, above 3 up to 6
			// is close, and 3 or less is too close.
			if(dist > attackDistance + 10){
				// ReturnToIdle is scheduled only on entering the far band, so staying far does not
				// stack timers; any nearer band cancels it.
				if(playerDistance != Distance.far){
					Invoke ("ReturnToIdle", 5f);
				}
				playerDistance = Distance.far;
			}else if(dist > attackDistance + 3){
				playerDistance = Distance.medium;
				CancelInvoke ("ReturnToIdle");
			}else if(dist > attackDistance){
				playerDistance = Distance.close;
				CancelInvoke ("ReturnToIdle");
			}else{
				playerDistance = Distance.tooclose;
				CancelInvoke ("ReturnToIdle");
			}
			ReactToPlayer();
		}
	}
	
	void ReactToPlayer(){
		if(playerDistance == Distance.far){
			curFightState = FightState.moving;
			enemyMovementState = Directions.forward;
		}else if(playerDistance == Distance.medium){
			if(!firstApproach){
				PlayIdle();
				curFightState = FightState.still;
				enemyMovementState = Directions.still;
				// Medium band after the first punch: when free to act, 80% of the time the enemy
				// walks forward for a locked one second, otherwise it stands idle.
				float rand = Random.Range(0f, 1f);
				if(rand <= .8 && canDoAction == true){
					enemyMovementState = Directions.forward;
					curFightState = FightState.moving;
					PauseAction();
					Invoke ("AllowAction", 1.0f);
				}
			}else{
				enemyMovementState = Directions.forward;
				curFightState = FightState.moving;
			}
		}else if (playerDistance == Distance.close){
			if(!firstApproach){
				enemyMovementState = Directions.still;
				// Close band: rand up to 0.7 punches (70%), up to 0.9 steps forward or back at
				// even odds for one second (20%), and anything above idles (10%); each needs
				// canDoAction.
				float rand = Random.Range(0f, 1f);
				if(rand <= .7f){
					Debug.Log ("throwing punch");
					if(canDoAction == true){
						Attack();
						curFightState = FightState.punching;
					}
				}else if(rand <= .9f){
					if(canDoAction == true){
						float moveDir = Random.Range(0f, 1f);
						if(moveDir <= .5f){
							enemyMovementState = Directions.forward;
						}else{
							enemyMovementState = Directions.backward;
						}
						curFightState = FightState.moving;
						PauseAction();
						Invoke ("AllowAction", 1.0f);
					}
				}else{
					if(canDoAction == true){
						PlayIdle();
						curFightState = FightState.still;
					}
				}
			}else{
				Attack();
				curFightState = FightState.punching;
				firstApproach = false;
			}
		}else if(playerDistance == Distance.tooclose){
			// Too close: back away until the next check puts the player in a farther band.
			curFightState = FightState.moving;
			enemyMovementState = Directions.backward;
		}
	}

	public void StunEnemy(){
		if(!dead){
			Debug.Log ("stunning enemy");
			PauseAction();
			stunned = true;
			curFightState = FightState.still;
			// TransformDirection of a zero vector is zero, so this just stops the body for the
			// one-second stun.
			rigidbody.velocity = myTransform.TransformDirection(Vector3.zero);
			myStunnedParticleEffect.Play ();
			myAnimation.Stop();
			Invoke ("UnstunEnemy", 1);
		}
	}

	void UnstunEnemy(){
		AllowAction();
		stunned = false;
	}

	/// <summary>
	/// Stopping first lets the attack clip restart from its beginning. Damage lands 0.5 s later
	/// through AttackHitCheck, and Killed cancels that pending hit. AllowAction is queued for 1 s
	/// before the flag is cleared.
	/// </summary>
	void Attack () {
		myAnimation.Stop();
		audio.PlayOneShot(attackSound);
		myAnimation.CrossFade(animationPrefix + attackAnimationName, 0.2f);
		Invoke ("AttackHitCheck", 0.5f);
		Invoke("AllowAction", 1.0f);
		PauseAction();
		enemyMovementState = Directions.still;
	}

	void AttackHitCheck () {
		playerTransform.GetComponent<PlayerController>().HurtPlayer (attackDamage);
	}

	void AllowAction () {
		canDoAction = true;
	}

	void PauseAction () {
		canDoAction = false;
	}

	void WalkForward (Vector3 moveSpeeds) {
		myAnimation.CrossFade(animationPrefix + walkForwardAnimationName, 0.2f);
		// Local speeds become world velocity along the current facing, which SmoothLookAt keeps
		// pointed at the player; y comes from the current rigidbody.
		Vector3 localizedSpeed = myTransform.TransformDirection(moveSpeeds);
		myRigidbody.velocity = new Vector3(localizedSpeed.x, myRigidbody.velocity.y, localizedSpeed.z);
	}

	void WalkBackward (Vector3 moveSpeeds) {
		myAnimation.CrossFade(animationPrefix + walkBackwardAnimationName, 0.2f);
		Vector3 localizedSpeed = myTransform.TransformDirection(moveSpeeds);
		myRigidbody.velocity = new Vector3(localizedSpeed.x, myRigidbody.velocity.y, localizedSpeed.z);
	}

	void PlayIdle () {
		// Skips the blend when already still, so repeated idle choices do not restart it; callers
		// therefore run this before setting the still state.
		if(curFightState != FightState.still && !dead){
			myAnimation.CrossFade(animationPrefix + idleAnimationName, 0.2f);
		}
	}

	/// <summary>
	/// Returns false and does nothing once dead. A hit while this component is disabled switches
	/// from idle to aggressive first; OnEnable runs on that switch, so health resets to maxHealth
	/// before this damage is subtracted.
	/// </summary>
	public bool Bitten(int dmgTaken){
		if(!dead) {
			if(!enabled){
				EnemyIdleBehavior idleScript = GetComponent<EnemyIdleBehavior>();
				idleScript.enabled = false;
				idleScript.CancelAllInvokes();
				GetComponent<EnemyBehaviorController>().PlayAgitatedSound();
				GetComponent<EnemyAggressiveScript>().enabled = true;
			}
			// The label comes from a shared pool on the first hit; if none is free, the hit is
			// still applied but not shown.
			if(myDamageText == null){
				GetDamageText();
			}
			bool critical = false;
			// The int range gives 0 to 9, so there is a 1 in 10 chance of a critical; for example,
			// 8 becomes 16 and shows yellow.
			if(Random.Range (0, 10) == 0){
				critical = true;
				dmgTaken *= 2;
			}
			if(myDamageText != null){
				if(critical){
					myDamageText.Add (dmgTaken, Color.yellow, 0.5f);
				}else{
					myDamageText.Add (dmgTaken, Color.white, 0.5f);
				}
			}
			// Health may go below zero; any hit that takes it to 0 or less kills.
			curHealth -= dmgTaken;
			if(curHealth > 0){
				myAnimation.Stop ();
				myAnimation.Play(animationPrefix + hitAnimationName);
			}else{
				Killed();
			}
			return true;
		}
		return false;
	}

	void GetDamageText () {
		myDamageText = SimManager.instance.GetFreeDamageText();
		if(myDamageText != null){
			myDamageTextFollowScript = myDamageText.GetComponent<UIFollowTarget>();
			myDamageTextFollowScript.target = myDamageTextPosition;
			myDamageTextFollowScript.enabled = true;
		}
	}

	public void Killed () {
		audio.PlayOneShot(deathSound);
		curFightState = FightState.beaten;
		enemyMovementState = Directions.still;
		BoxCollider myCol = GetComponent<BoxCollider>();
		// Shifts the collider 0.5 along x for the corpse; ResetCollider, called from
		// UpdateStatsForLevel, puts it back to 0.
		myCol.center = new Vector3 (0.5f, myCol.center.y, myCol.center.z);
		rigidbody.velocity = Vector3.zero;
		GetComponent<SmoothLookAt>().enabled = false;
		// Cancels the reaction, stun, hit and return timers so none of them act on the corpse.
		CancelInvoke ("UpdateReactions");		
		CancelInvoke ("UnstunEnemy");
		CancelInvoke ("AttackHitCheck");
		CancelInvoke ("ReturnToIdle");
		dead = true;
		canDoAction = false;
		stunned = false;
		SimManager.instance.KilledEnemy(myExperience, gameObject);
		// Timeline after death: the target is released at 1 s, the body sinks at 20 s, and it
		// returns to the pool 3 s after sinking starts.
		Invoke ("LoseTarget", 1);
		myAnimation.Play(animationPrefix + deathAnimationName);
		Invoke("Dissappear", 20);
		if(myDamageText != null){
			myDamageTextFollowScript.enabled = false;
			myDamageTextFollowScript.target = null;
			myDamageTextFollowScript = null;
			myDamageText = null;
		}
	}
	
	void LoseTarget(){
		SimManager.instance.LoseTarget();
	}

	public void ResetCollider () {
		BoxCollider myCol = GetComponent<BoxCollider>();
		myCol.center = new Vector3 (0.0f, myCol.center.y, myCol.center.z);
	}

	void Dissappear () {
		// Sinks the body 2 units over 2 s before ReturnToPool hands it back.
		LeanTween.moveY(gameObject, myTransform.position.y - 2, 2);
		Invoke ("ReturnToPool", 3);
	}

	void ReturnToPool () {
		SimManager.instance.ReturnDinosaur(gameObject);
	}

	public int GetCurHealth () {
		return curHealth;
	}

	public void SetCurHealth(int newHealth){
		curHealth = newHealth;
	}

	public float GetCurHealthPercentage () {
		// The float cast avoids integer division: 30 of 50 gives 0.6. The result is negative after
		// an overkill, and a maxHealth of zero gives a non-finite result.
		return (float)curHealth / maxHealth;
	}
}
