/*
 * Draws one pooled point for each slot of totalHP, each point in one of three states.
 * ConfigVAreaHP first returns the previous points to the pool, so it can be called again whenever
 * the values change.
 */
using System.Collections.Generic;
using Midelio;
using UnityEngine;

public class VAreaHP : MonoBehaviour
{
    public Transform PointsHPParent;
    public string PointHPBundle;
    public string PointHPPrefab;

    private List<VPointHP> _pointsHP;

    public void ConfigVAreaHP(int currentHP, int currentUpgrades, int initialHP, int totalHP)
    {
        if (_pointsHP == null)
        {
            _pointsHP = new List<VPointHP>();
        }
        else 
        {
            for (int i = 0; i < _pointsHP.Count; i++)
            {
                ObjectPool.Instance.PoolObject(_pointsHP[i].gameObject, true);
            }
            _pointsHP.Clear();
        }

        for (int i = 0; i < totalHP; i++)
        {
            var obj = ObjectPool.Instance.GetObjectForType(PointHPBundle, PointHPPrefab);
            obj.transform.SetParent(PointsHPParent, false);
            obj.transform.localScale = Vector3.one;
            var point = obj.GetComponent<VPointHP>();
            // Slots below currentHP are full, the rest up to initialHP plus currentUpgrades are
            // empty, and any beyond that are locked. For totalHP 5, currentHP 2, initialHP 3 and 1
            // upgrade: slots 0–1 are full, 2–3 empty and 4 locked.
            if (currentHP > i)
            {
                point.SetFullImage();
            }
            else
            {
                if (i < initialHP + currentUpgrades)
                {
                    point.SetEmptyImage();
                }
                else
                {
                    point.SetLockImage();
                }
            }
            _pointsHP.Add(point);
        }
    }
}
