using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class RandomLevelsData
{
    /// <summary>
    /// Reads Resources/RandomLevels.json; the entry's index is the level number.
    /// </summary>
    public static List<RandomLevel> Load()
    {
        TextAsset data = Resources.Load<TextAsset>("RandomLevels");
        return JsonConvert.DeserializeObject<List<RandomLevel>>(data.text);
    }
}
