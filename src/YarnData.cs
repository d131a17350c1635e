/*
 * Asset data: a localisation prefix, a search path, and Yarn text assets each paired with its own
 * prefix.
 */
using System;
using UnityEngine;

[Serializable]
public class YarnItem
{
    public string Prefix;
    public TextAsset Asset;
}

[CreateAssetMenu(fileName = "YarnData", menuName = "Assets/Yarn Data")]
public class YarnData : ScriptableObject
{
    [Tooltip("To use as the name of the sheet in I2Loc")]
    public string LocPrefix;
    [Tooltip("Where to search for yarns")]
    public string PathPrefix = "Assets/Yarn/";
    public YarnItem[] Items;
}
