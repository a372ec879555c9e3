// Stand-in for the iTween animation library: MoveTo at a speed, then the oncomplete message.
// Only the calls the game makes.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Vector3 destination;
	private float speed;
	private GameObject completeTarget;
	private string complete;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for(int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	/// <summary>
	/// Only these four keys are read; iTween also takes others, such as time, delay and easetype.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.destination = (Vector3)args["position"];
		tween.speed = (float)args["speed"];
		tween.completeTarget = (GameObject)args["oncompletetarget"];
		tween.complete = (string)args["oncomplete"];
	}

	private void Update()
	{
		Vector3 left = destination - transform.position;
		float step = speed * Time.deltaTime;
		if(left.magnitude > step)
		{
			transform.position += Vector3.Normalize(left) * step;
			return;
		}
		transform.position = destination;
		Destroy(this);
		if(completeTarget != null && complete != null)
		{
			completeTarget.SendMessage(complete);
		}
	}
}
