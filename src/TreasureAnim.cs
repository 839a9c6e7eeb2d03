/*
 * Animation event target that tells the nearest parent CLevelMap its treasure animation has ended.
 */
using UnityEngine;

public class TreasureAnim : MonoBehaviour
{

    public void TreasureAnimEnded()
    {
        CLevelMap lvl = GetComponentInParent<CLevelMap>();
        if (lvl != null)
        {
            lvl.TreasureAnimationEnded();
        }
    }
}
