/*
 * Builds the level track from room prefabs and tracks where the player respawns. Each level is
 * laid out as an empty room, then the level's rooms, a finish, and a trailing empty room, each
 * placed at the previous room's end point. Levels below the number of regular prefabs use one
 * fixed prefab. Higher levels read a room index list from RandomLevelsData. Restart and revive
 * rebuild the whole track, then pick the checkpoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldControl : MonoBehaviour
{
    public enum SceneType
    {
        Regular,
        Random
    }

    [SerializeField]
    private List<RoomDef> roomsPrefabs;

    [SerializeField, Tooltip("If Regular levels count ended, game will use random levels from this list.")]
    private RandomRooms randomRooms;
    

    private List<RandomLevel> randomLevels;

    [SerializeField]
    private GameObject emptyRoomPrefab;

    [SerializeField]
    private RoomDef finishRoomPrefab;

    [SerializeField]
    private Transform finishPrefab;

    [SerializeField]
    private Transform titlePrefab;

    public Transform CheckpointPrefab;

    [SerializeField]
    private float spawnDistanceAhead = 100f;

    [SerializeField]
    private float despawnOffsetX;
    

    [SerializeField]
    private Transform trackedObject;

    public int RandomLevelsCount => randomLevels.Count;
    public Vector3 LastCheckpoint { get; private set; }
    public List<RoomDef> RandomRoomsPrefabs => randomRooms.prefabs;

    /// <summary>
    /// Rooms is ordered along the track, so index 0 is always the leading empty room and index 1 is
    /// the first room of the level.
    /// </summary>
    private float latestPoint;

    /// <summary>
    /// Chains room placement; each room starts where the previous one ended. ClearWorld resets it
    /// to the origin.
    /// </summary>
    private Vector3 lastSpawnedPosition;

    public List<RoomDef> Rooms { get; private set; }
    public Transform Title { get; private set; }

    public static WorldControl Instance { get; private set; }

    public SceneType CurrentSceneType { get; private set; }

    private void Awake()
    {
        Instance = this;

        Rooms = new List<RoomDef>();

        randomLevels = RandomLevelsData.Load();
    }

    private void AddEmptyRoom()
    {
        AddRoomWithoutPool(Instantiate(emptyRoomPrefab).transform);
    }

    private void AddFinishRoom()
    {
        RoomDef newRoom = Instantiate(finishRoomPrefab);
        AddFinish(newRoom);
        AddRoomWithoutPool(newRoom.transform);
    }

    private void AddTitle(Vector3 spawnPosition)
    {
        if (null == Title)
        {
            Title = Instantiate(titlePrefab);
        }

        // Only x follows the spawn point, offset by one unit; y and z keep the title's existing
        // values. The title is created once and reused.
        Title.position = new Vector3(spawnPosition.x + 1, Title.position.y, Title.position.z);
    }

    private void AddRoomWithoutPool(Transform g)
    {
        RoomDef room = g.GetComponent<RoomDef>();
        room.PlaceOnPosition(lastSpawnedPosition);
        lastSpawnedPosition = room.EndPointPos;

        // The first room (count 0) has its spawn point left as is, the second room hides it, and
        // every later room shows it.
        if (Rooms.Count > 1)
        {
            room.ShowSpawnPoint();
        }
        else if (Rooms.Count == 1)
        {
            room.HideSpawnPoint();
        }

        Rooms.Add(room);
    }

    private void AddFinish(RoomDef room)
    {
        if (null != room.finishPos)
        {
            Transform finish = Instantiate(finishPrefab);
            // The finish is parented to the room and moved to the room's finish marker.
            finish.parent = room.transform;
            finish.position = room.finishPos.position;
        }
        else
        {
            // Means that this room is last and not contain any finish.
            // For this case we instantiate default finish room at the end of this level.
            AddFinishRoom();
        }
    }

    public void SetupScene()
    {
        // With five regular prefabs, levels 0 to 4 are regular and level 5 onward is random, using
        // randomLevels at the same level index.
        if (GameData.Instance.CurrentLevel < roomsPrefabs.Count)
        {
            CurrentSceneType = SceneType.Regular;
        }
        else
        {
            CurrentSceneType = SceneType.Random;
        }

        switch(CurrentSceneType)
        {
            case SceneType.Regular:
                SetupRegularScene();
                break;

            case SceneType.Random:
                SetupRandomScene();
                break;
        }
    }

    private void SetupRegularScene()
    {
        ClearWorld();
        //first empty room
        AddEmptyRoom();

        int prefabIndex = GameData.Instance.CurrentLevel;
        if (prefabIndex >= roomsPrefabs.Count)
        {
            prefabIndex = roomsPrefabs.Count - 1;
        }

        RoomDef prefab = roomsPrefabs[prefabIndex];

        RoomDef newRoom = Instantiate(prefab);
        AddRoomWithoutPool(newRoom.transform);
        // A room without a finish marker gets a separate finish room appended right after it,
        // before the trailing empty room.
        AddFinish(newRoom);

        //last empty room
        AddEmptyRoom();
        // The checkpoint starts at the spawn point of the first level room, which sits at index 1
        // after the leading empty room.
        LastCheckpoint = Rooms[1].SpawnPointPos;
        AddTitle(LastCheckpoint);

        GameTitle.Instance.Show();
    }

    private void SetupRandomScene()
    {
        ClearWorld();
        //first empty room
        AddEmptyRoom();
        // Each entry is an index into randomRooms.prefabs. Only the last room placed gets a
        // finish.
        int[] prefabs = randomLevels[GameData.Instance.CurrentLevel].roomsIndexes;

        for (int i = 0; i < prefabs.Length; i++)
        {
            RoomDef prefab = randomRooms.prefabs[prefabs[i]];

            RoomDef newRoom = Instantiate(prefab);
            AddRoomWithoutPool(newRoom.transform);

            if (prefabs.Length - 1 == i)
            {
                AddFinish(newRoom);
            }
        }

        //last empty room
        AddEmptyRoom();
        LastCheckpoint = Rooms[1].SpawnPointPos;
        AddTitle(LastCheckpoint);

        GameTitle.Instance.Show();
    }

    public void RestartLevel()
    {
        switch (CurrentSceneType)
        {
            case SceneType.Regular:
                SetupRegularScene();
                break;

            case SceneType.Random:
                SetupRandomScene();
                break;
        }
    }

    public void ReviveLevel()
    {
        // The world is rebuilt first, then the checkpoint is chosen against the bottle's current x
        // position.
        RestartLevel();

        List<RoomDef> rooms = Rooms;
        int roomIndex = rooms.Count - 1;

        // Scans from the end for the furthest room whose spawn point lies behind the bottle and
        // that allows spawning.
        for (roomIndex = rooms.Count - 1; roomIndex >= 0; roomIndex--)
        {
            if (BottleControl.Instance.transform.position.x > rooms[roomIndex].SpawnPointPos.x
                && rooms[roomIndex].canBeSpawnRoom)
            {
                break;
            }
        }

        // Save point in the room
        Transform[] points = rooms[roomIndex].savePoints;

        if (null != points && points.Length > 0)
        {
            int pointIndex = points.Length - 1;

            // Picks the furthest save point behind the bottle. For save points at x = 10, 20 and
            // 30 with the bottle at 25, the loop stops at index 1 and the checkpoint is x = 20.
            for (pointIndex = points.Length - 1; pointIndex >= 0; pointIndex--)
            {
                if (BottleControl.Instance.transform.position.x > points[pointIndex].position.x)
                {
                    // If the bottle is behind every save point, pointIndex ends at -1 and the
                    // room's spawn position is used.
                    break;
                }
            }

            LastCheckpoint = pointIndex < 0 ? rooms[roomIndex].SpawnPointPos : rooms[roomIndex].savePoints[pointIndex].position;
        }
        else
        {
            // If save points array is empty we use spawn position
            LastCheckpoint = rooms[roomIndex].SpawnPointPos;
        }
    }

    public void ClearWorld()
    {
        lastSpawnedPosition = Vector3.zero;
        foreach (RoomDef room in Rooms)
        {
            // Destroy takes effect at the end of the frame, but Rooms is cleared now, so the list
            // holds only the rooms built after this call.
            Destroy(room.gameObject);
        }

        Rooms.Clear();
    }
}
