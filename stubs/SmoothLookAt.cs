// Stand-in for the SmoothLookAt camera script: while enabled with a target, turns its object
// about Y towards the target, smoothly.
using UnityEngine;

public class SmoothLookAt : MonoBehaviour
{
	public Transform target;
	public float damping = 6;

	private void LateUpdate()
	{
		if(target != null)
		{
			Vector3 d = target.position - transform.position;
			if(d.x != 0 || d.z != 0)
			{
				float heading = transform.eulerAngles.y;
				float wanted = (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI);
				float turn = ((wanted - heading) % 360 + 540) % 360 - 180;
				transform.eulerAngles = new Vector3(0, heading + turn * Mathf.Clamp(damping * Time.deltaTime, 0, 1), 0);
			}
		}
	}
}
