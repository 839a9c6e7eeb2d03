/*
 * Sizes a link collider and its visual sphere from the link_size title data, and shows the sphere
 * only when that data's enabled flag is true. The sphere's scale is twice the collider radius: a
 * size of 0.5 gives radius 0.5 and scale 1. ConfigureLinkCollider assigns order and segment. The
 * partial-broken event deactivates every collider whose segment matches, whatever the direction
 * argument.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab.Json;

public class LinkCollider : MonoBehaviour
{
    public int LinkOrder;
    public int LinkSegment;
    public Transform Sphere;
    public SphereCollider Col;

    private void Awake()
    {
        Dictionary<string, object> dictionary = JsonWrapper.DeserializeObject<Dictionary<string, object>>(PFGameData.GetFromTitleData("link_size"));
        float size = float.Parse(dictionary["size"].ToString());
        Col.radius = size;
        Sphere.localScale = Vector3.one * size * 2;
        Sphere.gameObject.SetActive(bool.Parse(dictionary["enabled"].ToString()));
    }

    private void OnEnable()
    {
        EnemyEvents.OnLinkPartialBroken += LinkPartialBroken;
    }

    private void OnDisable()
    {
        EnemyEvents.OnLinkPartialBroken -= LinkPartialBroken;
    }

    private void LinkPartialBroken(int segment, bool up)
    {
        if (LinkSegment == segment)
        {
            gameObject.SetActive(false);
        }
    }

    public void ConfigureLinkCollider(int linkOrder, int linkSegment)
    {
        LinkOrder = linkOrder;
        LinkSegment = linkSegment;
    }
}
