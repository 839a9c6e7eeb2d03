/*
 * Holds the level list supplied through ConfigCLevels and answers lookups by world, difficulty,
 * mode and level number. ConfigCLevels must run before any lookup, because every query filters
 * Levels.
 */
using UnityEngine;
using System.Collections.Generic;
using Midelio;
using System.Linq;

public class CLevels : Singleton<CLevels> {

	public List<BaseLevelDTO> Levels;

	public void ConfigCLevels(List<BaseLevelDTO> levels)
	{
		Levels = levels;
	}

	public List<BaseLevelDTO> GetLevelsForWorld(int worldId)
	{
		return Levels.Where(x => x.WorldId == worldId).ToList();
	}

    public BaseLevelDTO GetLevelForWorld(int worldId, LevelDifficulty difficulty, GameMode mode)
    {
        return Levels.Where(x => x.WorldId == worldId && x.Difficulty == difficulty && x.LevelGameMode == mode).FirstOrDefault();
    }

    /// <summary>
    /// Finds the level numbered one past levelNumber in the same world, so levelNumber 3 finds
    /// level 4. FirstOrDefault yields null past the last level.
    /// </summary>
    public BaseLevelDTO GetNextLevelForWorld(int worldId, int levelNumber)
    {
        return Levels.Where(x => x.WorldId == worldId && x.LevelNumber == levelNumber+1).FirstOrDefault();
    }
}
