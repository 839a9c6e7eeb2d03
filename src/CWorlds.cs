/*
 * Wraps the worlds config parsed from JSON by ConfigCWorlds, which must run before the lookups.
 */
using System.Linq;
using Midelio;
using PlayFab.Json;
using UnityEngine;

public class CWorlds : Singleton<CWorlds>
{
    public MWorlds Config;
    
    public void ConfigCWorlds(string jsonData)
    {
        Config = JsonWrapper.DeserializeObject<MWorlds>(jsonData);
    }

    public MWorld GetWorld(int worldId)
    {
        return Config.Worlds.Where(x => x.WorldId == worldId).FirstOrDefault();
    }
    
    /// <summary>
    /// Scans worlds in order and returns the id of the first world listing the hammer, or -1 if
    /// none does.
    /// </summary>
    public int GetHammerOnWorld(int hammerId)
    {
        for (int i = 0; i < Config.Worlds.Length; i++)
        {
            for (int j = 0; j < Config.Worlds[i].Hammers.Length; j++)
            {
                if (Config.Worlds[i].Hammers[j] == hammerId)
                {
                    return Config.Worlds[i].WorldId;
                }
            }
        }
        
        return -1;
    }
}
