using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "ScreensSettings", menuName = "Create screens settings")]
public class ScreensSettings : ScriptableObject
{
	public GameObject hudPrefab;
	public List<ScreenData> screensPrefabs;
}

/// <summary>
/// Pairs a screen type with the prefab shown for it.
/// </summary>
[System.Serializable]
public class ScreenData
{
	public EScreenType screenType;
	public GameObject screenPrefab;
}
