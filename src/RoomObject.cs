/*
 * Holds three editor-assigned reference points for a room object, start, end and top, with no
 * behavior of its own.
 */
using UnityEngine;

public class RoomObject : MonoBehaviour
{
	public Transform startPoint;
	public Transform endPoint;
	public Transform topPoint;
}
