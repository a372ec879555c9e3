/*
 * Holds one number; Scene gives the eight chests indexes 0 to 7.
 */
using UnityEngine;

public class CollectableFossil : MonoBehaviour
{
	public int index;
}
