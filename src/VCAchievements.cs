/*
 * Achievement list view that reruns its configuration every time the object is enabled.
 */
using UnityEngine;

public class VCAchievements : MonoBehaviour
{
    public Transform TargetParent;

    public GameObject AchievementItemPrefab;

    private void OnEnable()
    {
        ConfigVCAchievements();
    }

    private void ConfigVCAchievements()
    {
    }
}
