// Stand-in for DOTween (DG.Tweening.Plugins): path maths (Catmull-Rom or straight segments) and the path tweener.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options
{
    public struct PathOptions
    {
        public PathType pathType;
        public int resolution;   // samples per segment for measuring the length

        public PathOptions(PathType pathType)
        {
            this.pathType = pathType;
            resolution = 10;
        }
    }
}

namespace DG.Tweening.Plugins
{
    /// <summary>
    /// A curve through waypoints, walked by distance so the speed is even. Catmull-Rom passes
    /// through every waypoint; the end tangents mirror the neighbouring waypoint.
    /// </summary>
    public class Path
    {
        readonly Vector3[] wps;
        readonly PathType type;
        readonly int steps;
        readonly float[] lengths;   // distance from the start to each sample

        public Path(Vector3 start, Vector3[] points, PathOptions options)
        {
            List<Vector3> list = new List<Vector3> { start };
            if (points != null)
                foreach (Vector3 p in points)
                    if (Distance(p, list[list.Count - 1]) > 1e-5f) list.Add(p);
            wps = list.ToArray();
            type = options.pathType;
            steps = Math.Max(1, options.resolution);

            int samples = (wps.Length - 1) * steps;
            lengths = new float[samples + 1];
            Vector3 prev = wps[0];
            for (int i = 1; i <= samples; i++)
            {
                Vector3 q = PointAt((float)i / steps);
                lengths[i] = lengths[i - 1] + Distance(prev, q);
                prev = q;
            }
        }

        public float Length => lengths[lengths.Length - 1];

        /// <summary>The point at fraction p (0..1) of the path's length.</summary>
        public Vector3 Evaluate(float p)
        {
            if (p <= 0f) return wps[0];
            if (p >= 1f || Length <= 0f) return wps[wps.Length - 1];
            float d = p * Length;
            int i = 0;
            while (i < lengths.Length - 2 && lengths[i + 1] < d) i++;
            float piece = lengths[i + 1] - lengths[i];
            float f = piece > 0f ? (d - lengths[i]) / piece : 0f;
            return PointAt((i + f) / steps);
        }

        // Point at u, counted in segments (segment k runs from wps[k] at u = k to wps[k + 1]).
        Vector3 PointAt(float u)
        {
            int last = wps.Length - 1;
            int k = Math.Min((int)u, last - 1);
            float t = u - k;
            Vector3 p1 = wps[k], p2 = wps[k + 1];
            if (type == PathType.Linear) return Lerp(p1, p2, t);
            Vector3 p0 = k > 0 ? wps[k - 1] : Mirror(p1, p2);
            Vector3 p3 = k + 2 <= last ? wps[k + 2] : Mirror(p2, p1);
            return CatmullRom(p0, p1, p2, p3, t);
        }

        public static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return new Vector3(
                CatmullRom(p0.x, p1.x, p2.x, p3.x, t, t2, t3),
                CatmullRom(p0.y, p1.y, p2.y, p3.y, t, t2, t3),
                CatmullRom(p0.z, p1.z, p2.z, p3.z, t, t2, t3));
        }

        static float CatmullRom(float a, float b, float c, float d, float t, float t2, float t3)
        {
            return 0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * t2 + (3f * b - a - 3f * c + d) * t3);
        }

        static Vector3 Mirror(Vector3 p, Vector3 other)
        {
            return new Vector3(2f * p.x - other.x, 2f * p.y - other.y, 2f * p.z - other.z);
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        static float Distance(Vector3 a, Vector3 b)
        {
            float x = a.x - b.x, y = a.y - b.y, z = a.z - b.z;
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }
    }

    /// <summary>Moves a transform's world position along a Path that starts where the transform
    /// is when the tween starts.</summary>
    public class PathTweener : Tweener
    {
        readonly Transform transform;
        readonly Vector3[] points;
        readonly PathOptions options;
        Path path;

        internal PathTweener(Transform target, Vector3[] points, float duration, PathOptions options)
        {
            this.target = target;
            transform = target;
            this.points = points == null ? new Vector3[0] : (Vector3[])points.Clone();
            this.duration = duration;
            this.options = options;
        }

        protected override void Begin()
        {
            path = new Path(transform.position, points, options);
        }

        protected override void Apply(float p)
        {
            transform.position = path.Evaluate(p);
        }
    }
}
