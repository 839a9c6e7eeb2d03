/*
 * Draws one lightning segment between two chained enemies and switches it off when the whole link
 * breaks or survives, or when the controller stops it on a segment break.
 */
using UnityEngine;

public class LinkFx : MonoBehaviour
{
	public int Segment;
	public F3DLightning Child;
	public LineRenderer ChildLine;
	public Vector3 StartPosition;
	public Vector3 EndPosition;

	bool _suscribed = false;

	/// <summary>
	/// Each call adds the Stop subscriptions, which Stop removes again. The controller reads the
	/// stored endpoints to place its start and end markers.
	/// </summary>
	public void Setup(Transform start, Transform end, int segment)
	{
		Segment = segment;
		EnemyEvents.OnLinkBroken += Stop;
		EnemyEvents.OnLinkSurvived += Stop;
		transform.position = start.position;
		transform.LookAt(end);
		StartPosition = start.position;
		EndPosition = end.position;
		float distance = Vector3.Distance(start.position, end.position);
		Child.SetDistance(distance);
		ChildLine.sortingOrder = 2000;
	}

	public void Stop()
	{
		EnemyEvents.OnLinkBroken -= Stop;
		EnemyEvents.OnLinkSurvived -= Stop;
		if(Child != null) 
		{
			Child.gameObject.SetActive(false);
		}
	}
}
