/*
 * Holds segment and vector geometry in plan with heights carried per point. A dublet joins two
 * shared point objects and gives interpolation, offsets, bounding boxes and containment tests
 * against edge lists through Geo. A vector extends dublet with cached deltas, lengths and unit
 * components that Calculate derives from the endpoints; any code that moves an endpoint has to
 * call Calculate again or the cached values go stale. It also adds products, angles, compass
 * directions and a fixed binary layout for saving and loading.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace GeoUtils
{
    // dublet is a line between 2 points
    public class dublet
    {
        public point p1, p2;
        public dublet(point P1, point P2) {
            p1 = P1;p2 = P2;
        }
        public dublet(double x1, double y1, float z1, double x2, double y2, float z2)
        {
            p1 = new point(x1, y1, z1);p2 = new point(x2, y2, z2);
        }
        public dublet Copy() {
            return new dublet(p1.Copy(),p2.Copy());
        }
        public bool HasPoint(point p)
        {
            // Reference comparison: a point at the same coordinates but a different object does
            // not match.
            if (p1 == p || p2 == p) return true;
            return false;
        }
        public point OtherPoint(point p)
        {
            // Returns null when p is neither endpoint object.
            if (p == p1)
            {
                return p2;
            }
            else if (p == p2)
            {
                return p1;
            }
            return null;
        }

        // if Equivalent() => returns the value of EdgesAreInside
        public bool InsidePoly(List<dublet> cp, bool EdgesAreInside) {
            // First checks whether the segment coincides with a polygon edge in either direction;
            // otherwise only the segment's midpoint is tested, so a segment that leaves and
            // re-enters the polygon can still count as inside.
            if (cp.Count < 3) return false;
            foreach (var p in cp)
            {
                if (Equivalent(p)) return EdgesAreInside;
            }
            var x = 0.5 * (p1.x + p2.x); var y = 0.5 * (p1.y + p2.y);
            return Geo.PointInPoly(x, y, cp);
        }

        // if Equivalent() => returns the value of EdgesAreInside
        public bool InsidePoly(List<dublet> cp, typBBox cpbox, bool EdgesAreInside)
        {
            if ( cp.Count < 3) return false;

            // Early rejection when the segment's box does not touch the polygon's box, before the
            // edge scan and the point test.
            if (!cpbox.Touches(GetBBox())) return false;

            foreach (var p in cp) {
                if (Equivalent(p)) return EdgesAreInside;
            }

            var x = 0.5 * (p1.x + p2.x); var y = 0.5 * (p1.y + p2.y);

            return Geo.PointInPoly(x, y, cp, cpbox);
        }



        public bool Equivalent(dublet other)
        {
            return ((other.p1 == p1 && other.p2 == p2) || (other.p1 == p2 && other.p2 == p1));
        }
        public bool Equivalent(point P1, point P2)
        {
            return ((P1 == p1 && P2 == p2) || (P1 == p2 && P2 == p1));
        }
        /// <summary>
        /// mult is the plan distance from p1 to p divided by the segment length, so p is treated as
        /// lying on the segment. With z 10 and 20, length 10 and p 4 from p1, z becomes 14. For a
        /// zero-length segment p takes the lower z and, if requested, the higher zX.
        /// </summary>
        public void InterpolatePointHeight(point p, bool SetZXToo) {
            var dx1 = p.x - p1.x;
            var dL = p2.x - p1.x;
            var dy1 = p.y - p1.y;
            var dH = p2.y - p1.y;
            if (dL == 0.0 && dH == 0.0)
            {
                p.z = Math.Min(p1.z, p2.z);
                if (SetZXToo)
                    p.zX = Math.Max(p1.zX, p2.zX);
                return;
            }
            var mult = (float)Math.Sqrt((dx1 * dx1 + dy1 * dy1) / (dL * dL + dH * dH));
            p.z = p1.z + (p2.z - p1.z) * mult;
            if (SetZXToo)
                p.zX = p1.zX + (p2.zX - p1.zX) * mult;
        }
        /// <summary>
        /// Same interpolation as InterpolatePointHeight for z only; a zero-length segment returns
        /// the lower z.
        /// </summary>
        public float GetInterpolatedPointHeight(point p)
        {
            var dx1 = p.x - p1.x;
            var dL = p2.x - p1.x;
            var dy1 = p.y - p1.y;
            var dH = p2.y - p1.y;
            if (dL == 0.0 && dH == 0.0)
            {
                return Math.Min(p1.z, p2.z);
            }
            var mult = (float)Math.Sqrt((dx1 * dx1 + dy1 * dy1) / (dL * dL + dH * dH));
            return p1.z + (p2.z - p1.z) * mult;
        }
        /// <summary>
        /// zX interpolation; unlike InterpolatePointHeight, a zero-length segment here returns the
        /// lower zX.
        /// </summary>
        public float GetInterpolatedPointHeightX(point p)
        {
            var dx1 = p.x - p1.x;
            var dL = p2.x - p1.x;
            var dy1 = p.y - p1.y;
            var dH = p2.y - p1.y;
            if (dL == 0.0 && dH == 0.0)
            {
                return Math.Min(p1.zX, p2.zX);
            }
            var mult = (float)Math.Sqrt((dx1 * dx1 + dy1 * dy1) / (dL * dL + dH * dH));
            return p1.zX + (p2.zX - p1.zX) * mult;
        }
        // get a point at right angles to the line with a distance from the line to the point
        public point GetPerpendicularPoint(double D)
        {
            // Offsets p1 by (dy, -dx) scaled to D. For a segment pointing along +x and D = 2 this
            // gives (p1.x, p1.y - 2), the right-hand side with y up; a negative D gives the left
            // side. z is 0.
            var dL = Math.Sqrt(p1.DistanceSqrd2D(p2));
            var mult = D / dL;
            var dyP = (p2.y - p1.y) * mult;
            var dxP = (p1.x - p2.x) * mult;

            return new point(p1.x + dyP, p1.y + dxP, 0f);
        }
        /// <summary>
        /// Walks L along the segment from p1 and then D sideways with the same sign rule as the
        /// single-argument overload.
        /// </summary>
        public point GetPerpendicularPoint(double L,double D )
        {
            var dL0 = Math.Sqrt(p1.DistanceSqrd2D(p2));
            var multD = D / dL0;
            var multL = L / dL0;

            var dxL = (p2.x - p1.x) * multL;
            var dyL = (p2.y - p1.y) * multL;

            var dyP = (p2.y - p1.y) * multD;
            var dxP = (p1.x - p2.x) * multD;

            return new point(p1.x + dxL+dyP, p1.y + dyL+dxP, 0f);
        }
        /// <summary>
        /// Point D from p1 in the segment's direction; a D larger than the length lies beyond p2.
        /// </summary>
        public point GetExtensionPoint( double D)
        {
            var dL = Math.Sqrt(p1.DistanceSqrd2D(p2));
            var mult = D / dL;
            var dxP = (p2.x - p1.x) * mult;
            var dyP = (p2.y - p1.y) * mult;
            return new point(p1.x + dxP, p1.y + dyP, 0f);
        }
        public double GetLength()
        {
            return Math.Sqrt(p1.DistanceSqrd2D(p2));
        }

        /// <summary>
        /// Orders the coordinates so that the box is built as (minX, maxX, minY, maxY) whichever
        /// way the segment runs.
        /// </summary>
        public typBBox GetBBox()
        {
            double l1, l2, h1, h2;
            if (p1.x < p2.x)
            {
                l1 = p1.x;l2 = p2.x;
            }
            else
            {
                l1 = p2.x;l2 = p1.x;
            }
            if (p1.y < p2.y)
            {
                h1 = p1.y; h2 = p2.y;
            }
            else
            {
                h1 = p2.y; h2 = p1.y;
            }
            return new typBBox(l1, l2, h1, h2);
        }
        // swap p1 and p2
        public void Flip()
        {
            // Swaps only the references; the point objects are not changed.
            var temp = p1;
            p1 = p2;
            p2 = temp;
        }

        public void FlipZ()
        {
            // Swaps z and zX on the shared point objects, so every other edge using these points
            // sees the change as well.
            p1.FlipZ();
            p2.FlipZ();
        }

    }

    // vector is a dublet between 2 points p1 and p2 with the direction from p1 to p2 and
    // values to describe the angle of the vectors
    public class vector : dublet {
        /// <summary>
        /// dX/dY/dZ are p2 minus p1. D is the 3D length and D2D the plan length. The u fields are
        /// the deltas divided by D; the u*2D fields are divided by D2D, which makes uZ2D the rise
        /// per plan unit.
        /// </summary>
        public double dX, dY, dZ;
        public double D,D2D;
        public double uX, uY, uZ;
        public double uX2D, uY2D, uZ2D;

        public vector(dublet db) : base(db.p1, db.p2)
        {
            Calculate();
        }

        public vector(point P1, point P2) : base(P1, P2)
        {
            Calculate();
        }
        public vector(double x1, double y1, float z1, double x2, double y2, float z2) : base(x1, y1, z1, x2, y2, z2)
        {
            Calculate();
        }
        /// <summary>
        /// End point is the start plus (xi, yi, zi) times len.
        /// </summary>
        public vector(point p1, double len, double xi, double yi, float zi) : base(p1.x, p1.y, p1.z,
            p1.x + xi*(len),p1.y + yi*(len),p1.z + zi*(float)(len))
        {
            Calculate();
        }

        public vector(double x1,double y1,float z1, double len, double xi, double yi, float zi) : base(x1, y1, z1,
            x1 + xi*(len), y1 + yi*(len), z1 + zi*(float) (len))
        {
            Calculate();
        }

        public void Calculate()
        {
            dX = p2.x - p1.x;
            dY = p2.y - p1.y;
            dZ = p2.z-p1.z;
            double dTot2D = dX * dX + dY * dY;
            D2D = Math.Sqrt(dTot2D);
            D = Math.Sqrt(dTot2D + dZ * dZ);
            // A vertical vector has D2D 0, so uZ2D keeps only the sign of dZ. A zero-length vector
            // gets all unit components set to 0.
            if (D > 0)
            {
                uX = dX / D;
                uY = dY / D;
                uZ = dZ / D;
                if (D2D > 0)
                {
                    uX2D = dX / D2D;
                    uY2D = dY / D2D;
                    uZ2D = dZ / D2D;
                }
                else
                {
                    uX2D = 0.0;
                    uY2D = 0.0;
                    uZ2D = 1.0*Math.Sign(dZ);
                }
            }
            else
            {
                uX = 0.0; uY = 0.0; uZ = 0.0;
                uX2D = 0.0; uY2D = 0.0; uZ2D = 0.0;
            }
        }
        public vector Copy() {
            return new vector(p1.Copy(), p2.Copy());
        }
        public static int ObjSize() {
            // 2 × 24 + 88 = 136 bytes. Save fills offsets 0 to 127: each point as x and y doubles
            // plus a z float (zX is not written), then the 11 derived doubles. The last 8 bytes
            // stay zero.
            return point.ObjSize() * 2 + 8*11; 
        }
        public byte[] Save() {
            var bytLong = new byte[ObjSize()];
            var iCt = 0;

            var bytI = BitConverter.GetBytes(p1.x);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
            bytI=BitConverter.GetBytes(p1.y);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
            bytI=BitConverter.GetBytes(p1.z);
             bytI.CopyTo(bytLong,iCt);iCt+=4;
             bytI=BitConverter.GetBytes(p2.x);
             bytI.CopyTo(bytLong,iCt);iCt+=8;
             bytI=BitConverter.GetBytes(p2.y);
             bytI.CopyTo(bytLong,iCt);iCt+=8;
             bytI=BitConverter.GetBytes(p2.z);
             bytI.CopyTo(bytLong,iCt);iCt+=4;

             bytI=BitConverter.GetBytes(dX);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
            bytI=BitConverter.GetBytes(dY);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
            bytI=BitConverter.GetBytes(dZ);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
             bytI=BitConverter.GetBytes(D);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
             bytI=BitConverter.GetBytes(D2D);
            bytI.CopyTo(bytLong,iCt);iCt+=8;


            bytI=BitConverter.GetBytes(uX);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
            bytI=BitConverter.GetBytes(uY);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
            bytI=BitConverter.GetBytes(uZ);
            bytI.CopyTo(bytLong,iCt);iCt+=8;

            bytI=BitConverter.GetBytes(uX2D);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
            bytI=BitConverter.GetBytes(uY2D);
            bytI.CopyTo(bytLong,iCt);iCt+=8;
            bytI=BitConverter.GetBytes(uZ2D);
            bytI.CopyTo(bytLong,iCt);

            return bytLong;
        }

        /// <summary>
        /// Reads the layout written by Save, in the machine byte order BitConverter uses. The
        /// constructor runs Calculate, and the stored derived values then overwrite the recomputed
        /// ones.
        /// </summary>
        public static vector Load(byte[] bytes) {
            var iCt = 0;
            var dti = BitConverter.ToDouble(bytes, iCt);iCt+=8;
            var dti2 = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            var dti3 = BitConverter.ToSingle(bytes, iCt); iCt += 4;

            var dti4 = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            var dti5 = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            var dti6 = BitConverter.ToSingle(bytes, iCt); iCt += 4;

            var vec = new vector(dti, dti2, dti3, dti4, dti5, dti6);

            vec.dX = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            vec.dY = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            vec.dZ = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            vec.D = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            vec.D2D = BitConverter.ToDouble(bytes, iCt); iCt += 8;

            vec.uX = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            vec.uY = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            vec.uZ = BitConverter.ToDouble(bytes, iCt); iCt += 8;

            vec.uX2D = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            vec.uY2D = BitConverter.ToDouble(bytes, iCt); iCt += 8;
            vec.uZ2D = BitConverter.ToDouble(bytes, iCt);
            return vec;
        }

        /// <summary>
        /// Uses the raw deltas, not unit values, so the result scales with both lengths.
        /// </summary>
        public double Dot(vector other)
        {
            return dX * other.dX + dY * other.dY + dZ * other.dZ;
        }
        public double Dot2D(vector other)
        {
            return dX * other.dX + dY * other.dY;
        }
        public vector Cross(vector other)
        {
            // Standard cross product of the deltas, returned as a vector anchored at p1; the z
            // component is narrowed to float.
            var a = dY * other.dZ - dZ * other.dY;
            var b = -(dX * other.dZ- dZ * other.dX);
            var c = dX * other.dY - dY * other.dX;

            var nvec = new vector(p1.x,p1.y,p1.z, p1.x + a, p1.y + b,(float) (p1.z + c));
            return nvec;
        }
        public vector Cross(point other)
        {
            var vec = new vector(p1, other);
            return Cross(vec);
        }

        public double Cross2D(vector other)
        {
            // Positive when other turns counterclockwise from this vector with y up, negative when
            // it turns clockwise, and 0 when the two are collinear.
            return dX * other.dY - dY * other.dX;
        }
        public double Cross2D(point other) {
            var vec = new vector(p1, other);
            return dX * vec.dY - dY * vec.dX;
        }


        public double Angle2D(vector other, bool Zero360)
        {
            // Counterclockwise angle from this vector to other. From east (1,0) to north (0,1)
            // this gives π/2. Zero360 maps the result into [0, 2π); otherwise it is mapped into
            // (-π, π].
            var ang = Math.Atan2(other.dY, other.dX) - Math.Atan2(dY, dX);
            var pi2 = (2.0 * Math.PI);
            if (Zero360)
            {
                if (ang < 0.0) ang += pi2;
                if (ang >= pi2) ang -= pi2;
                if (ang < 0.0) ang = 0.0;
            }
            else
            {
                if (ang > Math.PI) ang -= pi2;
                if (ang <= -Math.PI) ang += pi2;
                if (ang > Math.PI) ang = Math.PI;

            }
            return ang;
        }
        public enVecSide PointSide(double xA, double yA) {
            // Collinear points (cross product 0) count as right.
            if (Cross2D(new point(xA, yA,0))<= 0) {
                return enVecSide.right;
            }
            return enVecSide.left;
        }

        public vector GetNormal( bool Right)
        {
            // The normal's plan length equals the 3D length D. Right true uses a positive offset,
            // which is the right-hand side given by GetPerpendicularPoint.
            var pn = GetPerpendicularPoint(Right ? D : -D);
            pn.z = p2.z;
            pn.zX = p2.zX;
            return new vector(p1, pn);
        }

        public enHimmelretning GetDirection( bool OnlyMain)
        {
            var vNorth = new vector(p1.x, p1.y, p1.z, p1.x, p1.y + 1000, p1.z);
            // dAng is the counterclockwise angle from north in degrees. A vector pointing east
            // gives 0 − 90 → 270, and 270/90 = 3 selects E. Index 4, or 8 in the 45° table,
            // catches angles that round up to 360.
            var dAng = vNorth.Angle2D(this, true) * (180.0 / Math.PI);

            
            if (OnlyMain) {
                switch ((int)Math.Round(dAng / 90d)) {
                    case 0: return enHimmelretning.N;
                    case 1: return enHimmelretning.W;
                    case 2: return enHimmelretning.S;
                    case 3: return enHimmelretning.E;
                    case 4: return enHimmelretning.N;
                    default: return enHimmelretning.Ukjent;
                }
            }

            switch ((int)Math.Round(dAng/45d )) {
                case 0: return enHimmelretning.N;
                case 1: return enHimmelretning.NW;
                case 2: return enHimmelretning.W;
                case 3: return enHimmelretning.SW;
                case 4: return enHimmelretning.S;
                case 5: return enHimmelretning.SE;
                case 6: return enHimmelretning.E;
                case 7: return enHimmelretning.NE;
                case 8: return enHimmelretning.N;
                default: return enHimmelretning.Ukjent;
            }
        }
        // returns angle in degrees from north
        public double GetDirection()
        {
            var vNorth = new vector(p1.x, p1.y, p1.z, p1.x, p1.y + 1000, p1.z);
            // Converts the counterclockwise angle into a clockwise bearing: east gives 360 − 270 =
            // 90. A vector pointing exactly north gives 360, not 0.
            var vAng = 360d-vNorth.Angle2D(this, true) * (180.0 / Math.PI);
            if (vAng < 0) { vAng = 0; }
            return vAng;
        }
        // angle in degrees between horizontal and the vector 
        public double GetElevationAngle() {
            // A vertical vector has D2D 0, which gives ±90 for a nonzero dZ.
            return Math.Atan(dZ / D2D) * (180.0 / Math.PI);
        }

        public void Flip()
        {
            // Lengths do not change on reversal, so the cached values are negated instead of
            // recomputed, and then the points are swapped.
            dX = -dX;dY = -dY;dZ = -dZ;
            uX = -uX; uY = -uY; uZ = -uZ;
            uX2D = -uX2D; uY2D = -uY2D; uZ2D = -uZ2D;
            base.Flip();
        }

        /// <summary>
        /// Recalculates because dZ changes. This method hides dublet.FlipZ, so a call through a
        /// dublet reference swaps the heights without recalculating.
        /// </summary>
        public new void FlipZ()
        {
            p1.FlipZ();
            p2.FlipZ();
            Calculate();
        }

        public vector GetFlipped() {
            // Copies the points first, so the flip does not affect this vector's points.
            vector dubb = Copy();
            dubb.Flip();
            return dubb;
        }
    }
}
