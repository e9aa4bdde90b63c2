/*
 * Asset holding the ordered list of level assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelList : ScriptableObject
{
    public List<LevelData> levelList = new List<LevelData>();
}
