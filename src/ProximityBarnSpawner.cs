/*
 * When an object tagged SpawnEnabler enters the trigger in daytime, it borrows barn animals from
 * SimManager and activates them around the spawner. When it leaves, each animal is sent back
 * toward the spawner. Five seconds later, the animals are returned to SimManager and the local
 * list is emptied.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProximityBarnSpawner : MonoBehaviour
{
	private Transform myTransform;
	public bool isActive;
	public List<GameObject> myDinos = new List<GameObject>();
	
	private void Start()
	{
		myTransform = transform;
	}

	private void ActivateSpawner()
	{
		// Cancels a pending deactivation so a quick exit and re-entry does not return the new
		// animals.
		if(isActive == false && SimManager.instance.isDaytime)
		{
			isActive = true;
			CancelInvoke("DeactivateSpawner");
			
			myDinos = SimManager.instance.GetBarnAnimals();
			
			foreach(GameObject myDino in myDinos)
			{
				myDino.SetActive(true);
				// Spreads the animals up to 4 units from the spawner on X and Z, at the spawner's
				// height.
				myDino.transform.position = new Vector3(Random.Range(myTransform.position.x - 4.0f, myTransform.position.x + 4.0f), myTransform.position.y, Random.Range(myTransform.position.z - 4.0f, myTransform.position.z + 4.0f));
				myDino.transform.eulerAngles = new Vector3(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
				myDino.GetComponent<EnemyIdleBehavior>().initPosition = myTransform.position;
			}
		}
		else
		{
			// Re-entering before the 5 s return keeps the animals that are already out.
			CancelInvoke("DeactivateSpawner");
		}
	}

	private void DeactivateSpawner()
	{
		isActive = false;
		SimManager.instance.ReturnBarnAnimals(myDinos);
		// Emptying the list makes a later BeginDeactivation with no activation send out no
		// ReturnToBase calls.
		myDinos.Clear();
	}

	private void BeginDeactivation()
	{
		foreach(GameObject myDino in myDinos)
		{
			myDino.GetComponent<EnemyBehaviorController>().ReturnToBase(myTransform);
		}
		Invoke("DeactivateSpawner", 5.0f);
	}

	private void OnTriggerEnter(Collider colObj)
	{
		if(colObj.tag == "SpawnEnabler")
		{
			ActivateSpawner();
		}
	}

	private void OnTriggerExit(Collider colObj)
	{
		if(colObj.tag == "SpawnEnabler")
		{
			BeginDeactivation();
		}
	}
}
