using System;

namespace GeoUtils
{
    /// <summary>
    /// Axis-parallel bounding box. A value type, so a copy extended through Extend leaves the
    /// original as it was. new typBBox() is the box 0,0,0,0.
    /// </summary>
    public struct typBBox
    {
        public double Xlow, Xhigh, Ylow, Yhigh;

        /// <summary>
        /// Takes the values as given. A box started as (MaxValue, MinValue, MaxValue, MinValue) is
        /// inverted, so the first Extend sets it to that point.
        /// </summary>
        public typBBox(double xlow, double xhigh, double ylow, double yhigh)
        {
            Xlow = xlow; Xhigh = xhigh; Ylow = ylow; Yhigh = yhigh;
        }

        /// <summary>
        /// With Sort set, each pair is put in order, so two corners given in any order make a valid
        /// box, e.g. x 5 and 2 give Xlow 2, Xhigh 5.
        /// </summary>
        public typBBox(double xlow, double xhigh, double ylow, double yhigh, bool Sort)
        {
            if (Sort && xlow > xhigh) { Xlow = xhigh; Xhigh = xlow; }
            else { Xlow = xlow; Xhigh = xhigh; }
            if (Sort && ylow > yhigh) { Ylow = yhigh; Yhigh = ylow; }
            else { Ylow = ylow; Yhigh = yhigh; }
        }

        /// <summary>
        /// Grows the box to take in the point x,y.
        /// </summary>
        public void Extend(double x, double y)
        {
            if (x < Xlow) Xlow = x;
            if (x > Xhigh) Xhigh = x;
            if (y < Ylow) Ylow = y;
            if (y > Yhigh) Yhigh = y;
        }

        /// <summary>
        /// Grows the box to take in the other box.
        /// </summary>
        public void Extend(typBBox other)
        {
            if (other.Xlow < Xlow) Xlow = other.Xlow;
            if (other.Xhigh > Xhigh) Xhigh = other.Xhigh;
            if (other.Ylow < Ylow) Ylow = other.Ylow;
            if (other.Yhigh > Yhigh) Yhigh = other.Yhigh;
        }

        /// <summary>
        /// Points on the border count as inside.
        /// </summary>
        public bool Contains(double x, double y)
        {
            return x >= Xlow && x <= Xhigh && y >= Ylow && y <= Yhigh;
        }

        /// <summary>
        /// True when the boxes overlap or only share a border.
        /// </summary>
        public bool Touches(typBBox other)
        {
            return other.Xlow <= Xhigh && other.Xhigh >= Xlow && other.Ylow <= Yhigh && other.Yhigh >= Ylow;
        }
    }
}
