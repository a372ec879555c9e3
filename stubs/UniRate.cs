// Stand-in for the UniRate rating plug-in. The rating service is not rebuilt: asking to rate
// only logs that the player asked.
using UnityEngine;

public class UniRate : MonoBehaviour
{
	public void UniRateUserWantToRate()
	{
		Debug.Log("UniRate: the player asked to rate the game");
	}
}
