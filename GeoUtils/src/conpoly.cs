/*
 * Stores polygon outlines as lists of edges that share point objects, so a ring is a run of edges
 * where each edge's p1 is the same object as the previous edge's p2. Points come in through
 * AddPoint. The ring-walking methods (GetPointsIdx, GetIdxOfEdges, Validate) find ring starts by
 * reference identity, because point defines no == operator. GetArea and PolygonIsConvex pick one
 * ring through the start indexes from GetIdxOfEdges. Copy rebuilds the edges and triangles over
 * cloned points and keeps the sharing, so the copy's rings are still found.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace GeoUtils {
    public class conpoly {
        /// <summary>
        /// Edges in ring order; a ring ends where the next edge's p1 is not the same object as this
        /// edge's p2.
        /// </summary>
        public List<dublet> edges;
        public List<triangle> tris;
        public typBBox bbox;

        /// <summary>
        /// Flag bag holding the keys NoTri, NoPnt, Modified, Removed and Otyp; Copy duplicates the
        /// entries into a new table.
        /// </summary>
        public Hashtable par = new Hashtable();

        /// <summary>
        /// tris stays null when NoTri is true.
        /// </summary>
        public conpoly(bool NoTri, bool NoPnt) {
            edges = new List<dublet>();
            par["NoTri"] = NoTri;
            par["NoPnt"] = NoPnt;
            par["Modified"] = false;
            par["Removed"] = false;
            par["Otyp"] = "";
            if (!NoTri) {
                tris = new List<triangle>();
            }
        }


        /// <summary>
        /// MemberwiseClone copies fields shallowly, so edges, tris and par are replaced with new
        /// objects here; other reference fields such as bbox stay shared with the source.
        /// </summary>
        public conpoly Copy(bool flipZ) {
            var conp = (conpoly)this.MemberwiseClone();
            conp.edges = new List<dublet>(edges.Count);
            conp.tris = new List<triangle>(tris.Count);
            conp.par = new Hashtable();
            foreach (string key in par.Keys) {
                conp.par[key] = par[key];
            }

            // lst1 holds each distinct source point once and lst2 its clone at the same index; a
            // point used by several edges or triangles maps to one clone, so shared endpoints stay
            // shared in the copy.
            var lst1 = new List<point>(tris.Count * 3);
            var lst2 = new List<point>(tris.Count * 3);
            foreach (var dub in edges) {
                if (!lst1.Contains(dub.p1)) {
                    lst1.Add(dub.p1);
                    lst2.Add(dub.p1.Copy());
                }
                if (!lst1.Contains(dub.p2)) {
                    lst1.Add(dub.p2);
                    lst2.Add(dub.p2.Copy());
                }
            }
            foreach (var tri in tris) {
                if (!lst1.Contains(tri.p1)) {
                    lst1.Add(tri.p1);
                    lst2.Add(tri.p1.Copy());
                }
                if (!lst1.Contains(tri.p2)) {
                    lst1.Add(tri.p2);
                    lst2.Add(tri.p2.Copy());
                }
                if (!lst1.Contains(tri.p3)) {
                    lst1.Add(tri.p3);
                    lst2.Add(tri.p3.Copy());
                }
            }

            // Only the clones are flipped; the source polygon's points keep their z and zX.
            if (flipZ) {
                foreach (var p in lst2) {
                    p.FlipZ();
                }
            }
            int ix1, ix2, ix3;
            // Each source endpoint is looked up by position in lst1 and replaced by the clone at
            // the same position in lst2.
            foreach (var dub in edges) {
                ix1 = lst1.IndexOf(dub.p1);ix2 = lst1.IndexOf(dub.p2);
                conp.edges.Add(new dublet(lst2[ix1],lst2[ix2]));
            }
            foreach (var tri in tris) {
                ix1 = lst1.IndexOf(tri.p1);ix2 = lst1.IndexOf(tri.p2);ix3 = lst1.IndexOf(tri.p3);
                conp.tris.Add(new triangle(lst2[ix1],lst2[ix2],lst2[ix3]));
            }
            return conp;
        }


        /// <summary>
        /// Chains points into edges: First starts a new edge with an open p2; a later call fills
        /// that p2, or else adds an edge from the last p2 to the new point. For A (First), B, C
        /// this gives A-B, B-C. A call with First false needs at least one edge already in the
        /// list.
        /// </summary>
        public point AddPoint(Double X, Double Y, float Z, bool First) {
            var p = new point(X, Y, Z);

            var lst = edges.Count - 1;
            if (First) {
                edges.Add(new dublet(p, null));
            }
            else {
                if (edges[lst].p2 == null) {
                    edges[lst].p2 = p;
                }
                else {
                    edges.Add(new dublet(edges[lst].p2, p));
                }
            }
            return p;
        }
        /// <summary>
        /// Same chaining as the overload above; the new point also gets the zX value.
        /// </summary>
        public point AddPoint(Double X, Double Y, float Z, float ZX, bool First) {
            var p = new point(X, Y, Z,ZX);

            var lst = edges.Count - 1;
            if (First) {
                edges.Add(new dublet(p, null));
            }
            else {
                if (edges[lst].p2 == null) {
                    edges[lst].p2 = p;
                }
                else {
                    edges.Add(new dublet(edges[lst].p2, p));
                }
            }
            return p;
        }
        /// <summary>
        /// Takes an existing point object; passing the ring's first point again closes the ring by
        /// reference, which the ring-walking methods rely on.
        /// </summary>
        public void AddPoint(point p, bool First) {

            var lst = edges.Count - 1;
            if (First) {
                edges.Add(new dublet(p, null));
            }
            else {
                if (edges[lst].p2 == null) {
                    edges[lst].p2 = p;
                }
                else {
                    edges.Add(new dublet(edges[lst].p2, p));
                }
            }
        }
        /// <summary>
        /// Matches by reference and returns the index of the first edge that uses p as either
        /// endpoint, or -1.
        /// </summary>
        public bool HasPoint(point p,out int no)
        {
            for ( int i = 0;i<edges.Count;i++)
            {
                if (edges[i].p1 == p || edges[i].p2 == p)
                {
                    no = i;
                    return true;
                }
            }
            no = -1;
            return false;
        }
        public bool HasPoint(point p)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                if (edges[i].p1 == p || edges[i].p2 == p)
                {
                    return true;
                }
            }
            return false;
        }

        // list of points, point,point is restart. idx is the idx of starting points
        public int GetPointsIdx(out List<point> Pnts, out List<int> Idx){
            // For rings A-B, B-C, C-A and D-E, E-F, F-D the output is Pnts = A,B,C,A,D,E,F,D and
            // Idx = 0,4, and the method returns 8; each ring is closed by repeating its first
            // point.
            Pnts = new List<point>();
            Idx = new List<int>();

            if (edges == null || edges.Count == 0) return 0;

            var firstpoint = edges[0].p1;
            var lastpoint = firstpoint;
            Idx.Add(0);

            for (int i = 0; i < edges.Count; i++) {
                // A new ring begins when this edge does not continue from the previous edge's end
                // point; the first edge always matches because lastpoint starts as its p1.
                if (edges[i].p1 != lastpoint) {
                    Pnts.Add(firstpoint);
                    Idx.Add(Pnts.Count);
                    firstpoint = edges[i].p1;
                }
                Pnts.Add(edges[i].p1);
                lastpoint = edges[i].p2;
            }
            Pnts.Add(firstpoint);
            return Pnts.Count;
        }

        // returns the idx of all polys with pairs of points (edges)
        public List<int> GetIdxOfEdges() {
            var Idx = new List<int>();

            if (edges == null || edges.Count == 0) return Idx;

            var firstpoint = edges[0].p1;
            Idx.Add(0);

            for (int i = 0; i < edges.Count; i++) {
                if (edges[i].p1 != firstpoint) {
                    Idx.Add(i);
                }
                firstpoint = edges[i].p2;
            }
            return Idx;
        }

        // Get area of polyforn no idx
        public double GetArea(int idx) {
            // Signed shoelace sum over the ring's edges. For the square (0,0),(1,0),(1,1),(0,1)
            // the terms are 0,1,1,0, so the area is 1. A clockwise ring with y pointing up gives a
            // negative value, and an idx past the last ring gives 0.
            double area = 0;
            var Idx = GetIdxOfEdges();
            if (idx >= Idx.Count) return 0;
            int i;
            var mi = Idx[idx];
            // The last ring runs to the end of the list; any other ring stops just before the next
            // ring's start.
            if (idx == Idx.Count - 1)
                i = edges.Count - 1;
            else
                i = Idx[idx + 1] - 1;

            for (int j = mi; j <= i; j++) {
                area += (edges[j].p1.x * edges[j].p2.y - edges[j].p2.x * edges[j].p1.y);
            }
            return area * 0.5;
        }

        /// <summary>
        /// Checks that every turn between consecutive edges has the same cross-product sign; the
        /// first edge is compared with the ring's last edge. Collinear turns (sign 0) are skipped,
        /// and an idx past the last ring gives false.
        /// </summary>
        public bool PolygonIsConvex(int idx) {
            var Idx = GetIdxOfEdges();
            if (idx >= Idx.Count) return false;

            var mi = Idx[idx];
            var ma = idx == Idx.Count - 1 ? edges.Count - 1 : Idx[idx + 1] - 1;

            int sgn1 = 0, sgn2;
            for (int i = mi; i <= ma; i++) {
                if (i == mi) {
                    sgn1 = Math.Sign((edges[i].p1.x - edges[ma].p1.x) * (edges[i].p2.y - edges[i].p1.y) -
                                     (edges[i].p1.y - edges[ma].p1.y) * (edges[i].p2.x - edges[i].p1.x));
                }
                else {
                    sgn2 = Math.Sign((edges[i].p1.x - edges[i - 1].p1.x) * (edges[i].p2.y - edges[i].p1.y) -
                                     (edges[i].p1.y - edges[i - 1].p1.y) * (edges[i].p2.x - edges[i].p1.x));
                    if (sgn1 == 0)
                        sgn1 = sgn2;
                    else if (sgn2 != 0 && sgn2 != sgn1)
                        return false; // not convex
                }
            }
            return true; // is convex
        }

        /// <summary>
        /// Adds a crossing point to crspnts for every edge that Geo.CrossTest reports against lin;
        /// crspnts is appended to, not cleared. Returns true if any crossing was added.
        /// </summary>
        public bool IsCrossedByLine(dublet lin, List<point> crspnts, bool strict, bool sortcrspnts) {
            bool res = false, l1, l2, l3, l4;
            point cp;

            foreach (dublet d in edges) {
                cp = null;
                if (Geo.CrossTest(lin.p1, lin.p2, d.p1, d.p2, !strict, !strict,
                    out l3, out l4, out l1, out l2, ref cp)) {
                    // In non-strict mode, when the test passes but gives no point, the first set
                    // flag chooses an edge endpoint or a line endpoint as the crossing.
                    if (cp == null && !strict) {
                        if (l3)
                            cp = d.p1;
                        else if (l4)
                            cp = d.p2;
                        else if (l1)
                            cp = lin.p1;
                        else if (l2)
                            cp = lin.p2;
                    }
                }
                if (cp != null) {
                    crspnts.Add(cp);
                    res = true;
                }
            }

            // CompareD puts points farthest from lin.p1 first.
            if (sortcrspnts) {
                var pd=new PntDistComparer();
                pd.p0 = lin.p1;
                crspnts.Sort(pd.CompareD);
            }

            return res;
        }


        /// <summary>
        /// Stores the result in the bbox field as well as returning it; it reads only p1 of each
        /// edge, which covers every vertex of closed rings, and needs at least one edge.
        /// </summary>
        public typBBox GetSetBBox() {
            bbox = new typBBox(edges[0].p1.x, edges[0].p1.x, edges[0].p1.y, edges[0].p1.y);
            for (var i = 1; i < edges.Count; i++) {
                bbox.Extend(edges[i].p1.x, edges[i].p1.y);
            }
            return bbox;
        }

        /// <summary>
        /// A ring is valid when its last p2 is the same object as its first p1. With RemoveBadParts
        /// false, the first open ring makes the method return false. Otherwise the open rings'
        /// edges are dropped and RemovedParts is set. It also returns false when fewer than 3 edges
        /// exist before or after removal.
        /// </summary>
        public bool Validate(bool RemoveBadParts, out bool RemovedParts) {
            RemovedParts = false;
            if (edges == null || edges.Count < 3) return false;

            var firstpoint = edges[0].p1;
            var lastpoint = firstpoint;
            int firstpointi = 0;
            for (int i = 0; i < edges.Count; i++) {
                if (edges[i].p1 != lastpoint) {
                    if (lastpoint != firstpoint) {
                        if (!RemoveBadParts) { return false; }
                        else { // remove bad parts !
                            RemovedParts = true;
                            // Edges are set to null rather than removed, so indexes in the running
                            // loop stay valid.
                            for (int j = firstpointi; j < i; j++) {
                                edges[j] = null;
                            }
                        }
                    }
                    firstpoint = edges[i].p1;
                    firstpointi = i;
                }
                lastpoint = edges[i].p2;
            }
            // The final ring is checked for closure the same way.
            if (lastpoint != firstpoint) {
                if (!RemoveBadParts) { return false; }
                RemovedParts = true;
                for (int j = firstpointi; j < edges.Count; j++) {
                    edges[j] = null;
                }
            }
            if (RemovedParts) {
                // Removal runs backwards so that each RemoveAt leaves the indexes still to be
                // visited unchanged.
                for (int i = edges.Count - 1; i >= 0; --i) {
                    if (edges[i] == null) edges.RemoveAt(i);
                }
            }
            if (edges.Count < 3) return false;
            return true;
        }
    }
}
