/*
 * Debug panel for launching a level. OnEnable fills the dropdowns from enum names, and the UI
 * callbacks store world, difficulty, mode and index. PlayLevel looks up the level, records it as
 * the world's last played level, starts it through SPlayfab and hides the panel.
 */
using UnityEngine;
using TMPro;
using System.Linq;

public class TestLevel : MonoBehaviour
{
    public int WorldId;
    public LevelDifficulty Difficulty;
    public GameMode Gamemode;
    public int LevelIndex;

    [Space]
    public TMP_InputField LblWorldId;
    public TMP_Dropdown DrpDifficulty;
    public TMP_Dropdown DrpGamemode;
    public TMP_InputField LblLevelIndex;

    public BaseLevelDTO LevelTarget;

    void OnEnable()
    {
        // Set Difficulties
        DrpDifficulty.ClearOptions();
        var diffs = System.Enum.GetNames(typeof(LevelDifficulty));
        // Options follow enum declaration order, which the index casts below rely on.
        DrpDifficulty.AddOptions(diffs.ToList());

        // Set Gamemodes
        DrpGamemode.ClearOptions();
        var gamemodes = System.Enum.GetNames(typeof(GameMode));
        DrpGamemode.AddOptions(gamemodes.ToList());
    }

    public void WorldChanged(string index)
    {
        // int.Parse throws on empty or non-numeric input.
        WorldId = int.Parse(index);
    }

    public void DifficultyChanged(int index)
    {
        // The dropdown position is cast straight to the enum, which holds only while the enum
        // values run 0, 1, 2… in declaration order.
        Difficulty = (LevelDifficulty)index;
    }

    public void GamemodeChanged(int index)
    {
        Gamemode = (GameMode)index;
    }

    public void LevelindexChanged(string index)
    {
        LevelIndex = int.Parse(index);
    }

    [ContextMenu("SetLevelDTO")]
    public void SetLevelDTO()
    {
        LevelTarget = CLevels.Instance.GetLevelForWorld(WorldId, Difficulty, Gamemode);
    }

    [ContextMenu("PlayLevelDTO")]
    public void PlayLevelDTO()
    {
        // Needs LevelTarget from SetLevelDTO first; the chosen index overrides the one that was
        // looked up.
        LevelTarget.LevelIndex = LevelIndex;

        // Update for world map
        var levelPref = string.Format("WORLD_{0}_LASTLEVELPLAYED", LevelTarget.WorldId);
        PlayerPrefs.SetInt(levelPref, LevelIndex);
        // End = Update for world map

        SPlayfab.PlayLevel(LevelTarget);
    }

    public void PlayLevel()
    {
        SetLevelDTO();
        PlayLevelDTO();
        DisableThis ();
    }

    public void DisableThis()
    {
        this.gameObject.SetActive(false);
    }
}
