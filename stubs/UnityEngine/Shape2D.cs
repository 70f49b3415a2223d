// Stand-in for the Unity engine: the 2D geometry behind Physics2D (a collider's shape in world space: a circle, a convex
// polygon or an open chain of segments), with the overlap, closest-point and swept-circle tests the queries and contacts use.
using System;

namespace UnityEngine
{
    internal enum ShapeKind { Circle, Polygon, Chain }

    internal sealed class Shape2D
    {
        const float EPSILON = 1e-6f;

        public ShapeKind kind;
        public Vector2 center;
        public float radius;
        public Vector2[] points;

        public static Shape2D circle(Vector2 center, float radius) { return new Shape2D { kind = ShapeKind.Circle, center = center, radius = radius }; }

        public static Shape2D polygon(Vector2[] points)
        {
            Vector2 c = Vector2.zero;
            foreach (Vector2 p in points) { c += p; }
            return new Shape2D { kind = ShapeKind.Polygon, points = points, center = c / points.Length };
        }

        /// <summary>
        /// A chain here is a line of zero thickness, and its radius field stays unused. Unity's
        /// EdgeCollider2D can also be given an edge radius.
        /// </summary>
        public static Shape2D chain(Vector2[] points)
        {
            Vector2 c = Vector2.zero;
            foreach (Vector2 p in points) { c += p; }
            return new Shape2D { kind = ShapeKind.Chain, points = points, center = c / points.Length };
        }

        int segment_count { get { return kind == ShapeKind.Polygon ? points.Length : points.Length - 1; } }
        Vector2 segment_start(int i) { return points[i]; }
        Vector2 segment_end(int i) { return points[(i + 1) % points.Length]; }

        public void aabb(out Vector2 min, out Vector2 max)
        {
            if (kind == ShapeKind.Circle)
            {
                min = new Vector2(center.x - radius, center.y - radius);
                max = new Vector2(center.x + radius, center.y + radius);
                return;
            }
            min = points[0];
            max = points[0];
            foreach (Vector2 p in points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }

        #region Points
        static Vector2 closest_on_segment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float len_sq = ab.sqrMagnitude;
            if (len_sq < EPSILON) { return a; }
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / len_sq);
            return a + ab * t;
        }

        static float cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        // The unit normal of a segment, on the side away from the given point.
        static Vector2 segment_normal_away_from(Vector2 a, Vector2 b, Vector2 from)
        {
            return -segment_normal_toward(a, b, from);
        }

        // The unit normal of a segment, on the side of the given point.
        static Vector2 segment_normal_toward(Vector2 a, Vector2 b, Vector2 to)
        {
            Vector2 d = b - a;
            Vector2 n = new Vector2(-d.y, d.x).normalized;
            if (Vector2.Dot(to - a, n) < 0f) { n = -n; }
            return n;
        }

        public bool contains(Vector2 p)
        {
            switch (kind)
            {
                case ShapeKind.Circle: return (p - center).sqrMagnitude <= radius * radius;
                // This sign test assumes a convex outline. Unity's PolygonCollider2D also accepts
                // concave paths.
                case ShapeKind.Polygon:
                    bool has_pos = false, has_neg = false;
                    for (int i = 0; i < points.Length; i++)
                    {
                        float c = cross(segment_end(i) - segment_start(i), p - segment_start(i));
                        if (c > EPSILON) { has_pos = true; }
                        if (c < -EPSILON) { has_neg = true; }
                    }
                    return !(has_pos && has_neg);
                default: return false;
            }
        }

        // The closest point on the shape's outline, with the outline's outward normal there.
        public Vector2 closest_on_outline(Vector2 p, out Vector2 outward)
        {
            if (kind == ShapeKind.Circle)
            {
                Vector2 d = p - center;
                outward = d.sqrMagnitude > EPSILON ? d.normalized : Vector2.up;
                return center + outward * radius;
            }
            Vector2 best = points[0];
            float best_sq = float.MaxValue;
            int best_segment = 0;
            for (int i = 0; i < segment_count; i++)
            {
                Vector2 q = closest_on_segment(segment_start(i), segment_end(i), p);
                float sq = (p - q).sqrMagnitude;
                if (sq < best_sq) { best_sq = sq; best = q; best_segment = i; }
            }
            Vector2 a = segment_start(best_segment), b = segment_end(best_segment);
            if (kind == ShapeKind.Polygon) { outward = segment_normal_away_from(a, b, center); }
            else if (best_sq > EPSILON) { outward = (p - best).normalized; }
            else { outward = segment_normal_toward(a, b, a + new Vector2(-(b - a).y, (b - a).x)); }
            return best;
        }

