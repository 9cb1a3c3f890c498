/*
 * Tracks how far the player has moved through the level as a 0–1 fraction.
 */
using UnityEngine;

public class LevelProgressControl
{
    public int CurrentLevel;

    public float CurrentProgressNormalized;
    public float DistanceRequired;

    public void Init()
    {
        CurrentLevel = GameData.Instance.CurrentLevel;

        // Skips the first and last rooms. For example, spawn x 10 and end x 110 give 100, so a
        // distance of 50 gives 0.5.
        RoomDef startRoom = WorldControl.Instance.Rooms[1];
        RoomDef endRoom = WorldControl.Instance.Rooms[WorldControl.Instance.Rooms.Count - 2];

        DistanceRequired = endRoom.EndPointPos.x - startRoom.SpawnPointPos.x;

        CurrentProgressNormalized = 0f;
    }

    public void UpdateDistance(float distanceNow)
    {
        CurrentProgressNormalized = Mathf.Clamp01(distanceNow / DistanceRequired);
    }
}
