/*
 * Builds random chains of spawn positions whose segments do not cross, and tests segments for
 * intersection. RandomPath runs a randomized backtracking search from an origin and checks each
 * candidate step with HasIntersections, which applies the orientation-based Intersects to logic
 * positions. Separately, a 225 by 225 table covers every segment pair between the 15 holes of a 3
 * by 5 grid. It is computed once, saved under the persistent data path and loaded by
 * LoadIntersections. The integer Intersects overload reads that table, so the table must be loaded
 * first.
 */
using Midelio;
using System.Collections.Generic;
using UnityEngine;

public static class LinkMaker
{
	private const float DISTANCE_BETWEEN_HOLES = 1.0f;
	private const float HEIGHT = 1.0f;

	private static Intersections _intersections;

	public static void LoadIntersections()
	{
		_intersections =  Serializer.LoadSerializableObjectFromFile<Intersections>(Application.persistentDataPath + "/link_intersections");

		if(_intersections == null)
		{
			CalcIntersections();
		}
	}

	public static void CalcIntersections()
	{
		_intersections = new Intersections();
		// The cell at row p1 * 15 + p2 and column p3 * 15 + p4 holds whether segment p1-p2 meets
		// p3-p4; for holes 1, 4, 3, 0 that is cell [19, 45].
		_intersections.Data = new bool[15 * 15, 15 * 15];

		Vector2[] _holes = { new Vector2 (DISTANCE_BETWEEN_HOLES * 0, HEIGHT * 0), //1
									new Vector2 (DISTANCE_BETWEEN_HOLES * 1, HEIGHT * 0), //2
									new Vector2 (DISTANCE_BETWEEN_HOLES * 2, HEIGHT * 0), //3
									new Vector2 (DISTANCE_BETWEEN_HOLES * 0, HEIGHT * 1), //4
									new Vector2 (DISTANCE_BETWEEN_HOLES * 1, HEIGHT * 1), //5
									new Vector2 (DISTANCE_BETWEEN_HOLES * 2, HEIGHT * 1), //6
									new Vector2 (DISTANCE_BETWEEN_HOLES * 0, HEIGHT * 2), //7
									new Vector2 (DISTANCE_BETWEEN_HOLES * 1, HEIGHT * 2), //8
									new Vector2 (DISTANCE_BETWEEN_HOLES * 2, HEIGHT * 2), //9
									new Vector2 (DISTANCE_BETWEEN_HOLES * 0, HEIGHT * 3), //10
									new Vector2 (DISTANCE_BETWEEN_HOLES * 1, HEIGHT * 3), //11
									new Vector2 (DISTANCE_BETWEEN_HOLES * 2, HEIGHT * 3), //12
									new Vector2 (DISTANCE_BETWEEN_HOLES * 0, HEIGHT * 4), //13
									new Vector2 (DISTANCE_BETWEEN_HOLES * 1, HEIGHT * 4), //14
									new Vector2 (DISTANCE_BETWEEN_HOLES * 2, HEIGHT * 4)  //15
								};

		for(int i = 0; i < 15; i++)
		{
			for(int j = 0; j < 15; j++)
			{
				for(int k = 0; k < 15; k++)
				{
					for(int l = 0; l < 15; l++)
					{
						_intersections.Data[i * 15 + j, k * 15 + l] = Intersects(_holes[i], _holes[j], _holes[k], _holes[l]);
					}
				}
			}
		}
		SaveIntersections();
	}

	private static void SaveIntersections()
	{
		Serializer.SaveSerializableObjectToFile<Intersections>(_intersections, Application.persistentDataPath + "/link_intersections");
	}

	public static void RandomPath(List<MappingPosition> resultado, List<MappingPosition> noVisitados, int vertices)
	{
		RandomPath(resultado, new List<MappingPosition>(), noVisitados, vertices);
	}

	/// <summary>
	/// Depth-first search. At each depth, every unvisited position is tried once in random order.
	/// It is removed from noVisitados while the deeper search runs and appended back afterwards, so
	/// the caller's list keeps its elements but may come back reordered. A candidate whose step
	/// crosses the path so far is skipped. Once resultado holds a full path, the Count == 0 guard
	/// stops all remaining tries. Example with 3 vertices and origin O: O, then A, then B gives
	/// resultado O, A, B.
	/// </summary>
	private static void RandomPath(List<MappingPosition> resultado, List<MappingPosition> parcial, List<MappingPosition> noVisitados, int vertices)
	{
		int aux = noVisitados.Count;
		List<MappingPosition> noVisitadosCopy = new List<MappingPosition>();
		noVisitadosCopy.AddRange(noVisitados);
		for(int i = 0; i < aux; i++)
		{
			if(resultado.Count == 0)
			{
				int r = UnityEngine.Random.Range(0, noVisitadosCopy.Count); 
				MappingPosition v = noVisitadosCopy[r];
				noVisitadosCopy.Remove(v); 
				noVisitados.Remove(v);
				if(!HasIntersections(parcial, v))
				{
					parcial.Add(v); 
					if(parcial.Count < vertices)
					{
						RandomPath(resultado, parcial, noVisitados, vertices); 
					}
					else
					{
						resultado.Clear();
						resultado.AddRange(parcial);
					}
					parcial.Remove(v);
				}
				// The candidate is put back even when rejected, so other branches can still use
				// it.
				noVisitados.Add(v);
			}
		}
	}

	public static void RandomPath(List<MappingPosition> resultado, List<MappingPosition> noVisitados, int vertices, MappingPosition origin)
	{
		RandomPath(resultado, new List<MappingPosition>(), noVisitados, vertices, origin);
	}

