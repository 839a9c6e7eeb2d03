/*
 * Component whose only member is a private, parameterless OnClick method with no statements.
 */
using UnityEngine;

public class ConsumeOnClick : MonoBehaviour
{
    private  void OnClick()
    {

    }
}
