/*
 * Holds the point type that polygons and segments share by reference, plus a distance comparer for
 * sorting points. Comparisons by value go through tolerance methods or CompareTo, because point
 * defines no == operator and == stays a reference comparison. Save and Load use a 24-byte layout.
 */
using System;
using System.Text;
using System.Collections.Generic;
namespace GeoUtils
{
    public class point: IComparable<point>
    {
        public double x, y;
        public float z,zX;
        /// <summary>
        /// Copy duplicates this reference, so the clone refers to the same object.
        /// </summary>
        public DCTedge entry_pt;
        public point(double X,double Y,float Z) {
            x = X;y = Y;z = Z;
        }
        public point(double X, double Y, float Z,float ZX)
        {
            x = X; y = Y; z = Z;zX = ZX;
        }
        public point Copy() {return (point)MemberwiseClone(); }
        /// <summary>
        /// x and y as 8-byte doubles, z and zX as 4-byte floats: 24 bytes, with z at offset 16 and
        /// zX at 20.
        /// </summary>
        public static int ObjSize() {return 8 + 8 + 4+4; }
        public byte[] Save() {
            var bytLong = new byte[ObjSize()];
            var bytI=BitConverter.GetBytes(x);
            bytI.CopyTo(bytLong, 0);
            bytI=BitConverter.GetBytes(y);
            bytI.CopyTo(bytLong, 8);
            bytI=BitConverter.GetBytes(z);
            bytI.CopyTo(bytLong, 16);
            bytI=BitConverter.GetBytes(zX);
            bytI.CopyTo(bytLong, 20);
            return bytLong;
        }
        public static point Load(byte[] bytes) {
            var dti = BitConverter.ToDouble(bytes, 0);
            var dti2 = BitConverter.ToDouble(bytes, 8);
            var dti3 = BitConverter.ToSingle(bytes, 16);
            var dti4 = BitConverter.ToSingle(bytes, 20);
            return new point(dti, dti2, dti3,dti4);
        }
        // returns true if points within 0.01
        public bool Equals2D(point other) {
            // The tolerance is per axis, so the match region is a square 0.02 on a side, not a
            // circle.
            return (Math.Abs(other.x - x) < 0.01 && Math.Abs(other.y - y) < 0.01);
        }
        public bool Equals2D(double otherx, double othery)
        {
            return (Math.Abs(otherx - x) < 0.01 && Math.Abs(othery - y) < 0.01);
        }
        // returns true if points within lim meters
        public bool Equals2Dlim(point other, double lim)
        {
            return (Math.Abs(other.x - x) < lim && Math.Abs(other.y - y) < lim);
        }
        public bool Equals2Dlim(double otherx, double othery, double lim)
        {
            return (Math.Abs(otherx - x) < lim && Math.Abs(othery - y) < lim);
        }
        // returns true if points within 0.01
        public bool Equals3D(point other)
        {
            return (Math.Abs(other.x - x) < 0.01 && Math.Abs(other.y - y) < 0.01 && Math.Abs(other.z-z) < 0.01);
        }
        public bool Equals3D(double otherx, double othery, float otherz)
        {
            return (Math.Abs(otherx - x) < 0.01 && Math.Abs(othery - y) < 0.01 && Math.Abs(otherz-z) < 0.01);
        }
        public bool EqualsZ(point other)
        {
            return (Math.Abs(other.z - z) < 0.01);
        }
        public bool EqualsZ(float otherz)
        {
            return (Math.Abs(otherz - z) < 0.01);
        }
        public int CompareTo(point other)
        {
            // Orders by x and then y; z and zX are ignored, so points that differ only in height
            // compare as 0.
            if (x < other.x)
            {
                return -1;
            }
            else if (x > other.x)
            {
                return 1;
            }
            else if (y < other.y)
            {
                return -1;
            }
            else if (y > other.y)
            {
                return 1;
            }
            else
            {
                return 0;
            }

        }
        /// <summary>
        /// Built on CompareTo, so points equal in x and y are neither smaller nor larger than each
        /// other.
        /// </summary>
        public static bool operator <(point p1, point p2)
        {
            return (p1.CompareTo(p2) == -1);
        }
        public static bool operator >(point p1, point p2)
        {
            return (p1.CompareTo(p2) == 1);
        }

        /// <summary>
        /// Squared distance in plan; callers compare it directly or take the square root
        /// themselves.
        /// </summary>
        public double DistanceSqrd2D(point other)
        {
            double dX, dY;
            dX = other.x - x;
            dY = other.y - y;
            return dX*dX + dY*dY;
        }
        public double DistanceSqrd2D( double xx, double yy)
        {
            double dX, dY;
            dX = xx - x;
            dY = yy - y;
            return dX * dX + dY * dY;
        }

        public void FlipZ() {
            var dd = zX;
            zX = z;
            z = dd;
        }

        /// <summary>
        /// Scales and then moves: x = 2, mult 3, move 1 gives 7. GetMovedScaled with the same input
        /// gives (2 + 1) × 3 = 9.
        /// </summary>
        public point GetScaledMoved(double multX, double multY, double moveX, double moveY)
        {
            return new point(x * multX + moveX, y * multY + moveY, z, zX);
        }
        public point GetMovedScaled(double multX, double multY, double moveX, double moveY)
        {
            return new point((x + moveX) * multX, (y + moveY) * multY, z, zX);
        }
    }

    public class PntDistComparer
    {
        /// <summary>
        /// Must be set before either compare method is used.
        /// </summary>
        public point p0;

        /// <summary>
        /// Sorts in descending distance from p0, so the farthest point comes first.
        /// </summary>
        public int CompareD(point p1, point p2)
        {
            var D1 = p0.DistanceSqrd2D(p1);
            var D2 = p0.DistanceSqrd2D(p2);

            if ( D1 > D2) return -1;
            if ( D1 < D2) return 1;
            return 0;
        }

        /// <summary>
        /// Sorts in ascending distance from p0, so the nearest point comes first.
        /// </summary>
        public int CompareA(point p1, point p2)
        {
            var D1 = p0.DistanceSqrd2D(p1);
            var D2 = p0.DistanceSqrd2D(p2);

            if ( D1 > D2) return 1;
            if ( D1 < D2) return -1;
            return 0;
        }
    }
}
