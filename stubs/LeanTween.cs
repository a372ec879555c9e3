// Stand-in for the LeanTween tweening library: linear tweens, run each frame by a ticker
// behaviour made on first use. Only the calls the game makes.
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
	private class Tween
	{
		public GameObject target;
		public float from, to, time, passed;
		public System.Action<GameObject, float> apply;
	}

	private static LeanTween ticker;
	private static readonly List<Tween> tweens = new List<Tween>();

	private static void Add(GameObject go, float from, float to, float time, System.Action<GameObject, float> apply)
	{
		if(ticker == null)
		{
			tweens.Clear();
			ticker = new GameObject("LeanTween").AddComponent<LeanTween>();
		}
		tweens.Add(new Tween { target = go, from = from, to = to, time = time, apply = apply });
	}

	public static void rotateY(GameObject go, float to, float time)
	{
		Add(go, go.transform.eulerAngles.y, to, time, (g, v) => g.transform.eulerAngles = new Vector3(0, v, 0));
	}

	public static void moveY(GameObject go, float to, float time)
	{
		Add(go, go.transform.position.y, to, time, (g, v) => g.transform.position = new Vector3(g.transform.position.x, v, g.transform.position.z));
	}

	// Sends the method its value every frame, the last time with to.
	public static void value(GameObject go, string method, float from, float to, float time)
	{
		Add(go, from, to, time, (g, v) => g.SendMessage(method, v));
	}

	public static void cancel(GameObject go)
	{
		tweens.RemoveAll(t => t.target == go);
	}

	private void Update()
	{
		foreach(Tween tween in tweens.ToArray())
		{
			tween.passed += Time.deltaTime;
			if(tween.target == null || tween.passed >= tween.time)
			{
				tweens.Remove(tween);
			}
			if(tween.target != null)
			{
				tween.apply(tween.target, Mathf.Lerp(tween.from, tween.to, tween.passed / tween.time));
			}
		}
	}
}
