/*
 * Keeps mapped spawn positions in two lists, available and used, and moves each entry between them
 * as it is handed out, claimed or freed. Entries are matched by their SpawnPosition reference.
 * Init must run first, because it creates the used list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MappingPositionController : SpawnPositionController
{
    public List<MappingPosition> AvailablePositions;

    protected List<MappingPosition> _usedPositions;

    public override void Init()
    {
        _usedPositions = new List<MappingPosition>();
    }

    public override SpawnPosition GetSpawnPosition(Enum_Affinity affinity)
    {
        if (AvailablePositions.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, AvailablePositions.Count);
            MappingPosition sp = AvailablePositions[index];

            AvailablePositions.Remove(sp);
            _usedPositions.Add(sp);
            // Returns the wrapped SpawnPosition, while the MappingPosition itself is tracked as
            // used.
            return sp.WorldPosition;
        }

        return null;
    }

    public void UseMappingPosition(SpawnPosition position)
    {
        MappingPosition mp = null;
        // Claims one specific position; if that position is not in the available list, nothing
        // changes.
        foreach (MappingPosition m in AvailablePositions)
        {
            if (position == m.WorldPosition)
            {
                mp = m;
                break;
            }
        }

        if (mp != null)
        {
            _usedPositions.Add(mp);
            AvailablePositions.Remove(mp);
        }
    }
    
    public override void HandlePositionFree(SpawnPosition position)
    {
        MappingPosition mp = null;
        foreach (MappingPosition m in _usedPositions)
        {
            if (position == m.WorldPosition)
            {
                mp = m;
                break;
            }
        }

        if (mp != null)
        {
            _usedPositions.Remove(mp);
            AvailablePositions.Add(mp);
        }
    }

    /// <summary>
    /// Searches only the used positions, so a free or unknown position gives null.
    /// </summary>
    public MappingPosition GetMappingPosition(SpawnPosition position)
    {
        foreach (MappingPosition m in _usedPositions)
        {
            if (position == m.WorldPosition)
            {
                return m;
            }
        }

        return null;
    }
    
}
