/*
 * Wanders an enemy that is not engaged, using self-rescheduling Invoke loops. TiltFish yaws 20°
 * either way every 2–7 s, TurnAround flips 180° every 10–15 s, and ChangeSpeed picks a gait every
 * 2–7 s. ChangeSpeed eases moveSpeed through LeanTween, which calls SetMoveSpeed. Velocity writes
 * skip kinematic bodies and keep vertical velocity. Disabling the component or calling
 * CancelAllInvokes stops the loops, and OnEnable restarts them.
 */
using UnityEngine;

public class EnemyIdleBehavior: MonoBehaviour
{
	public Vector3 initPosition;
		private float moveSpeed = 0.04f;
		private Tilt tiltState = Tilt.even;
	private Speed swimSpeed = Speed.normal;
	private Transform myTransform;
	private Rigidbody myRigidbody;
	[SerializeField] float normalSpeed = 1f;
	private float minTiltTime = 2.0f;
	private float maxTiltTime = 7.0f;
	private float minTurnTime = 10.0f;
	private float maxTurnTime = 15.0f;
	
	[SerializeField] Animation myAnimation;
	[SerializeField] string[] idleAnimationNames;
	[SerializeField] string walkAnimationName;
	[SerializeField] string runAnimationName;
	[SerializeField] string eatAnimationName;
	
	void Start ()
	{
		myTransform = transform;
		myRigidbody = rigidbody;
		Invoke ("TiltFish", Random.Range (minTiltTime, maxTiltTime));
		Invoke ("TurnAround", Random.Range (minTurnTime, maxTurnTime));
		ChangeSpeed ();
	}

	void OnEnable () {
		// On the first enable Start has not run yet, so myTransform is null and Start begins the
		// loops instead; later enables level the rotation and restart them.
		if(myTransform != null){
			myTransform.eulerAngles = Vector3.zero;
			Invoke ("TiltFish", Random.Range (minTiltTime, maxTiltTime));
			Invoke ("TurnAround", Random.Range (minTurnTime, maxTurnTime));
			ChangeSpeed ();
		}
	}

	void OnDisable () {
		swimSpeed = Speed.still;
		CancelInvoke();
	}

	public void CancelAllInvokes () {
		swimSpeed = Speed.still;
		CancelInvoke();
	}

	public void Eaten () {
		CancelInvoke ("TiltFish");
		CancelInvoke ("ChangeSpeed");
		CancelInvoke("TurnAround");
		// Stops the loops and returns the object to the pool after 0.5 s.
		Invoke("DestroySelf", 0.5f);
	}	
	
	void DestroySelf () {
		// Cancels running tweens so a pooled object is not moved or rotated by leftovers.
		LeanTween.cancel(gameObject);
		SimManager.instance.ReturnDinosaur (gameObject);
	}
	
	public void TurnAround ()
	{
		StopMoving ();
		LeanTween.rotateY (gameObject, myTransform.eulerAngles.y + 180, 1f);
		Invoke ("TurnAround", Random.Range (minTurnTime, maxTurnTime));
	}
		
	
	void ChangeSpeed ()
	{
		StopMoving ();
		// Values 0–1 give normal (20%), 2–5 give slow (40%), and 6–9 give still (40%).
		int percentage = Random.Range (0, 10);
		
		if (percentage < 2) { //20% chance
			swimSpeed = Speed.normal;
		} else if (percentage >= 2 && percentage <= 5) { //40% chance
			swimSpeed = Speed.slow;
		} else { //40% chance
			swimSpeed = Speed.still;
		}
		
		if (swimSpeed == Speed.still) {
			StopMoving ();
			myAnimation.CrossFade (idleAnimationNames[Random.Range(0, idleAnimationNames.Length)]);
		}else if (swimSpeed == Speed.slow) {
			myAnimation.CrossFade (walkAnimationName);
			// Tweens from the current moveSpeed, which StopMoving has just set to zero, up to a
			// quarter of normalSpeed over 1 s: for example, 1 becomes 0.25.
			LeanTween.value (gameObject, "SetMoveSpeed", moveSpeed, normalSpeed / 4, 1f);
		}else if (swimSpeed == Speed.normal) {
			myAnimation.CrossFade (runAnimationName);
			LeanTween.value (gameObject, "SetMoveSpeed", moveSpeed, normalSpeed, 1f);
		}
		
		if (swimSpeed == Speed.fast) {
			Invoke ("ChangeSpeed", Random.Range (minTiltTime/3, maxTiltTime/3));
		} else {
			Invoke ("ChangeSpeed", Random.Range (minTiltTime, maxTiltTime));
		}
	}
	
	void TiltFish ()
	{
		if (Random.Range (0, 2) == 0) {
			LeanTween.rotateY (gameObject, myTransform.eulerAngles.y + 20, 1.0f);
		} else {
			LeanTween.rotateY (gameObject, myTransform.eulerAngles.y - 20, 1.0f);
		}
		// After the one-second turn, this reapplies moveSpeed along the new facing, because the
		// velocity still points the old way.
		Invoke ("ResetMoveSpeed", 1.0f);
		Invoke ("TiltFish", Random.Range (minTiltTime, maxTiltTime));
	}
		
	void FlipFishTilt ()
	{
		LeanTween.rotateY (gameObject, -myTransform.eulerAngles.y, 5 / moveSpeed);
	}
	
	void ResetMoveSpeed ()
	{
		if (!myRigidbody.isKinematic) {
			myRigidbody.velocity = myTransform.TransformDirection (new Vector3 (0.0f, transform.rigidbody.velocity.y, moveSpeed));
		}
	}
	
	private void StopMoving ()
	{
		// Zeroing moveSpeed before writing velocity also makes the next speed tween start from
		// zero.
		moveSpeed = 0.0f;
		if (!myRigidbody.isKinematic) {
			myRigidbody.velocity = myTransform.TransformDirection (new Vector3 (0.0f, transform.rigidbody.velocity.y, moveSpeed));
		}
	}
	
	
	void SetMoveSpeed (float newVal)
	{
		moveSpeed = newVal;
		if (!myRigidbody.isKinematic) {
			myRigidbody.velocity = myTransform.TransformDirection (new Vector3 (0.0f, transform.rigidbody.velocity.y, moveSpeed));
		}
	}

	private enum Tilt
	{
		up,
		down,
		even
	}

	private enum Speed
	{
		still,
		slow,
		normal,
		fast,
	}

	public void ResetState () {
		// Moves the body back to initPosition only; rotation and the running loops are left as
		// they are.
		myTransform.position = initPosition;
	}
}
