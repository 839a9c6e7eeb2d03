/*
 * Base pool of spawn positions. Init collects the SpawnPosition objects found in the scene,
 * GetSpawnPosition removes and returns a random one, and HandlePositionFree puts one back.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPositionController : MonoBehaviour
{
    protected List<SpawnPosition> _availablePositions;

    public virtual void Init()
    {
        _availablePositions = new List<SpawnPosition>();
        foreach (SpawnPosition position in FindObjectsOfType<SpawnPosition>())
        {
            _availablePositions.Add(position);
        }
    }

    public virtual SpawnPosition GetSpawnPosition(Enum_Affinity affinity)
    {
        if (_availablePositions.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, _availablePositions.Count);
            SpawnPosition sp = _availablePositions[index];

            // Removed so the same position is not handed out twice before it is freed; gives null
            // when the pool is empty.
            _availablePositions.Remove(sp);
            return sp;
        }

        return null;
    }

    public virtual void HandlePositionFree(SpawnPosition position)
    {
        _availablePositions.Add(position);
    }

    public virtual List<SpawnPosition> GetAvailablePositions()
    {
        // Returns the live list, so callers see later changes.
        return _availablePositions;
    }
}
