/// <summary>
/// One random level: indexes into RandomRooms.prefabs, in the order the rooms are placed.
/// </summary>
public class RandomLevel
{
    public int[] roomsIndexes;
}
