/*
 * Passes every collider entering this trigger to the linked EnemyBehaviorController's
 * PerimeterBreach.
 */
using UnityEngine;

public class PerimeterDetectionScript : MonoBehaviour
{	
	[SerializeField]
	EnemyBehaviorController myBehaviorController;

	void OnTriggerEnter(Collider colObj)
	{
		myBehaviorController.PerimeterBreach(colObj);
	}
}
