/*
 * Debug behaviour for the link geometry. Space logs whether segment A1-A2 meets B1-B2, and A logs
 * whether adding A1 to path would cross it. L loads the cached table, and R recomputes it, logging
 * the time before and again on the next frame to show how long it took.
 */
using Midelio;
using System.Collections.Generic;
using UnityEngine;

public class LinkTester : MonoBehaviour
{
	public Vector2 PointA1;
	public Vector2 PointA2;
	public Vector2 PointB1;
	public Vector2 PointB2;

	public List<Vector2> path;

	public int holeA1;
	public int holeA2;
	public int holeB1;
	public int holeB2;

	private bool timed = false;
	
	public LinkEnemy Link;
	public LinkEnemy Sibling;
	public LinkController Controller;

	void Start()
	{
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space))
		{
			Debug.Log(LinkMaker.Intersects(PointA1, PointA2, PointB1, PointB2));
		}

		if(Input.GetKeyDown(KeyCode.A))
		{
			Debug.Log(LinkMaker.HasIntersections(path, PointA1));
		}

		if(Input.GetKeyDown(KeyCode.L))
		{
			LinkMaker.LoadIntersections();
		}

		if(timed)
		{
			Debug.Log(Time.time);
			timed = false;
		}

		if(Input.GetKeyDown(KeyCode.R))
		{
			Debug.Log(Time.time);
			LinkMaker.CalcIntersections();
			timed = true;
		}
	}
}
