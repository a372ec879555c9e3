/*
 * Makes the enemy flee when enabled: it turns a random amount up to 20° either way, runs forward
 * at moveSpeed, and hands back to idle after 10 s.
 */
using UnityEngine;

public class EnemyEvasiveBehavior : MonoBehaviour {
	[SerializeField] Animation myAnimation;
	Transform myTransform;
	[SerializeField] float moveSpeed = 5;
	[SerializeField] string runClipName;
	// Use this for initialization
	void OnEnable () {
		myTransform = transform;
		myTransform.Rotate(new Vector3(0f, Random.Range (-20f, 20f),0f));
		myAnimation.CrossFade(runClipName, 0.5f);
		// Velocity is set once here and not kept up each frame.
		myTransform.rigidbody.velocity = myTransform.TransformDirection(new Vector3(0.0f, 0.0f, moveSpeed));
		Invoke ("ReturnToIdle", 10f);
	}

	void ReturnToIdle () {
		GetComponent<EnemyIdleBehavior>().enabled = true;
		GetComponent<EnemyEvasiveBehavior>().enabled = false;
	}
}
