/*
 * Spins the object about the world Y axis by rotationSpeed degrees every physics step.
 */
using UnityEngine;

public class RotateConstantly : MonoBehaviour
{
	private Transform myTransform;
	[SerializeField] private float rotationSpeed;
	private void Start()
	{
		myTransform = transform;
	}

	private void FixedUpdate()
	{
		myTransform.Rotate(0, rotationSpeed, 0, Space.World);
	}
}
