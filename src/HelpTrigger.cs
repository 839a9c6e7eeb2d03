/*
 * Pressing shows the help popup at the press point, using this object's title and description
 * keys; releasing goes back.
 */
using UnityEngine;

using Midelio;
using Camera = UnityEngine.Camera;
using Input = UnityEngine.Input;

public class HelpTrigger : MonoBehaviour
{
    public string TitleKey;
    public string DescriptionKey;

    private Camera _UIcamera;

    void Start()
    {
        _UIcamera = Camera.main;
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            var worldPos = GetWorldPos();

            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.HelpPopup, go =>
            {
                go.GetComponent<HelpPopup>().Setup(TitleKey,DescriptionKey,worldPos);
            });
        }
        else
        {
            BFEventsGameFlow.Back();
        }
    }

    private Vector3 GetWorldPos()
    {
        // Uses the most recent touch if there is one, otherwise the mouse, and converts the point
        // into the main camera's local space.
        return _UIcamera.transform.InverseTransformPoint(_UIcamera.ScreenToWorldPoint(Input.touchCount > 0 ? (Vector3)Input.touches[Input.touchCount - 1].position : Input.mousePosition));
    }
}