        // How far a point is from the shape (0 inside it).
        public float distance_to(Vector2 p)
        {
            if (contains(p)) { return 0f; }
            Vector2 outward;
            return (p - closest_on_outline(p, out outward)).magnitude;
        }
        #endregion

        #region Contacts
        // Whether shapes a and b touch; if so, a contact point and the normal that points from b toward a.
        public static bool contact(Shape2D a, Shape2D b, out Vector2 point, out Vector2 normal)
        {
            // A touching pair gets a single contact point here, while Unity's 2D contacts can
            // report two points for one pair.
            point = Vector2.zero;
            normal = Vector2.up;
            if (a.kind == ShapeKind.Circle) { return circle_contact(a, b, out point, out normal); }
            if (b.kind == ShapeKind.Circle)
            {
                bool touch = circle_contact(b, a, out point, out normal);
                normal = -normal;
                return touch;
            }
            if (a.kind == ShapeKind.Polygon && b.kind == ShapeKind.Polygon) { return polygon_contact(a, b, out point, out normal); }
            if (a.kind == ShapeKind.Polygon && b.kind == ShapeKind.Chain) { return polygon_chain_contact(a, b, out point, out normal); }
            if (a.kind == ShapeKind.Chain && b.kind == ShapeKind.Polygon)
            {
                bool touch = polygon_chain_contact(b, a, out point, out normal);
                normal = -normal;
                return touch;
            }
            return false;
        }

        static bool circle_contact(Shape2D circle, Shape2D other, out Vector2 point, out Vector2 normal)
        {
            Vector2 c = circle.center;
            if (other.kind == ShapeKind.Circle)
            {
                Vector2 d = c - other.center;
                float dist = d.magnitude;
                normal = dist > EPSILON ? d / dist : Vector2.up;
                point = other.center + normal * other.radius;
                return dist <= circle.radius + other.radius;
            }
            Vector2 outward;
            point = other.closest_on_outline(c, out outward);
            if (other.contains(c))
            {
                normal = outward;
                return true;
            }
            Vector2 away = c - point;
            float distance = away.magnitude;
            normal = distance > EPSILON ? away / distance : outward;
            return distance <= circle.radius;
        }

