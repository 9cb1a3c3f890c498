/*
 * Serializable wall and floor color pairs, plus an array wrapper for them.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelColor
{
    public Color wallColor = Color.blue;
    public Color floorColor = Color.white;
}

[Serializable]
public class LevelColorData
{
    public LevelColor[] configColors;
}
