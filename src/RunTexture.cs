/*
 * Scrolls the renderer's main texture every frame by subtracting both offset speeds.
 */
using UnityEngine;

public class RunTexture : MonoBehaviour
{
	public float offsetSpeed;
	public float offsetSpeedX;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
		renderer.material.mainTextureOffset -= new Vector2(offsetSpeedX, offsetSpeed);
	}
}
