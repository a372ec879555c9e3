/*
 * Routes perimeter trigger events and outside requests to the enemy's behaviour components. Its
 * behaviour type decides whether provocation enables the aggressive or the evasive component, and
 * idle behaviour is disabled and its timers cancelled before the switch. Walls send an enemy back
 * to idle and turn it around.
 */
using UnityEngine;

public class EnemyBehaviorController: MonoBehaviour {
	[System.Serializable]
	public enum BehaveType{ Aggressive, Neutral, Evasive }
	[SerializeField] BehaveType myBehavior;
	[SerializeField] EnemyIdleBehavior myIdleBehavior;
	[SerializeField] EnemyAggressiveScript myAgressiveBehavior;
	[SerializeField] EnemyEvasiveBehavior myEvasiveBehavior;
	[SerializeField] float chanceToReact = 0.8f;
	[SerializeField] AudioClip aggrivatedSound;
	public int enemyIndex;
	
	public void PerimeterBreach (Collider colObj) {
		if(colObj.tag == "Player"){
			// With chanceToReact 0.8, 80% of player entries provoke; Neutral enemies ignore the
			// perimeter entirely.
			if(Random.Range (0f, 1f) < chanceToReact){
				if(myBehavior == BehaveType.Aggressive){
					myIdleBehavior.enabled = false;
					myIdleBehavior.CancelAllInvokes();
					myAgressiveBehavior.enabled = true;
					// Plays only when the audio source is silent, so repeated breaches do not pile
					// up sounds.
					if(!audio.isPlaying){
						audio.PlayOneShot(aggrivatedSound);
					}
				}else if (myBehavior == BehaveType.Evasive){
					myIdleBehavior.enabled = false;
					myIdleBehavior.CancelAllInvokes();
					myEvasiveBehavior.enabled = true;
					if(!audio.isPlaying){
						audio.PlayOneShot(aggrivatedSound);
					}
				}
			}
		}else if (colObj.tag == "EnemyWall"){
			// Only a live, enabled aggressive enemy that is not locked on is sent back to idle;
			// the idle turn happens in every wall case.
			if(myAgressiveBehavior.enabled == true && !myAgressiveBehavior.lockedOn && !myAgressiveBehavior.dead){
				myAgressiveBehavior.ReturnToIdle();
			}
			myIdleBehavior.TurnAround ();
		}
	}

	public void PlayAgitatedSound () {
		audio.PlayOneShot(aggrivatedSound);
	}

	public void React () {
		// Unlike PerimeterBreach, a direct React treats Neutral like Aggressive.
		if(myBehavior == BehaveType.Aggressive || myBehavior == BehaveType.Neutral){
			myIdleBehavior.enabled = false;
			myIdleBehavior.CancelAllInvokes();
			myAgressiveBehavior.enabled = true;
		}else if (myBehavior == BehaveType.Evasive){
			myIdleBehavior.enabled = false;
			myIdleBehavior.CancelAllInvokes();
			myEvasiveBehavior.enabled = true;
		}
	}

	public void ReturnToBase(Transform lookTarget){
		if(myAgressiveBehavior.enabled == true){
			myAgressiveBehavior.ReturnToBase(lookTarget);
		}
	}
}
