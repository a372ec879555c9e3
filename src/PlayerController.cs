/*
 * Drives the player dinosaur: each frame Update turns joystick or keyboard input into forceAmount
 * and rotateAmount, chooses idle, walk or run animation and footstep audio, and starts actions,
 * while FixedUpdate applies those amounts to the rigidbody. Actions clear the canAct, canRoar and
 * canMove flags and restore them later through Invoke callbacks named by string. The actions also
 * enable attack colliders for short windows. Every action, meal, hit and trigger zone is reported
 * to SimManager.instance, which is also asked whether energy remains. Public methods such as
 * BiteEnemy, EatSnack, HurtPlayer and ResetState are the entry points for outside callers.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
	private Transform myTransform;
	private Rigidbody myRigidbody;
	public Transform camTarget;
	[SerializeField] private Transform upperBodyTransform;
	[SerializeField] private Animation animationBody;
	public UIJoystick speedJoystick;
	public UIJoystick turnJoystick;
	public UIJoystick fullJoystick;
	[SerializeField] private SphereCollider mouthCollider;
	[SerializeField] private SphereCollider swipeCollider;
	[SerializeField] private SphereCollider roarCollider;
	[SerializeField] private Transform mouthTreatPosition;
	/// <summary>
	/// SetAttackDamage sets this value; BiteEnemy deals it in full and SwipeEnemy deals half.
	/// </summary>
	public int attackDamage;
	
	[SerializeField] private string[] idleClipNames;
	[SerializeField] private string walkClipName;
	[SerializeField] private string walkBackwardsClipName;
	[SerializeField] private string runClipName;
	[SerializeField] private float runClipSpeed;
	[SerializeField] private string runBackwardsClipName;
	[SerializeField] private string roarClipName;
	[SerializeField] private string roarFastClipName;
	[SerializeField] private string attackClipName;
	[SerializeField] private string runAtackClipName;
	[SerializeField] private string attack2ClipName;
	[SerializeField] private string runAtack2ClipName;
	[SerializeField] private string hitClipName;
	[SerializeField] private string swallowClipName;
	[SerializeField] private string eatFromFloorClipName;
	[SerializeField] private string drinkClipName;
	[SerializeField] private string deathClipName;
	[SerializeField] private string sitClipName;
	[SerializeField] private string sleepClipName;
	[SerializeField] private string pounceClipName;
	
	[SerializeField] private AudioClip roarSoundClip;
	[SerializeField] private AudioClip roarFastSoundClip;
	[SerializeField] private AudioClip walkSoundClip;
	[SerializeField] private AudioClip runSoundClip;
	[SerializeField] private AudioClip deathSoundClip;
	[SerializeField] private AudioClip attackSoundClip;
	[SerializeField] private AudioClip attack2SoundClip;
	[SerializeField] private AudioClip jumpSoundClip;
	[SerializeField] private AudioClip chewSoundClip;
	[SerializeField] private AudioClip eatEggClip;
	[SerializeField] private AudioClip drinkSoundClip;
	[SerializeField] private AudioClip splashSoundClip;

	[SerializeField] private ParticleSystem levelUpParticleEffect;
	[SerializeField] private ParticleSystem attackParticleEffect;
	
	/// <summary>
	/// Update writes these two values and FixedUpdate reads them; Update resets both to zero every
	/// frame, so with no input there is no forward motion and no turning.
	/// </summary>
	private float forceAmount;
	private float rotateAmount;
	private bool isWalking;
	private bool isRunning;
	/// <summary>
	/// 1.5 while walking and 6 while running; it scales forwardAmount into velocity in FixedUpdate.
	/// </summary>
	private float forceMultiplier = 1.5f;
	private bool canAct = true;
	/// <summary>
	/// Sleep and the level-up roar also clear this flag to lock out input and movement, so it is
	/// not only a death flag; while it is false, HurtPlayer and PlayerKilled do nothing.
	/// </summary>
	private bool isAlive = true;
	private bool isDualJoysticks = true;
	private bool canRoar = true;
	private bool canMove = true;
	
	[SerializeField] private HUDText myHudText;
	/// <summary>
	/// Stops the splash and the drink button from repeating when overlapping water triggers are
	/// entered one after another.
	/// </summary>
	private bool isInWater = false;

	private void Awake()
	{
		myTransform = transform;
		myRigidbody = rigidbody;
	}

	private void Start()
	{
		animationBody[walkBackwardsClipName].speed = runClipSpeed;
		animationBody[roarFastClipName].speed = runClipSpeed;
		animationBody[walkClipName].speed = runClipSpeed;
		animationBody[runClipName].speed = runClipSpeed;
		
		// Mixing transforms limit these clips to upperBodyTransform and its children, so when they
		// are blended in, the legs keep their walk or run animation.
		animationBody[drinkClipName].AddMixingTransform(upperBodyTransform);
		animationBody[swallowClipName].AddMixingTransform(upperBodyTransform);
		animationBody[roarFastClipName].AddMixingTransform(upperBodyTransform);
		
		animationBody[attackClipName].speed = 2.0f;
		animationBody[runAtackClipName].speed = 2.0f;
		animationBody[runAtackClipName].AddMixingTransform(upperBodyTransform);
		
		animationBody[attack2ClipName].speed = 3.0f;
		animationBody[runAtack2ClipName].speed = 3.0f;
		animationBody[runAtack2ClipName].AddMixingTransform(upperBodyTransform);
		
		// Walk and walk-backwards speeds were set to runClipSpeed above and are overwritten here,
		// so they end up at 1.43 and 2.0.
		animationBody[walkClipName].speed = 1.43f;
		animationBody[walkBackwardsClipName].speed = 2.0f;
		
		animationBody[pounceClipName].speed = 1.0f;
	}

	public void SetDualJoysticks(bool isActive)
	{
		isDualJoysticks = isActive;
	}

	private void Update()
	{
		forceAmount = 0.0f;
		rotateAmount = 0.0f;
		
		if(isAlive)
		{
			if(isDualJoysticks)
			{
				// Worked example: a joystick y of 40 gives 40/8 = 5, and an x of 60 gives 60/20 =
				// 3, which is clamped to 1.9 degrees per physics step.
				forceAmount = Mathf.Clamp(speedJoystick.position.y / 8f, -5f, 12f);
				rotateAmount = Mathf.Clamp(turnJoystick.position.x / 20f, -1.9f, 1.9f);
			}
			else
			{
				forceAmount = Mathf.Clamp(fullJoystick.position.y / 8f, -5f, 12f);
				rotateAmount = Mathf.Clamp(fullJoystick.position.x / 20f, -1.9f, 1.9f);
			}
			
			// Keys are read after the joysticks, so a held key overrides the joystick value on its
			// axis.
			if(Input.GetKey(KeyCode.W))
			{
				forceAmount = 4.4f;
			}
			else if(Input.GetKey(KeyCode.S))
			{
				forceAmount = -2.0f;
			}
			
			if(Input.GetKey(KeyCode.A))
			{
				rotateAmount = -1.9f;
			}
			else if(Input.GetKey(KeyCode.D))
			{
				rotateAmount = 1.9f;
			}
			
			// The else-if chain starts at most one action per frame, with H taking priority over
			// J, K and L.
			if(Input.GetKeyDown(KeyCode.H))
			{
				Attack2();
			}
			else if(Input.GetKeyDown(KeyCode.J))
			{
				Attack();
			}
			else if(Input.GetKeyDown(KeyCode.K))
			{
				Roar();
			}
			else if(Input.GetKeyDown(KeyCode.L))
			{
				Run();
			}
			
			if(canAct)
			{
				if(forceAmount == 0.0f)
				{
					// The idle clip restarts only after movement stops or when no clip is playing,
					// so an idle clip that is already playing is not crossfaded again every frame.
					if(isWalking || !animationBody.isPlaying)
					{
						int idleIndex = 0;
						// Random.Range with ints excludes 20, so the second idle clip is chosen 1
						// time in 20; idleClipNames must hold at least two entries.
						if(Random.Range(0, 20) == 0)
						{
							idleIndex = 1;
						}
						animationBody.CrossFade(idleClipNames[idleIndex], 0.5f);
						isWalking = false;
					}
				}
				else
				{
					if(!isRunning)
					{
						// The footstep clip is swapped only while audio is silent, so the current
						// sound finishes before walk and run sounds switch.
						if(audio.clip != walkSoundClip && !audio.isPlaying)
						{
							audio.clip = walkSoundClip;
						}
						
						if(forceAmount < 0.0f)
						{
							animationBody.CrossFade(walkBackwardsClipName, 0.5f);
						}
						else
						{
							animationBody.CrossFade(walkClipName, 0.5f);
						}
					}
					else
					{
						if(audio.clip != runSoundClip && !audio.isPlaying)
						{
							audio.clip = runSoundClip;
						}
						animationBody.CrossFade(runClipName, 0.5f);
					}
					isWalking = true;
					
					if(!audio.isPlaying)
					{
						audio.volume = 1.0f;
						audio.Play();
					}
				}
			}
		}
	}

	private void FixedUpdate()
	{
		if(canMove)
		{
			// The Y component keeps gravity's vertical speed, and Z becomes local forward speed;
			// for example, W while walking gives 4.4 × 1.5 = 6.6, and while running 4.4 × 6 =
			// 26.4.
			myRigidbody.velocity = myTransform.TransformDirection(new Vector3(0, myRigidbody.velocity.y, forceAmount * forceMultiplier));
		}
		
		myTransform.Rotate(new Vector3(0, rotateAmount, 0));
	}

	private void Roar()
	{
		// Blocks other actions for 0.5 s, blocks further roars for 2 s, and opens the roar
		// collider for 0.2 s.
		if(canAct && canRoar && isAlive && SimManager.instance.HasEnergy())
		{
			canAct = false;
			canRoar = false;
			
			string myClip = roarClipName;
			if(isRunning || isWalking)
			{
				myClip = roarFastClipName;
			}
			animationBody.Blend(myClip, 10f, 0.1f);

			AudioSource.PlayClipAtPoint(roarFastSoundClip, Vector3.zero);
			
			roarCollider.enabled = true;
			
			Invoke("DisableRoarCollider", 0.2f);
			SimManager.instance.MakeAllEnemiesReact(2.0f);
			Invoke("SetCanRoar", 2f);
			Invoke("AllowAct", 0.5f);
		}
	}

	private void SetCanRoar()
	{
		canRoar = true;
	}

	private void DisableRoarCollider()
	{
		roarCollider.enabled = false;
	}

	private void Attack()
	{
		if(canAct && isAlive && SimManager.instance.HasEnergy())
		{
			animationBody.Stop();
			string myClip = attackClipName;
			// A pounce happens only while running and actually moving; a standing or walking
			// attack is a plain swipe.
			if(isRunning && myRigidbody.velocity.magnitude > 0.1f)
			{
				// Clearing canMove stops FixedUpdate from overwriting the velocity, so the 52-unit
				// forward launch below carries for the 0.3 s until FinishedPounce.
				canMove = false;
				CancelInvoke("StopRunning");
				StopRunning();
				myClip = pounceClipName;
				animationBody.Play(myClip);
				myRigidbody.velocity = myTransform.TransformDirection(new Vector3(0, myRigidbody.velocity.y, 52.0f));
				Invoke("FinishedPounce", 0.3f);
				AudioSource.PlayClipAtPoint(jumpSoundClip, myTransform.position);
			}
			else
			{
				if(isWalking)
				{
					myClip = runAtackClipName;
					animationBody.Blend(myClip, 10f, 0.1f);
					
					Invoke("DisableSwipeCollider", 0.5f);
					
					attackParticleEffect.Play();
					AudioSource.PlayClipAtPoint(attackSoundClip, myTransform.position);
				}
				else
				{
					animationBody.CrossFade(myClip, 0.2f);

					Invoke("DisableSwipeCollider", 0.5f);
					
					attackParticleEffect.Play();
					AudioSource.PlayClipAtPoint(attackSoundClip, myTransform.position);
				}
			}
		
			// These steps run for every branch, so the swipe collider is always enabled and always
			// closed later by a DisableSwipeCollider invoke.
			canAct = false;
			
			swipeCollider.enabled = true;
			
			Invoke("AllowAct", 0.5f);
			SimManager.instance.Attack(0.5f);
		}
	}

	private void FinishedPounce()
	{
		// Ends the pounce: it stops the body, lets FixedUpdate steer again 0.2 s later, and closes
		// the swipe collider 0.3 s later, about 0.6 s after the attack began.
		animationBody.Play(attackClipName);
		AudioSource.PlayClipAtPoint(attackSoundClip, myTransform.position);
		attackParticleEffect.Play();
		myRigidbody.velocity = Vector3.zero;
		Invoke("AllowMove", 0.2f);
		Invoke("DisableSwipeCollider", 0.3f);
	}

	private void Attack2()
	{
		if(canAct && isAlive && SimManager.instance.HasEnergy())
		{
			string myClip = attack2ClipName;
			if(isWalking || isRunning)
			{
				myClip = runAtack2ClipName;
				animationBody.Blend(myClip, 10f, 0.1f);
				Invoke("DisableMouthCollider", 0.3f);
			}
			else
			{
				animationBody.Stop();
				animationBody.CrossFade(myClip, 0.2f);
				Invoke("DisableMouthCollider", 0.3f);
			}
			AudioSource.PlayClipAtPoint(attack2SoundClip, myTransform.position);
			canAct = false;
			
			// The bite window lasts 0.3 s; during it, BiteEnemy also closes the collider on the
			// first hit, so one bite lands at most once.
			mouthCollider.enabled = true;
			
			Invoke("AllowAct", 0.5f);
			SimManager.instance.Attack2(0.5f);
		}
	}

	private void DisableMouthCollider()
	{
		mouthCollider.enabled = false;
	}

	private void DisableSwipeCollider()
	{
		swipeCollider.enabled = false;
	}

	private void AllowMove()
	{
		canMove = true;
	}

	private void Drink()
	{
		if(canAct && isAlive && SimManager.instance.HasEnergy())
		{
			AudioSource.PlayClipAtPoint(drinkSoundClip, Vector3.zero);
			animationBody.Blend(drinkClipName, 10f, 0.1f);
			canAct = false;
			Invoke("AllowAct", 1.0f);
			SimManager.instance.DrinkWater(1.0f);
		}
	}

	private void Run()
	{
		// A run lasts 3 s at forceMultiplier 6; pressing run again while running does nothing, so
		// the timer is not extended.
		if(isRunning == false && isAlive && SimManager.instance.HasEnergy())
		{
			forceMultiplier = 6f;
			isRunning = true;
			Invoke("StopRunning", 3.0f);
			SimManager.instance.Run(3.0f);
		}
	}

	public void HurtPlayer(int dmgAmount)
	{
		if(isAlive)
		{
			// The hit animation plays only when no action is running; the damage and the HUD
			// number are applied either way.
			if(canAct)
			{
				animationBody.Stop();
				animationBody.Blend(hitClipName, 0.5f);
				// Sets the hit clip's playhead to 2 s in, so it starts partway through the clip.
				animationBody[hitClipName].time = 2f;
			}
		
			SimManager.instance.PlayerHit(dmgAmount);
			myHudText.Add(-dmgAmount, Color.red, 0.5f, true);
		}
	}

	private void StopRunning()
	{
		forceMultiplier = 1.5f;
		isRunning = false;
		// Lowers footstep volume; Update raises it back to 1 only when it starts a new sound.
		audio.volume = 0.2f;
	}

	public void OutOfEnergy()
	{
		// Cancels the pending 3 s StopRunning so it cannot fire later during a new run.
		StopRunning();
		CancelInvoke("StopRunning");
	}

	private void AllowAct()
	{
		canAct = true;
	}

	public void EatSnack(GameObject eatObject)
	{
		// Closing both attack colliders stops the eaten object from being hit again while it is
		// held in the mouth.
		mouthCollider.enabled = false;
		swipeCollider.enabled = false;
		
		// Parenting to the mouth collider's transform makes the prey follow the head's animation.
		eatObject.transform.parent = mouthCollider.transform;
		eatObject.GetComponent<EnemyIdleBehavior>().Eaten();
		eatObject.transform.position = mouthTreatPosition.position;
		eatObject.transform.localEulerAngles = mouthTreatPosition.localEulerAngles;
		Debug.Log(eatObject.rigidbody.isKinematic);
		if(!eatObject.rigidbody.isKinematic)
		{
			eatObject.rigidbody.velocity = Vector3.zero;	
		}
		// Kinematic prey ignores physics, so it stays at mouthTreatPosition instead of falling.
		eatObject.rigidbody.isKinematic = true;
		animationBody.CrossFade(swallowClipName, 0.5f);
		AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);
		
		SimManager.instance.EatTreat();
		// PlayerPrefs.GetInt returns 0 for a missing key, so the first meal stores 1.
		int oldScore = PlayerPrefs.GetInt("DinosEaten");
		PlayerPrefs.SetInt("DinosEaten", oldScore + 1);
	}

	public void EatEgg(GameObject eatObject)
	{
		eatObject.SetActive(false);
		animationBody.CrossFade(swallowClipName, 0.5f);
		AudioSource.PlayClipAtPoint(eatEggClip, Vector3.zero);
		AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);
		
		SimManager.instance.EatTreat();
		int oldScore = PlayerPrefs.GetInt("EggsEaten");
		PlayerPrefs.SetInt("EggsEaten", oldScore + 1);
	}

	public void BiteEnemy(GameObject biteObject)
	{
		EnemyAggressiveScript enemyScript = biteObject.GetComponent<EnemyAggressiveScript>();
		mouthCollider.enabled =false;
	
		// A true result from Bitten only refreshes the target's health display; a false result
		// leads to the chew animation and EatEnemy.
		if(enemyScript.Bitten(attackDamage))
		{
			SimManager.instance.UpdateTargetEnemy(enemyScript.enemyName, enemyScript.GetCurHealthPercentage());
		}
		else
		{
			animationBody.CrossFade(eatFromFloorClipName, 0.2f);
			AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);
			
			SimManager.instance.EatEnemy(biteObject);
		}
	}
	
	public void SwipeEnemy(GameObject biteObject)
	{
		EnemyAggressiveScript enemyScript = biteObject.GetComponent<EnemyAggressiveScript>();
		
		// Integer division halves the damage rounding down; for example, attackDamage 5 deals 2,
		// and a swipe never leads to eating.
		if(enemyScript.Bitten(attackDamage/2))
		{
			SimManager.instance.UpdateTargetEnemy(enemyScript.enemyName, enemyScript.GetCurHealthPercentage());
		}
	}

	public void StunEnemy(GameObject stunObject)
	{
		stunObject.GetComponent<EnemyAggressiveScript>().StunEnemy();
	}

	public void PlayerKilled()
	{
		if(isAlive)
		{
			// CancelInvoke with no argument drops every pending callback, including AllowAct,
			// AllowMove and the collider closers, which is why the colliders are disabled here by
			// hand.
			CancelInvoke();
			isAlive = false;
			collider.enabled = false;
			mouthCollider.enabled = false;
			swipeCollider.enabled = false;
			roarCollider.enabled = false;
			animationBody.CrossFade(deathClipName, 0.2f);
			audio.volume = 1.0f;
			audio.PlayOneShot(deathSoundClip);
		
		}
	}

	public void ResetState()
	{
		// Restores every gameplay flag and the body collider after death; the attack colliders
		// stay off until the next action enables them.
		isAlive = true;
		canAct = true;
		canMove = true;
		canRoar = true;
		isRunning = false;
		forceMultiplier = 1.5f;
		isWalking = false;
		collider.enabled = true;
		PlayIdle();
	}

	public void PlayIdle()
	{
		animationBody.CrossFade(idleClipNames[Random.Range(0, idleClipNames.Length)], 0.5f);
	}

	public void LeveledUp()
	{
		PlayRoarAnimation();
		levelUpParticleEffect.Play();
	}

	public void PlayRoarAnimation()
	{
		// Clearing isAlive and canAct locks movement and input for 1.3 s until DoneLevelingUp
		// restores them.
		isAlive = false;
		canAct = false;
		animationBody.CrossFade(roarClipName, 0.5f);
		audio.volume = 1.0f;
		audio.PlayOneShot(roarSoundClip);
		Invoke("DoneLevelingUp", 1.3f);
	}

	public void Sleep()
	{
		canAct = false;
		// Input stays locked until WakeUp sets both flags back.
		isAlive = false;
		animationBody.CrossFade(sleepClipName, 1.0f);
	}

	public void WakeUp()
	{
		canAct = true;
		isAlive = true;
		animationBody.CrossFade(sitClipName, 3.0f);
	}

	private void DoneLevelingUp()
	{
		isAlive = true;
		canAct = true;
		PlayIdle();
	}

	public void SetAttackDamage(int myLevel)
	{
		// Integer division: level 5 gives 2 + 2 = 4, and level 1 gives 2.
		attackDamage = 2 + myLevel/2;
	}

	public void SetSize(int myLevel)
	{
		// Grows by 0.02 per level above 1: level 1 gives 1.5, and level 26 gives 1.5 + 25/50 =
		// 2.0.
		float myScale = 1.5f + (myLevel - 1)/50f;
		myTransform.localScale = new Vector3(myScale, myScale, myScale);
	}

	private void OnTriggerEnter(Collider colObj)
	{
		if(colObj.tag == "Water" && isInWater == false)
		{
			SimManager.instance.ShowDrinkButton(true);
			isInWater = true;
			AudioSource.PlayClipAtPoint(splashSoundClip, myTransform.position);
		}
		else if(colObj.tag == "Fossil")
		{
			SimManager.instance.CollectFossil(colObj.gameObject);
		}
		else if(colObj.tag == "Den")
		{
			SimManager.instance.EnteredDen();
		}
		else if(colObj.tag == "Mate")
		{
			SimManager.instance.FoundMate();
		}
	}

	private void OnTriggerExit(Collider colObj)
	{
		// The isInWater check pairs this exit with the enter above, so the drink button is hidden
		// only after it was shown.
		if(colObj.tag == "Water" && isInWater)
		{
			SimManager.instance.ShowDrinkButton(false);
			isInWater = false;
		}
		else if(colObj.tag == "Den")
		{
			SimManager.instance.ExitDen();
		}
		else if(colObj.tag == "Mate")
		{
			SimManager.instance.LeftMate();
		}
	}
}
