/*
 * Arguments of the cloud script functions that SPlayfab calls by name. Each class is sent as the
 * function's parameter object, serialised to JSON with its public fields, which are named after
 * the SPlayfab parameters they carry; the server side reads them by these names.
 */
using System;
using System.Collections.Generic;

namespace Midelio.Events.Base
{
    /// <summary>
    /// For functions that take no arguments (getUtcTime, grantRandomHammer).
    /// </summary>
    [Serializable]
    public class EmptyCSArgs
    {
    }

    /// <summary>
    /// completeOfferPurchase: the reward bought and the counters to update with it.
    /// </summary>
    [Serializable]
    public class CompleteOfferPurchaseCSArgs
    {
        public MRewardRequest Request;
        public List<MCounter> Counters;

        public CompleteOfferPurchaseCSArgs(MRewardRequest request, List<MCounter> counters)
        {
            Request = request;
            Counters = counters;
        }
    }

    /// <summary>
    /// grantItem: one catalog item, with the custom data it starts with.
    /// </summary>
    [Serializable]
    public class GrantItemCSArgs
    {
        public string ItemId;
        public string Annotation;
        public object StartingValues;
        public string CatalogVersion;

        public GrantItemCSArgs(string itemId, string annotation, object startingValues, string catalogVersion)
        {
            ItemId = itemId;
            Annotation = annotation;
            StartingValues = startingValues;
            CatalogVersion = catalogVersion;
        }
    }

    /// <summary>
    /// giveReward: currencies, parts and hammers to grant.
    /// </summary>
    [Serializable]
    public class GiveRewardCSArgs
    {
        public MRewardRequest Request;

        public GiveRewardCSArgs(MRewardRequest request)
        {
            Request = request;
        }
    }

    /// <summary>
    /// grantHammer: the "Hammers" catalog ItemId to grant.
    /// </summary>
    [Serializable]
    public class GrantHammerCSArgs
    {
        public string HammerId;

        public GrantHammerCSArgs(string hammerId)
        {
            HammerId = hammerId;
        }
    }

    /// <summary>
    /// unlockLevel: the cell unlocked in a world, what it costs and the chest found in it.
    /// </summary>
    [Serializable]
    public class UnlockLevelCSArgs
    {
        public int WorldId;
        public int LevelIndex;
        public int NbLevels;
        public float BossProb;
        public MCost Cost;
        public Chest_Model ChestRewardData;

        public UnlockLevelCSArgs(int worldId, int levelIndex, int nbLevels, float bossProb, MCost cost, Chest_Model chestRewardData)
        {
            WorldId = worldId;
            LevelIndex = levelIndex;
            NbLevels = nbLevels;
            BossProb = bossProb;
            Cost = cost;
            ChestRewardData = chestRewardData;
        }
    }

    [Serializable]
    public class UnlockWorldCSArgs
    {
        public int WorldId;
        public MCost Cost;

        public UnlockWorldCSArgs(int worldId, MCost cost)
        {
            WorldId = worldId;
            Cost = cost;
        }
    }

    [Serializable]
    public class GetTierRewardCSArgs
    {
        public int WorldId;

        public GetTierRewardCSArgs(int worldId)
        {
            WorldId = worldId;
        }
    }

    /// <summary>
    /// updateCurrentParts: the parts the player now holds towards the world's current tier.
    /// </summary>
    [Serializable]
    public class UpdateCurrentPartsCSArgs
    {
        public int WorldId;
        public int CurrentParts;

        public UpdateCurrentPartsCSArgs(int worldId, int currentParts)
        {
            WorldId = worldId;
            CurrentParts = currentParts;
        }
    }

    /// <summary>
    /// handleGameOver: the level played, its result, the counters it moved, the chests it gives
    /// (a null chest means none) and the reward bonus.
    /// </summary>
    [Serializable]
    public class HandleGameOverCSArgs
    {
        public BaseLevelDTO Dto;
        public bool Won;
        public List<MCounter> Counters;
        public Chest_Model LevelUpChest;
        public Chest_Model GameOverChest;
        public float Bonus;

