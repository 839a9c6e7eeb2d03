/*
 * Level settings record, built either from field initializers through the parameterless
 * constructor or by the parsing constructor, which maps a JSON object's short keys onto fields.
 * GameEvents passes it to OnGameStarted, OnConfigureGameUI and OnAvgFps subscribers.
 */
using System;
using Midelio;
using Newtonsoft.Json;
using PlayFab.Json;
[Serializable]
public class BaseLevelDTO : ISceneDTO
{
    public string IconName;

    public int LevelNumber;
    public int LevelIndex;
    public int WorldId;
    public LevelDifficulty Difficulty;
    public GameMode LevelGameMode;
    public Objective LevelObjective;
    public string LevelGameMode_Data;
    public string Objective_Data;
    public string ExtraData;
    public string[] Enemies;
    public int EnergyCost;
    public int ChestRewardId;
    public string Name;
    public string Description;
    public int HammerXp;
    public int PlayerXp;
    public string Type;
    /// <summary>
    /// Both constructors keep these initializers, but the parsing constructor then overwrites
    /// SecondsBetweenSpawns, WhackStayMultiplier, MaxWhacksAtSameTime and SecondsBetweenSpecial.
    /// </summary>
    public float SecondsBetweenSpawns = 2f;
    public float WhackStayMultiplier = 1f;
    public float WhackAppearTime = .3f;
    public float WhackDisappearTime = .3f;
    public int MaxWhacksAtSameTime = 3;

    public float SecondsBetweenSpecial = 10;

    public float HPMultiplier = 1;
    public float DMGMultiplier = 1;
    public BaseLevelDTO(

    )
    {

    }

    /// <summary>
    /// int.Parse throws on non-numeric ids; levelId "3" and worldId "1" give LevelNumber 3 and
    /// WorldId 1, while LevelIndex stays 0.
    /// </summary>
    public BaseLevelDTO(string levelId, string worldId, string data)
    {

        LevelNumber = int.Parse(levelId);
        WorldId = int.Parse(worldId);

        var descriptions = PlayFab.Json.JsonWrapper.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(data);

        // Any key read without a ContainsKey check is required, and a missing one throws
        // KeyNotFoundException.
        SceneName = descriptions["SN"].ToString();
        IconName = descriptions["IN"].ToString();

        Difficulty = (LevelDifficulty)Enum.Parse(typeof(LevelDifficulty), descriptions["LD"].ToString());
        LevelGameMode = (GameMode)Enum.Parse(typeof(GameMode), descriptions["LGM"].ToString());
        LevelObjective = (Objective)Enum.Parse(typeof(Objective), descriptions["LO"].ToString());
        if (descriptions.ContainsKey("LGMD"))
            LevelGameMode_Data = descriptions["LGMD"].ToString();
        if (descriptions.ContainsKey("OD"))
            Objective_Data = descriptions["OD"].ToString();
        ExtraData = descriptions["ED"].ToString();
        // float.Parse and int.Parse use the current culture, so the data's decimal separator must
        // match it.
        SecondsBetweenSpawns = float.Parse(descriptions["SBSp"].ToString());
        WhackStayMultiplier = float.Parse(descriptions["WSM"].ToString());
        ChestRewardId = int.Parse(descriptions["CRI"].ToString());
        MaxWhacksAtSameTime = int.Parse(descriptions["MW"].ToString());
        SecondsBetweenSpecial = float.Parse(descriptions["SBS"].ToString());
        // The value under E is turned back into text and parsed again as a JSON string array;
        // without the key, Enemies stays null.
        if (descriptions.ContainsKey("E"))
            Enemies = PlayFab.Json.JsonWrapper.DeserializeObject<string[]>(descriptions["E"].ToString());

        PlayerXp = int.Parse(descriptions["PX"].ToString());
    }
}
