// Stand-in for the HUDText add-on of NGUI: floating numbers over a character. A small working
// replacement: nothing is drawn; the host prints each value added.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	// Every value added, for the host's print-out, which takes them.
	internal readonly List<object> added = new List<object>();

	public void Add(object value, Color color, float stayDuration)
	{
		added.Add(value);
	}

	public void Add(object value, Color color, float stayDuration, bool floatUp)
	{
		Add(value, color, stayDuration);
	}
}
