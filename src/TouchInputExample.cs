/*
 * Shows the latest touch events as text. Stick moves and swipes each have their own label, while
 * press, release and click share Other, so the most recent of those three is the one shown.
 */
using TMPro;
using UnityEngine;
using Midelio;
/// <summary>
/// A TextMeshProUGUI is required on this object, although the text is written to the three assigned
/// labels.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class TouchInputExample : MonoBehaviour
{
    public TextMeshProUGUI Stick;
    public TextMeshProUGUI Swipe;
    public TextMeshProUGUI Other;

    void OnEnable()
    {
        BFEventsTouchInput.OnClick += Clicked;
        BFEventsTouchInput.OnPress += Press;
        BFEventsTouchInput.OnRelease += Release;
        BFEventsTouchInput.OnStickMoved += Moved;
        BFEventsTouchInput.OnSwipe += Swiped;
    }

    /// <summary>
    /// Unsubscribing mirrors OnEnable; without it the static events would keep calling this
    /// component after it is disabled or destroyed.
    /// </summary>
    void OnDisable()
    {
        BFEventsTouchInput.OnClick -= Clicked;
        BFEventsTouchInput.OnPress -= Press;
        BFEventsTouchInput.OnRelease -= Release;
        BFEventsTouchInput.OnStickMoved -= Moved;
        BFEventsTouchInput.OnSwipe -= Swiped;
    }

    void Swiped(SwipeTouchInput t)
    {
        Swipe.text = string.Format("Swipe received. KEY: {0} | DELTA: {1}", t.Key, t.SwipeDelta);
    }

    void Moved(StickTouchInput t)
    {
        Stick.text = string.Format("Moved received. KEY: {0} | DIRECTION: {1}", t.Key, t.Direction);
    }

    void Release(TouchInput t)
    {
        Other.text = string.Format("Release received. KEY: {0}", t.Key);
    }

    void Press(TouchInput t)
    {
        Other.text = string.Format("Press received. KEY: {0}", t.Key);
    }

    void Clicked(TouchInput t)
    {
        Other.text = string.Format("Clicked received. KEY: {0}", t.Key);
    }
}
