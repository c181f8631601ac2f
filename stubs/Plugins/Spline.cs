// Stands in for the spline camera-path plug-in (SplineController, SplineInterpolator): a path through the child objects.
using UnityEngine;

// The path runs through the children of its object (two or more), in order; time 0..1 spreads evenly over the segments.
public class SplineController : MonoBehaviour
{
    private Transform[] _nodes;

    public float SplinePos;

    public void Setup()
    {
        _nodes = new Transform[transform.childCount];
        for (var i = 0; i < _nodes.Length; i++)
            _nodes[i] = transform.GetChild(i);
    }

    public Vector3 GetPosForTime(float time)
    {
        int i;
        var f = Segment(time, out i);
        return _nodes[i].position + (_nodes[i + 1].position - _nodes[i].position) * f;
    }

    // Moves the interpolator's target to the point for this time, facing as the nodes do.
    public void SetCurrentTime(float time, bool apply)
    {
        SplinePos = time;
        var interpolator = GetComponent<SplineInterpolator>();
        if (!apply || interpolator == null || interpolator.Target == null) return;
        int i;
        var f = Segment(time, out i);
        interpolator.Target.position = GetPosForTime(time);
        interpolator.Target.rotation = Quaternion.Lerp(_nodes[i].rotation, _nodes[i + 1].rotation, f);
    }

    // Lighting for the time of day: nothing is drawn, so nothing to set.
    public void ApplyDayTime(float time)
    {
    }

    // The segment index for a time, and the fraction along it.
    private float Segment(float time, out int index)
    {
        var last = _nodes.Length - 1;
        var pos = Mathf.Clamp(time, 0, 1) * last;
        index = System.Math.Min(last - 1, (int)pos);
        return pos - index;
    }
}

public class SplineInterpolator : MonoBehaviour
{
    public Transform Target;
}
