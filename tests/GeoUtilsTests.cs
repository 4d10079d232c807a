/*
 * Checks GeoUtils geometry and file routines: segment crossing and nearest point, point-in-polygon
 * and signed area, UTM and latitude–longitude conversion, and round trips of DBF and polygon-Z
 * shapefile data. Ring turns a flat list of coordinates into a closed ring of dublet edges for
 * PointInPoly. The file tests write under GUID-named temp paths and delete them in finally.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using CommonUtils;
using GeoUtils;
using Xunit;

namespace Stoybygg.Tests
{
    public class GeoUtilsTests
    {
        /// <summary>
        /// Reads coordinates in x,y pairs with z 0, and joins point i to point (i+1) mod count.
        /// Five points give five edges, the last one from (0,10) back to (0,0).
        /// </summary>
        private static List<dublet> Ring(params double[] xy)
        {
            var pts = new List<point>();
            for (int i = 0; i < xy.Length; i += 2) pts.Add(new point(xy[i], xy[i + 1], 0f));
            var ring = new List<dublet>();
            for (int i = 0; i < pts.Count; i++) ring.Add(new dublet(pts[i], pts[(i + 1) % pts.Count]));
            return ring;
        }

        [Fact]
        public void LineCrossingAndClosestPoint()
        {
            double x, y;
            // The diagonals of the 10×10 square cross at (5,5).
            Assert.Equal(Geo.enCrossResult.isCrossing, Geo.StrictCrossing(0, 0, 10, 10, 0, 10, 10, 0, out x, out y));
            Assert.Equal(5.0, x, 9); Assert.Equal(5.0, y, 9);
            // The segment from (0,0) to (4,4) ends before (5,5), so the lines meet outside it.
            Assert.Equal(Geo.enCrossResult.crossNotOnLine, Geo.StrictCrossing(0, 0, 4, 4, 0, 10, 10, 0, out x, out y));
            // Both lines have slope 1.
            Assert.Equal(Geo.enCrossResult.parallelLines, Geo.StrictCrossing(0, 0, 10, 10, 0, 1, 10, 11, out x, out y));

            point cp = null;
            bool b1, b2, a1, a2;
            // The segment from (0,3) to (6,6) has slope 0.5, so at x = 2 its y is 3 + 1 = 4,
            // inside the vertical segment's range 0..8.
            Assert.True(Geo.CrossTest(new point(2, 0, 0), new point(2, 8, 0), new point(0, 3, 0), new point(6, 6, 0),
                false, false, out b1, out b2, out a1, out a2, ref cp));
            Assert.Equal(2.0, cp.x, 9); Assert.Equal(4.0, cp.y, 9);
            // x = 20 lies outside the second segment's x range 0..6.
            Assert.False(Geo.CrossTest(new point(20, 0, 0), new point(20, 8, 0), new point(0, 3, 0), new point(6, 6, 0),
                false, false, out b1, out b2, out a1, out a2, ref cp));

            point pc; double u, d;
            // (3,4) projected onto the x axis: u = 3/10 = 0.3, foot (3,0), distance 4, and z
            // interpolated as 0.3 × 10 = 3.
            Geo.GetClosestPoint(new point(0, 0, 0f), new point(10, 0, 10f), new point(3, 4, 0f), out pc, out u, out d);
            Assert.Equal(3.0, pc.x, 9); Assert.Equal(0.0, pc.y, 9); Assert.Equal(3f, pc.z, 4);
            Assert.Equal(0.3, u, 9); Assert.Equal(4.0, d, 9);
        }

        [Fact]
        public void PointInPolygonAndArea()
        {
            // The square 0..10 with a V-shaped notch cut down from the top to (5,4), counter-clockwise.
            var V = Ring(0, 0, 10, 0, 10, 10, 5, 4, 0, 10);
            var box = new typBBox(0, 10, 0, 10);
            // The notch's right side runs from (5,4) to (10,10); at y = 8 it is at x = 5 + 4 × 5/6
            // ≈ 8.33, so (9,8) is inside and (8,8) is not.
            Assert.True(Geo.PointInPoly(2, 2, V));
            Assert.True(Geo.PointInPoly(9, 8, V));
            Assert.False(Geo.PointInPoly(8, 8, V));             // in the notch, left of its slanted side
            Assert.False(Geo.PointInPoly(12, 2, V));
            // (5,3) is below the notch tip at (5,4); (5,8) is in the notch; (−1,2) is outside the
            // box.
            Assert.True(Geo.PointInPoly(5, 3, V, box));
            Assert.False(Geo.PointInPoly(5, 8, V, box));
            Assert.False(Geo.PointInPoly(-1, 2, V, box));

            var verts = new double[,] { { 0, 0 }, { 10, 0 }, { 10, 10 }, { 5, 4 }, { 0, 10 }, { 0, 0 } };
            // The square's 100 minus the notch triangle with base 10 and height 6 (30) gives 70.
            // Indices 0..5 include the repeated first point.
            Assert.Equal(70.0, Geo.PolyArea(verts, 0, 5), 9);
            var cw = new double[,] { { 0, 0 }, { 0, 10 }, { 5, 4 }, { 10, 10 }, { 10, 0 }, { 0, 0 } };
            // The same ring traversed clockwise gives the negative area.
            Assert.Equal(-70.0, Geo.PolyArea(cw, 0, 5), 9);

            var cpoly = new conpoly(true, true);
            for (int i = 0; i <= 5; i++) cpoly.AddPoint(verts[i, 0], verts[i, 1], 0f, i == 0);
            Assert.Equal(70.0, cpoly.GetArea(0), 9);
            var bb = cpoly.GetSetBBox();
            // The box is read back as Xlow, Xhigh, Ylow, Yhigh.
            Assert.Equal(new[] { 0.0, 10, 0, 10 }, new[] { bb.Xlow, bb.Xhigh, bb.Ylow, bb.Yhigh });
        }

        [Fact]
        public void UtmLatLongConversion()
        {
            double n, e, lat, lon;
            int zone = 0;
            // A zone of 0 on input lets the zone be worked out. 15°E is the central meridian of
            // zone 33, so the easting is the 500000 false easting.
            Geo.LLtoUTM(23, 45.0, 15.0, out n, out e, ref zone);
            Assert.Equal(33, zone);
            Assert.InRange(e, 500000.0 - 0.005, 500000.0 + 0.005);
            Assert.InRange(n, 4982950.400 - 0.005, 4982950.400 + 0.005);

            zone = 0;
            // 10.75°E lies in zone 32, which spans 6°–12°E; the round trip must return the input
            // to 7 decimals.
            Geo.LLtoUTM(23, 59.91, 10.75, out n, out e, ref zone);   // Oslo, zone 32
            Assert.Equal(32, zone);
            Geo.UTMtoLL(23, n, e, zone, true, out lat, out lon);
            Assert.Equal(59.91, lat, 7); Assert.Equal(10.75, lon, 7);

            zone = 0;
            // UTM widens zone 32 west to 3°E between 56°N and 64°N, which covers 60°N 5°E.
            Geo.LLtoUTM(23, 60.0, 5.0, out n, out e, ref zone);      // 6° rule says 31, Southern Norway is 32
            Assert.Equal(32, zone);
        }

        [Fact]
        public void DbfWriteThenRead()
        {
            var file = Path.Combine(Path.GetTempPath(), "geotest_" + Guid.NewGuid().ToString("N") + ".dbf");
            var Q = new ConcurrentQueue<typError>();
            try
            {
                var rows = new List<ArrayList> {
                    new ArrayList { 12.34, 7, "Hus A", new DateTime(2020, 3, 15), true },
                    new ArrayList { -3.5, 42, "Hus B", new DateTime(1999, 12, 31), false } };
                // Fields of types N, N, C, D and L; the "10:2" spec lets HOYDE read back 12.34 and
                // −3.5 unchanged.
                Assert.True(Geo.WriteDBF(file, new List<string> { "HOYDE", "ETASJER", "NAVN", "DATO", "BOLIG" },
                    new List<string> { "N", "N", "C", "D", "L" }, new List<string> { "10:2", "4", "20", "", "" }, rows, Q, "test"));
                var t = Geo.ReadDBF(file, Q, "test");
                Assert.Empty(Q);
                Assert.Equal(2, t.Rows.Count);
                // Values come back typed: double, int, string, DateTime and bool.
                Assert.Equal(new object[] { 12.34, 7, "Hus A", new DateTime(2020, 3, 15), true }, t.Rows[0].ItemArray);
                Assert.Equal(new object[] { -3.5, 42, "Hus B", new DateTime(1999, 12, 31), false }, t.Rows[1].ItemArray);
                Assert.Equal("ETASJER", t.Columns[1].ColumnName);

                // Integer fields, text cut to its field's width, and letters beyond ASCII.
                rows = new List<ArrayList> { new ArrayList { 5, "Storgata 10 bakgård", "Bø", 7 } };
                Assert.True(Geo.WriteDBF(file, new List<string> { "ID", "NAVN", "STED", "NR" },
                    new List<string> { "I", "C", "C", "N" }, new List<string> { "", "8", "10", "3" }, rows, Q, "test"));
                t = Geo.ReadDBF(file, Q, "test");
                Assert.Empty(Q);
                // "Storgata 10 bakgård" is cut to NAVN's width of 8, giving "Storgata", while "Bø"
                // fits STED's width of 10.
                Assert.Equal(new object[] { 5, "Storgata", "Bø", 7 }, t.Rows[0].ItemArray);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void ShapefileWriteThenRead()
        {
            // The trailing separator is part of the folder path passed to WriteShapePolys.
            var dir = Path.Combine(Path.GetTempPath(), "geotest_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            var Q = new ConcurrentQueue<typError>();
            try
            {
                // The outer ring carries z 1..4 and m 10..40; the hole and the triangle points
                // carry z only.
                var sq = new List<point> { new point(0, 0, 1f, 10f), new point(0, 10, 2f, 20f), new point(10, 10, 3f, 30f), new point(10, 0, 4f, 40f), new point(0, 0, 1f, 10f) };
                var hole = new List<point> { new point(2, 2, 5f), new point(4, 2, 5f), new point(4, 4, 5f), new point(2, 2, 5f) };
                var tri = new List<point> { new point(20, -5, 7f), new point(25, 3, 8f), new point(30, -5, 9f), new point(20, -5, 7f) };
                // Two records: the square with its hole, and the triangle.
                Geo.WriteShapePolys(dir, "hus", new List<List<List<point>>> { new List<List<point>> { sq, hole }, new List<List<point>> { tri } }, true, true, true);
                // WriteShapePolys adds a backslash before the name, so under Linux the file name
                // begins with it; look the file up instead of building its name.
                var shp = Directory.GetFiles(dir, "*.shp", SearchOption.AllDirectories)[0];
                // A DBF beside the shapefile with one ID row for each record, 1 and 2.
                Assert.True(Geo.WriteDBF(Geo.GetShapeExt(shp, "dbf"), new List<string> { "ID" }, new List<string> { "N" },
                    new List<string> { "5" }, new List<ArrayList> { new ArrayList { 1 }, new ArrayList { 2 } }, Q, "test"));

                // Shape type 15 is PolygonZ in the shapefile format.
                Assert.Equal(15, Geo.ReadShpType(shp, "test", Q));
                int err = 0;
                // The bounding box in the header's Xmin, Ymin, Xmax, Ymax order, covering both
                // records.
                Assert.Equal(new[] { 0.0, -5, 30, 10 }, Geo.ReadShpBBox(shp, "test", ref err, Q));

                int numRec = 0; int[] np = null, nv = null; int[][] idx = null; double[][,] pGon = null;
                float[][] hgt = null; double[][] M = null; Hashtable[] par = null;
                Assert.True(Geo.ReadShpPlnZ(shp, ref numRec, ref np, ref nv, ref idx, ref pGon, true, true, ref hgt, ref M, ref par, "test", ref err, Q));
                Assert.Equal(0, err); Assert.Empty(Q);
                Assert.Equal(2, numRec);
                // Record 0 has 2 parts with 5 + 4 = 9 vertices, and record 1 has 1 part with 4
                // vertices.
                Assert.Equal(new[] { 2, 1 }, np); Assert.Equal(new[] { 9, 4 }, nv);
                // Parts begin at vertex 0 and vertex 5.
                Assert.Equal(new[] { 0, 5 }, idx[0]);
                // Vertex 7 is the hole's third point (5 + 2), (4,4).
                Assert.Equal(new double[] { 4, 4 }, new[] { pGon[0][7, 0], pGon[0][7, 1] });
                Assert.Equal(new double[] { 25, 3 }, new[] { pGon[1][1, 0], pGon[1][1, 1] });
                // Z values in vertex order: the outer ring's 1, 2, 3, 4, 1, then 5 for each hole
                // point.
                Assert.Equal(new[] { 1f, 2, 3, 4, 1, 5, 5, 5, 5 }, hgt[0]);
                // The hole points were given no m, and they read back as 0.
                Assert.Equal(new double[] { 10, 20, 30, 40, 10, 0, 0, 0, 0 }, M[0]);
                // The second record's attributes come from the second DBF row.
                Assert.Equal(2, par[1]["ID"]);
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
