/*
 * Spreads spawn positions over the screen. The map is cut into a grid of cells. Each request
 * reserves a free cell, takes a position from the base pool and moves that position to a random
 * point inside the cell. Freeing a position releases its cell and returns the position to the
 * pool. Init builds the grid and runs by itself on the first request. ScreenDivision holds one
 * cell's rectangle and whether a position occupies it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DivideScreen : SpawnPositionController
{
    public int WidthDivisions;
    public int HeightDivisions;
    public float MapWidth;
    public float MapHeight;
    public List<ScreenDivision> DivisionList;

    public float TopOffset;
    public float BotOffset;
    public float SidesOffset;


    float _cellWidht;
    float _cellHeight;

    private float offset = 0.5f;
    
    private bool _isInit;
    
    
    [ContextMenu("Init")]
    public override void Init()
    {
        base.Init();
        
        if (!Config.WideAspectRatio)
        {
            // On a screen that is not wide, MapWidth is multiplied by 1.7777778 times the camera
            // aspect; an aspect of 1.5 gives a factor of about 2.67.
            float afix = 1.7777778f * Camera.main.aspect;
            MapWidth *= afix;
        }
        
        _isInit = true;
        DivisionList = new List<ScreenDivision>();

        // Rows are centred on the origin. For example, MapHeight 10, BotOffset 1, TopOffset 1 and
        // HeightDivisions 1 give cells 4 tall whose rows start at y = -4 and 0.
        _cellWidht = (MapWidth - (SidesOffset*2)) / (WidthDivisions + 1);
        _cellHeight = (MapHeight - BotOffset - TopOffset) / (HeightDivisions + 1);
        
        for (int w = 0; w <= WidthDivisions; w++)
        {
            for (int h = 0; h <= HeightDivisions; h++)
            {
                ScreenDivision d = new ScreenDivision(new Rect((w * _cellWidht) - MapWidth/2 + SidesOffset, (h * _cellHeight)- MapHeight/2 + BotOffset, _cellWidht,
                    _cellHeight));
                DivisionList.Add(d);
            }
        }
    }
    
    public override SpawnPosition GetSpawnPosition(Enum_Affinity affinity)
    {
        // The cell is reserved before a position is taken; if the base pool is empty, the cell is
        // released.
        ScreenDivision d = GetFreeDivision();

        if (d != null)
        {
            SpawnPosition sp = null;
            sp = base.GetSpawnPosition(affinity);

            if (sp != null)
            {
                // The point stays 0.5 inside every edge of the cell, so a cell from x = 0 to 4
                // gives x between 0.5 and 3.5.
                float x = UnityEngine.Random.Range(d.RectBounds.xMin + offset, d.RectBounds.xMax - offset);
                float y = UnityEngine.Random.Range(d.RectBounds.yMin + offset, d.RectBounds.yMax - offset);
                sp.transform.position = new Vector3(x, y, 0);
                sp.GetComponent<SpawnPosition>().UpdateOrder();
                SpawnPosition spawnPosition = sp.GetComponent<SpawnPosition>();
                spawnPosition.Division = d;

                spawnPosition.AutoScale.ApplyScale();
                
                return spawnPosition;
            }
            else
            {
                d.IsTaken = false;
            }
            
        }

        return null;
    }
    
    public override void HandlePositionFree(SpawnPosition position)
    {
        // Division must be set, which happens only when GetSpawnPosition here handed out the
        // position.
        position.Division.IsTaken = false;
        base.HandlePositionFree(position);
    }
    
    public ScreenDivision GetFreeDivision()
    {
        // Builds the grid on first use, so callers do not need to call Init first.
        if (!_isInit)
        {
            Init();
        }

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

    /// <summary>
    /// Editor gizmo; a missing grid is built in screen-pixel units starting at the offsets.
    /// </summary>
    void OnDrawGizmosSelected()
    {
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

[System.Serializable]
public class ScreenDivision
{
    /// <summary>
    /// The cell's rectangle, in map units when built by Init.
    /// </summary>
    public Rect RectBounds;
    /// <summary>
    /// True while a spawn position sits in this cell; GetFreeDivision skips taken cells.
    /// </summary>
    public bool IsTaken;
    public ScreenDivision(Rect rect)
    {
        RectBounds = rect;
        IsTaken = false;
    }
}
