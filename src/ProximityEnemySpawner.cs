/*
 * Borrows dinosaurs from SimManager and scatters them within 4 units of the spawner when a
 * SpawnEnabler object enters its trigger. On exit, it sends each one toward the spawner and
 * returns them 5 s later. A re-entry within that delay cancels the return.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProximityEnemySpawner : MonoBehaviour
{
	private Transform myTransform;
	
	[SerializeField] private GameObject[] eggPrefabs;
	private GameObject myEgg;
	public bool isActive;
	public List<GameObject> myDinos = new List<GameObject>();
	
	private void Start()
	{
		myTransform = transform;
	}

	private void ActivateSpawner()
	{
		// Unlike the barn spawner, this one has no daytime condition.
		if(isActive == false)
		{
			isActive = true;
			
			myDinos = SimManager.instance.GetDinosaurs();
			
			foreach(GameObject myDino in myDinos)
			{
				myDino.SetActive(true);
				// Uses a random X and Z offset of ±4 and a random yaw; initPosition anchors each
				// dinosaur to the spawner.
				myDino.transform.position = new Vector3(Random.Range(myTransform.position.x - 4.0f, myTransform.position.x + 4.0f), myTransform.position.y, Random.Range(myTransform.position.z - 4.0f, myTransform.position.z + 4.0f));
				myDino.transform.eulerAngles = new Vector3(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
				myDino.GetComponent<EnemyIdleBehavior>().initPosition = myTransform.position;
			}
		}
		else
		{
			// While still active, re-entering only cancels the pending return.
			CancelInvoke("DeactivateSpawner");
		}
	}

	private void DeactivateSpawner()
	{
		
		isActive = false;
		SimManager.instance.ReturnDinosaurs(myDinos);
		// Emptying the list makes later deactivations send out no ReturnToBase calls.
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
