/*
 * Moves the mate toward the player. Every half second UpdateReactions compares the distance
 * against followDistance and sets a movement state. FixedUpdate then turns that state into a
 * velocity along the local z axis, or a stop. SmoothLookAt keeps the mate facing the player, so
 * walking forward closes the gap. OnEnable and StartFollowing start the polling, OnDisable and
 * ReturnToIdle cancel it, and SetDenMode and Reset swap between two pairs of distance and speed
 * values.
 */
using UnityEngine;

public class MateFollowBehavior : MonoBehaviour {
	public enum Directions{forward, backward, left, right, still};
	public enum Distance{close,far};

	Directions enemyMovementState = Directions.still;
	Distance playerDistance = Distance.far;

	[SerializeField]
	Animation myAnimation;

	Transform playerTransform;
	Transform myTransform;

	bool canDoAction;

	[SerializeField]
	string idleAnimationName;
	[SerializeField]
	string walkForwardAnimationName;
	[SerializeField]
	string walkBackwardAnimationName;
	[SerializeField]
	string sitAnimationName;

	[SerializeField]
	float followDistance = 9f;
	[SerializeField]
	float movementSpeed = 15f;

	Vector3 denCenter;

	public bool lockedOn;

	void Start () 
	{
		myTransform = transform;
		denCenter = SimManager.instance.GetDenCenter();
	}

	void OnEnable()
	{
		// Clears a pending DisableScript from ReturnToIdle and keeps UpdateReactions from being
		// scheduled twice.
		CancelInvoke ();

		canDoAction = true;
		playerTransform = SimManager.instance.curPlayer.transform;
		GetComponent<SmoothLookAt>().target = playerTransform;
		GetComponent<SmoothLookAt>().enabled = true;
		rigidbody.isKinematic = false;
		// Set here too because OnEnable runs before Start on the first enable.
		myTransform = transform;
		denCenter = SimManager.instance.GetDenCenter();
		InvokeRepeating("UpdateReactions", 0.5f, 0.5f);
	}

	public void Reset()
	{
		followDistance = 9f;
		movementSpeed = 15f;
	}

	public void SetDenMode()
	{
		followDistance = 12f;
		movementSpeed = 8f;
	}

	public void StartFollowing()
	{
		CancelInvoke();
		canDoAction = true;
		GetComponent<SmoothLookAt>().target = playerTransform;
		GetComponent<SmoothLookAt>().enabled = true;
		InvokeRepeating("UpdateReactions", 0.5f, 0.5f);
	}

	void OnDisable()
	{
		canDoAction = false;
		GetComponent<SmoothLookAt>().target = playerTransform;
		GetComponent<SmoothLookAt>().enabled = false;
		CancelInvoke();
	}

	void Update ()
	{
		// Once a clip finishes, this fades back to idle over one second.
		if(!myAnimation.isPlaying)	
		{
			canDoAction = true;
			myAnimation.CrossFade(idleAnimationName, 1f);
		}
	}

	void FixedUpdate()
	{
		Vector3 relativePos = Vector3.zero;
		switch(enemyMovementState)
		{
		case Directions.forward : relativePos = new Vector3(0,0, movementSpeed); WalkForward(relativePos); break;
		case Directions.backward : relativePos = new Vector3(0,0, -movementSpeed); WalkBackward(relativePos); break;
		// Still zeroes all velocity, including vertical; left and right have no case and leave
		// velocity unchanged.
		case Directions.still: rigidbody.velocity = myTransform.TransformDirection(Vector3.zero); break;
		}
	}
	
	public void ReturnToIdle()
	{
		lockedOn = false;
		CancelInvoke();
		GetComponent<SmoothLookAt>().enabled = false;
		// Walks toward the den center for 2 seconds, then disables itself; with SmoothLookAt off,
		// nothing turns it back toward the player.
		myTransform.LookAt(denCenter);
		enemyMovementState = Directions.forward;
		Invoke("DisableScript", 2f);
	}

	void DisableScript()
	{
		GetComponent<MateFollowBehavior>().enabled = false;
	}


	public void SetBornVariables(Vector3 newDenCenter)
	{
		myTransform = transform;
		denCenter = newDenCenter;
	}

	public void UpdateReactions()
	{
		float distToPlayer = Vector3.Distance(playerTransform.position, myTransform.position);

		// With the default of 9, a distance of 9 counts as close and 9.1 as far; den mode raises
		// the threshold to 12.
		if(distToPlayer > followDistance)
		{
			playerDistance = Distance.far;
		}else{	
			playerDistance = Distance.close;
		}

		ReactToPlayer();
	}

	void ReactToPlayer()
	{
		if(playerDistance == Distance.far)
			enemyMovementState = Directions.forward;
		else if(playerDistance == Distance.close)
		{
			PlayIdle();
			enemyMovementState = Directions.still;
		}
	}

	public void Sit()
	{
		myAnimation.CrossFade(sitAnimationName, 0.5f);
	}

	void AllowAction()
	{
		canDoAction = true;
	}

	void PauseAction()
	{
		canDoAction = false;
	}

	void WalkForward(Vector3 moveSpeeds)
	{
		myAnimation.CrossFade(walkForwardAnimationName, 0.2f);
		// Converts the local z speed to world space, e.g. speed 15 while facing world +x gives
		// velocity (15,0,0).
		rigidbody.velocity = myTransform.TransformDirection(moveSpeeds);
	}
	void WalkBackward(Vector3 moveSpeeds)
	{
		myAnimation.CrossFade(walkBackwardAnimationName, 0.2f);
		rigidbody.velocity = myTransform.TransformDirection(moveSpeeds);
	}
	void PlayIdle()
	{
		myAnimation.CrossFade(idleAnimationName, 0.2f);
	}
}
