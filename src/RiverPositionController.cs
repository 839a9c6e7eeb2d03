/*
 * Adds a separate pool for water enemies. Water holes under WaterHolesParent are moved to a random
 * point inside a free cell of a grid laid over the map, while other affinities use the mapped
 * positions. Init builds the grid and the water lists, and it runs on the first spawn request if
 * it was not called earlier. Freeing a water hole releases its cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RiverPositionController : MappingPositionController
{
    public GameObject WaterHolesParent;
    
    public int WidthDivisions;
    public int HeightDivisions;
    public float MapWidth;
    public float MapHeight;
    public List<ScreenDivision> DivisionList;
    
    private float _cellWidht;

    private float _cellHeight;
    
    public float TopOffset;
    public float BotOffset;
    public float SidesOffset;

   /// <summary>
   /// Margin kept between a water hole and the edge of its cell.
   /// </summary>
   private float offset = 0.5f;

   private bool _isInit;
   
   // Water use only
   private List<SpawnPosition> _usedWaterPositions;
   
    [ContextMenu("Init")]
    public override void Init()
    {
        _usedPositions = new List<MappingPosition>();
        _usedWaterPositions = new List<SpawnPosition>();
        _availablePositions = new List<SpawnPosition>();

        // Refills the base pool with the SpawnPosition components under WaterHolesParent; the
        // mapped AvailablePositions list is left as it was set in the inspector.
        WaterHolesParent.GetComponentsInChildren(_availablePositions);
        
        _isInit = true;
        DivisionList = new List<ScreenDivision>();

        // Builds WidthDivisions + 1 columns centred on the origin. For example, MapWidth 20,
        // SidesOffset 1 and WidthDivisions 2 give cells 6 wide that start at x = -9, -3 and 3.
        _cellWidht = (MapWidth - (SidesOffset * 2)) / (WidthDivisions + 1);
        _cellHeight = (MapHeight - BotOffset - TopOffset) / (HeightDivisions + 1);
        
        for (int w = 0; w <= WidthDivisions; w++)
        {
            for (int h = 0; h <= HeightDivisions; h++)
            {
                ScreenDivision d = new ScreenDivision(new Rect((w * _cellWidht) - MapWidth/2 + SidesOffset, (h * _cellHeight) - MapHeight/2 + BotOffset, _cellWidht, _cellHeight));
                DivisionList.Add(d);
            }
        }
    }
    
    public override void HandlePositionFree(SpawnPosition position)
    {
        base.HandlePositionFree(position);

        // Only water holes hold a cell; mapped positions were already returned by the base call.
        if (_usedWaterPositions.Contains(position))
        {
            position.Division.IsTaken = false;
            _usedWaterPositions.Remove(position);
            _availablePositions.Add(position);
        }
    }
    
    public override SpawnPosition GetSpawnPosition(Enum_Affinity affinity)
    {
        if (!_isInit)
        {
            Init();
        }
        
        if (affinity == Enum_Affinity.WATER)
        {
            return GetWaterSpawnPosition();
        }

        // Non-water affinities draw from the mapped positions and take no grid cell.
        return base.GetSpawnPosition(affinity);
    }

    public SpawnPosition GetWaterSpawnPosition()
    {
        // The cell is reserved first; if no water hole is free, it is released again below.
        ScreenDivision d = GetFreeDivision();
        if (d != null)
        {
            SpawnPosition sp = null;
            if (_availablePositions.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, _availablePositions.Count);
                SpawnPosition spawnP = _availablePositions[index];

                _availablePositions.Remove(spawnP);
                _usedWaterPositions.Add(spawnP);
                sp = spawnP;
            }

            if (sp != null)
            {
                // For a cell from x = -9 to -3, the hole lands between -8.5 and -3.5.
                float x = UnityEngine.Random.Range(d.RectBounds.xMin + offset, d.RectBounds.xMax - offset);
                float y = UnityEngine.Random.Range(d.RectBounds.yMin + offset, d.RectBounds.yMax - offset);
                sp.transform.position = new Vector3(x, y, 0);
                sp.UpdateOrder();
                sp.Division = d;

                sp.AutoScale.ApplyScale();
                return sp;
            }
            else
            {
                d.IsTaken = false;
            }
        }
        
        return null;
    }
    
    public ScreenDivision GetFreeDivision()
    {
        // Picks at random among untaken cells and marks the pick as taken; gives null once every
        // cell is taken.
        List<ScreenDivision> tempDivisionsList = DivisionList.Where(d => !d.IsTaken).ToList();
        if (tempDivisionsList.Count > 0)
        {
            ScreenDivision nd = tempDivisionsList.ElementAt(UnityEngine.Random.Range(0, tempDivisionsList.Count()));

            if (nd != null)
            {
                nd.IsTaken = true;
                return nd;
            }
        }

        return null;
    }
    
    void OnDrawGizmosSelected()
    {
        // When no grid exists yet, the editor gizmo builds one in screen-pixel units from the
        // origin, not in the centred map units that Init uses.
        if (DivisionList.Count == 0)
        {
            DivisionList = new List<ScreenDivision>();

            _cellWidht = (Screen.width - SidesOffset - SidesOffset) / (WidthDivisions + 1);
            _cellHeight = (Screen.height - BotOffset - TopOffset) / (HeightDivisions + 1);

            for (int w = 00; w <= WidthDivisions; w++)
            {
                for (int h = 0; h <= HeightDivisions; h++)
                {
                    ScreenDivision d = new ScreenDivision(new Rect((w * _cellWidht) + SidesOffset, (h * _cellHeight) + BotOffset, _cellWidht,
                        _cellHeight));
                    DivisionList.Add(d);
                }
            }
        }
        
        foreach (ScreenDivision d in DivisionList)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(d.RectBounds.center, d.RectBounds.size);
        }
        
    }
    
}
