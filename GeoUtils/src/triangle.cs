using System;
using System.Collections.Generic;

namespace GeoUtils
{
    /// <summary>
    /// A triangle of three shared points, as a triangulated surface holds them; heights inside it
    /// lie on the plane through the three corners.
    /// </summary>
    public class triangle
    {
        public point p1, p2, p3;

        public triangle(point P1, point P2, point P3)
        {
            p1 = P1; p2 = P2; p3 = P3;
        }

        /// <summary>
        /// Works for either winding: p is inside when it lies on the same side of all three edges.
        /// A point on an edge or a corner counts as inside only when EdgesInside is set.
        /// </summary>
        public bool ContainsPoint(point p, bool EdgesInside)
        {
            var d1 = Geo.Cross3p(p1, p2, p);
            var d2 = Geo.Cross3p(p2, p3, p);
            var d3 = Geo.Cross3p(p3, p1, p);
            var hasNeg = d1 < 0 || d2 < 0 || d3 < 0;
            var hasPos = d1 > 0 || d2 > 0 || d3 > 0;
            if (hasNeg && hasPos) return false;
            if (d1 == 0 || d2 == 0 || d3 == 0) return EdgesInside;
            return true;
        }

        /// <summary>
        /// Sets p.z from the plane through the corners; zX is left as it is.
        /// </summary>
        public void InterpolatePointHeight(point p)
        {
            p.z = GetInterpolatedPointHeight(p);
        }

        /// <summary>
        /// Height of the plane through the corners at p's x,y (barycentric weights). A triangle with
        /// no area has no plane; the lowest corner height is taken, as dublet does for a segment of
        /// no length.
        /// </summary>
        public float GetInterpolatedPointHeight(point p)
        {
            var area2 = Geo.Cross3p(p1, p2, p3);
            if (area2 == 0.0)
            {
                return Math.Min(p1.z, Math.Min(p2.z, p3.z));
            }
            // Each weight is the share of the triangle opposite its corner, e.g. p at p1 gives
            // w1 = 1, w2 = w3 = 0.
            var w1 = Geo.Cross3p(p2, p3, p) / area2;
            var w2 = Geo.Cross3p(p3, p1, p) / area2;
            var w3 = 1.0 - w1 - w2;
            return (float)(w1 * p1.z + w2 * p2.z + w3 * p3.z);
        }
    }

    /// <summary>
    /// Spatial index over a list of triangles: a regular grid over their total bounding box where
    /// each cell lists the triangles whose boxes reach into it. Search gives candidates only; the
    /// caller tests them with triangle.ContainsPoint.
    /// </summary>
    public class skTopIdx
    {
        private typBBox box;
        private int nx, ny;
        private double dx, dy;
        private List<int>[] cells;
        private List<typBBox> triBoxes;

        /// <summary>
        /// The index holds positions in Tris, so it must be rebuilt when the list changes. About
        /// two triangles per cell on average.
        /// </summary>
        public skTopIdx(List<triangle> Tris)
        {
            triBoxes = new List<typBBox>(Tris.Count);
            box = new typBBox(double.MaxValue, double.MinValue, double.MaxValue, double.MinValue);
            foreach (var tri in Tris)
            {
                var tb = new typBBox(tri.p1.x, tri.p1.x, tri.p1.y, tri.p1.y);
                tb.Extend(tri.p2.x, tri.p2.y);
                tb.Extend(tri.p3.x, tri.p3.y);
                triBoxes.Add(tb);
                box.Extend(tb);
            }
            nx = ny = Math.Max(1, (int)Math.Sqrt(Tris.Count / 2.0));
            dx = (box.Xhigh - box.Xlow) / nx;
            dy = (box.Yhigh - box.Ylow) / ny;
            cells = new List<int>[nx * ny];
            for (int i = 0; i < cells.Length; i++) cells[i] = new List<int>();
            for (int t = 0; t < triBoxes.Count; t++)
            {
                int ix1 = CellX(triBoxes[t].Xlow), ix2 = CellX(triBoxes[t].Xhigh);
                int iy1 = CellY(triBoxes[t].Ylow), iy2 = CellY(triBoxes[t].Yhigh);
                for (int iy = iy1; iy <= iy2; iy++)
                    for (int ix = ix1; ix <= ix2; ix++)
                        cells[iy * nx + ix].Add(t);
            }
        }

        private int CellX(double x)
        {
            if (dx <= 0.0) return 0;
            return Math.Min(nx - 1, Math.Max(0, (int)((x - box.Xlow) / dx)));
        }

        private int CellY(double y)
        {
            if (dy <= 0.0) return 0;
            return Math.Min(ny - 1, Math.Max(0, (int)((y - box.Ylow) / dy)));
        }

        /// <summary>
        /// Indexes of the triangles whose bounding box holds p; empty when p is outside them all.
        /// </summary>
        public List<int> Search(point p)
        {
            var res = new List<int>();
            if (triBoxes.Count == 0 || !box.Contains(p.x, p.y)) return res;
            foreach (int t in cells[CellY(p.y) * nx + CellX(p.x)])
            {
                if (triBoxes[t].Contains(p.x, p.y)) res.Add(t);
            }
            return res;
        }
    }
}
