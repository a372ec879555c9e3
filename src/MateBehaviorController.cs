/*
 * Switches a companion animal between wandering, following the player, sitting, sleeping, howling
 * and eating a treat by enabling the idle or the follow behavior component and toggling kinematic
 * physics. Howl and EatTreat clear canAct, which the guarded commands check first. Until EndHowl
 * or the iTween completion callback EatTheTreat sets canAct again, those commands are ignored.
 * Objects tagged "Puppy" howl slower and stop closer to treats.
 */
using UnityEngine;

public class MateBehaviorController : MonoBehaviour {
	Transform myTransform;

	[SerializeField]
	Animation myAnimation;

	[SerializeField]
	MateIdleBehavior myIdleBehavior;
	[SerializeField]
	MateFollowBehavior myFollowBehavior;

	[SerializeField]
	string walkAnimationName, howlAnimationName, eatAnimationName, barkAnimationName, sleepAnimationName;

	[SerializeField]
	ParticleSystem myLoveParticles;

	[SerializeField]
	AudioClip howlSound, barkSound, loveSound, chewSound;

	GameObject curTreat;

	bool canAct = true;

	public void Start()
	{
		myTransform = transform;
		// Howl playback runs at 1.2 speed, or 0.3 for a Puppy.
		myAnimation[howlAnimationName].speed = 1.2f;
		if(tag == "Puppy")
		{
			myAnimation[howlAnimationName].speed = 0.3f;
		}
	}

	public void ResetMate()
	{
		rigidbody.isKinematic = false;
		myIdleBehavior.enabled = true;
		myFollowBehavior.enabled = false;
		myFollowBehavior.Reset();
	}

	public void GetLoved()
	{
		myLoveParticles.Play();
		Debug.Log("Getting Loved");
		myAnimation.CrossFade(barkAnimationName, 0.3f);
		audio.PlayOneShot(barkSound);
		audio.PlayOneShot(loveSound);


		if(tag != "Puppy")
		{
			// Non-puppies skip the first three seconds of the bark clip.
			myAnimation[barkAnimationName].time = 3f;
		}
	}

	public void GoToSleep()
	{
		myAnimation.CrossFade(sleepAnimationName, 1f);
		myIdleBehavior.enabled = false;
		myFollowBehavior.enabled = false;
		// Unlike most actions here, this ignores canAct.
		rigidbody.isKinematic = true;
	}

	public void WakeUp()
	{
		Sit();
	}

	public void FollowPlayer()
	{
		if(canAct)
		{
			rigidbody.isKinematic = false;
			myIdleBehavior.enabled = false;
			myFollowBehavior.enabled = true;
		}
	}

	public void Idle()
	{
		if(canAct)
		{
			rigidbody.isKinematic = false;
			myIdleBehavior.enabled = true;
			myFollowBehavior.enabled = false;
			GetComponent<SmoothLookAt>().enabled = false;
		}
	}

	public void Sit()
	{
		if(canAct)
		{
			myIdleBehavior.enabled = false;
			myFollowBehavior.Sit();
			// Disabling follow runs its OnDisable, which turns SmoothLookAt off, so the look-at
			// must be re-enabled after this line and not before.
			myFollowBehavior.enabled = false;
			GetComponent<SmoothLookAt>().enabled = true;
			rigidbody.isKinematic = true;
		}
	}

	public void Howl()
	{
		if(canAct)
		{
			myIdleBehavior.enabled = false;
			myFollowBehavior.enabled = false;
			myAnimation.CrossFade(howlAnimationName, 0.1f);
			audio.PlayOneShot(howlSound);
			// For 1.3 seconds every canAct-guarded command is ignored.
			Invoke("EndHowl", 1.3f);
			canAct = false;
		}
	}

	void EndHowl()
	{
		canAct = true;
		Sit ();
	}

	public void EatTreat(GameObject newTreat)
	{
		if(canAct)
		{
			curTreat = newTreat;

			myIdleBehavior.enabled = false;
			myFollowBehavior.enabled = false;
			GetComponent<SmoothLookAt>().enabled = false;
			rigidbody.isKinematic = true;

			myTransform.LookAt(newTreat.transform.position);

			Vector3 lerpedPos;

			if(tag == "Puppy")
			{
				// The stop point lies this many units from the treat toward the mate: 1 for a
				// Puppy, 3.5 otherwise.
				lerpedPos = LerpByDistance(newTreat.transform.position, myTransform.position, 1f);
			}else{
				lerpedPos = LerpByDistance(newTreat.transform.position, myTransform.position, 3.5f);

			}

			// On arrival iTween calls EatTheTreat on this object, which restores canAct.
			iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(lerpedPos.x, 0.5f, lerpedPos.z) , "speed", 2f , "oncompletetarget", gameObject, "oncomplete", "EatTheTreat"));

			myAnimation.CrossFade(walkAnimationName, 0.1f);
			canAct = false;
		}
	}

	void DestroyTreat()
	{
		if(curTreat != null)
		{
			Destroy(curTreat);
		}
	}

	void EatTheTreat()
	{
		myAnimation.CrossFade(eatAnimationName, 0.4f);
		audio.PlayOneShot(chewSound);
		canAct = true;
		Invoke("Sit", 2f);
		Invoke("DestroyTreat", 2f);
	}

	public void EnteredDen()
	{
		// Enabling follow triggers its OnEnable and the reaction polling; if it is already
		// enabled, StartFollowing restarts the polling instead.
		if(!myFollowBehavior.enabled)
		{
			myFollowBehavior.enabled = true;
		}else{
			myFollowBehavior.StartFollowing();
		}
	}

	public void SetDenMode()
	{
		myIdleBehavior.enabled = false;
		myFollowBehavior.SetDenMode();
	}

	public void ExitDen()
	{
		myFollowBehavior.ReturnToIdle();
	}

	public Vector3 LerpByDistance(Vector3 A, Vector3 B, float x)
	{
		// Example: A (0,0,0), B (10,0,0) and x 3.5 give (3.5,0,0); if A equals B the direction is
		// zero and A is returned.
		return x * Vector3.Normalize(B - A) + A;
	}
	Vector3 Lerp(Vector3 start, Vector3 end, float percent)
	{
		return (start + percent*(end - start));
	}
}
