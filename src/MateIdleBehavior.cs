/*
 * Makes the mate wander idly through randomly timed Invoke loops that each reschedule themselves.
 * TiltFish turns it 20 degrees either way, TurnAround turns it 180 degrees, and ChangeSpeed picks
 * still or slow movement and tweens moveSpeed through SetMoveSpeed. Velocity is always set along
 * the local z axis. OnDisable and CancelAllInvokes stop the loops and set the speed state to
 * still. OnEnable restarts the loops once Start has cached the transform.
 */
using UnityEngine;

public class MateIdleBehavior : MonoBehaviour {
	Transform myTransform;

	public Vector3 initPosition;

	[SerializeField]
	Animation myAnimation;
	[SerializeField]
	string[] idleAnimationNames;
	[SerializeField]
	string walkAnimationName;
	[SerializeField]
	string runAnimationName;
	[SerializeField]
	string eatAnimationName;

	float moveSpeed = 0.04f;
	Speed swimSpeed = Speed.normal;
	enum Speed {still, slow, normal, fast};
	[SerializeField]
	float normalSpeed = 1f;

	float minTiltTime = 2f;
	float maxTiltTime = 7f;

	float minTurnTime = 10f;
	float maxTurnTime = 15f;

	void Start ()
	{
		myTransform = transform;

		Invoke("TiltFish", Random.Range(minTiltTime, maxTiltTime));
		Invoke("TurnAround", Random.Range(minTurnTime, maxTurnTime));
		ChangeSpeed();

	}

	void OnEnable()
	{
		// myTransform is null on the first enable, since OnEnable runs before Start; Start
		// launches the loops then, so they are not scheduled twice.
		if(myTransform != null)
		{
			// Wandering restarts from zero rotation after each re-enable.
			myTransform.eulerAngles = Vector3.zero;
			Invoke("TiltFish", Random.Range(minTiltTime, maxTiltTime));
			Invoke("TurnAround", Random.Range(minTurnTime, maxTurnTime));
			ChangeSpeed();
		}
	}

	void OnDisable()
	{
		swimSpeed = Speed.still;
		CancelInvoke();
	}

	public void CancelAllInvokes()
	{
		swimSpeed = Speed.still;
		CancelInvoke();
	}

	public void Eaten()
	{
		CancelInvoke("TiltFish");
		CancelInvoke("ChangeSpeed");
		CancelInvoke("TurnAround");
		Invoke("DestroySelf", 0.5f);
	}

	public void TurnAround()
	{
		StopMoving();
		LeanTween.rotateY(gameObject, myTransform.eulerAngles.y + 180f, 1f);
		Invoke("TurnAround", Random.Range(minTurnTime, maxTurnTime));
	}

	void ChangeSpeed()
	{
		StopMoving();

		// Values 0 to 5 choose slow and 6 to 9 choose still.
		int randNum = Random.Range(0, 10);
		if(randNum < 2)
		{
			swimSpeed = Speed.slow;
		}else if(randNum >= 2 && randNum <= 5)
		{
			swimSpeed = Speed.slow;
		}else {	
			swimSpeed = Speed.still;
		}

		if(swimSpeed == Speed.still)
		{
			StopMoving();
			myAnimation.CrossFade(idleAnimationNames[Random.Range(0, idleAnimationNames.Length)]);
		}else if(swimSpeed == Speed.slow)
		{
			myAnimation.CrossFade(walkAnimationName);
			// StopMoving has just zeroed moveSpeed, so this ramps from 0 to normalSpeed/4 (0.25 by
			// default) over one second.
			LeanTween.value(gameObject, "SetMoveSpeed", moveSpeed, normalSpeed/4f, 1f);
		}else if(swimSpeed == Speed.normal)
		{
			myAnimation.CrossFade(runAnimationName);
			LeanTween.value(gameObject, "SetMoveSpeed", moveSpeed, normalSpeed, 1f);
		}

		if(swimSpeed == Speed.fast)
		{
			Invoke("ChangeSpeed", Random.Range(minTiltTime/3f, maxTiltTime/3f));
		}else{
			// The next speed change comes after 2 to 7 seconds.
			Invoke("ChangeSpeed", Random.Range(minTiltTime, maxTiltTime));
		}
	}

	public void CrossFadeIdleAnimation()
	{
		myAnimation.CrossFade(idleAnimationNames[Random.Range(0, idleAnimationNames.Length)], 1f);
	}

	void TiltFish()
	{
		if(Random.Range(0, 2)  == 0)
		{
			LeanTween.rotateY(gameObject, myTransform.eulerAngles.y + 20f, 1f);
		}else{
			LeanTween.rotateY(gameObject, myTransform.eulerAngles.y - 20f, 1f);
		}

		// After the one-second turn ends, velocity is reapplied along the new facing.
		Invoke("ResetMoveSpeed", 1f);
		Invoke("TiltFish", Random.Range(minTiltTime, maxTiltTime));
	}

	void FlipFishTilt()
	{
		LeanTween.rotateY(gameObject, -myTransform.eulerAngles.y, 5f/moveSpeed);
	}

	void ResetMoveSpeed()
	{
		rigidbody.velocity = myTransform.TransformDirection(new Vector3(0, transform.rigidbody.velocity.y, moveSpeed));
	}

	void StopMoving()
	{
		moveSpeed = 0f;
		rigidbody.velocity = myTransform.TransformDirection(new Vector3(0, transform.rigidbody.velocity.y, moveSpeed));
	}

	void SetMoveSpeed(float newVal)
	{
		moveSpeed = newVal;
		// Kinematic bodies keep the stored speed but get no velocity.
		if(!rigidbody.isKinematic)
		{
			rigidbody.velocity = myTransform.TransformDirection(new Vector3(0, transform.rigidbody.velocity.y, moveSpeed));
		}
	}

	public void ResetState()
	{
		myTransform.position = initPosition;
	}
}
