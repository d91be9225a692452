using UnityEngine;

public enum LevelDifficultyType
{
	Normal,
	Difficulty,//困难
	purgatory,//地狱
    /// <summary>
    /// end is 3, the count of the members before it.
    /// </summary>
    end,
}
