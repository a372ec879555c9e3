// Stand-in for the HUDText add-on of NGUI: floating numbers over a character. A small working
// replacement: each value added shows for its stay duration, then is dropped.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	private readonly List<KeyValuePair<object, float>> shown = new List<KeyValuePair<object, float>>();
	// Every value added, for the host's print-out, which takes them.
	internal readonly List<object> added = new List<object>();

	public void Add(object value, Color color, float stayDuration)
	{
		shown.Add(new KeyValuePair<object, float>(value, Time.time + stayDuration));
		added.Add(value);
	}

	public void Add(object value, Color color, float stayDuration, bool floatUp)
	{
		Add(value, color, stayDuration);
	}

	private void Update()
	{
		shown.RemoveAll(entry => entry.Value <= Time.time);
	}
}
