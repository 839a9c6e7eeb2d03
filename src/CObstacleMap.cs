/*
 * Shows one obstacle hexagon cleared once any adjacent level cell is not locked, and covered by a
 * hard overlay otherwise. A bought CLevelMap calls SetupVisible so obstacles next to it open up.
 */
using Midelio;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CObstacleMap : MonoBehaviour
{
	public List<CLevelMap> AdjacentLevels;
	public int WorldId;

	private Hexagon _hexagon;
	private bool _visible;

	public void ConfigObstacle ()
	{
		_hexagon = GetComponent<Hexagon>();
		SetupVisible();
	}

	public void SetupVisible ()
	{
		_visible = false;
		for (var i = 0; i < AdjacentLevels.Count; i++)
		{
			if (AdjacentLevels[i].State != LevelState.LOCKED)
			{
				_visible = true;
			}
		}
		if (_visible)
		{
			ClearOverlay();
		}
		else
		{
			ShowOverlayHard();
		}
	}

	private void ShowOverlayHard ()
	{
		_hexagon.SetOverlayStatus(OverlayValues.HARD, false, 0f);
	}

	private void ClearOverlay ()
	{
		_hexagon.SetOverlayStatus(OverlayValues.DISABLED, false, 0f);
	}

	public void SetAdjacentLevels ()
	{
		// A 3 by 2 box cast along a zero direction acts as an overlap test; only level cells of
		// the same world are kept.
		var hits = Physics2D.BoxCastAll(transform.position, new Vector2(3f, 2f), 0f, Vector2.zero);
		for (var i = 0; i < hits.Length; i++)
		{
			var adjacent = hits[i].collider.GetComponent<CLevelMap>();
			if (adjacent != null && adjacent != this && !AdjacentLevels.Contains(adjacent) && adjacent.WorldId == WorldId)
			{
				 AdjacentLevels ??= new List<CLevelMap>();
				AdjacentLevels.Add(adjacent);
			}
		}
	}
}
