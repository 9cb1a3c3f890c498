/*
 * Adds a checkpoint to its room in Awake, using the prefab held by WorldControl, so
 * WorldControl.Instance must already exist.
 */
using UnityEngine;

public class CheckpointCreator : MonoBehaviour
{
	[SerializeField] private RoomDef room;

	/// <summary>
	/// Инициализация чекпоинта
	/// </summary>
	private void Awake()
	{
		room.AddCheckpoint(WorldControl.Instance.CheckpointPrefab);
	}
}
