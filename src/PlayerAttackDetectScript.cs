/*
 * Routes trigger hits by this detector's own tag and the other collider's tag. A bite eats snacks
 * and eggs or bites enemies, a roar stuns enemies, and a swipe eats snacks or swipes enemies.
 * Other tags are ignored.
 */
using UnityEngine;

public class PlayerAttackDetectScript : MonoBehaviour
{	
	[SerializeField]
	PlayerController playerScript;
	void OnTriggerEnter (Collider colObj)
	{
		if(tag == "BiteDetector")
		{
			if(colObj.tag == "Snack")
			{
				playerScript.EatSnack(colObj.gameObject);
			}else if(colObj.tag == "Egg")
			{
				playerScript.EatEgg(colObj.gameObject);
			}else if(colObj.tag == "Enemy")
			{
				playerScript.BiteEnemy(colObj.gameObject);
			}
			
		}else if(tag == "RoarDetector")
		{
			if(colObj.tag == "Enemy")
			{
				playerScript.StunEnemy(colObj.gameObject);
			}
		}else if (tag == "SwipeDetector")
		{
			if(colObj.tag == "Snack")
			{
				playerScript.EatSnack(colObj.gameObject);
			}
			if(colObj.tag == "Enemy")
			{
				playerScript.SwipeEnemy(colObj.gameObject);
			}
		}
	}
}