	private static void RandomPath(List<MappingPosition> resultado, List<MappingPosition> parcial, List<MappingPosition> noVisitados, int vertices, MappingPosition origin)
	{
		parcial.Add(origin);
		RandomPath(resultado, parcial, noVisitados, vertices);
	}

	public static void RandomPath(List<MappingPosition> resultado, List<MappingPosition> noVisitados, int vertices, string origin)
	{
		RandomPath(resultado, new List<MappingPosition>(), noVisitados, vertices, origin);
	}

	/// <summary>
	/// If no position's Name matches origin, the search starts from an empty path.
	/// </summary>
	private static void RandomPath(List<MappingPosition> resultado, List<MappingPosition> parcial, List<MappingPosition> noVisitados, int vertices, string origin)
	{
		foreach(MappingPosition v in noVisitados)
		{
			if(v.Name == origin)
			{
				parcial.Add(v);
				break;
			}
		}
		RandomPath(resultado, parcial, noVisitados, vertices);
	}

	/// <summary>
	/// Tests the new step from the last position to toAdd against every earlier segment except the
	/// last one, which shares its endpoint and would always touch. The last segment is then tested
	/// shortened to its first half, which catches a step folding back along it but not the shared
	/// endpoint. Example: with path (0,0), (1,0) and toAdd (0,0), the half segment (0,0)-(0.5,0)
	/// lies on the step, so the step is rejected.
	/// </summary>
	private static bool HasIntersections(List<MappingPosition> path, MappingPosition toAdd)
	{
		for(int i = 1; i < path.Count - 1; ++i)
		{
			if(Intersects(path[i-1].LogicPosition, path[i].LogicPosition, path[path.Count-1].LogicPosition, toAdd.LogicPosition))
			{
				return true;
			}
		}

		if(path.Count > 1 && Intersects(path[path.Count-2].LogicPosition, path[path.Count-1].LogicPosition + 0.5f * (path[path.Count-2].LogicPosition - path[path.Count-1].LogicPosition), path[path.Count-1].LogicPosition, toAdd.LogicPosition))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Same test for plain points, except the last segment is shortened to 90 percent of its length
	/// rather than half.
	/// </summary>
	public static bool HasIntersections(List<Vector2> path, Vector2 toAdd)
	{
		for(int i = 1; i < path.Count - 1; ++i)
		{
			if(Intersects(path[i-1], path[i], path[path.Count-1], toAdd))
			{
				return true;
			}
		}

		if(path.Count > 1 && Intersects(path[path.Count-2], path[path.Count-1] + 0.1f * (path[path.Count-2] - path[path.Count-1]), path[path.Count-1], toAdd))
		{
			return true;
		}

		return false;
	}

	public static bool Intersects(int p1, int p2, int p3, int p4)
	{
		return _intersections.Data[p1 * 15 + p2, p3 * 15 + p4];
	}

	/// <summary>
	/// The segments count as meeting when each one's endpoints lie strictly on opposite sides of
	/// the other's line, or when a collinear endpoint lies within the other segment, so touching
	/// endpoints count as intersecting.
	/// </summary>
	public static bool Intersects(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		int d1 = ComputeDirection(p3.x, p3.y, p4.x, p4.y, p1.x, p1.y);
		int d2 = ComputeDirection(p3.x, p3.y, p4.x, p4.y, p2.x, p2.y);
		int d3 = ComputeDirection(p1.x, p1.y, p2.x, p2.y, p3.x, p3.y);
		int d4 = ComputeDirection(p1.x, p1.y, p2.x, p2.y, p4.x, p4.y);

		return (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) &&
			((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) ||
			(d1 == 0 && IsOnSegment(p3.x, p3.y, p4.x, p4.y, p1.x, p1.y)) ||
			(d2 == 0 && IsOnSegment(p3.x, p3.y, p4.x, p4.y, p2.x, p2.y)) ||
			(d3 == 0 && IsOnSegment(p1.x, p1.y, p2.x, p2.y, p3.x, p3.y)) ||
			(d4 == 0 && IsOnSegment(p1.x, p1.y, p2.x, p2.y, p4.x, p4.y));
	}

	/// <summary>
	/// Checks only that (xk, yk) lies in the bounding box of segment i-j. This is enough because
	/// Intersects calls it only when the direction is 0, meaning the three points are collinear.
	/// </summary>
	private static bool IsOnSegment(float xi, float yi, float xj, float yj, float xk, float yk)
	{
		return (xi <= xk || xj <= xk) && 
				(xk <= xi || xk <= xj) && 
				(yi <= yk || yj <= yk) &&
				(yk <= yi || yk <= yj);
	}

	/// <summary>
	/// Returns the sign of the cross product of (k - i) and (j - i): +1 and -1 are the two sides of
	/// line i-j, and 0 means collinear. Example: i (0,0), j (1,0), k (0,1) gives a = 0 and b = 1,
	/// so -1.
	/// </summary>
	private static int ComputeDirection(float xi, float yi, float xj, float yj, float xk, float yk)
	{
		float a = (xk - xi) * (yj - yi);
		float b = (xj - xi) * (yk - yi);
		return a < b ? -1 : a > b ? 1 : 0;
	}
}

/// <summary>
/// Name is matched by the string origin overload, LogicPosition is the grid point used for crossing
/// tests, and WorldPosition is where a sibling spawns.
/// </summary>
[System.Serializable]
public class MappingPosition
{
	public string Name;
	public SpawnPosition WorldPosition;
	public Vector2 LogicPosition;
}

/// <summary>
/// Wrapper that lets the crossing table be serialized to the cache file.
/// </summary>
[System.Serializable]
public class Intersections
{
	public bool[,] Data;
}
