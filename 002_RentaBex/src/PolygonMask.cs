/*
 * Holds a polygon in a RectTransform's local coordinates and tests points against it. The outline
 * is drawn as a gizmo while the object is selected. `Inside` uses the even-odd rule, and
 * `OffsetMask` shifts every stored point in place.
 */
using UnityEngine;

public class PolygonMask : MonoBehaviour {
    public Vector2[] points;
    protected RectTransform _rectTransform;
    public Vector2 _offset;

    /// <summary>
    /// Caches the RectTransform after the first lookup.
    /// </summary>
    public RectTransform rectTransform {
        get {
            if (_rectTransform) {
                return _rectTransform;
            }
            else {
                return _rectTransform = GetComponent<RectTransform>();
            }
        }
    }

    void OnDrawGizmosSelected () {
        Gizmos.color = Color.yellow;

        var myRT = transform as RectTransform;

        if (!myRT) {
            return;
        }

        var pivot = (transform as RectTransform).pivot;
        var rect = (transform as RectTransform).rect;

        var rtOffset = new Vector2((0.5f - pivot.x) * rect.width, (0.5f - pivot.y) * rect.height);
        rtOffset = Vector2.zero;

        if (points != null) {
            // Wrapping with modulo joins the last point back to the first, closing the outline.
            for (int i = 0; i < points.Length; ++i) {
                var p0 = myRT.TransformPoint(points[i] + rtOffset + rtOffset);
                var p1 = myRT.TransformPoint(points[(i + 1) % points.Length] + rtOffset + rtOffset);
                Gizmos.DrawLine(p0, p1);
            }
        }
    }

    /// <summary>
    /// Counts crossings of polygon edges by a ray from the point toward +x, and an odd count means
    /// inside. The point must be in the same space as `points`. For example, with the unit square
    /// and point (0.5, 0.5), only the edge at x=1 is crossed, so the result is true. The straddle
    /// test is checked first, so the division never sees equal y values.
    /// </summary>
    public bool Inside (Vector2 point) {
        Vector2 testPoint = point;

        bool result = false;
        int j = points.Length - 1;

        for (int i = 0; i < points.Length; ++i) {
            var polyI = points[i];
            var polyJ = points[j];

            if (polyI.y < testPoint.y != polyJ.y < testPoint.y &&
                testPoint.x < (polyJ.x - polyI.x) * (testPoint.y - polyI.y) / (polyJ.y - polyI.y) + polyI.x) {
                result = !result;
            }

            j = i;
        }

        return result;
    }

    /// <summary>
    /// Changes the stored points permanently.
    /// </summary>
    public void OffsetMask (Vector2 offset) {
        if (points != null) {
            for (int i = 0; i < points.Length; ++i) {
                points[i] = points[i] + offset;
            }
        }
    }

    /// <summary>
    /// Applies `_offset` once and zeroes it, so running the menu item again does not shift the
    /// points twice.
    /// </summary>
    [ContextMenu ("Offset")]
    void Offset () {
        OffsetMask(_offset);
        _offset = Vector2.zero;
    }

}