        static void project(Shape2D shape, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 p in shape.points)
            {
                float d = Vector2.Dot(p, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        static bool polygon_contact(Shape2D a, Shape2D b, out Vector2 point, out Vector2 normal)
        {
            point = Vector2.zero;
            normal = Vector2.up;
            float best_overlap = float.MaxValue;
            foreach (Shape2D owner in new Shape2D[] { a, b })
            {
                for (int i = 0; i < owner.points.Length; i++)
                {
                    Vector2 edge = owner.segment_end(i) - owner.segment_start(i);
                    if (edge.sqrMagnitude < EPSILON) { continue; }
                    Vector2 axis = new Vector2(-edge.y, edge.x).normalized;
                    float min_a, max_a, min_b, max_b;
                    project(a, axis, out min_a, out max_a);
                    project(b, axis, out min_b, out max_b);
                    float overlap = Math.Min(max_a, max_b) - Math.Max(min_a, min_b);
                    if (overlap < 0f) { return false; }
                    if (overlap < best_overlap) { best_overlap = overlap; normal = axis; }
                }
            }
            if (Vector2.Dot(a.center - b.center, normal) < 0f) { normal = -normal; }

            Vector2 sum = Vector2.zero;
            int count = 0;
            foreach (Vector2 p in a.points) { if (b.contains(p)) { sum += p; count++; } }
            foreach (Vector2 p in b.points) { if (a.contains(p)) { sum += p; count++; } }
            point = count > 0 ? sum / count : (a.center + b.center) * 0.5f;
            return true;
        }

        static bool segments_cross(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            Vector2 r = p2 - p1, s = q2 - q1;
            float denom = cross(r, s);
            if (Math.Abs(denom) < EPSILON) { return false; }
            float t = cross(q1 - p1, s) / denom;
            float u = cross(q1 - p1, r) / denom;
            return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
        }

        static bool polygon_chain_contact(Shape2D polygon, Shape2D chain, out Vector2 point, out Vector2 normal)
        {
            point = Vector2.zero;
            normal = Vector2.up;
            float best_sq = float.MaxValue;
            bool touch = false;
            for (int i = 0; i < chain.segment_count; i++)
            {
                Vector2 a = chain.segment_start(i), b = chain.segment_end(i);
                bool hit = polygon.contains(a) || polygon.contains(b);
                for (int j = 0; !hit && j < polygon.points.Length; j++)
                {
                    hit = segments_cross(a, b, polygon.segment_start(j), polygon.segment_end(j));
                }
                if (!hit) { continue; }
                Vector2 q = closest_on_segment(a, b, polygon.center);
                float sq = (q - polygon.center).sqrMagnitude;
                if (sq < best_sq)
                {
                    best_sq = sq;
                    touch = true;
                    point = q;
                    normal = segment_normal_toward(a, b, polygon.center);
                }
            }
            return touch;
        }
        #endregion

        #region Casts
        // Sweeps a circle of the given radius (0 for a ray) from origin along the unit direction, at most max_distance.
        // On a hit: the distance travelled, the point on the shape, and the shape's normal facing the swept circle.
        public bool cast(Vector2 origin, Vector2 direction, float max_distance, float cast_radius, out float distance, out Vector2 point, out Vector2 normal)
        {
            distance = 0f;
            point = origin;
            normal = -direction;
            // Starting inside or touching: a hit at once.
            if (contains(origin))
            {
                return true;
            }
            if (cast_radius > 0f && kind != ShapeKind.Circle)
            {
                Vector2 outward;
                Vector2 q = closest_on_outline(origin, out outward);
                if ((q - origin).magnitude <= cast_radius) { point = q; return true; }
            }

            bool hit = false;
            float best = float.MaxValue;
            if (kind == ShapeKind.Circle)
            {
                float t;
                if (ray_circle(origin, direction, center, radius + cast_radius, out t) && t <= max_distance)
                {
                    hit = true;
                    best = t;
                    Vector2 centroid = origin + direction * t;
                    normal = (centroid - center).normalized;
                    point = center + normal * radius;
                }
            }
            else
            {
                for (int i = 0; i < segment_count; i++)
                {
                    float t;
                    Vector2 p, n;
                    if (capsule_cast(origin, direction, segment_start(i), segment_end(i), cast_radius, out t, out p, out n) && t <= max_distance && t < best)
                    {
                        hit = true;
                        best = t;
                        point = p;
                        normal = n;
                    }
                }
            }
            distance = hit ? best : 0f;
            return hit;
        }

        // The first t >= 0 where origin + direction * t is at the given radius from the centre (0 if it starts within).
        static bool ray_circle(Vector2 origin, Vector2 direction, Vector2 c, float r, out float t)
        {
            t = 0f;
            Vector2 m = origin - c;
            float cc = m.sqrMagnitude - r * r;
            if (cc <= 0f) { return true; }
            float b = Vector2.Dot(m, direction);
            if (b > 0f) { return false; }
            float disc = b * b - cc;
            if (disc < 0f) { return false; }
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) { t = 0f; }
            return true;
        }

        static bool ray_segment(Vector2 origin, Vector2 direction, Vector2 a, Vector2 b, out float t)
        {
            t = 0f;
            Vector2 s = b - a;
            float denom = cross(direction, s);
            if (Math.Abs(denom) < EPSILON) { return false; }
            t = cross(a - origin, s) / denom;
            float u = cross(a - origin, direction) / denom;
            return t >= 0f && u >= 0f && u <= 1f;
        }

        // A circle of radius r swept against segment ab (a ray when r is 0).
        static bool capsule_cast(Vector2 origin, Vector2 direction, Vector2 a, Vector2 b, float r, out float t, out Vector2 point, out Vector2 normal)
        {
            t = float.MaxValue;
            point = Vector2.zero;
            normal = Vector2.zero;
            // The swept circle meets the face on the origin's side first.
            Vector2 n = segment_normal_toward(a, b, origin);
            float tt;
            if (ray_segment(origin, direction, a + n * r, b + n * r, out tt) && tt < t)
            {
                t = tt;
                normal = n;
                point = origin + direction * tt - n * r;
            }
            if (r > 0f)
            {
                foreach (Vector2 end in new Vector2[] { a, b })
                {
                    if (ray_circle(origin, direction, end, r, out tt) && tt < t)
                    {
                        t = tt;
                        point = end;
                        normal = (origin + direction * tt - end).normalized;
                    }
                }
            }
            return t != float.MaxValue;
        }
        #endregion
    }
}