        public HandleGameOverCSArgs(BaseLevelDTO dto, bool won, List<MCounter> counters, Chest_Model levelUpChest, Chest_Model gameOverChest, float bonus)
        {
            Dto = dto;
            Won = won;
            Counters = counters;
            LevelUpChest = levelUpChest;
            GameOverChest = gameOverChest;
            Bonus = bonus;
        }
    }

    [Serializable]
    public class LevelStartedCSArgs
    {
        public BaseLevelDTO Dto;

        public LevelStartedCSArgs(BaseLevelDTO dto)
        {
            Dto = dto;
        }
    }

    /// <summary>
    /// grantChest and grantAndStartOpeningChest: Type is the "Chests" catalog ItemId
    /// (Enum_ChestTypes as int) and Order the slot the chest takes.
    /// </summary>
    [Serializable]
    public class GrantChestCSArgs
    {
        public int Type;
        public int Order;

        public GrantChestCSArgs(int type, int order)
        {
            Type = type;
            Order = order;
        }
    }

    [Serializable]
    public class StartOpeningChestCSArgs
    {
        public string InstanceId;

        public StartOpeningChestCSArgs(string instanceId)
        {
            InstanceId = instanceId;
        }
    }

    /// <summary>
    /// grantAndSpeedupChest: buys a chest and opens it at once.
    /// </summary>
    [Serializable]
    public class GrantAndSpeedupChestCSArgs
    {
        public MCost Cost;
        public Chest_Model Chest;

        public GrantAndSpeedupChestCSArgs(MCost cost, Chest_Model chest)
        {
            Cost = cost;
            Chest = chest;
        }
    }

    /// <summary>
    /// speedupChestAndGrantChest: opens the chest being opened at once, paying Cost, and grants a
    /// new chest of Type in slot Order.
    /// </summary>
    [Serializable]
    public class SpeedUpAndGrantCSArgs
    {
        public string InstanceId;
        public MCost Cost;
        public Chest_Model Chest;
        public int Type;
        public int Order;

        public SpeedUpAndGrantCSArgs(string instanceId, MCost cost, Chest_Model chest, int type, int order)
        {
            InstanceId = instanceId;
            Cost = cost;
            Chest = chest;
            Type = type;
            Order = order;
        }
    }

    [Serializable]
    public class SpeedupChestCSArgs
    {
        public string InstanceId;
        public MCost Cost;
        public Chest_Model Chest;

        public SpeedupChestCSArgs(string instanceId, MCost cost, Chest_Model chest)
        {
            InstanceId = instanceId;
            Cost = cost;
            Chest = chest;
        }
    }

    /// <summary>
    /// openChest: InstanceId may be empty when the chest was never in the inventory.
    /// </summary>
    [Serializable]
    public class OpenChestCSArgs
    {
        public string InstanceId;
        public Chest_Model Chest;

        public OpenChestCSArgs(string instanceId, Chest_Model chest)
        {
            InstanceId = instanceId;
            Chest = chest;
        }
    }

    [Serializable]
    public class UpdateLeaderboardCSArgs
    {
        public string LeaderboardId;
        public int Score;

        public UpdateLeaderboardCSArgs(string leaderboardId, int score)
        {
            LeaderboardId = leaderboardId;
            Score = score;
        }
    }

    /// <summary>
    /// collectReward: the daily mission's reward (an MRewardResult) as JSON text.
    /// </summary>
    [Serializable]
    public class CollectRewardCSArgs
    {
        public string Json;

        public CollectRewardCSArgs(string json)
        {
            Json = json;
        }
    }

    /// <summary>
    /// getOfferForPlayer: the player's segment name, empty when they are only in "All".
    /// </summary>
    [Serializable]
    public class SetOfferForPlayerCSArgs
    {
        public string Segment;

        public SetOfferForPlayerCSArgs(string segment)
        {
            Segment = segment;
        }
    }
}
