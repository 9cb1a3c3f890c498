/*
 * Holds a room's anchor transforms, places the room so its start point lands on a given position,
 * toggles the spawn point marker, and adds at most one checkpoint instance under the spawn point.
 */
using UnityEngine;

public class RoomDef : MonoBehaviour
{
	
	public Transform startPoint;
	public Transform endPoint;
	public Transform spawnPoint;
	public Transform finishPos;
	public Transform[] savePoints;

	private Transform checkpoint;

	public bool canBeSpawnRoom;
	public bool canBeLastRoom;

	public Vector3 SpawnPointPos {
		get { return spawnPoint.position; }
	}

	public Vector3 EndPointLocalPos {
		get { return endPoint.localPosition; }
	}

	public Vector3 EndPointPos {
		// Adds the local offset to the room position, so it ignores rotation and scale and matches
		// endPoint's world position only for an unrotated, unscaled room with endPoint as a direct
		// child.
		get { return transform.position + endPoint.localPosition; }
	}

	public Vector3 StartPointLocalPos {
		get { return startPoint.localPosition; }
	}

	public void PlaceOnPosition (Vector3 stickPosition)
	{
		// Example: start point at local (0,0,-5) and stickPosition (0,0,20) puts the room origin
		// at (0,0,25).
		transform.position = stickPosition - startPoint.localPosition;
	}

	private void Start ()
	{
	}

	void OnEnable ()
	{
	}

	void OnDisable ()
	{
	}

	public void ShowSpawnPoint ()
	{
		if (null != spawnPoint) {
			spawnPoint.gameObject.SetActive (true);
		}
	}

	public void HideSpawnPoint ()
	{
		if (null != spawnPoint) {
			spawnPoint.gameObject.SetActive (false);
		}
	}

	public void AddCheckpoint (Transform checkpointPrefab)
	{
		// Only one checkpoint is ever created per room.
		if (null != checkpoint) {
			return;
		}
		checkpoint = Instantiate<Transform> (checkpointPrefab, spawnPoint);
		// With spawnPoint a direct, unrotated child, this puts the checkpoint at the spawn point's
		// x and the room origin's y and z.
		var position = -spawnPoint.localPosition;
		position.x = 0f;
		checkpoint.localPosition = position;
	}

}
