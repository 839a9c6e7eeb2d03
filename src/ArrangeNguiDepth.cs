/*
 * Editor context-menu helper: FindAll uses Parent, or this object's own transform when Parent is
 * unset, as the root it passes to FindChilds.
 */
using UnityEngine;

public class ArrangeNguiDepth : MonoBehaviour
{
    public Transform Parent;
    public ArrangeType Order;

    [ContextMenu("FindAll")]
    public void FindAll()
    {
        if(Parent == null)
        {
            Parent = this.transform;
        }

        FindChilds(Parent);
    }

    [ContextMenu("Arrange")]
    public void Arrange()
    {

    }

    private void FindChilds(Transform parent)
    {    
    }
}
