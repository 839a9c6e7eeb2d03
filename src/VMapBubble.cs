/*
 * Keeps an edge indicator for a target that has left a content area. Because of ExecuteInEditMode,
 * this also runs in the editor. Start caches Content's world-space bounds once, and each Update
 * compares Target's corners to those bounds. If the target lies inside, the bubble is hidden.
 * Otherwise the bubble is pinned to the edge or corner the target crossed, while it follows the
 * target along the other axis. Content is not measured again after Start, so later moves or
 * resizes of Content are not reflected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class VMapBubble : MonoBehaviour
{
    public RectTransform Target;
    public RectTransform Bubble;
    public RectTransform Content;

    private Vector3[] _targetCorners;
    private Vector3[] _contentCorners;

    /// <summary>
    /// Axis-aligned world-space bounds of Content, filled only by UpdateContent.
    /// </summary>
    private float _minX, _maxX, _minY, _maxY;

    private void Start()
    {
        _targetCorners = new Vector3[4];
        _contentCorners = new Vector3[4];
        UpdateContent();
    }

    private void UpdateContent()
    {
        Content.GetWorldCorners(_contentCorners);
        // Taking min and max over all four corners gives correct bounds even if Content is rotated
        // or flipped.
        _minX = Mathf.Min(_contentCorners[0].x, _contentCorners[1].x, _contentCorners[2].x, _contentCorners[3].x);
        _maxX = Mathf.Max(_contentCorners[0].x, _contentCorners[1].x, _contentCorners[2].x, _contentCorners[3].x);

        _minY = Mathf.Min(_contentCorners[0].y, _contentCorners[1].y, _contentCorners[2].y, _contentCorners[3].y);
        _maxY = Mathf.Max(_contentCorners[0].y, _contentCorners[1].y, _contentCorners[2].y, _contentCorners[3].y);
    }

    [ContextMenu("UpdatePosition")]
    private void UpdatePosition()
    {
        Target.GetWorldCorners(_targetCorners);

        // Per axis, 0.5 means inside the bounds, 0 means beyond the min side and 1 means beyond
        // the max side; these values are used directly as pivot and anchor.
        var x = 0.5f;
        var y = 0.5f;
        for (int i = 0; i < _targetCorners.Length; i++)
        {
            // Only the first corner that crosses a side decides the axis. For example, target x of
            // -5, -5, 5, 5 with _minX 0 sets x to 0 at the first corner, and later corners are
            // ignored.
            if (x == 0.5f)
            {
                if(_targetCorners[i].x < _minX)
                {
                    x = 0f;
                }
                else if(_targetCorners[i].x > _maxX)
                {
                    x = 1f;
                }
            }

            if (y == 0.5f)
            {
                if (_targetCorners[i].y < _minY)
                {
                    y = 0f;
                }
                else if (_targetCorners[i].y > _maxY)
                {
                    y = 1f;
                }
            }
        }

        if(x == 0.5f && y == 0.5f)
        {
            Bubble.gameObject.SetActive(false);
        }
        else
        {
            // Pivot and anchors share one point, so an anchored coordinate of zero puts the bubble
            // flush against that side of its parent.
            Bubble.pivot = new Vector2(x, y);
            Bubble.anchorMax = new Vector2(x, y);
            Bubble.anchorMin = new Vector2(x, y);
            // After the bubble moves onto the target, anchoredPosition holds the target's offset;
            // zeroing only the outside axis snaps it to the edge. With x = 1 and y = 0.5, the
            // bubble sits at the right edge at the target's height.
            Bubble.position = Target.position;

            var posX = Bubble.anchoredPosition.x;
            var posY = Bubble.anchoredPosition.y;

            if (x != 0.5f)
                posX = 0f;

            if (y != 0.5f)
                posY = 0f;

            Bubble.anchoredPosition = new Vector2(posX, posY);
            Bubble.gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        UpdatePosition();
    }



}
