/*
 * Maps a parameter t onto an ellipse in the XY plane around a transform's current position, where
 * t from 0 to 1 makes one full turn.
 */
using UnityEngine;

public class EllipsePath
{
    public float RadiusX
    {
        get;
        set;
    }

    public float RadiusY
    {
        get;
        set;
    }

    public Transform Center
    {
        get;
        set;
    }

    public float Perimeter
    {
        // Root-mean-square approximation, exact for circles: radii 1 and 1 give 2π.
        get { return (2f * Mathf.PI * Mathf.Sqrt((RadiusX * RadiusX + RadiusY * RadiusY) / 2f)); }
    }

    public Vector3 evaluate(float t)
    {
        float t_radians = 2f * Mathf.PI * t;
        return (Center.position + new Vector3(RadiusX * Mathf.Cos(t_radians), RadiusY * Mathf.Sin(t_radians)));
    }
}
