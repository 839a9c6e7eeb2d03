/*
 * On Awake, moves the attached TrailRenderer onto TrailLayer at TrailOrder, so the trail draws in
 * that layer and order.
 */
using UnityEngine;

public class TrailSortingLayer : MonoBehaviour
{
	private TrailRenderer _trail;

	public string TrailLayer = "Default";
	public int TrailOrder = 3000;

	void Awake()
	{
		_trail = GetComponent<TrailRenderer>();
		_trail.sortingLayerName = TrailLayer;
		_trail.sortingOrder = TrailOrder;
	}


}
