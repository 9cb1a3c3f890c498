using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This adds an entry under that name to the editor's create menu.
/// </summary>
[CreateAssetMenu(fileName = "RandomRooms", menuName = "Create random rooms")]
public class RandomRooms : ScriptableObject
{
    public List<RoomDef> prefabs;
}
