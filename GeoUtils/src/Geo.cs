using System;
using System.IO;
using System.Data;
using System.Globalization;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CommonUtils;
using System.Collections.Generic;
using System.Collections;

namespace GeoUtils
{
    /// <summary>
    /// A class containing all sorts of useful geographic and mathematical functions. This is a static class and all the methods are either functions
    /// or subs that take arguments and produce results returned through the argument list without saving data inside the class. The class is therefore stateless and
    /// thread safe.
    /// </summary>
    public static class Geo
    {
        /// <summary>
        /// Internal use
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct DBFFieldDescriptor                                                                              // size 32 pkt hvert
        {
            /// <summary>
            /// With Pack = 1 each descriptor marshals to exactly 32 bytes, matching the on-disk
            /// layout. Changing any field size shifts every following descriptor.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string fieldName;                                    // 11    0     on all platforms
            /// <summary>
            /// Under the default ANSI marshalling a char field takes one byte, which keeps the type
            /// code at offset 11.
            /// </summary>
            public char fieldType;                                      //1     11
            public short address;                                       //2     12    unused only on MSDOS
            public short address2;                                      //2     14    not significant
            /// <summary>
            /// Field width in bytes. It is a byte, so the maximum is 255.
            /// </summary>
            public byte fieldLen;                                       //1     16    not significant
            /// <summary>
            /// For numeric fields this holds the number of decimals.
            /// </summary>
            public byte count;                                          //1     17    not significant
            public short reserved1;                                     //2     18    not significant
            public byte workArea;                                       //1     20    unused
            public short reserved2;                                     //2     21    not significant
            public byte flag;                                           //1     23    not significant
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] reserved3;                                    // 7    24    not significant
            public byte indexFlag;                                      //1     31    not significant
        }

        /// <summary>
        /// Internal use
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct DBFHeader                                                                              // size 32 pkt totalt
        {
            /// <summary>
            /// With Pack = 1 the header marshals to exactly 32 bytes, the size of the fixed dBASE
            /// header. ReadDBF reads that many bytes before the descriptors.
            /// </summary>
            public byte version;                                        // 1    0
            public byte updateYear;                                     // 1    1
            public byte updateMonth;                                    // 1    2
            public byte updateDay;                                      // 1    3
            /// <summary>
            /// Record count as a little-endian int.
            /// </summary>
            public int numRecords;                                      // 4    4     (only four octets on MSDOS)
            /// <summary>
            /// Byte offset of the first record. It includes the descriptors and the terminator
            /// byte.
            /// </summary>
            public short headerLen;                                     // 2    8
            /// <summary>
            /// Bytes per record, including the leading deletion flag.
            /// </summary>
            public short recordLen;                                     // 2    10    Including deletion byte
            public short reserved1;                                     // 2    12
            public byte incompleteTrans;                                // 1    14    (dBASE IV only)
            public byte encryptionFlag;                                 // 1    15    (not significant)
            public int reserved2;                                       // 4    16
            public long reserved3;                                      //"8"   20    (used only for multi-user filesharing)
            public byte MDX;                                            //"1"   28    (================")
            public byte language;                                       //"1"   29 dBASE IV only; 87 - Codepage 1252 == ISO-8859-1
            public short reserved4;                                     //"2"
        }

        /// <summary>
        /// Enum enCrossResult
        /// </summary>
        public enum enCrossResult
        {
            /// <summary>
            /// Enum noIntersection
            /// </summary>
            noIntersection = 0,
            /// <summary>
            /// Enum lineAZeroLength
            /// </summary>
            lineAZeroLength = 1,
            /// <summary>
            /// Enum lineBZeroLength
            /// </summary>
            lineBZeroLength = 2,
            /// <summary>
            /// Enum parallelLines
            /// </summary>
            parallelLines = 3,
            /// <summary>
            /// Enum crossNotOnLine
            /// </summary>
            crossNotOnLine = 4,
            /// <summary>
            /// Enum isCrossing
            /// </summary>
            isCrossing = 5,
        }
        ///<summary>
        ///The value describing how many radii there are in a degree of an angle. A full circle therefore is: 360 * deg2rad radii.
        ///</summary>
        public const double deg2rad = Math.PI/180.0;                        //0.0174532925199433
        ///<summary>
        ///The value describing how many degrees there are in a radii. the number of degrees In 1 radius.
        ///</summary>
        public const double rad2deg = 180.0 / Math.PI;                        //57.29577951308

        ///<summary>
        ///DLL import to a Pascal based dll (Statkartsoft DLL) to convert between different projections. Transformation from one projection to another. The two Csys's should hold the numbers where Csys is the numebr of the coordinate system and Caxis is
        /// the actual axis index from the list located at Statkart (unique to Statkart and defining Zone for UTM projection).
        /// </summary>
        /// <param name="ifs">The from Coordinate system index</param>
        /// <param name="iaf">The from coordinate system axis index</param>
        /// <param name="yf">The y value to convert from</param>
        /// <param name="xf">The x value to convert from</param>
        /// <param name="its">The to Coordinate system index</param>
        /// <param name="iat">The to coordinate system axis index</param>
        /// <param name="yt">The y value to convert into.</param>
        /// <param name="xt">The x value to convert into.</param>
        [DllImport("TransNO.dll", EntryPoint = "TRANSNO")]
        public static extern void TRANSNO(ref int ifs, ref int iaf, ref double yf, ref double xf, ref int its, ref int iat, ref double yt, ref double xt);                                                                                 //Tar inn 2 punkter

        //General function
        /// <summary>
        /// Do the points T(Tx,Ty) and F(Fx, Fy) define a ray that goes through the points P1(x1,y1) and P2(x2, y2)? This function sets the values of the point C defined in its x and y values. Note, that this is not like a line segment, but a
        /// ray that can be defined as going through 
        /// two points. A line segment only goes between the two points.
        /// </summary>
        /// <param name="fx">X value of point F</param>
        /// <param name="fy">Y value of point F</param>
        /// <param name="tx">X value of point T</param>
        /// <param name="ty">Y value of point T</param>
        /// <param name="x1">X value of Point P1</param>
        /// <param name="y1">Y ValueScaleUnit of Point P1</param>
        /// <param name="x2">X value of point P2</param>
        /// <param name="y2">Y value of point P2</param>
        /// <param name="xc">X value of Crossing point C</param>
        /// <param name="yc">Y value of crossing point C</param>
        /// <returns>true if the ray FT crosses the ray P1P2</returns>
        public static bool RayCross(double fx, double fy, double tx, double ty, double x1, double y1, double x2, double y2, ref double xc, ref double yc)
        {
            // A point, rather than a line, cannot define a direction, so no crossing is reported.
            if (fx == tx && fy == ty) return false;
            if (x1 == x2 && y1 == y2) return false;

            // The two lines are treated as infinite. The crossing may lie outside both segments,
            // which is the difference from StrictCrossing.
            double a = x2 - x1, b = tx - fx;

            if (a == 0.0)        // Punktene P1 og P2 definerer en vertikal linje
            {
                if (b == 0.0) return false; // Både F og T definerer vertikale linjer = Aldeles parallelle
                xc = x1;
                // The P1-P2 line is vertical, so the crossing X is fixed, and Y follows from the
                // F-T line at that X.
                yc = fy + (ty - fy) * (xc - fx) / b;
            }
            else
                if (b == 0.0)      // Punktene F og T definerer en vertikal linje
                {
                    xc = fx;
                    yc = y1 + (y2 - y1) * (xc - x1) / a;
                }
                else                                                   // Vanlig linjer på skjøret
                {
                    // Slopes are compared for exact equality. Nearly parallel lines pass this test
                    // and give a crossing point very far away.
                    double m1 = (y2 - y1) / a, m2 = (ty - fy) / b;
                    if (m1 == m2) return false;                        //Ingen skjæring
                    // The y-intercepts of both lines follow from y = m x + c. Equating the two
                    // lines gives xc = (c2 - c1) / (m1 - m2).
                    double c1 = y1 - m1 * x1, c2 = ty - m2 * tx;        // Finn c-verdien av stringene
                    xc = (c2 - c1) / (m1 - m2);
                    yc = m1 * xc + c1;
                }
            return true;
        }
        /// <summary>
        /// Performs a ray cross and indicates why a crossing is not found. If the return enum value is enCrossResult.isCrossing, then a crossing has been found and the values of xc and yc are set.
        /// </summary>
        /// <param name="fx">X value of the ray to test for crossing with</param>
        /// <param name="fy">Y value of the ray to test for crossing with</param>
        /// <param name="tx">X value of the ray to test for crossing</param>
        /// <param name="ty">Y value of the ray to test for crossing.</param>
        /// <param name="x1">X value of one end of the line to check for crossing</param>
        /// <param name="y1">Y value of one end of the line to check for crossing</param>
        /// <param name="x2">X value of the other end of the line to check for crossing</param>
        /// <param name="y2">Y value of the other end of the line to check crossing.</param>
        /// <param name="xc">X value of the crossing point, if the function returns true (isCrossing)</param>
        /// <param name="yc">Y value of the crossing point, if the function returns true (isCrossing)</param>
        /// <returns>An enCrossResult enum value indicating the result of the check.</returns>
        public static enCrossResult RayCross2(double fx, double fy, double tx, double ty, double x1, double y1, double x2, double y2, ref double xc, ref double yc)        // True if ray fT crosses line p1p2. Xc and Yc are set as crossing
        {
            // This is the same calculation as RayCross, but the enum tells the caller which
            // condition ended the test.
            if (fx == tx && fy == ty) return enCrossResult.lineAZeroLength;
            if (x1 == x2 && y1 == y2) return enCrossResult.lineBZeroLength;

            double a = x2 - x1, b = tx - fx;

            if (a == 0.0)                   // Punktene P1 og P2 definerer en vertikal linje
            {
                if (b == 0.0) return enCrossResult.parallelLines;           // Both F and T defines vertical lines = Parallel
                xc = x1;
                yc = fy + (ty - fy) * (xc - fx) / b;
            }
            else if (b == 0.0)                                              // Punktene F og T definerer en vertikal linje
            {
                xc = fx;
                yc = y1 + (y2 - y1) * (xc - x1) / a;
            }
            else                                                            // Vanlig linjer på skjøret
            {
                double m1 = (y2 - y1) / a, m2 = (ty - fy) / b;
                if (m1 == m2) return enCrossResult.parallelLines;           //Parallelle 
                double c1 = y1 - m1 * x1, c2 = ty - m2 * tx;                // Finn c-verdien av stringene
                xc = (c2 - c1) / (m1 - m2);
                yc = m1 * xc + c1;
            }
            return enCrossResult.isCrossing;
        }
        /// <summary>
        /// Checks whether the line between two points (pf and pt) crosses or "closely enough" touches a line between two other points (p1 and p2).
        /// Referring to the crossing as "being closely enough" will help prevent that routines get flawed because line segments "just misses" crossing.
        /// If the CheckCloseness flag is set, this is also checked. This checks if a line end point might be closer than 0.1mm from the other line (which is also checked to make very sure
        /// that it is a crossing, even if you wish to avoid this). The CheckACloseness flag refers to A in the ray, that is the pf and pt points.
        /// </summary>
        /// <param name="cef">First point to define line from</param>
        /// <param name="cet">Second point to define line from</param>
        /// <param name="p1">First point to check for crossing (or closeness)</param>
        /// <param name="p2">Second point to check for crossing (or closeness)</param>
        /// <param name="CheckCloseness">If true, the cef/cet line will be checked if it is closer than 0.1mm to p1 and p2</param>
        /// <param name="CheckACloseness">If true, the pf/pt line will be checked if it is closer than 0.1mm to p1 and p2</param>
        /// <param name="FirstBTooClose">True if p1 is closer than 0.1mm to the line cef/cet.</param>
        /// <param name="SecondBTooClose">True if p2 is closer than 0.1mm to the line cef/cet</param>
        /// <param name="FirstATooClose">True if cef is closer than 0.1mm to the line p1/p2</param>
        /// <param name="SecondATooClose">True if cet is closer than 0.1mm to the line p1/p2</param>
        /// <param name="crspnt">The crossing point if there is a crossing</param>
        /// <returns>True if a crossing is found (or if the points are "too close")</returns>
        public static bool CrossTest(point cef, point cet, point p1, point p2,
            bool CheckCloseness, bool CheckACloseness,
            out bool FirstBTooClose, out bool SecondBTooClose,
            out bool FirstATooClose, out bool SecondATooClose,
            ref point crspnt)
        {
            // crspnt is cleared first, so a null after the call means no crossing point was found
            // on both segments.
            crspnt = null;
            FirstATooClose = false;
            SecondATooClose = false;
            FirstBTooClose = false;
            SecondBTooClose = false;

            // MayBeCrossing returns false only when the boxes are apart by more than 0.01 or a
            // line is a single point. In every other case it returns true, and a real crossing is
            // signalled only by a non-null crspnt.
            if (!MayBeCrossing(cef, cet, p1, p2, ref crspnt)) return false;

            // The closeness checks run when asked for, or when the segments came close but did not
            // cross. Near misses within the tolerance are then still reported as crossings.
            if (CheckCloseness || crspnt == null)        // Hvis det verken er kryssing, eller kryssingspunkt er for nærme, sjekk om AB er for nærme PQ
            {
                FirstBTooClose = PointTooClose(cef, cet, p1);        // Hvis det er en kryssing, spar litt tid ved ikke å sjekke nærhet
                SecondBTooClose = PointTooClose(cef, cet, p2);
                if (CheckACloseness)
                {
                    FirstATooClose = PointTooClose(p1, p2, cef);
                    SecondATooClose = PointTooClose(p1, p2, cet);
                }
            }

            // A crossing point, or any endpoint within about 0.014 of the other segment, counts as
            // a crossing.
            if ((crspnt != null) || FirstBTooClose || SecondBTooClose || FirstATooClose || SecondATooClose) return true;

            return false;
        }
        /// <summary>
        /// Check whether linesthere is a crossing and calculates and returns the crossing point crspt, in addition to testing for a bounding box match to speed up the crossing check. If there is no crossing,
        /// the crspnt is left unchanged.
        /// </summary>
        /// <param name="pf">First point of line pf-pt</param>
        /// <param name="pt">Second point of line pf-pt</param>
        /// <param name="p1">First point of line p1-p2</param>
        /// <param name="p2">Second point of line p1-p2</param>
        /// <param name="crspnt">The crossing point if there is a crossing on both line segments</param>
        /// <returns>False if the bounding boxes do not overlap or one of the lines has zero length, otherwise true</returns>
        public static bool MayBeCrossing(point pf, point pt, point p1, point p2, ref point crspnt)
        {
            // The boxes are compared with a 0.01 margin, so segments that just miss each other
            // still go on to the exact test.
            double fxmin = Math.Min(pf.x, pt.x), fymin = Math.Min(pf.y, pt.y); // pf-pt is f-t (such as from F to T)
            double fxmax = Math.Max(pf.x, pt.x), fymax = Math.Max(pf.y, pt.y);
            // Bounding box test with a small margin of error
            if (p1.x - fxmax > 0.01 && p2.x - fxmax > 0.01) return false;
            if (fxmin - p1.x > 0.01 && fxmin - p2.x > 0.01) return false;
            if (p1.y - fymax > 0.01 && p2.y - fymax > 0.01) return false;
            if (fymin - p1.y > 0.01 && fymin - p2.y > 0.01) return false;

            if (pf.x == pt.x && pf.y == pt.y) return false;
            if (p1.x == p2.x && p1.y == p2.y) return false;

            double a = p2.x - p1.x, b = pt.x - pf.x;
            double xc, yc;

            if (a == 0.0)        // Punktene p1 og p2 definerer en vertikal linje
            {
                // Parallel vertical lines return true with crspnt unchanged. This means "close in
                // the box, no single crossing point".
                if (b == 0) return true; // Både F og T definerer vertikale linjer = Aldeles parallelle
                xc = p1.x;
                yc = pf.y + (pt.y - pf.y) * (xc - pf.x) / b;
            }
            else if (b == 0)     // Punktene pf og pt definerer en vertikal linje
            {
                xc = pf.x;
                yc = p1.y + (p2.y - p1.y) * (xc - p1.x) / a;
            }
            else                                               // Vanlig linjer på skjøret
            {
                double m1 = (p2.y - p1.y) / a, m2 = (pt.y - pf.y) / b;
                // Parallel non-vertical lines also return true without a point. Callers must check
                // crspnt to tell this case from a real crossing.
                if (m1 == m2) return true;                        //Ingen skjæring
                double c1 = p1.y - m1 * p1.x, c2 = pt.y - m2 * pt.x;        // Finn c-verdien av stringene
                xc = (c2 - c1) / (m1 - m2);
                yc = m1 * xc + c1;
            }
            // The crossing must lie within both segments in X and in Y, each with a 0.01
            // tolerance. Failing any test returns true but leaves crspnt unset.
            if (p1.x <= p2.x)
            {
                if (p1.x - xc > 0.01) return true;
                if (xc - p2.x > 0.01) return true;
            }
            else
            {
                if (p2.x - xc > 0.01) return true;
                if (xc - p1.x > 0.01) return true;
            }
            if (pf.x <= pt.x)
            {
                if (pf.x - xc > 0.01) return true;
                if (xc - pt.x > 0.01) return true;
            }
            else
            {
                if (pt.x - xc > 0.01) return true;
                if (xc - pf.x > 0.01) return true;
            }
            if (p1.y <= p2.y)
            {
                if (p1.y - yc > 0.01) return true;
                if (yc - p2.y > 0.01) return true;
            }
            else
            {
                if (p2.y - yc > 0.01) return true;
                if (yc - p1.y > 0.01) return true;
            }
            if (pf.y <= pt.y)
            {
                if (pf.y - yc > 0.01) return true;
                if (yc - pt.y > 0.01) return true;
            }
            else
            {
                if (pt.y - yc > 0.01) return true;
                if (yc - pf.y > 0.01) return true;
            }

            // The crossing point gets z = 0. No height is interpolated here.
            crspnt = new point(xc, yc, 0f);
            return true;
        }
        /// <summary>
        /// Does the line fromx,fromy -> tox,toy cross the line p1x,p1y -> p2x,p2y. Sets the crossing coordinates (x and y) if there is a crossing. Note, that this function only returns a crossing if the
        /// crossing is on the line segment and not only on the ray.
        /// </summary>
        /// <param name="fx">X value of one end of the line to test for crossing</param>
        /// <param name="fy">Y value of one end of the line to test for crossing</param>
        /// <param name="tx">X value of the other end of the line to test for crossing</param>
        /// <param name="ty">Y value of the other end of the line to test for crossing with.</param>
        /// <param name="p1x">X value of one end of the line to test for crossing with</param>
        /// <param name="p1y">Y value of one end of the line to test for crossing with</param>
        /// <param name="p2x">X value of one end of the line to test for crossing with</param>
        /// <param name="p2y">Y value of one end of the line to test for crossing with</param>
        /// <param name="crsX">X value of the crossing coordinate if there is crossing.</param>
        /// <param name="crsY">Y value of the crossing coordinate if there is crossing.</param>
        /// <returns>enCrossResult result of the crossing. Contained within the enum are conditions for not finding a crossing</returns>
        public static enCrossResult StrictCrossing(double fx, double fy, double tx, double ty, double p1x, double p1y, double p2x, double p2y, out double crsX, out double crsY)
        {
            // The outputs are zero unless a crossing is found. On the crossNotOnLine path they
            // hold the crossing of the infinite lines.
            crsX = crsY = 0;
            // Do the lines intersect? Check the bounding boxes first
            double fxmin = Math.Min(fx, tx), fymin = Math.Min(fy, ty); // pf-pt is f-t (such as from F to T)
            double fxmax = Math.Max(fx, tx), fymax = Math.Max(fy, ty);
            // The box test has no tolerance here, unlike MayBeCrossing, so a crossing that lies
            // exactly on a segment end still counts.
            if (p1x > fxmax && p2x > fxmax) return enCrossResult.noIntersection;
            if (fxmin > p1x && fxmin > p2x) return enCrossResult.noIntersection;
            if (p1y > fymax && p2y > fymax) return enCrossResult.noIntersection;
            if (fymin > p1y && fymin > p2y) return enCrossResult.noIntersection;

            if (fx == tx && fy == ty) return enCrossResult.lineAZeroLength;         // The line is a point only = Can not have a crossing
            if (p1x == p2x && p1y == p2y) return enCrossResult.lineBZeroLength;     // Line2 is a point only = Can not have a crossing

            double a = p2x - p1x, b = tx - fx;

            if (a == 0.0)                                                           // Points p1 and p2 define a vertical line = special case
            {
                if (b == 0) return enCrossResult.parallelLines;                     // Both F and T defines vertical lines = Parallel
                crsX = p1x;
                crsY = fy + (ty - fy) * (crsX - fx) / b;
            }
            else if (b == 0)                                                        // Points F and T defines a vertical line = special case
            {
                crsX = fx;
                crsY = p1y + (p2y - p1y) * (crsX - p1x) / a;
            }
            else                                                                    // Normal case
            {
                double m1 = (p2y - p1y) / a, m2 = (ty - fy) / b;
                if (m1 == m2) return enCrossResult.parallelLines;                   //Ingen skjæring = parallle linjer
                double c1 = p1y - m1 * p1x, c2 = ty - m2 * tx;                      // Finn c-verdien av stringene
                crsX = (c2 - c1) / (m1 - m2);
                crsY = m1 * crsX + c1;
            }

            // if crsX is within both p1x .. p2x and fx .. tx, and equiv y, then result is found
            if (p1x <= p2x) { if (p1x > crsX) return enCrossResult.crossNotOnLine; if (crsX > p2x) return enCrossResult.crossNotOnLine; }
            else { if (p2x > crsX) return enCrossResult.crossNotOnLine; if (crsX > p1x) return enCrossResult.crossNotOnLine; }
            if (fx <= tx) { if (fx > crsX) return enCrossResult.crossNotOnLine; if (crsX > tx) return enCrossResult.crossNotOnLine; }
            else { if (tx > crsX) return enCrossResult.crossNotOnLine; if (crsX > fx) return enCrossResult.crossNotOnLine; }
            if (p1y <= p2y) { if (p1y > crsY) return enCrossResult.crossNotOnLine; if (crsY > p2y) return enCrossResult.crossNotOnLine; }
            else { if (p2y > crsY) return enCrossResult.crossNotOnLine; if (crsY > p1y) return enCrossResult.crossNotOnLine; }
            if (fy <= ty) { if (fy > crsY) return enCrossResult.crossNotOnLine; if (crsY > ty) return enCrossResult.crossNotOnLine; }
            else { if (ty > crsY) return enCrossResult.crossNotOnLine; if (crsY > fy) return enCrossResult.crossNotOnLine; }

            return enCrossResult.isCrossing;        // Returner OK
        }
        /// <summary>
        /// Does one of the points lie within maximum 0.0141214 from the line cef-cet. Point to line test.
        /// </summary>
        /// <param name="cef">One end of the line</param>
        /// <param name="cet">One end of the line</param>
        /// <param name="p">The point to check if it is too close to the line cef-cet</param>
        /// <returns>True if the distance from the point p to the line is within 0.0141214</returns>
        public static bool PointTooClose(point cef, point cet, point p)          // t  Check closeness to the line func's
        {
            // A point equal to an endpoint is close without any arithmetic. This also avoids using
            // d2 when the point sits on a zero-length line.
            if (p.Equals2D(cef)) return true;        // Check exact matches with the endpoints quickly
            if (p.Equals2D(cet)) return true;
            // Calculation
            double dx = cet.x - cef.x, dy = cet.y - cef.y;
            double d2 = dx * dx + dy * dy;
            double d = Math.Sqrt(d2);
            // u is the projection of p onto the line as a fraction of its length, 0 at cef and 1
            // at cet. up is that projection in distance units.
            double u = ((p.x - cef.x) * dx + (p.y - cef.y) * dy) / d2;
            double up = u * d;
            // Points projecting more than about 0.014 before cef or beyond cet are not close. This
            // keeps the test to the segment plus a small overhang.
            if (up <= -0.0141214 || up >= d + 0.0141214) return false;
            double ix = p.x - cef.x - u * dx;
            double iy = p.y - cef.y - u * dy;
            // This compares the squared perpendicular distance with 0.0002, about 0.01414 squared.
            // That is why the same 0.0141214 is used as the overhang along the line.
            if (ix * ix + iy * iy < 0.0002) return true;
            return false;
        }
        /// <summary>
        /// Does the point lie within maximum 0.0141214 from the line cef-cet. Point to line test.
        /// </summary>
        /// <param name="cef">One end of the line</param>
        /// <param name="cet">One end of the line</param>
        /// <param name="x">The X value of the point to check if it is too close to the line cef-cet</param>
        /// <param name="y">The Y value of the point to check if it is too close to the line cef-cet</param>
        /// <returns>True if the distance from the point p to the line is within 0.0141214</returns>
        public static bool PointTooClose(point cef, point cet, double x, double y)          // t  Check closeness to the line func's
        {
            if (cef.Equals2D(x, y)) return true;        // Check exact matches with the endpoints quickly
            if (cet.Equals2D(x, y)) return true;
            // Calculation
            double dx = cet.x - cef.x, dy = cet.y - cef.y;
            double d2 = dx * dx + dy * dy;
            double d = Math.Sqrt(d2);
            double u = ((x - cef.x) * dx + (y - cef.y) * dy) / d2;
            double up = u * d;
            if (up <= -0.0141214 || up >= d + 0.0141214) return false;
            double ix = x - cef.x - u * dx;
            double iy = y - cef.y - u * dy;
            if (ix * ix + iy * iy < 0.0002) return true;
            return false;
        }
        /// <summary>
        /// Checks if the line cef-cet is closer than eps to the point x-y. Point to line test.
        /// </summary>
        /// <param name="cefx">X value of one end</param>
        /// <param name="cefy">Y value of one end</param>
        /// <param name="cetx">X value of the other end</param>
        /// <param name="cety">Y value of the other end.</param>
        /// <param name="x">The X value of the point to check for closeness</param>
        /// <param name="y">The Y value of the point to check for closeness</param>
        /// <param name="eps">The maximum distance along the line and to the end points</param>
        /// <param name="eps2">The maximum squared distance from the point to the line</param>
        /// <returns>True if the point is too close to the line</returns>
        public static bool PointTooClose(double cefx, double cefy, double cetx, double cety, double x, double y, double eps, double eps2)          // t  Check closeness to the line func's
        {
            // Endpoint closeness here is a square box of half-width eps around each endpoint, not
            // a circle.
            if ((Math.Abs(cefx - x) < eps) && (Math.Abs(cefy - y) < eps)) return true;
            if ((Math.Abs(cetx - x) < eps) && (Math.Abs(cety - y) < eps)) return true;

            double dx = cetx - cefx, dy = cety - cefy;
            double d2 = dx * dx + dy * dy;
            double d = Math.Sqrt(d2);
            double u = ((x - cefx) * dx + (y - cefy) * dy) / d2;
            double up = u * d;
            // eps bounds the overhang along the line, while eps2 bounds the squared perpendicular
            // distance. Callers normally pass eps * eps.
            if (up <= -eps || up >= d + eps) return false;
            double ix = x - cefx - u * dx;
            double iy = y - cefy - u * dy;
            if (ix * ix + iy * iy < eps2) return true;
            return false;
        }
        /// <summary>
        /// Given a line from points pf to pt, find the closest point on this line for a point p and return the value 'u', which is the factor between the two points where the crossing is. Point p does not have to lie on the line.
        /// </summary>
        /// <param name="pf">One end of the line</param>
        /// <param name="pt">The other end of the line</param>
        /// <param name="p">The point to find the closest point on the line pf to pt0</param>
        /// <param name="pc">The closest point of the line</param>
        /// <param name="u">The value of the closest point in terms of u - the multiplication factor needed from vector pf to pt to reach the point pc</param>
        /// <param name="dp">The distance from point p to the closest point pc.</param>
        public static void GetClosestPoint(point pf, point pt, point p, out point pc, out double u, out double dp)          // Returnerer entall u i pF-pT vektor ang?ende avstand for C
        {
            double dx = pt.x - pf.x, dy = pt.y - pf.y;
            double d2 = dx * dx + dy * dy;
            // A zero-length line gives u = 0, so the closest point is pf itself.
            if (d2 != 0.0)
                u = ((p.x - pf.x) * dx + (p.y - pf.y) * dy) / d2;
            else
                u = 0.0;
            // u is not clamped, so the closest point can lie beyond the segment ends, on the
            // infinite line. Z is interpolated linearly with the same u.
            pc = new point(pf.x + u * dx, pf.y + u * dy, (float)(pf.z + u * (pt.z - pf.z)));
            double ix = p.x - pc.x, iy = p.y - pc.y;
            dp = Math.Sqrt(ix * ix + iy * iy);
        }

        ///<summary>
        /// Given the pf-pt line, what would be the closest point on that line to the point px py?
        /// </summary>
        /// <param name="pfx">The X value of the first point pf to define a line in a x-y plane</param>
        /// <param name="pfy">The Y value of the first point pf to define a line in a x-y plane</param>
        /// <param name="ptx">The X value of the second point pt to define a line in a x-y plane</param>
        /// <param name="pty">The Y value of the second point pt to define a line in a x-y plane</param>
        /// <param name="px">The X value of the point p to find closest point to on the line</param>
        /// <param name="py">The Y value of the point p to find closest point to on the line</param>
        /// <param name="pcx">The X value of the closest point on the line to the point p</param>
        /// <param name="pcy">The Y vlaue of the closest point on the line to the point p</param>
        /// <param name="u">The value of u represents u = 0.0 when the p C point (closest to p) lies on the line at pf, u = 1.0 when the closest point lies on line at point pt. Any value between these values indicate somewhat
        /// which factor of u the closest point lies.</param>
        /// <param name="dp">The distance from point px-py to the closest point on the line pfx-pfy - ptx-pty</param>
        public static void GetClosestPoint(double pfx, double pfy, double ptx, double pty, double px, double py, out double pcx, out double pcy, out double u, out double dp)          // Returnerer entall u i pF-pT vektor ang?ende avstand for C
        {
            double dx = ptx - pfx, dy = pty - pfy;
            double d2 = dx * dx + dy * dy;
            if (d2 != 0.0)
                u = ((px - pfx) * dx + (py - pfy) * dy) / d2;
            else
                u = 0.0;
            pcx = pfx + u * dx;
            pcy = pfy + u * dy;
            double ix = px - pcx, iy = py - pcy;
            dp = Math.Sqrt(ix * ix + iy * iy);
        }

        /// <summary>
        /// Given the pf-pt line, check if there is a line p1-p2 where a perpendicular line from pfx, pfy -> ptx,pty is crossing or touching the line p1-p2. Notice that Right defines if the perpendicular goes to the right or left. If Right is true, then the perpendicular line starts in pfx,pfy and ends in ptx ,pty relative to the  line.
        /// </summary>
        /// <param name="pfx">X value of one end define the line </param>
        /// <param name="pfy">Y value of one end define the line </param>
        /// <param name="ptx">X value of the other end define the line </param>
        /// <param name="pty">Y value of the other end define the line </param>
        /// <param name="p1x">X value of one end of the line to find a crossing with the perpendicular line</param>
        /// <param name="p1y">Y value of one end of the line to find a crossing with the perpendicular line</param>
        /// <param name="p2x">X value of the other end of the line to find a crossing with the perpendicular line</param>
        /// <param name="p2y">Y value of the other end of the line to find a crossing with the perpendicular line</param>
        /// <param name="Right">If Right is to the right of the pf-pt line, if false, it is to the left of the pf-pt line.</param>
        /// <param name="xc">X value of the crossing point of the perpendicular line and the line p1 - p2.</param>
        /// <param name="yc">Y value of the crossing point of the perpendicular line and the line p1 - p2.</param>
        /// <returns>True if the perpendicular ray crosses the ray p1-p2</returns>
        public static bool GetLinePerpendicularCrossingWithLine(double pfx, double pfy, double ptx, double pty, double p1x, double p1y, double p2x, double p2y, bool Right, out double xc, out double yc)        // True if ray fT crosses line p1p2. Xc and Yc are set as crossing
        {
            // The perpendicular is given the same length as pf-pt is long. If pf equals pt, the
            // square root is zero and the division gives infinity.
            double normv = (Right ? 1.0 : -1.0) / Math.Sqrt(DSqr(pfx, pfy, ptx, pty));

            // Rotating (dx, dy) to (dy, -dx) gives the perpendicular turned clockwise. Right
            // selects this side, and false flips it.
            double PerpendVecx = (pty - pfy) * normv, PerpendVecy = (pfx - ptx) * normv;
            double t2x = pfx + PerpendVecx, t2y = pfy + PerpendVecy;

            xc = 0.0;
            yc = 0.0;
            // The crossing is computed on infinite lines, so the perpendicular may meet P1-P2
            // outside that segment.
            return RayCross(pfx, pfy, t2x, t2y, p1x, p1y, p2x, p2y, ref xc, ref yc);
        }
        /// <summary>
        /// Finds if a point is located in a polygon made of points (in List cp). The use of these two functions should be to find a number of points within the polygon as the first function has
        /// to build a bounding box out of the polygon before it finds out that the point is or is not in it.
        /// </summary>
        /// <param name="X">The X value of the point to check if it is in the polygon</param>
        /// <param name="Y">The Y value of the point to check if it is in the polygon</param>
        /// <param name="cp">The List of dublet points defining the polygon</param>
        /// <returns>True if the point is located within the polygon</returns>
        public static bool PointInPoly(double X, double Y, List<dublet> cp)         // From courses g28med
        {
            int i;
            int c = 0;

            // Each dublet is one polygon edge. The list must hold every edge, including the
            // closing one.
            for (i = 0; i < cp.Count; i++)
            {
                point p1 = cp[i].p1, p2 = cp[i].p2;
                // This casts a ray toward +X. The Y range is open at the bottom and closed at the
                // top, so a vertex shared by two edges is counted once. Horizontal edges are
                // skipped.
                if (Y > Math.Min(p1.y, p2.y) && Y <= Math.Max(p1.y, p2.y) && X <= Math.Max(p1.x, p2.x) && p1.y != p2.y)
                {
                    // xi is where the edge crosses the horizontal line through Y. The point counts
                    // the edge if it lies left of or on that crossing.
                    double xi = (Y - p1.y) * (p2.x - p1.x) / (p2.y - p1.y) + p1.x;
                    if (p1.x == p2.x || X <= xi)
                        c++;
                }
            }

            // An odd number of crossings means the point is inside.
            return ((c % 2) != 0);
        }
        /// <summary>
        /// Same test as the list version, but a point outside cpbox is rejected at once. cpbox must
        /// enclose every edge in cp.
        /// </summary>
        public static bool PointInPoly(double X, double Y, List<dublet> cp, typBBox cpbox)         // From courses g28med
        {
            // The box test rejects far points before any edge is looked at. The caller builds the
            // box once and reuses it for many points.
            if (!cpbox.Contains(X, Y)) return false;        //Then it can't be within the polygon

            int i;
            int c = 0;

            for (i = 0; i < cp.Count; i++)
            {
                point p1 = cp[i].p1, p2 = cp[i].p2;
                if (Y > Math.Min(p1.y, p2.y) && Y <= Math.Max(p1.y, p2.y) && X <= Math.Max(p1.x, p2.x) && p1.y != p2.y)
                {
                    double xi = (Y - p1.y) * (p2.x - p1.x) / (p2.y - p1.y) + p1.x;
                    if (p1.x == p2.x || X <= xi)
                        c++;
                }
            }

            return ((c % 2) != 0);
        }
        /// <summary>
        /// Finds if a point is located in a polygon made of points (from element s to element e of the vary vert[,]). The use of these two functions should be to find a number of points within the polygon as the first function has
        /// to build a bounding box out of the polygon before it finds out that the point is or is not in it.
        /// </summary>
        /// <param name="X">The X value of the point to check if it is in the polygon</param>
        /// <param name="Y">The Y value of the point to check if it is in the polygon</param>
        /// <param name="vert">The 2 dimensional vertex array</param>
        /// <param name="s">The start element of the vert array</param>
        /// <param name="e">The end element of the vert array</param>
        /// <returns>True if the point is located within the polygon</returns>
        public static bool PointInPoly(double X, double Y, float[,] vert, int s, int e)         // From courses g28med
        {
            int i;
            int c = 0;

            // Edges run from vertex i to i+1 for i in s..e-1. The closing edge only exists if
            // vertex e repeats vertex s.
            for (i = s; i < e; i++)
            {
                if (Y > Math.Min(vert[i, 1], vert[i + 1, 1]) && Y <= Math.Max(vert[i, 1], vert[i + 1, 1]) && X <= Math.Max(vert[i, 0], vert[i + 1, 0]) && vert[i, 1] != vert[i + 1, 1])
                {
                    double xi = (Y - vert[i, 1]) * (vert[i + 1, 0] - vert[i, 0]) / (vert[i + 1, 1] - vert[i, 1]) + vert[i, 0];
                    if (vert[i, 0] == vert[i + 1, 0] || X <= xi)
                        c++;
                }
            }

            return ((c % 2) != 0);
        }
        /// <summary>
        /// Tester om polygon 1 ligger innenfor polygon 2. Punktene i polygon 1 sjekkes i en spredt rekkefølge; det første punktet som ikke ligger for nærme kanten av polygon 2
        /// avgjør om polygonet ligger inne i polygon 2.
        /// </summary>
        /// <param name="Vertices">The array of vertices defining the polygons</param>
        /// <param name="s1">The start element in Vertices defining the start of polygon 1</param>
        /// <param name="e1">The end element in Vertices defining the end of polygon 1</param>
        /// <param name="s2">The start element in Vertices defining the start of polygon 2</param>
        /// <param name="e2">The end element in Vertices defining the end of polygon 2</param>
        /// <returns>True if polygon 1 is located within polygon 2</returns>
        public static bool PolyInPoly(float[,] Vertices, int s1, int e1, int s2, int e2)
        {
            bool ptooclose;
            // pcnt is a quarter of the vertex count. Outer pass p starts at s1 + p and then steps
            // by pcnt, so the first four vertices tried are spread around the polygon. Polygon 1
            // needs at least 4 vertices, otherwise pcnt is 0 and nothing is tested.
            int v, pcnt = (e1 - s1 + 1) / 4;        // Step between the vertices of polygon 1 that are tested
            double eps = 0.001;
            double eps2 = eps * eps;
            for (int p =0; p < pcnt;p++)
            {
                v = s1 + p;
                while( v <= e1)
                {
                    ptooclose = false;
                    for (int b = s2; b < e2; b++)
                    {
                        // Vertices lying within 0.001 of an edge of polygon 2 are skipped, because
                        // on the boundary the inside test cannot decide.
                        if (PointTooClose(Vertices[b, 0], Vertices[b, 1], Vertices[b + 1, 0], Vertices[b + 1, 1], Vertices[v, 0], Vertices[v, 1], eps, eps2)) { ptooclose = true; break; }
                    }
                    // The first vertex that is clear of the boundary decides for the whole
                    // polygon. This assumes the two polygons do not cross each other.
                    if (!ptooclose) return PointInPoly(Vertices[v, 0], Vertices[v, 1], Vertices, s2, e2);      // Sjekker bare til den finner et punkt som ikke er for nærme
                    v = v + pcnt;
                }
            }
            // False also covers the case where every vertex lay on polygon 2's boundary.
            return false;
        }

        /// <summary>
        /// Defines an enum called enVecSide and accepts (dxA xdyA) and (dxB, dyB) defining two vectors. Is the rotation between A and B left or right?
        /// </summary>
        /// <param name="xA">X value of a point defining vector A</param>
        /// <param name="yA">Y value of a point defining vector A</param>
        /// <param name="xB">X value of a point defining vector B</param>
        /// <param name="yB">Y value of a point defining vector B</param>
        /// <param name="xC">X value of a third point defining this is the point to test for being at the right or left side of the vector A.</param>
        /// <param name="yC">Y value of a third point defining this is the point to test for being at the right or left side of the vector A.</param>
        /// <returns>enum value right or left</returns>
        public static enVecSide PointSide(double xA, double yA, double xB, double yB, double xC, double yC)    // From UrbIS code
        {
            // This is the cross product of (A - B) and (C - B). Zero, meaning collinear, counts as
            // right.
            if (((xA - xB) * (yC - yB) - (yA - yB) * (xC - xB)) >= 0)
                return enVecSide.right;
            else
                return enVecSide.left;
        }
        /// <summary>
        /// Defines an enum called enVecSide and accepts (dxA xdyA) and (dxB, dyB) defining two vectors. Is the rotation between A and B left or right?
        /// </summary>
        /// <param name="A">First vector to test</param>
        /// <param name="B">Second vector to test</param>
        /// <param name="C">Point to test if it is on the right or left side of the vector AB.</param>
        /// <returns>enum value right or left</returns>
        public static enVecSide PointSide(point A, point B, point C)            // From UrbIS code
        {
            if (((A.x - B.x) * (C.y - B.y) - (A.y - B.y) * (C.x - B.x)) >= 0)
                return enVecSide.right;
            else
                return enVecSide.left;
        }

        /// <summary>
        /// Check if two directional vector hits each other. Two vectors define two points (one from each having origio.
        /// </summary>
        /// <param name="dAx">X of vector A</param>
        /// <param name="dAy">Y of vector A</param>
        /// <param name="dBx">X of vector B</param>
        /// <param name="dBy">Y of vector B</param>
        /// <returns>enVecSide. Left if A hits B, right if it does not.</returns>
        public static enVecSide HitSide(double dAx, double dAy, double dBx, double dBy)         // Funksjonen gir retningen fra B til A. Dvs, hvor A treffer B
        {
            // The result starts as right. The nested tests go through the sign quadrants of B and
            // A, comparing X components within each quadrant. The trailing comments use 1 for dBx,
            // 2 for dBy and 3 for A.
            enVecSide t = enVecSide.right;
            if (dBx > 0.0)
            {
                if (dBy > 0.0)
                {
                    if (dAx > 0.0)
                    {
                        if (dAy > 0.0)
                        {
                            if (dAx > dBx) t = enVecSide.left; //    1+ and 2+ and 3+ and 1>2
                        }
                        else
                            t = enVecSide.left;     //1+ and 2+ and 3-    1>2
                    }
                    else if (dAy < 0.0)
                    {
                        if (-dAx < dBx) t = enVecSide.left; //1+ and 2+ and 3-   -1<2
                    }
                }
                else if (dAx > 0.0)
                {
                    if (dAy < 0.0)
                    {
                        if (dAx < dBx) t = enVecSide.left; //1+ and 2- and 3+ and 1<2
                    }
                }
                else if (dAy > 0.0)
                {
                    if (-dAx > dBx) t = enVecSide.left;  // 1+ and 2- and 3+ and -1>2
                }
                else
                    t = enVecSide.left;      //1+ and 2- and 3-
            }
            else if (dBy > 0.0)
            {
                if (dAx < 0.0)
                {
                    if (dAy > 0.0)
                    {
                        if (-dAx < -dBx) t = enVecSide.left; // 1- and 2+ and 3+  and -1 < -2 (1>2)
                    }
                }
                else if (dAy < 0.0)
                {
                    if (dAx > -dBx) t = enVecSide.left;    // 1- and 2+ and 3-   and 1 > -2
                }
                else
                    t = enVecSide.left;            //1- and 2+ and 3-  
            }
            else if (dAx < 0.0)
            {
                if (dAy < 0.0)
                {
                    if (-dAx > -dBx) t = enVecSide.left;     // 1- and 2- and 3-   and -1 > -2 (1<2)
                }
                else
                    t = enVecSide.left;      //1- and 2- and 3+
            }
            else if (dAy > 0.0)
            {
                if (dAx < -dBx) t = enVecSide.left;  //1- and 2- and 3+  and 1 < -2
            }

            return t;
        }
        /// <summary>
        /// Given a List XY of points, reduce the number of points by removing those who hold less relevant information from the line itself. The reduced points are at its minimum distance to the line
        /// </summary>
        /// <param name="XY">The set of points to reduce from</param>
        /// <param name="epsilon">The maximum recommended distance from the points to the reduced points (i.e., a measure of the accuracy of the reduction)</param>
        /// <returns>The List of reduced points</returns>
        public static List<point> DouglasPeucker(List<point> XY, double epsilon)        // From planreg course 2006
        {
            double dmax = 0.0, dp;
            int i, imax = -1;
            // n is the last index. With one point the loop is skipped and that point is returned
            // twice. An empty list throws on XY[0].
            int n = XY.Count - 1;

            // This finds the inner point farthest from the chord between the two endpoints.
            // GetClosestPoint measures against the infinite line, not the segment.
            for (i = 1; i < n; i++)
            {
                double pcx, pcy, u;
                GetClosestPoint(XY[0].x, XY[0].y, XY[n].x, XY[n].y, XY[i].x, XY[i].y, out pcx, out pcy, out u, out dp);
                if (dp > dmax)
                {
                    imax = i;
                    dmax = dp;
                }
            }
            List<point> res;
            if (dmax > epsilon)
            {
                // The farthest point belongs to both halves. The left half's copy is dropped when
                // joining, so it appears only once.
                List<point> l1 = DouglasPeucker(XY.GetRange(0, imax + 1), epsilon), l2 = DouglasPeucker(XY.GetRange(imax, XY.Count - imax), epsilon);
                res = new List<point>(l1.Count - 1 + l2.Count);
                res.AddRange(l1.GetRange(0, l1.Count - 1));
                res.AddRange(l2);
            }
            else
                res = new List<point>(2) { XY[0], XY[n] };

            return res;
        }
        /// <summary>
        /// Given a List XY of sets of doubles (double[]) defining points, reduce the number of points by removing those who hold less relevant information from the line itself. The reduced points are at its minimum distance to the line
        /// </summary>
        /// <param name="XY">The set of points to reduce from</param>
        /// <param name="epsilon">The maximum recommended distance from the points to the reduced points (i.e., a measure of the accuracy of the reduction)</param>
        /// <returns>The List of reduced points</returns>
        public static List<double[]> DouglasPeucker(List<double[]> XY, double epsilon)        // From planreg course 2006
        {
            double dmax = 0.0, dp;
            int i, imax = -1;
            int n = XY.Count - 1;

            for (i = 1; i < n; i++)
            {
                double pcx, pcy, u;
                GetClosestPoint(XY[0][0], XY[0][1], XY[n][0], XY[n][1], XY[i][0], XY[i][1], out pcx, out pcy, out u, out dp);
                if (dp > dmax)
                {
                    imax = i;
                    dmax = dp;
                }
            }
            List<double[]> res;
            if (dmax > epsilon)
            {
                List<double[]> l1 = DouglasPeucker(XY.GetRange(0, imax + 1), epsilon), l2 = DouglasPeucker(XY.GetRange(imax, XY.Count - imax), epsilon);
                res = new List<double[]>(l1.Count - 1 + l2.Count);
                res.AddRange(l1.GetRange(0, l1.Count - 1));
                res.AddRange(l2);
            }
            else
                res = new List<double[]>(2) { XY[0], XY[n] };

            return res;
        }

        /// <summary>
        /// Calculates twice the signed area of the triangle defined by the points p1, p2, p3 (the 2D cross product)
        /// </summary>
        /// <param name="p1">First point defining the triangle.</param>
        /// <param name="p2">Second point</param>
        /// <param name="p3">Third point</param>
        /// <returns>Twice the signed area of the triangle defined by the three points.</returns>
        public static double Cross3p(point p1, point p2, point p3)          // From Visebrygging
        {
            // Positive means p1, p2, p3 turn counter-clockwise, with X to the right and Y up. Zero
            // means the points are collinear.
            return (p2.x - p1.x) * (p3.y - p1.y) - (p2.y - p1.y) * (p3.x - p1.x);
        }
        /// <summary>
        /// Calculates twice the signed area of the triangle defined by the points (p1x, p1y), (p2x, p2y), (p3x, p3y)
        /// </summary>
        /// <param name="p1x">x value of first point defining the triangle.</param>
        /// <param name="p1y">y value of first point defining the triangle.</param>
        /// <param name="p2x">x value of second point defining the triangle.</param>
        /// <param name="p2y">y value of second point defining the triangle.</param>
        /// <param name="p3x">x value of third point defining the triangle.</param>
        /// <param name="p3y">y value of third point defining the triangle.</param>
        /// <returns>Twice the signed area of the triangle defined by the three points.</returns>
        public static double Cross3p(double p1x, double p1y, double p2x, double p2y, double p3x, double p3y)
        {
            return (p2x - p1x) * (p3y - p1y) - (p2y - p1y) * (p3x - p1x);
        }
        /// <summary>
        /// Given two points p1 and p2, find the interpolated height of point p, knowing that p lie somewhere on the vector defined by the vector p1-p2.
        /// </summary>
        /// <param name="p1">First point of the vector defining the line</param>
        /// <param name="p2">Second point of the vector defining the line</param>
        /// <param name="p">The point in between that is wanted the interpolated height for (p-x, p-y should not be outside p1-x/p1-y/p2-x/p2-y)</param>
        /// <param name="SetZXToo">Should ZX also be interpolated, indended for adding slopes through hillside polygons.</param>
        public static void InterpolatePointHeight(point p1, point p2, point p, bool SetZXToo)
        {
            double xX = p.x - p1.x, xV = p2.x - p1.x, yX = p.y - p1.y, yV = p2.y - p1.y;
            // When p1 and p2 coincide in XY there is nothing to interpolate along, so the lower Z
            // is used. For zX, the higher value is used.
            if (xV == 0.0 && yV == 0.0)
            {
                p.z = Math.Min(p1.z, p2.z);
                if (SetZXToo)
                    p.zX = Math.Max(p1.zX, p2.zX);
            }
            else
            {
                // The fraction is p's straight distance from p1 over the segment length. It is
                // never negative, so it is only right if p lies on the segment. For example, p
                // halfway gives 0.5.
                float x = (float)Math.Sqrt((xX * xX + yX * yX) / (xV * xV + yV * yV));
                p.z = p1.z + (p2.z - p1.z) * x;
                if (SetZXToo)
                    p.zX = p1.zX + (p2.zX - p1.zX) * x;
            }
        }
        /// <summary>
        /// Given two points p1 and p2, find the interpolated height of point p, knowing that p lie somewhere on the vector defined by the vector p1-p2.
        /// </summary>
        /// <param name="p1">First point of the vector defining the line</param>
        /// <param name="p2">Second point of the vector defining the line</param>
        /// <param name="p">The point in between that is wanted the interpolated height for (p-x, p-y should not be outside p1-x/p1-y/p2-x/p2-y)</param>
        /// <returns>Floating point number holding the interpolated Z value.</returns>
        public static float GetInterpolatedPointHeight(point p1, point p2, point p)
        {
            double xX = p.x - p1.x, xV = p2.x - p1.x, yX = p.y - p1.y, yV = p2.y - p1.y;
            if (xV == 0.0 && yV == 0.0)
            {
                return Math.Min(p1.z, p2.z);
            }
            else
            {
                float x = (float)Math.Sqrt((xX * xX + yX * yX) / (xV * xV + yV * yV));
                return p1.z + (p2.z - p1.z) * x;
            }
        }
        /// <summary>
        /// Given two points p1x-p1y and p2x-p2y and their elevation values, interpolate the elevation of point px-py given the fact that the point px-py lies on the line between the two points.
        /// </summary>
        /// <param name="p1x">One end of a line not holding an elevation value</param>
        /// <param name="p1y">One end of a line not holding an elevation value</param>
        /// <param name="p1z">One end of a line holding an elevation value</param>
        /// <param name="p2x">The other end of a line not holding an elevation value</param>
        /// <param name="p2y">The other end of a line not holding an elevation value</param>
        /// <param name="p2z">The other end of the line holding an elevation value</param>
        /// <param name="px">A point lying within the line but not holding an elevation value</param>
        /// <param name="py">A point lying within the line but not holding an elevation value</param>
        /// <returns>The interpolated elevation level of the point (px, py)</returns>
        public static float GetInterpolatedPointHeight(double p1x, double p1y, float p1z, double p2x, double p2y, float p2z, double px, double py)
        {
            double xX = px - p1x, xV = p2x - p1x, yX = py - p1y, yV = p2y - p1y;
            if (xV == 0.0 && yV == 0.0)
            {
                return Math.Min(p1z, p2z);
            }
            else
            {
                float x = (float)Math.Sqrt((xX * xX + yX * yX) / (xV * xV + yV * yV));
                return p1z + (p2z - p1z) * x;
            }
        }
        /// <summary>
        /// Interpolates the height of a point p given a list of triangles. Triangles are defined by a graph (triangle network).
        /// After locating the triangle, interpolating is delegated to the triangle function.
        /// </summary>
        /// <param name="p">Point to interpolate the elevation of</param>
        /// <param name="TriLst">List of triangles</param>
        /// <param name="TriIdx">Graph of triangles to be located.</param>
        public static void InterpolatePointHeight(point p, List<triangle> TriLst, skTopIdx TriIdx)
        {
            // The index only narrows the candidates. The first triangle that really contains p
            // sets the height. If none does, p is left unchanged.
            List<int> idx = TriIdx.Search(p);
            for (int i = 0; i < idx.Count; i++)
            {
                int j = idx[i];
                if (TriLst[j].ContainsPoint(p, true))
                {
                    TriLst[j].InterpolatePointHeight(p);
                    break;
                }
            }
        }
        /// <summary>
        /// Interpolates the height of a point p given a list of triangles. Triangles are defined by a graph (triangle network).
        /// After locating the triangle, interpolating is delegated to the triangle function. This method returns the value rather than inserting it into the point.
        /// </summary>
        /// <param name="p">Point to interpolate the elevation of</param>
        /// <param name="TriLst">List of triangles</param>
        /// <param name="TriIdx">Graph of triangles to be located.</param>
        /// <returns>The interpolated height, or -9999 if no triangle contains the point</returns>
        public static float GetInterpolatedPointHeight(point p, List<triangle> TriLst, skTopIdx TriIdx)
        {
            List<int> idx = TriIdx.Search(p);
            // -9999 marks "no triangle found", and callers must test for it.
            float zero = -9999.0f;
            for (int i = 0; i < idx.Count; i++)
            {
                int j = idx[i];
                if (TriLst[j].ContainsPoint(p, true))
                {
                    zero = TriLst[j].GetInterpolatedPointHeight(p);
                    break;
                }
            }
            return zero;
        }

        /// <summary>
        /// Given a sorted set of directions covering the interval [0..360>, find the two neighbouring directions around AngDir and return the relative position of AngDir between them.
        /// </summary>
        /// <param name="alldirecs">The sorted directions in degrees</param>
        /// <param name="AngDir">The direction to locate</param>
        /// <param name="i1">Index of the direction below AngDir</param>
        /// <param name="i2">Index of the direction above AngDir</param>
        /// <returns>The relative position (0..1) of AngDir between the directions at i1 and i2</returns>
        public static float InterpolatePolar(List<float> alldirecs, float AngDir, out int i1, out int i2)
        {
            int cnt = alldirecs.Count, ii2;
            i2 = -1;
            // The list must be sorted ascending. This finds the first direction strictly above
            // AngDir.
            for (ii2 = 0; ii2 < cnt; ii2++)         // Find the point that is directly above our anglue
            {
                if (alldirecs[ii2] > AngDir)
                {
                    i2 = ii2;
                    break;
                }
            }
            float angl1, angl2;
            // AngDir is at or above the largest direction, so it lies between the last one and the
            // first one plus 360. For example, with 0, 90, 180, 270 and AngDir 300, the fraction
            // is (300 - 270) / (360 - 270) = 0.333.
            if (i2 < 0)                         // Not found, wrap around to the first element
            {
                i1 = cnt - 1; i2 = 0;
                angl1 = alldirecs[i1];
                angl2 = 360f + alldirecs[i2];
            }
            else                                // Found, set lower element to current - 1 (or circular it is negative)
            {
                angl2 = alldirecs[i2];
                i1 = i2 - 1;
                if (i1 >= 0)
                    angl1 = alldirecs[i1];
                else
                {
                    // AngDir is below the first direction, so the last direction is moved down by
                    // 360 to lie below it.
                    i1 = i1 + cnt;
                    angl1 = alldirecs[i1] - 360f;
                }
            }
            // Two equal neighbouring directions make the divisor zero.
            return (AngDir - angl1) / (angl2 - angl1);
        }

        /// <summary>
        /// Get a margined distance, or at least a margin (Margin indicates how many meters one wishes)
        /// </summary>
        /// <param name="x1">The x value of the one end of a distance to measure</param>
        /// <param name="y1">The y value of the one end of a distance to measure</param>
        /// <param name="x2">The x value of the other end of a distance to measure</param>
        /// <param name="y2">The y value of the other end of a distance to measure</param>
        /// <param name="Margin">How many meter the division should be with at least. Setting this to zero will result in dividing by zero</param>
        /// <returns>Double margined value</returns>
        public static double GetDW(double x1, double y1, double x2, double y2, double Margin)            // Finding our way to get a margined minimum distance
        {
            // This returns 1 / max(distance, Margin). For example, a distance of 0.2 with margin
            // 0.5 gives 2.
            double dis = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            if (dis < Margin) dis = Margin;
            return 1.0 / dis;
        }
        /// <summary>
        /// Get a margined distance, or at least a margin (Margin indicates how many meters one wishes)
        /// </summary>
        /// <param name="p1">One end of a distance to measure</param>
        /// <param name="p2">The other end of a distance to measure</param>
        /// <param name="Margin">How many meter the division should be with at least. Setting this to zero will result in dividing by zero</param>
        /// <returns>Double margined value</returns>
        public static double GetDW(point p1, point p2, double Margin)            // Finding our way to get a margined minimum distance
        {
            double dis = Math.Sqrt((p2.x - p1.x) * (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y));
            if (dis < Margin) dis = Margin;
            return 1.0 / dis;
        }

        /// <summary>
        /// Calculates the area of polygon T_T1
        /// </summary>
        /// <param name="antpoly">Antall polygon</param>
        /// <param name="polyidx">Indeksliste</param>
        /// <param name="antpunkt">Totalt antall punkt</param>
        /// <param name="pX">X-verdiene til punktene</param>
        /// <param name="pY">Y-verdiene til punktene</param>
        /// <param name="polynum">Valgt polygon</param>
        /// <returns>Areal av valgt polygon</returns>
        public static double PolyArea(int antpoly, int[] polyidx, int antpunkt, double[] pX, double[] pY, int polynum)          // Calculates the area of polygon T_T1
        {
            int i, s, e;
            double res;
            // polyidx holds 1-based start positions. Polygon k runs up to one before the next
            // polygon's start, and the last one runs to antpunkt.
            s = polyidx[polynum - 1] - 1;
            if (polynum == antpoly) e = antpunkt - 1; else e = polyidx[polynum] - 2;
            res = 0;
            for (i = s; i <= e - 1; i++)
            {
                // The shoelace sum over consecutive vertex pairs. The last vertex must repeat the
                // first for the closing edge to count.
                res = res + pX[i] * pY[i + 1] - pX[i + 1] * pY[i];
            }
            return Math.Abs(res) / 2;
        }
        /// <summary>
        /// Calculates the area of polygon stored in a two dimensional array of doubles
        /// </summary>
        /// <param name="verts">The two dimensional vertex array where X comes from values at [i, 0] and Y comes from [i, 1]</param>
        /// <param name="frst">The first element in the vertex array (the first vertex to calculate the area of)</param>
        /// <param name="last">The last element in the vertex array (the last vertex to calculate the area of)</param>
        /// <returns>The area of the polygon</returns>
        public static double PolyArea(double[,] verts, int frst, int last)
        {
            double res = 0.0;
            for (int c = frst; c < last; c++ )
            {
                res = res + verts[c, 0] * verts[c + 1, 1] - verts[c + 1, 0] * verts[c, 1];
            }
            // The sign is kept. With X right and Y up, a positive result means the vertices run
            // counter-clockwise. The ring must be closed by a repeated vertex.
            return res / 2.0;
        }

        /// <summary>
        /// Determines if a polygon is described in counter clockwise direction by a list of double arrays describing its vertices. Determines the lowest vertex (the leftmost one if several share the lowest y),
        /// so no area calculation is needed. Let E be that vertex, D the vertex coming before E and F the vertex coming after E.
        /// Then (Ex - Dx, Ey - Dy) X (Fx - Dx, Fy - Dy) > 0, where X is the vector (or cross) product, means that D - E - F is counter clockwise.
        /// </summary>
        /// <param name="verts">The vertex array to examine</param>
        /// <param name="frst">The first element in the verarray that defines the polygon</param>
        /// <param name="last">The last element in the vertexarray that defines the polygon</param>
        /// <returns>True if the polygon is counter clockwise.</returns>
        public static bool PolyIsCounterClockwise(List<double[]> verts, int frst, int last)             // From en.literateprograms.org
        {
            int numpnts = last - frst + 1;
            // A repeated closing vertex is left out of the count, so the index arithmetic wraps to
            // the true neighbour.
            if (verts[frst][0] == verts[last][0] && verts[frst][1] == verts[last][1])                   //First and last are the same means we have to add one less
                numpnts--;

            int e = PolyFindLowerCornerVertex(verts, frst, last);
            // d and f are E's neighbours, wrapping within frst..frst + numpnts - 1. Adding numpnts
            // before the modulo keeps the value from going negative.
            int d = frst + ((e - frst - 1 + numpnts) % numpnts);
            int f = frst + ((e - frst + 1 + numpnts) % numpnts);

            double Dx = verts[d][0], Dy = verts[d][1];
            double Ex = verts[e][0], Ey = verts[e][1];
            double Fx = verts[f][0], Fy = verts[f][1];

            // The lowest-leftmost vertex is always convex. The turn there therefore gives the
            // orientation of the whole ring, and no area is needed.
            return ((Ex - Dx) * (Fy - Dy) - (Fx - Dx) * (Ey - Dy)) > 0;
        }

        // Hjelpefunksjon som finner nederste hjørne til en polygon
        /// <summary>
        /// A helper function. Determines the lowest vertex among the vertex array (the leftmost one if several share the lowest y).
        /// </summary>
        /// <param name="vertices">The vertex array.</param>
        /// <param name="frst">The first element in the vertexarray that defines the polygon</param>
        /// <param name="last">The last element in the vertexarray that defines the polygon</param>
        /// <returns>Returns the index of the lowest vertex, or -1 if none was found</returns>
        public static int PolyFindLowerCornerVertex(List<double[]> vertices, int frst, int last)           // From en.literateprograms.org
        {
            int index = -1;
            double yb = double.MaxValue;                                                    // Lowest value for y
            double xb = double.MaxValue;                                                    // Lowest value for x at the lowest y
            for (int c = frst; c <= last; c++)
            {
                double ay = vertices[c][1];
                if (ay > yb) continue;
                // This takes a lower y, or the same y with a smaller x. Ties on y therefore keep
                // the leftmost vertex.
                if (ay != yb || !(vertices[c][0] >= xb))        // A lower y, or the same y with a lower x
                {
                    index = c; yb = ay; xb = vertices[c][0];
                }
            }
            return index;
        }

        /// <summary>
        /// Counts the number of grid points needed to cover the interval from x1 to x2 with the given grid spacing.
        /// </summary>
        /// <param name="x1">Start of the interval</param>
        /// <param name="x2">End of the interval</param>
        /// <param name="grid">Grid spacing</param>
        /// <returns>Number of grid points, 0 if x2 is not above x1</returns>
        public static int GetNumGridPoints(double x1, double x2, double grid)
        {
            int tall = 0;
            if (x2 <= x1) return tall;                                  // Trivial
            // The point count is the whole steps plus one. A leftover above 0.1 adds one more
            // point, so the grid reaches x2. For example, 0 to 10 with step 3 gives 3 + 1 + 1 = 5.
            tall = (int)Math.Floor((x2 - x1) / grid);
            if (x2 - x1 - tall * grid > 0.1)                            // there is a rest
                tall++;
            tall++;
            return tall;
        }

        /// <summary>
        /// Normalize a 2d vector
        /// </summary>
        /// <param name="X">The x part of the 2d vector</param>
        /// <param name="Y">The y part of the 2d vector</param>
        public static void NormalizeVector(ref double X, ref double Y)                           // From planreg course
        {
            double l = Math.Sqrt(X * X + Y * Y);
            // A zero vector is left unchanged instead of becoming NaN.
            if (l == 0.0) return;       // Trivial or error
            X = X / l;
            Y = Y / l;
        }
        /// <summary>
        /// Normalize a 3d vector
        /// </summary>
        /// <param name="X">The x part of the 3d vector</param>
        /// <param name="Y">The y part of the 3d vector</param>
        /// <param name="Z">The z part of the 3d vector</param>
        public static void NormalizeVector3D(ref double X, ref double Y, ref double Z)
        {
            double l = Math.Sqrt(X * X + Y * Y + Z * Z);
            if (l == 0.0) return;               // Trivial or error
            X = X / l;
            Y = Y / l;
            Z = Z / l;
        }

        /// <summary>
        /// Just a shortland. This DSqr result is the same as the square of the distance between the two points reduced to the calculation of a 2d plane (x - y)
        /// </summary>
        /// <param name="x1">X of one point to measure distance between</param>
        /// <param name="y1">Y of one point to measure distance between</param>
        /// <param name="x2">X of the other point to measure distance between</param>
        /// <param name="y2">Y of the othe rpoint to measure distance between</param>
        /// <returns>Double Distance Square</returns>
        public static double DSqr(double x1, double y1, double x2, double y2)                   // Distance sq
        {
            return (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1);
        }

        /// <summary>
        /// Gets the distance square between two points. This distance square is the same as the square of the distance between the two points (expanded to 3 dimensions x, y, z)
        /// </summary>
        /// <param name="x1">X of one point to measure distance between</param>
        /// <param name="y1">Y of one point to measure distance between</param>
        /// <param name="z1">Z of one point to measure distance between</param>
        /// <param name="x2">X of the other point to measure distance between</param>
        /// <param name="y2">Y of the othe rpoint to measure distance between</param>
        /// <param name="z2">Z of the othe rpoint to measure distance between</param>
        /// <returns>Double Distance Square</returns>
        public static double DSqr(double x1, double y1, double z1, double x2, double y2, double z2)                   // Distance sq
        {
            return (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1) + (z2 - z1) * (z2 - z1);
        }
        /// <summary>
        /// Convert the vectors into an angle in degrees relative to North going clockwise from north (N = 0, E = 90, S = 180, W = 270).
        /// x > 0, i.e., dx is east. y > 0 is north. Point (0,1) has direction 0 degrees clockwise from north, and (0,-1) has direction 180 degrees.
        /// Formula from coordinate transformations problem: a = 1/2 pi - atan2(y,x)
        /// </summary>
        /// <param name="dx">x value - East</param>
        /// <param name="dy">Y value - north</param>
        /// <returns>Angle between two vectors (dx and dy)</returns>
        public static double DxDy2DegRelNorth(double dx, double dy)         // Calculates directional vector to an angle since 0 degrees north
        {
            // x > 0, i.e., dx is east. y > 0 is north. Point (0,1) has direction 0 degrees clockwise from north, and (0,-1) has direction 180 degrees.
            // Formula from koordinat. transformation problem: a = 1/2 pi - atan2(y,x)
            double deg = 90.0 - Math.Atan2(dy, dx) * rad2deg;
            // A bearing from Atan2 can be as low as -90 here, and one wrap of 360 brings it into
            // range.
            if( deg < 0.0) deg += 360.0;
            // 360 is reported as 0, so results lie in [0, 360).
            if( deg >= 360.0) deg = 0.0;
            return deg;
        }
        /// <summary>
        /// Converts a degree since north of a 2 dimensional coordinate system into a 2d vector by breaking up into its x and y parts. Returns a double array since there will be two return values
        /// </summary>
        /// <param name="deg">Degree of a angle since north into two dimensional x and y values that is within the module 360</param>
        /// <returns>Two element double array containing the x and y values of a two dimensional vector.</returns>
        public static double[] DegRelNorth2DxDy(double deg)         // Calculates angle since north to a directional vector (reverse function)
        {
            // x > 0, i.e., dx is east. y > 0 is north. Point (0,1) has direction 0 degrees clockwise from north, and (0,-1) has direction 180 degrees.
            // Formula from koordinat. transformation problem: a = 1/2 pi - atan2(y,x)
            double ang = 90.0 - deg;
            if( ang < 0.0) ang += 360.0;
            if( ang >= 360.0) ang = 0.0;
            ang *= deg2rad;
            // The vector has unit length: 0 degrees gives (0, 1) and 90 degrees gives (1, 0).
            return new double[]{ Math.Cos(ang), Math.Sin(ang) };
        }
        /// <summary>
        /// Given the angle Ang, return a Norwegian directional abbreviation such as n, no, o. Ang is expected to be a value between 0.0 and 360.0.
        /// </summary>
        /// <param name="ang">The angle relative to north to extract the direction from</param>
        /// <param name="OnlyMain">Does the returned value need to be only one of four alternatives
        /// or is it allowed to be one of 8 alternatives (one of four or one with two characters such as no, nw (kan bli n, no, o, sø, s, sv, v or nv)</param>
        /// <returns>enum Directions value</returns>
        public static enHimmelretning DegNorth2Direction(double ang, bool OnlyMain)
        {
            if( OnlyMain )
            {
                // Math.Round rounds halves to even, so 45 degrees gives 0.5, which becomes 0 (N).
                // Case 4 folds 315 and up back to N. Angles outside 0..360 give Ukjent.
                switch( (int)Math.Round(ang / 90.0) )
                {
                    case 0: return enHimmelretning.N;
                    case 1: return enHimmelretning.E;
                    case 2: return enHimmelretning.S;
                    case 3: return enHimmelretning.W;
                    case 4: return enHimmelretning.N;
                    default: return enHimmelretning.Ukjent;
                }
            }
            // With 45-degree sectors, 350 / 45 = 7.78 rounds to 8, which is N again. Exact halves
            // round to even, so 22.5 gives N and 67.5 gives E.
            switch( (int)Math.Round(ang / 45.0) )
            {
                case 0: return enHimmelretning.N;
                case 1: return enHimmelretning.NE;
                case 2: return enHimmelretning.E;
                case 3: return enHimmelretning.SE;
                case 4: return enHimmelretning.S;
                case 5: return enHimmelretning.SW;
                case 6: return enHimmelretning.W;
                case 7: return enHimmelretning.NW;
                case 8: return enHimmelretning.N;
                default: return enHimmelretning.Ukjent;
            }
        }
        /// <summary>
        /// Convert an enHimmelretning to a readable Norwegian string
        /// </summary>
        /// <param name="dir">The enum value to convert to the string</param>
        /// <param name="Short">true for an abbreviated string (such as 'NØ' instead of 'Nordøst')</param>
        /// <param name="Nor">true for a Norwegian string, false for an English string</param>
        /// <returns>Norwegian string for the 8+1 directions, such as 'Sør' or 'S'</returns>
        public static string enRetning2Str(enHimmelretning dir, bool Short, bool Nor)
        {
            if( Nor )
            {
                switch( dir)
                {
                    case enHimmelretning.S:  if( !Short ) return "Sør"; else return "S";
                    case enHimmelretning.SW:  if( !Short ) return "Sørvest"; else return "SV";
                    case enHimmelretning.W:  if( !Short ) return "Vest"; else return "V";
                    case enHimmelretning.NW:  if( !Short ) return "Nordvest"; else return "NV";
                    case enHimmelretning.N:  if( !Short ) return "Nord"; else return "N";
                    case enHimmelretning.NE:  if( !Short ) return "Nordøst";  else return "NØ";
                    case enHimmelretning.E:  if( !Short ) return "Øst";  else return "Ø";
                    case enHimmelretning.SE:  if( !Short ) return "Sørøst"; else return "SØ";
                    default: return "?";
                }
            }
            else
            {
                switch( dir)
                {
                    case enHimmelretning.S:  if( !Short ) return "South"; else return "S";
                    case enHimmelretning.SW:  if( !Short ) return "South west"; else return "SW";
                    case enHimmelretning.W:  if( !Short ) return "West"; else return "W";
                    case enHimmelretning.NW:  if( !Short ) return "North west"; else return "NW";
                    case enHimmelretning.N:  if( !Short ) return "North"; else return "N";
                    case enHimmelretning.NE:  if( !Short ) return "North east";  else return "NE";
                    case enHimmelretning.E:  if( !Short ) return "East";  else return "E";
                    case enHimmelretning.SE:  if( !Short ) return "South east"; else return "SE";
                    default: return "?";
                }
            }
        }
        /// <summary>
        /// This function is based upon a number of different coordinate systems with different
        /// earth elliptical settings. Based upon the id number (of the coordinate system) it will return the radius and the eccentrisity squared
        /// </summary>
        /// <param name="id">The identification number of the coordinate system that is wanted to find inside the switch statement in this method</param>
        /// <param name="name">The name of the eccentrisity settings or the elliptical settings such as "Australian National"</param>
        /// <param name="radius">Radius of the circular measure</param>
        /// <param name="ecc2">Eccentrisity squared</param>
        private static void Ellipsoid(int id, out string name, out double radius, out double ecc2)
        {
            switch( id)
            {
                // radius is the semi-major axis in metres and ecc2 is the first eccentricity
                // squared.
                case 1: name = "Airy"; radius = 6377563; ecc2 = 0.00667054; break;
                case 2: name = "Australian National"; radius = 6378160; ecc2 = 0.006694542; break;
                case 3: name = "Bessel 1841"; radius = 6377397; ecc2 = 0.006674372; break;
                case 4: name = "Bessel 1841 (Nambia) "; radius = 6377484; ecc2 = 0.006674372; break;
                case 5: name = "Clarke 1866"; radius = 6378206; ecc2 = 0.006768658; break;
                case 6: name = "Clarke 1880"; radius = 6378249; ecc2 = 0.006803511; break;
                case 7: name = "Everest"; radius = 6377276; ecc2 = 0.006637847; break;
                case 8: name = "Fischer 1960 (Mercury) "; radius = 6378166; ecc2 = 0.006693422; break;
                case 9: name = "Fischer 1968"; radius = 6378150; ecc2 = 0.006693422; break;
                case 10: name = "GRS 1967"; radius = 6378160; ecc2 = 0.006694605; break;
                case 11: name = "GRS 1980"; radius = 6378137; ecc2 = 0.00669438; break;
                case 12: name = "Helmert 1906"; radius = 6378200; ecc2 = 0.006693422; break;
                case 13: name = "Hough"; radius = 6378270; ecc2 = 0.00672267; break;
                case 14: name = "International"; radius = 6378388; ecc2 = 0.00672267; break;
                case 15: name = "Krassovsky"; radius = 6378245; ecc2 = 0.006693422; break;
                case 16: name = "Modified Airy"; radius = 6377340; ecc2 = 0.00667054; break;
                case 17: name = "Modified Everest"; radius = 6377304; ecc2 = 0.006637847; break;
                case 18: name = "Modified Fischer 1960"; radius = 6378155; ecc2 = 0.006693422; break;
                case 19: name = "South American 1969"; radius = 6378160; ecc2 = 0.006694542; break;
                case 20: name = "WGS 60"; radius = 6378165; ecc2 = 0.006693422; break;
                case 21: name = "WGS 66"; radius = 6378145; ecc2 = 0.006694542; break;
                case 22: name = "WGS-72"; radius = 6378135; ecc2 = 0.006694318; break;
                case 23: name = "WGS-84"; radius = 6378137; ecc2 = 0.00669438; break;
                default: name = ""; radius = 0.0; ecc2 = 0.0; break;
            }
        }

        /// <summary>
        /// Converts a spatial reference id to whatever Statkart uses. Unknown SRIDs give 0 for both values
        /// </summary>
        /// <param name="srid">SRID to convert from</param>
        /// <param name="csys">Return value. Useful on its own, or to pass to statkart libraries</param>
        /// <param name="caxis">Return value. Useful on its own, or to pass to statkart libraries</param>
        public static void SridToStatkart(int srid, out int csys, out int caxis)
        {
            if ((srid >= 27391) && (srid <= 27398))
            {
                // Srids 27391 to 27398 map to system 4 with axes 1 to 8. For example, 27393 gives
                // axis 3.
                csys = 4; caxis = srid - 27390;
            }
            else if ((srid >= 25831) && (srid <= 25836))
            {
                // Srids 25831 to 25836 map to system 7 with axis numbers 31 to 36. For example,
                // 25832 gives axis 32. StatkartToSrid adds 25800 back.
                csys = 7; caxis = srid - 25830 + 30;
            }
            else if (srid == 4326) // WGS-84
            {
                csys = 6; caxis = 0;
            }
            else
            {
                csys = 0; caxis = 0; // Sjåenn enno
            }
        }
        /// <summary>
        /// Converts Statkart CSys and CAxis into SRID, unknown systems give 0
        /// </summary>
        /// <param name="csys">Statkart (Transno!!!) coordinate system</param>
        /// <param name="caxis">Statkart (Transno!!!) axis system</param>
        /// <param name="srid">The converted value</param>
        public static void StatkartToSrid(int csys, int caxis, out int srid)
        {
            if (csys == 4)
            {
                // This is the reverse of the 27390 offset above.
                srid = 27390 + caxis;
            }
            else if (csys == 7)
            {
                srid = 25800 + caxis;
            }
            else if (csys == 6) // WGS-84
            {
                srid = 4326;
            }
            else
                srid = 0; // Se'n enno
        }

        /// <summary>
        /// Converts latitude/longitude to UTM coordinates using the given reference ellipsoid and a scale factor of 0.9996.
        /// </summary>
        /// <param name="ReferenceEllipsoid">Reference to an ellipsoid, 23 for WGS84</param>
        /// <param name="Lat">Latitude (in degrees). North is positive, south is negative on Earth</param>
        /// <param name="Long">Longitide (in degrees). East is positive, west is negative on Earth.</param>
        /// <param name="UTMNorthing">North coordinates in a UTM axis system</param>
        /// <param name="UTMEasting">East coordinates in a UTM axis system</param>
        /// <param name="ZoneNumber">The UTM zone to use. If 0, the zone is calculated from the position and returned</param>
        public static void LLtoUTM(int ReferenceEllipsoid, double Lat, double Long, out double UTMNorthing, out double UTMEasting, ref int ZoneNumber)
        {
            string name;
            double radius, ecc2;
            // An ellipsoid id outside 1..23 gives radius 0 and eccentricity 0. The formulas then
            // give meaningless coordinates without any error being raised.
            Ellipsoid(ReferenceEllipsoid, out name, out radius, out ecc2);
            const double UTMScaleFactor = 0.9996;
            double ecc1sq, N, T, C, A, M;
            // This wraps longitudes above 180 back into range. For example, 190 gives 370 - 360 -
            // 180 = -170. Values between -180 and 180 pass through unchanged.
            double tempLong = ((Long + 180.0) - (int)((Long + 180.0) / 360.0) * 360 - 180.0);
            double LatRad = Lat * deg2rad;
            double LongRad = tempLong * deg2rad;
            if (ZoneNumber == 0) // Calculate the zone from the position
            {
                // Zones are 6 degrees wide starting at -180. For example, 10.5 E gives (190.5 / 6)
                // + 1 = 32.
                ZoneNumber = (int)((tempLong + 180.0)/6.0) + 1;
                // Between 56 and 64 N, longitudes 3 to 12 E are forced into zone 32, overriding
                // the 6-degree rule.
                if( (Lat >= 56.0) && (Lat < 64.0) && (tempLong >= 3.0) && (tempLong < 12.0) )
                    ZoneNumber = 32; // Spesiell sone for Sør-Norge
                // Between 72 and 84 N the even zones 32, 34 and 36 are not used. The bands are
                // reassigned to 31, 33, 35 and 37.
                if( (Lat >= 72.0) && (Lat < 84.0) )
                {               // Spesielle soner for Svalbard
                    if( (tempLong >= 0) && (tempLong < 9) )         ZoneNumber = 31;
                    else if( (tempLong >= 9) && (tempLong < 21) )   ZoneNumber = 33;
                    else if( (tempLong >= 21) && (tempLong < 33) )  ZoneNumber = 35;
                    else if( (tempLong >= 33) && (tempLong < 42) )  ZoneNumber = 37;
                }
            }

            // This is the central meridian of the zone. For example, zone 32 gives 31 * 6 - 180 +
            // 3 = 9 degrees.
            double LongOrigin = (ZoneNumber - 1) * 6 - 180 + 3;
            ecc1sq = ecc2 / (1.0 - ecc2);
            N = radius / Math.Sqrt(1.0 - ecc2 * Math.Sin(LatRad) * Math.Sin(LatRad));
            T = Math.Tan(LatRad) * Math.Tan(LatRad);
            C = ecc1sq * Math.Cos(LatRad) * Math.Cos(LatRad);
            A = Math.Cos(LatRad) * (LongRad - LongOrigin * deg2rad);
            // M is the meridian arc length from the equator to the latitude, as a series in the
            // eccentricity squared.
            M = radius * ((1.0 - ecc2 / 4.0 - 3.0 * ecc2 * ecc2 / 64.0 - 5.0 * ecc2 * ecc2 * ecc2 / 256.0) * LatRad - (3.0 * ecc2 / 8.0 + 3.0 * ecc2 * ecc2 / 32.0 + 45.0 * ecc2 * ecc2 * ecc2 / 1024.0) * Math.Sin(2.0 * LatRad) + (15.0 * ecc2 * ecc2 / 256.0 + 45.0 * ecc2 * ecc2 * ecc2 / 1024.0) * Math.Sin(4.0 * LatRad) - (35.0 * ecc2 * ecc2 * ecc2 / 3072.0) * Math.Sin(6.0 * LatRad));
            // The 500000 m false easting keeps eastings positive across the zone.
            UTMEasting = (double)(UTMScaleFactor * N * (A + (1.0 - T + C) * A * A * A / 6.0 + (5.0 - 18.0 * T + T * T + 72.0 * C - 58.0 * ecc1sq) * A * A * A * A * A / 120.0) + 500000.0);
            UTMNorthing = (double)(UTMScaleFactor * (M + N * Math.Tan(LatRad) * (A * A / 2.0 + (5.0 - T + 9.0 * C + 4.0 * C * C) * A * A * A * A / 24.0 + (61.0 - 58.0 * T + T * T + 600.0 * C - 330.0 * ecc1sq) * A * A * A * A * A * A / 720.0)));
            if (Lat < 0.0)
            {
                // Southern latitudes get a 10000000 m false northing, so northings stay positive.
                UTMNorthing = UTMNorthing + 10000000.0;
            }
        }
        /// <summary>
        /// Converts UTM to Lattitude and Longitude using the given reference ellipsoid.
        /// </summary>
        /// <param name="ReferenceEllipsoid">The reference ellipsoid. WGS-84 ellipsoid enum is 23</param>
        /// <param name="UTMNorthing">The North coordinate of the north in UTM</param>
        /// <param name="UTMEasting">The East coordinate of the east in UTM</param>
        /// <param name="ZoneNumber">The UTM zone of the coordinates</param>
        /// <param name="IsNorthern">True for the northern hemisphere, false for the southern</param>
        /// <param name="Lat">The latitude in degrees. South is negative, north is positive</param>
        /// <param name="Long">The longitude in degrees. West is negative, east is positive</param>
        public static void UTMtoLL(int ReferenceEllipsoid, double UTMNorthing, double UTMEasting, int ZoneNumber, bool IsNorthern, out double Lat, out double Long)
        {
            const double UTMScaleFactor = 0.9996;
            double radius, ecc2;
            string name;
            Ellipsoid(ReferenceEllipsoid, out name, out radius, out ecc2);
            // e1 is the series parameter used to invert the meridian arc.
            double e1 = (1.0 - Math.Sqrt(1.0 - ecc2)) / (1.0 + Math.Sqrt(1.0 - ecc2));
            double x = UTMEasting - 500000.0;
            // This undoes the southern false northing added by LLtoUTM, so both hemispheres use
            // the same series.
            if (!IsNorthern) UTMNorthing = UTMNorthing - 10000000.0;
            double LongOrigin = (ZoneNumber - 1) * 6 - 180 + 3;
            double eccPrimeSquared = (ecc2) / (1 - ecc2);
            double M = UTMNorthing / UTMScaleFactor / (radius * (1.0 - ecc2 / 4.0 - 3.0 * ecc2 * ecc2 / 64.0 - 5.0 * ecc2 * ecc2 * ecc2 / 256.0));
            // mu is the footpoint latitude, the latitude whose meridian arc equals the given
            // northing.
            double mu = M + (3.0 * e1 / 2.0 - 27.0 * e1 * e1 * e1 / 32.0) * Math.Sin(2.0 * M) + (21.0 * e1 * e1 / 16.0 - 55.0 * e1 * e1 * e1 * e1 / 32.0) * Math.Sin(4.0 * M) + (151.0 * e1 * e1 * e1 / 96.0) * Math.Sin(6.0 * M);
            double N1 = radius / Math.Sqrt(1.0 - ecc2 * Math.Sin(mu) * Math.Sin(mu));
            double T1 = Math.Tan(mu) * Math.Tan(mu);
            double C1 = eccPrimeSquared * Math.Cos(mu) * Math.Cos(mu);
            double R1 = radius * (1.0 - ecc2) / Math.Pow(1.0 - ecc2 * Math.Sin(mu) * Math.Sin(mu), 1.5);
            // D is the scaled distance from the central meridian. The latitude and longitude
            // series below are powers of D.
            double D = x / (N1 * UTMScaleFactor);
            Lat = mu - N1 * Math.Tan(mu) / R1 * (D * D / 2.0 - (5.0 + 3.0 * T1 + 10.0 * C1 - 4.0 * C1 * C1 - 9.0 * eccPrimeSquared) * D * D * D * D / 24.0 + (61.0 + 90.0 * T1 + 298.0 * C1 + 45.0 * T1 * T1 - 252.0 * eccPrimeSquared - 3.0 * C1 * C1) * D * D * D * D * D * D / 720.0);
            Lat = Lat * rad2deg;
            Long = (D - (1.0 + 2.0 * T1 + C1) * D * D * D / 6.0 + (5.0 - 2.0 * C1 + 28.0 * T1 - 3.0 * C1 * C1 + 8.0 * eccPrimeSquared + 24.0 * T1 * T1) * D * D * D * D * D / 120.0) / Math.Cos(mu);
            // The result is in degrees relative to the central meridian of the given zone, so the
            // zone passed in must match the one the coordinates were made in.
            Long = LongOrigin + Long * rad2deg;
        }
        /// <summary>
        /// Convert one UTM zone axis system to another. Does not need to be the same zone axis, you could convert OGP-UTM to UTM-32 or whatever UTM is requested.
        /// </summary>
        /// <param name="ReferenceEllipsoid">The reference ellipsoid. WGS-84 ellipsoid enum is 23</param>
        /// <param name="InNorth">The input coordinate north value</param>
        /// <param name="InEast">The input coordinate east value</param>
        /// <param name="inZone">The UTM zone of the input coordinates</param>
        /// <param name="IsNorthern">True if North half of the coordinate system is selected</param>
        /// <param name="outZone">The UTM zone to convert into</param>
        /// <param name="OutNorth">The output coordinate north value</param>
        /// <param name="OutEast">The output coordinate east value</param>
        public static void UTMtoUTM(int ReferenceEllipsoid, double InNorth, double InEast, int inZone, bool IsNorthern, int outZone, out double OutNorth, out double OutEast)
        {
            double Lat, Long;
            // The round trip goes through latitude and longitude, so different zones or systems on
            // the same ellipsoid can be mixed. outZone is passed by reference, and 0 makes LLtoUTM
            // choose the zone.
            UTMtoLL(ReferenceEllipsoid, InNorth, InEast, inZone, IsNorthern, out Lat, out Long);
            LLtoUTM(ReferenceEllipsoid, Lat, Long, out OutNorth, out OutEast, ref outZone);
        }

        /// <summary>
        /// Lesing av ShapeType for en hel fil
        /// </summary>
        /// <param name="Filename">File path and name to read from</param>
        /// <param name="Module">Module to announce for error in case it happens</param>
        /// <param name="Q">List of errors</param>
        /// <returns>The shape type, or -1 on error</returns>
        public static int ReadShpType(string Filename, string Module, ConcurrentQueue<typError> Q)         // Reads shapefile header to find the shape type
        {
            int shtyp;
            FileStream fs;
            BinaryReader br;
            try
            {
                fs = File.OpenRead(Filename);
                br = new BinaryReader(fs);
            }
            catch (Exception e) { CU.SetError(Q, e, "Error opening shape file '" + Filename + "' for reading", Module); return -1; }

            try
            {
                // The shape type is a little-endian int at byte 32 of the .shp header.
                fs.Seek(32, SeekOrigin.Begin);
                shtyp = br.ReadInt32();
                br.Close();
                fs.Close();
            }
            catch (Exception e) { CU.SetError(Q, e, "Error reading Shape Type of '" + Filename + "'", Module); return -1; }
            return shtyp;
        }
        /// <summary>
        /// Gets the string name of a polygon with Z values or M values or nouthings (used to create correct shape files)
        /// </summary>
        /// <param name="shtyp">The shape type (int)</param>
        /// <param name="subtype">Any string extension</param>
        /// <returns>Name of geometry contents</returns>
        public static string ShpType2Str(int shtyp, out string subtype)
        {
            subtype = "";
            switch (shtyp)
            {
                case 0: return "Null";
                case 1: return "Point";
                case 3: return "Polyline";
                case 5: return "Polygon";
                case 8: return "MultiPoint";
                case 11: subtype = "Z"; return "Point";
                case 13: subtype = "Z"; return "Polyline";
                case 15: subtype = "Z"; return "Polygon";
                case 18: subtype = "Z"; return "MultiPoint";
                case 21: subtype = "M"; return "Point";
                case 23: subtype = "M"; return "Polyline";
                case 25: subtype = "M"; return "Polygon";
                case 28: subtype = "M"; return "MultiPoint";
                case 31: return "MultiPatch";
                default: return "UNKNOWN";
            }
        }
        /// <summary>
        /// Reads min max extent coordinates (1-2-3-4) from Shapefile header
        /// </summary>
        /// <param name="Filename">File path and name to read from</param>
        /// <param name="Module">Module to announce an error should one occur</param>
        /// <param name="ErrCnt">Error counter, incremented for each error</param>
        /// <param name="Q">Que to post error to in case there is one</param>
        /// <returns>Double Array (1-2-3-4) of the extent x min, y min, x max, y max</returns>
        public static double[] ReadShpBBox(string Filename, string Module, ref int ErrCnt, ConcurrentQueue<typError> Q)         // Reads shapefile header to find the bounding box
        {
            FileStream fs;
            BinaryReader br;
            double[] ab = new double[4];
            try
            {
                fs = File.OpenRead(Filename);
                br = new BinaryReader(fs);
            }
            catch (Exception e) { CU.SetError(Q, e, "Error opening shape file '" + Filename + "' for reading", Module); ErrCnt++; return ab; }

            try
            {
                // The bounding box starts at byte 36 as four little-endian doubles, xmin, ymin,
                // xmax, ymax. On error the array returned is all zeros.
                fs.Seek(36, SeekOrigin.Begin);
                ab[0] = br.ReadDouble();
                ab[1] = br.ReadDouble();
                ab[2] = br.ReadDouble();
                ab[3] = br.ReadDouble();
                br.Close();
                fs.Close();
            }
            catch (Exception e) { CU.SetError(Q, e, "Error reading Shape Type of '" + Filename + "'", Module); ErrCnt++; return ab; }
            return ab;
        }

        /// <summary>
        /// Quick function to get the filename of an associated file (such as .shx or .dbf) from a shape filename.
        /// </summary>
        /// <param name="Filename">Shape filename to determine the associated filename from</param>
        /// <param name="Ext">Extension of the associated file (without the dot)</param>
        /// <returns>Associated filename as string, or an empty string if Filename has no .shp extension</returns>
        public static string GetShapeExt(string Filename, string Ext)
        {
            // The last ".shp" is matched ignoring case, so "roads.SHP" with "dbf" becomes
            // "roads.dbf". A name without ".shp" gives "", and opening that fails in the caller.
            int i1 = Filename.LastIndexOf(".shp", StringComparison.CurrentCultureIgnoreCase);
            if (i1 < 0) return "";
            return Filename.Remove(i1) + "." + Ext;
        }
        /// <summary>
        /// Reads all Z values and point coordinates from a point shapefile.
        /// </summary>
        /// <param name="Filename">Filename to read from</param>
        /// <param name="NumRec">Number of records within the file as a return parameter</param>
        /// <param name="pnts">Array of two dimensional sets. I.e., first value indicates the record index and the second indicates whether it is x or y being picked out from the point record</param>
        /// <param name="HasZ">Does file have Z</param>
        /// <param name="HasM">Does file have M</param>
        /// <param name="hgtp">Array holding heights</param>
        /// <param name="Mp">Array holding m values</param>
        /// <param name="Params">Additional Hashtable parameters.</param>
        /// <param name="Module">Module to announce potential error for</param>
        /// <param name="ErrCnt">Error counter, incremented for each error</param>
        /// <param name="Q">Queue to post errors to</param>
        /// <returns>True if the file was read succesfully</returns>
        public static bool ReadShpPntZ(string Filename, ref int NumRec, ref double[][] pnts, bool HasZ, bool HasM, ref float[] hgtp, ref double[] Mp, ref Hashtable[] Params, string Module, ref int ErrCnt, ConcurrentQueue<typError> Q)     // Test routine for visibility
        {
            string ModuleName = "ReadShpPntZ";
            int i;
            int[] Index = null;
            // Here Z implies M. A file flagged with Z is read as Z followed by M, and without M
            // the Z flag is cleared.
            if (!HasM) HasZ = false;        // Z is a M plus
            if (HasZ) HasM = true;
            if (!ShapeIDXReader(Filename, ref NumRec, ref Index, Module, ref ErrCnt, Q)) return false;

            pnts = new double[NumRec][];
            hgtp = new float[NumRec];
            Mp = new double[NumRec];
            // With zero records the empty arrays are returned as success, and the .shp and .dbf
            // files are not opened.
            if (NumRec <= 0) return true;

            FileStream fs;
            BinaryReader br;
            try
            {
                fs = File.OpenRead(Filename);
                br = new BinaryReader(fs);
            }
            catch (Exception e) { CU.SetError(Q, e, "Error opening shape file '" + Filename + "' for reading", Module); ErrCnt++; return false; }

            try
            {
                for (i = 0; i < NumRec; i++)
                {
                    // Index[i] points at the record's shape type. A value of 0 there is a null
                    // shape, which leaves pnts[i] null and the height and M at 0.
                    fs.Seek(Index[i], SeekOrigin.Begin);
                    if (fs.Position >= fs.Length) { CU.SetError(Q, ModuleName, "Error: Shape file '" + Filename + "' contains too few records", Module); ErrCnt++; break; }
                    if (br.ReadInt32() != 0)
                    {
                        // A point record holds X then Y right after the shape type. When present,
                        // Z and then M follow directly.
                        pnts[i] = new[] { br.ReadDouble(), br.ReadDouble() };
                        if (HasZ)
                            hgtp[i] = (float)br.ReadDouble();
                        if (HasM)
                            Mp[i] = br.ReadDouble();
                    }
                }
                br.Close();
                fs.Close();
            }
            catch (Exception e) { CU.SetError(Q, e, "Error reading from shape file '" + Filename + "'", Module); ErrCnt++; return false; }
            // Geometry and attributes succeed or fail together: a failing .dbf makes the whole
            // read return false.
            return ShapeDBFReader(Filename, NumRec, ref Params, Module, ref ErrCnt, Q);
        }
        /// <summary>
        /// Reads all Z values and polyline or polygon coordinates from a shapefile.
        /// </summary>
        /// <param name="Filename">Filename to read from</param>
        /// <param name="NumRec">Number of records within the file as a return parameter</param>
        /// <param name="np">Array of number of parts of each record</param>
        /// <param name="nv">Number of vertices in the associated polygons/polylines</param>
        /// <param name="idx">Starting point index of each part (record by record)</param>
        /// <param name="pGon">The pGon(s) being read from file record by record (based on the first index, the actual shape)</param>
        /// <param name="HasZ">Whether the file contains Z elevation data</param>
        /// <param name="HasM">Whether the file contains M data</param>
        /// <param name="hgt">The heightvalues (Z values)</param>
        /// <param name="M">The M values</param>
        /// <param name="Params">Hashtable with dBASE DBF accompanying the shape file</param>
        /// <param name="Module">Module to announce potential error for</param>
        /// <param name="ErrCnt">Error counter, incremented for each error</param>
        /// <param name="Q">Queue to post errors to</param>
        /// <returns>True if the file was read succesfully</returns>
        public static bool ReadShpPlnZ(string Filename, ref int NumRec, ref int[] np, ref int[] nv, ref int[][] idx, ref double[][,] pGon, bool HasZ, bool HasM, ref float[][] hgt, ref double[][] M, ref Hashtable[] Params, string Module, ref int ErrCnt, ConcurrentQueue<typError> Q)     // Test routine for visibility
        {
            string ModuleName = "ReadShpPlnZ";
            int i, j;
            int[] Index = null;
            // The same rule as the point reader applies: Z is only read together with M, and
            // asking for Z forces M on.
            if (!HasM) HasZ = false;        // Z is a M plus
            if (HasZ) HasM = true;
            if (!ShapeIDXReader(Filename, ref NumRec, ref Index, Module, ref ErrCnt, Q)) return false;

            np = new int[NumRec];       // Number of parts of a poly
            nv = new int[NumRec];
            idx = new int[NumRec][];
            pGon = new double[NumRec][,];
            hgt = new float[NumRec][];
            M = new double[NumRec][];
            if (NumRec <= 0) return true;

            FileStream fs;
            BinaryReader br;
            try
            {
                fs = File.OpenRead(Filename);
                br = new BinaryReader(fs);
            }
            catch (Exception e) { CU.SetError(Q, e, "Error opening shape file '" + Filename + "' for reading", Module); ErrCnt++; return false; }

            try
            {
                for (i = 0; i < NumRec; i++)
                {
                    fs.Seek(Index[i], SeekOrigin.Begin);
                    if (br.ReadInt32() != 0)
                    {
                        // The +36 skips the 4-byte shape type and the 32-byte bounding box, so the
                        // next two ints are the part count and the point count.
                        fs.Seek(Index[i]+36, SeekOrigin.Begin);
                        if (fs.Position >= fs.Length) { CU.SetError(Q, ModuleName, "Error: Shape file '" + Filename + "' contains too few records", Module); ErrCnt++; break; }
                        np[i] = br.ReadInt32();
                        nv[i] = br.ReadInt32();
                        // Each part index takes 4 bytes and each XY point takes 16 bytes. Checking
                        // these against the remaining bytes stops a corrupt count from allocating
                        // huge arrays. The product is done in long so it cannot overflow int.
                        if (np[i] < 0 || nv[i] < 0 || (long)np[i] * 4L + (long)nv[i] * 16L > fs.Length - fs.Position)
                            throw new InvalidDataException("Record " + i + " has part or vertex counts that do not fit in the file");
                        // An empty record is reported but still read as zero-length arrays, so
                        // later records stay aligned.
                        if (nv[i] == 0)
                        {
                            CU.SetError(Q, ModuleName, "Error: Record " + i + " of shapefile '" + Filename + "' is empty", Module);
                            ErrCnt++;
                        }
                        // Part start indexes are zero-based positions into this record's point
                        // array. Part j runs up to the next part's start, or to nv for the last
                        // part.
                        idx[i] = new int[np[i]];
                        for (j = 0; j < np[i]; j++)
                        {
                            idx[i][j] = br.ReadInt32();
                        }
                        pGon[i] = new double[nv[i], 2];
                        for (j = 0; j < nv[i]; j++)
                        {
                            pGon[i][j, 0] = br.ReadDouble();
                            pGon[i][j, 1] = br.ReadDouble();
                        }
                        // The heights array is always allocated, so callers can index it even when
                        // the file has no Z. It then holds zeros.
                        hgt[i] = new float[nv[i]];
                        if (HasZ)
                        {
                            // The Z block starts with the Z range (min and max), which is read
                            // only to move past it.
                            double zmin = br.ReadDouble();
                            double zmax = br.ReadDouble();
                            for (j = 0; j < nv[i]; j++)
                            {
                                hgt[i][j] = (float)br.ReadDouble();
                            }
                        }
                        M[i] = new double[nv[i]];
                        if (HasM)
                        {
                            // M values are optional in a Z file. They are read only if bytes
                            // remain before the next record's 8-byte header, or before the end of
                            // the file for the last record. Otherwise M stays zero.
                            if (i < NumRec - 1)
                            {
                                if (fs.Position < Index[i + 1] - 8)
                                {
                                    double Mmin = br.ReadDouble();
                                    double Mmax = br.ReadDouble();
                                    for (j = 0; j < nv[i]; j++)
                                    {
                                        M[i][j] = br.ReadDouble();
                                    }
                                }
                            }
                            else
                            {
                                if (fs.Position < fs.Length)
                                {
                                    double Mmin = br.ReadDouble();
                                    double Mmax = br.ReadDouble();
                                    for (j = 0; j < nv[i]; j++)
                                    {
                                        M[i][j] = br.ReadDouble();
                                    }
                                }
                            }
                        }
                    }
                }
                br.Close();
                fs.Close();
            }
            catch (Exception e) { CU.SetError(Q, e, "Error reading from shape file '" + Filename + "'", Module); ErrCnt++; return false; }
            return ShapeDBFReader(Filename, NumRec, ref Params, Module, ref ErrCnt, Q);

        }

        /// <summary>
        /// This builds the 100-byte header shared by .shp and .shx files. FileSize is in bytes, and
        /// the header holds it as big-endian 16-bit words.
        /// </summary>
        public static byte[] GetShapeHeader(int FileSize, int ShapeType, double xmin, double xmax, double ymin, double ymax, double zmin, double zmax, double mmin, double mmax)
        {
            byte[] a = new byte[100];
            // The first field is a fixed file code written big-endian, as the format requires.
            BitConverter.GetBytes(9994.ToBigEndian()).CopyTo(a, 0);
            // The header stores the file length big-endian as 16-bit words, which is why the byte
            // size is halved. The version and the fields after it are little-endian.
            BitConverter.GetBytes((FileSize / 2).ToBigEndian()).CopyTo(a, 24);      // File size
            BitConverter.GetBytes(1000).CopyTo(a, 28);                              // Version
            // The shape type codes are the ones ShpType2Str names, for example 5 for a polygon and
            // 15 for PolygonZ.
            BitConverter.GetBytes(ShapeType).CopyTo(a, 32);                         // Shape type
            // The bounding box is written in the order xmin, ymin, xmax, ymax at offset 36, even
            // though the parameters come as xmin, xmax. ReadShpBBox reads the same order back.
            BitConverter.GetBytes(xmin).CopyTo(a, 036);                             // Bounding box
            BitConverter.GetBytes(ymin).CopyTo(a, 044);
            BitConverter.GetBytes(xmax).CopyTo(a, 052);
            BitConverter.GetBytes(ymax).CopyTo(a, 060);
            BitConverter.GetBytes(zmin).CopyTo(a, 068);
            BitConverter.GetBytes(zmax).CopyTo(a, 076);
            BitConverter.GetBytes(mmin).CopyTo(a, 084);
            BitConverter.GetBytes(mmax).CopyTo(a, 092);
            return a;
        }

        /// <summary>
        /// Read a .dbf file, usually accompanying a file in geographic context
        /// </summary>
        /// <param name="dbfFile">The dbf file path and filename</param>
        /// <param name="Q">The queue to add potential errors to</param>
        /// <param name="Module">The module the error may have happened in</param>
        /// <returns>DataTable with the contents of the file, or null on error</returns>
        public static DataTable ReadDBF(string dbfFile, ConcurrentQueue<typError> Q, string Module)
        {
            DataTable table = new DataTable();
            DataRow row;
            if (File.Exists(dbfFile) == false)
            {
                CU.SetError(Q, "ReadDBF", "File '" + dbfFile + "' does not exist!", Module);
                return null;
            }
            BinaryReader reader = null;
            CultureInfo currentCulture = null;
            try
            {
                //Store currentCulture, beacuse we might change it
                currentCulture = Thread.CurrentThread.CurrentCulture;

                //Setting culture to en-US
                CultureInfo culture = new CultureInfo("en-US");
                // Decimal values in the file are parsed and formatted with '.' as separator, so
                // the thread culture is forced to en-US while reading and restored in the finally
                // block. Without this, Double.Parse on a culture using ',' would misread "12.5" or
                // throw.
                Thread.CurrentThread.CurrentCulture = culture;

                reader = new BinaryReader(new FileStream(dbfFile, FileMode.Open, FileAccess.Read));
                DBFHeader dbfHeader = (DBFHeader)CU.Bytes2Struct(reader.ReadBytes(Marshal.SizeOf(typeof(DBFHeader))), typeof(DBFHeader));

                List<DBFFieldDescriptor> Descriptors = new List<DBFFieldDescriptor>();
                // Field descriptors are 32 bytes each and follow the 32-byte header until a byte
                // 13 terminator. PeekChar reads the next byte without moving, so the loop stops
                // exactly on the terminator.
                while (13 != reader.PeekChar())
                {
                    Descriptors.Add((DBFFieldDescriptor)CU.Bytes2Struct(reader.ReadBytes(Marshal.SizeOf(typeof(DBFFieldDescriptor))), typeof(DBFFieldDescriptor)));
                }

                // Position file stream just after header descriptors
                ((FileStream)reader.BaseStream).Seek(dbfHeader.headerLen, SeekOrigin.Begin);
                // Position reader at first record
                BinaryReader recordReader = new BinaryReader(new MemoryStream(reader.ReadBytes(dbfHeader.recordLen)));

                // Create table columns based on the DBFFieldDescriptors previously read
                string value;
                // Each 'N' column becomes double if the descriptor gives decimals or the first
                // record's text holds a '.', and int otherwise. A later record with decimals in a
                // column typed int from the first record makes int.Parse throw, and the whole read
                // then returns null.
                foreach (DBFFieldDescriptor field in Descriptors)
                {
                    // Only the first record is used to pick column types. Any value read here is
                    // not kept as a row, because the stream is rewound to the header length before
                    // the rows are read.
                    value = Encoding.ASCII.GetString(recordReader.ReadBytes(field.fieldLen));
                    DataColumn column;
                    switch (field.fieldType)
                    {
                        case 'N': // Number stored as ascii
                            if (field.count > 0 || value.IndexOf(".") > -1)
                                column = new DataColumn(field.fieldName, typeof(double));
                            else
                                column = new DataColumn(field.fieldName, typeof(int));
                            break;
                        case 'C':
                            column = new DataColumn(field.fieldName, typeof(string));
                            break;
                        case 'D':
                            column = new DataColumn(field.fieldName, typeof(DateTime));
                            break;
                        case 'L':
                            column = new DataColumn(field.fieldName, typeof(Boolean));
                            break;
                        case 'F':
                            column = new DataColumn(field.fieldName, typeof(double));
                            break;
                        case 'O':
                            column = new DataColumn(field.fieldName, typeof(double));
                            break;
                        case 'I':
                            column = new DataColumn(field.fieldName, typeof(int));
                            break;
                        default:
                            // Any other type code makes the file fail at this point.
                            throw new Exception("Unknown field type '" + field.fieldType + "'");
                    }
                    table.Columns.Add(column);
                }
                ((FileStream)reader.BaseStream).Seek(dbfHeader.headerLen, SeekOrigin.Begin);
                // Read the records based on the table structure
                int Frecnr, Fmn, Fda;
                // This loop assumes the first byte of each record is its deletion flag, and that
                // the field bytes follow in descriptor order with the widths given in the
                // descriptors.
                for (int i = 0; i < dbfHeader.numRecords; i++)
                {
                    recordReader = new BinaryReader(new MemoryStream(reader.ReadBytes(dbfHeader.recordLen)));
                    // A '*' flag marks a deleted record. It is skipped, so the table can end up
                    // with fewer rows than numRecords. ShapeDBFReader then rejects the file
                    // because the counts differ.
                    if (recordReader.ReadChar() == '*')
                    {
                        //record deleted
                        continue;
                    }
                    int columnNumber = 0;
                    row = table.NewRow();
                    foreach (DBFFieldDescriptor field in Descriptors)
                    {
                        switch (field.fieldType)
                        {
                            case 'N':
                                // Numeric fields are right-aligned ASCII padded with spaces or
                                // NULs. Trimming leaves the bare number, and a field holding only
                                // padding becomes DBNull.
                                value = Encoding.ASCII.GetString(recordReader.ReadBytes(field.fieldLen)).Replace("\0", string.Empty).Trim();
                                if (value.Length > 0)
                                {
                                    if (value.IndexOf(".") > -1)
                                        row[columnNumber] = Double.Parse(value);
                                    else
                                        if (value == new string('*', field.fieldLen))
                                        row[columnNumber] = DBNull.Value;
                                    else
                                        row[columnNumber] = int.Parse(value);
                                }
                                else
                                {
                                    row[columnNumber] = DBNull.Value;
                                }
                                break;
                            case 'C':
                                string val = Encoding.Default.GetString(recordReader.ReadBytes(field.fieldLen)).Replace("\0", string.Empty).Trim();
                                row[columnNumber] = val;
                                break;
                            case 'D':
                                // A date field is eight ASCII digits, YYYYMMDD. For example
                                // "20240131" gives year "2024", month "01" and day "31". An
                                // all-blank date gives DBNull.
                                string year = Encoding.ASCII.GetString(recordReader.ReadBytes(4));
                                string month = Encoding.ASCII.GetString(recordReader.ReadBytes(2));
                                string day = Encoding.ASCII.GetString(recordReader.ReadBytes(2));
                                row[columnNumber] = DBNull.Value;
                                if (year.Trim().Length == 0 && month.Trim().Length == 0 && day.Trim().Length == 0)
                                {
                                    row[columnNumber] = DBNull.Value;
                                }
                                else
                                {
                                    if (int.TryParse(year, out Frecnr) && int.TryParse(month, out Fmn) && int.TryParse(day, out Fda))
                                    {
                                        // Years of 1900 or earlier, including "0000" placeholders,
                                        // leave the cell as DBNull. Any non-numeric part throws,
                                        // and the whole table is then discarded.
                                        if (Frecnr > 1900)
                                            row[columnNumber] = new DateTime(Frecnr, Fmn, Fda);
                                    }
                                    else
                                    {
                                        throw new Exception("Date format error");
                                    }
                                }
                                break;
                            case 'L':
                                // Logical fields are one byte: T/Y/t/y mean true and F/N/f/n mean
                                // false. Anything else, including the '?' placeholder some writers
                                // use, throws and discards the table.
                                char ch = (char)recordReader.ReadByte();
                                switch (ch)
                                {
                                    case 'T':
                                    case 'Y':
                                    case 't':
                                    case 'y':
                                        row[columnNumber] = true;
                                        break;
                                    case 'F':
                                    case 'N':
                                    case 'f':
                                    case 'n':
                                        row[columnNumber] = false;
                                        break;
                                    default:
                                        throw new Exception("Unknown bool value");
                                }
                                break;
                            case 'F':
                                value = Encoding.ASCII.GetString(recordReader.ReadBytes(field.fieldLen)).Replace("\0", string.Empty).Trim();
                                if (value.Length > 0)
                                    row[columnNumber] = Double.Parse(value);
                                else
                                    row[columnNumber] = DBNull.Value;
                                break;
                            case 'I':
                                // 'I' and 'O' fields are raw little-endian binary, 4 and 8 bytes,
                                // not ASCII text.
                                row[columnNumber] = BitConverter.ToInt32(recordReader.ReadBytes(4), 0);
                                break;
                            case 'O':
                                row[columnNumber] = BitConverter.ToDouble(recordReader.ReadBytes(8), 0);
                                break;
                        }
                        columnNumber++;
                    }

                    recordReader.Close();
                    table.Rows.Add(row);
                }
            }
            catch (Exception e) { CU.SetError(Q, e, "Error reading from dBASE file '" + dbfFile + "'", Module); table = null; }
            finally
            {
                if (reader != null)
                    reader.Close();
                // Set CurrentCulure back to currentCulture
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
            return table;
        }
        /// <summary>
        /// Write a .dbf file, usually accompanying a file in geographic context
        /// </summary>
        /// <param name="dbfFile">The dbf file path and filename</param>
        /// <param name="Names">The field names</param>
        /// <param name="Types">The field types (first character is used: N, F, C, D, L, O or I)</param>
        /// <param name="Formats">The field formats, such as "10:2" for length and decimals</param>
        /// <param name="Values">The records, one list of values per record</param>
        /// <param name="Q">The queue to add potential errors to</param>
        /// <param name="Module">The module the error may have happened in</param>
        /// <returns>True if the file was written successfully</returns>
        public static bool WriteDBF(string dbfFile, List<string> Names, List<string> Types, List<string> Formats, List<ArrayList> Values, ConcurrentQueue<typError> Q, string Module)
        {
            string yy, mm, dd;
            string[] s;
            int i;
            ArrayList v;
            List<string> format = new List<string>();
            BinaryWriter w = null;
            //Store currentCulture, because we might change it
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            //Setting culture to en-US
            CultureInfo culture = new CultureInfo("en-US");
            // The culture is switched before the try so that the finally block always has a
            // culture to restore. Number formats such as "0.00" then always write '.' as the
            // decimal separator, whatever the caller's culture is.
            Thread.CurrentThread.CurrentCulture = culture;
            try
            {
                w = new BinaryWriter(File.Create(dbfFile));
                DBFHeader dbfHeader = new DBFHeader();
                // Header byte 0x03 is the plain dBASE III version. The date bytes store the year
                // minus 1900, so 2024 is written as 124.
                dbfHeader.version = 0x03;
                DateTime c = DateTime.Now;
                dbfHeader.updateYear = (byte)(c.Year - 1900);
                dbfHeader.updateMonth = (byte)(c.Month);
                dbfHeader.updateDay = (byte)(c.Day);
                dbfHeader.numRecords = Values.Count;
                // The header length is 32 bytes of header, plus 32 bytes per field descriptor,
                // plus one terminator byte. For example, 3 fields give 32 + 96 + 1 = 129.
                dbfHeader.headerLen = (short)(32 + Names.Count * 32 + 1);
                // Language byte 87 is the value the header comment ties to code page 1252.
                dbfHeader.language = (byte)87;

                List<DBFFieldDescriptor> Descriptors = new List<DBFFieldDescriptor>();
                // Record offsets start at 1 because byte 0 of every record is the deletion flag.
                // The final offset is therefore the full record length.
                short offset = 1;
                for (int f = 0; f < Names.Count; f++)
                {
                    DBFFieldDescriptor descriptor = new DBFFieldDescriptor();
                    descriptor.fieldName = Names[f];
                    // Names are NUL-padded to 11 bytes to fill the fixed ByValTStr slot. Names
                    // longer than 10 characters leave no room for the terminating NUL, because the
                    // marshaller keeps only SizeConst - 1 characters.
                    descriptor.fieldName = descriptor.fieldName.PadRight(11, '\0');
                    // Only the first character of the type string is used, so "Numeric" and "N"
                    // are the same.
                    descriptor.fieldType = Types[f][0];
                    descriptor.address = offset;

                    // A format such as "10:2" splits into the width "10" and the decimals "2". For
                    // 'C' fields only the width is read.
                    s = Formats[f].Split(new char[]{':'});
                    switch (descriptor.fieldType)
                    {
                        case 'N':
                            descriptor.fieldLen = Convert.ToByte(s[0]);
                            if (s.Length > 1)
                            {
                                descriptor.count = Convert.ToByte(s[1]);
                                // For width 10 with 2 decimals this builds "{0, 10:0.00}". The
                                // value is right-aligned in 10 characters, so 3.14159 becomes "
                                // 3.14". A value needing more than the width gives a longer string
                                // and shifts every later field in the record.
                                format.Add("{0, " + descriptor.fieldLen + ":0." + new string('0', descriptor.count) + "}");
                            }
                            else
                                format.Add("{0, " + descriptor.fieldLen + ":0}");
                            break;
                        case 'F':
                            // Float fields are always 20 characters wide, whatever width the
                            // format gives. Only the decimal count is taken from the format.
                            descriptor.fieldLen = 20;
                            if (s.Length > 1)
                            {
                                descriptor.count = Convert.ToByte(s[1]);
                                format.Add("{0, " + descriptor.fieldLen + ":0." + new string('0', descriptor.count) + "}");
                            }
                            else
                                format.Add("{0, " + descriptor.fieldLen + ":0}");
                            break;
                        case 'C':
                            descriptor.fieldLen = Convert.ToByte(s[0]);
                            // Non-numeric types are not written with String.Format. The "Dummy"
                            // entry only keeps the format list aligned with field indexes, so
                            // format[i] matches descriptor i.
                            format.Add("Dummy");
                            break;
                        case 'D':
                            descriptor.fieldLen = 8;
                            format.Add("Dummy");
                            break;
                        case 'L':
                            descriptor.fieldLen = 1;
                            format.Add("Dummy");
                            break;
                        case 'O':
                            descriptor.fieldLen = 8;
                            format.Add("Dummy");
                            break;
                        case 'I':
                            descriptor.fieldLen = 4;
                            format.Add("Dummy");
                            break;
                        default:
                            throw new Exception("Unknown field type '" + descriptor.fieldType + "'");
                    }
                    // Record length is the running sum of the field widths plus the deletion byte.
                    // For example, an N field of 10 and a C field of 20 give 1 + 10 + 20 = 31. It
                    // is stored in a short, so the total must stay below 32768.
                    offset = (short)(offset + descriptor.fieldLen);
                    descriptor.workArea = (byte)1;
                    descriptor.reserved3 = new byte[7];
                    Descriptors.Add(descriptor);
                }
                // recordLen is set only after all descriptors are built, because it depends on
                // every field width.
                dbfHeader.recordLen = offset;

                //Write header to file
                w.Write(CU.Struct2Bytes(dbfHeader));

                // Write Descriptors to file
                foreach (DBFFieldDescriptor descriptor in Descriptors)
                {
                    w.Write(CU.Struct2Bytes(descriptor));
                }
                // Byte 13 ends the descriptor array. ReadDBF relies on it to stop its descriptor
                // loop.
                w.Write((byte)13);  // Indicate end of descriptors by a CR

                // Write records
                for (int r = 0; r < Values.Count; r++)
                {
                    // A leading space marks the record as not deleted. BinaryWriter.Write(char)
                    // writes it as one byte under its default UTF-8 encoding.
                    w.Write(' '); // Space indicates start of data
                    i = 0;
                    v = Values[r];
                    foreach (DBFFieldDescriptor descriptor in Descriptors)
                    {
                        switch (descriptor.fieldType)
                        {
                            case 'F':
                            case 'N':
                                // Values must be numeric and fit the width. Each record's bytes
                                // must add up exactly to recordLen, or every later record is
                                // misaligned.
                                w.Write((string.Format(format[i], v[i]).ToCharArray()));
                                break;
                            case 'C':
                                // Text is space-padded to the field width. The bytes are then
                                // cut to exactly the field width. Encoding.Default
                                // turns it into bytes using the system ANSI code page.
                                string val = ((string)(v[i])).PadRight(descriptor.fieldLen);
                                byte[] strBytes = System.Text.Encoding.Default.GetBytes(val);
                                Array.Resize(ref strBytes, descriptor.fieldLen);
                                w.Write(strBytes);
                                break;
                            case 'D':
                                DateTime dt = (DateTime)(v[i]);
                                yy = dt.Year.ToString("0000");
                                mm = dt.Month.ToString("00");
                                dd = dt.Day.ToString("00");
                                // Dates are written as eight digits, YYYYMMDD, matching what
                                // ReadDBF parses.
                                w.Write((yy + mm + dd).ToCharArray());
                                break;
                            case 'L':
                                // Logical values are written as 'Y' or 'N'. ReadDBF accepts both.
                                w.Write(((bool)(v[i]))?'Y':'N');
                                break;
                            case 'O':
                                w.Write(BitConverter.GetBytes((double)(v[i])));
                                break;
                            case 'I':
                                w.Write(BitConverter.GetBytes((int)(v[i])));
                                break;
                        }
                        i++;
                    }
                }
                // Byte 26 is the end-of-file marker that follows the last record.
                w.Write((byte)26); //Write End of file
                w.Close();
                return true;
            }
            catch (Exception e) { CU.SetError(Q, e, "Error writing to dBASE file '" + dbfFile + "'", Module); if (w != null) w.Close(); return false; }
            finally { Thread.CurrentThread.CurrentCulture = currentCulture; }
        }
        /// <summary>
        /// Read the index (.shx) file of a Shapefile
        /// </summary>
        /// <param name="Filename">The shape file name (full path included); the .shx file next to it is read</param>
        /// <param name="NumRec">The number of records within the shape file (records are used instead of index because an index may point to wrong positions or hold non existent data</param>
        /// <param name="Index">Array of indicies, index-based 0, value based for use with random access files opened with System.IO.File.OpenRead (in Windows)</param>
        /// <param name="Module">The module that called the function so an internal error can be delegated to calling module</param>
        /// <param name="ErrCnt">Number of errors (same as Count of Q)</param>
        /// <param name="Q">The que that posts errors</param>
        /// <returns>True if the method succeeded, false if it didn't (!) and Q will hold at least one error object</returns>
        public static bool ShapeIDXReader(string Filename, ref int NumRec, ref int[] Index, string Module, ref int ErrCnt, ConcurrentQueue<typError> Q)      // Reads the shape index file
        {
            string ipath = "";
            int fz, i;
            FileStream fs;
            BinaryReader br;
            try
            {
                ipath = GetShapeExt(Filename, "shx");
                fs = File.OpenRead(ipath);
                br = new BinaryReader(fs);
            }
            catch (Exception e) { CU.SetError(Q, e, "Error opening index file '" + ipath + "' for reading", Module); ErrCnt++; return false; }

            try
            {
                fs.Seek(24, SeekOrigin.Begin);
                // The stored file length is a big-endian count of 16-bit words, so it is doubled
                // to get bytes. For example, 850 words is 1700 bytes.
                fz = ((br.ReadInt32().ToLittleEndian()) * 2);       // File size in bytes
                // The .shx file has a 100-byte header followed by one 8-byte entry (offset and
                // length) per record. For example, (1700 - 100) / 8 = 200 records.
                NumRec = (fz - 100) / 8;
                // The stated length is checked against the real file length, so a damaged header
                // cannot lead to reading past the end or allocating a huge array.
                if (NumRec > 0 && (long)NumRec > (fs.Length - 100L) / 8L)
                    throw new InvalidDataException("Index file is shorter than its header states");
                Index = new int[NumRec];
                if (NumRec <= 0) return true;
                fs.Seek(100, SeekOrigin.Begin);
                for (i = 0; i < NumRec; i++)
                {
                    // The offset is stored in 16-bit words and points at the .shp record header.
                    // Doubling it and adding the 8-byte record header leaves Index pointing at the
                    // shape type field of the record content. For example, word offset 50 gives
                    // byte 108.
                    Index[i] = ((br.ReadInt32().ToLittleEndian()) * 2) + 8;
                    // The content length that follows each offset is not used. Record sizes are
                    // worked out from the counts inside each record instead.
                    br.ReadInt32();
                }
                br.Close();
                fs.Close();
            }
            catch (Exception e) { CU.SetError(Q, e, "Error reading from index file '" + ipath + "'", Module); ErrCnt++; return false; }
            return true;
        }

        /// <summary>
        /// This pairs each shape record with the .dbf row of the same position, stored as
        /// upper-cased column name to value. Params is replaced even when the read fails.
        /// </summary>
        public static bool ShapeDBFReader(string Filename, int NumRec, ref Hashtable[] Params, string Module, ref int ErrCnt, ConcurrentQueue<typError> Q)
        {
            Params = new Hashtable[NumRec];
            int i;
            DataTable table = ReadDBF(GetShapeExt(Filename,"dbf"), Q, Module);
            if( table == null) {ErrCnt++; return false; }
            try
            {
                // Shape records and dBASE rows are paired only by position, so any mismatch in
                // count is treated as an error. Deleted dBASE records make this fail.
                if (table.Rows.Count != NumRec) throw new Exception("dBASE row count does not match");
                for ( i=0;i<NumRec;i++)
                {
                    Params[i] = new Hashtable();
                    DataRow row = table.Rows[i];
                    for (int c = 0; c < table.Columns.Count; c++)
                    {
                        // Column names are upper-cased so lookups are case-insensitive. Two
                        // columns differing only in case make Hashtable.Add throw, and the read
                        // then fails.
                        Params[i].Add(table.Columns[c].ColumnName.ToUpper(), row[c]);
                    }
                }
            }
            catch (Exception e) { CU.SetError(Q, e, "Error reading from dBASE file '" + Filename + "'", Module); ErrCnt++; return false; }
            return true;
        }

        /// <summary>
        /// Reads a multipoint shape file, keeping only the first point of each record
        /// </summary>
        /// <param name="Filename">Name and path to the file to read from</param>
        /// <param name="NumRec">Number of records contained within the file</param>
        /// <param name="nv">Number of points in each record</param>
        /// <param name="pnts">The first point of each record.</param>
        /// <param name="HasZ">Does file have Z</param>
        /// <param name="HasM">Does file have M</param>
        /// <param name="hgtp">Array holding the height of the first point of each record</param>
        /// <param name="Mp">Array holding the m value of the first point of each record</param>
        /// <param name="Params">Hashtable with dBASE DBF accompanying the shape file</param>
        /// <param name="Module">Module to announce potential error for</param>
        /// <param name="ErrCnt">Error counter, incremented for each error</param>
        /// <param name="Q">Queue to post errors to</param>
        /// <returns>True if the dBASE file was read succesfully</returns>
        public static bool ReadShpMltPntZ(string Filename, ref int NumRec, ref int[] nv, ref double[][] pnts, bool HasZ, bool HasM, ref float[] hgtp, ref double[] Mp, ref Hashtable[] Params, string Module, ref int ErrCnt, ConcurrentQueue<typError> Q)     // Test routine for visibility
        {
            string ModuleName = "ReadShpMltPntZ";
            int i;
            int[] Index = null;
            if (!HasM) HasZ = false;        // Z is a M plus
            if (HasZ) HasM = true;
            if (!ShapeIDXReader(Filename, ref NumRec, ref Index, Module, ref ErrCnt, Q)) return false;

            // Unlike the other readers, this one has no early return for zero records. The .shp
            // file is opened either way.
            nv = new int[NumRec];       // Number of points of a record
            pnts = new double[NumRec][];
            hgtp = new float[NumRec];
            Mp = new double[NumRec];

            FileStream fs;
            BinaryReader br;
            try
            {
                fs = File.OpenRead(Filename);
                br = new BinaryReader(fs);
            }
            catch (Exception e) { CU.SetError(Q, e, "Error opening shape file '" + Filename + "' for reading", Module); ErrCnt++; return false; }

            try
            {
                for (i = 0; i < NumRec; i++)
                {
                    fs.Seek(Index[i], SeekOrigin.Begin);
                    if (br.ReadInt32() != 0)
                    {
                        // The +36 skips the shape type and bounding box to reach the point count.
                        // Only the first point's X and Y are kept.
                        fs.Seek(Index[i] + 36, SeekOrigin.Begin);
                        if (fs.Position >= fs.Length) { CU.SetError(Q, ModuleName, "Error: Shape file '" + Filename + "' contains too few records", Module); ErrCnt++; break; }
                        nv[i] = br.ReadInt32();
                        pnts[i] = new double[2];
                        pnts[i][0] = br.ReadDouble();
                        pnts[i][1] = br.ReadDouble();
                        fs.Seek(16L * (nv[i] - 1), SeekOrigin.Current);
                        if (HasZ)
                        {
                            double zmin = br.ReadDouble();
                            double zmax = br.ReadDouble();
                            hgtp[i] = (float)br.ReadDouble();
                            fs.Seek(8L * (nv[i] - 1), SeekOrigin.Current);
                        }
                        if (HasM)
                        {
                            double Mmin = br.ReadDouble();
                            double Mmax = br.ReadDouble();
                            Mp[i] = br.ReadDouble();
                        }
                    }
                }
                br.Close();
                fs.Close();
            }
            catch (Exception e) { CU.SetError(Q, e, "Error reading from shape file '" + Filename + "'", Module); ErrCnt++; }
            return ShapeDBFReader(Filename, NumRec, ref Params, Module, ref ErrCnt, Q);
        }

        /// <summary>
        /// Write one or several polygons to file in Shapefile format.
        /// </summary>
        /// <param name="path">Output path</param>
        /// <param name="filename">Filename with no extension.</param>
        /// <param name="polys">Polygons to write, first list is for each poly, second list is parts of a poly (number of Z values and M value must correspond to number of vertices in total)</param>
        /// <param name="isPolygon">Is output a polygon, false = polyline</param>
        /// <param name="hasZ">Does implicitly has M value as well</param>
        /// <param name="hasM">Has M values</param>
        public static void WriteShapePolys(string path, string filename, List<List<List<point>>> polys, bool isPolygon, bool hasZ, bool hasM)
        {
            // No support for multipoint (partnumber) at the moment
            double m, n, zmin, zmax, mmin, mmax;
            // Z output always carries M as well, because the Z shape types put the M block after
            // the Z block.
            if (hasZ) hasM = true;
            int shp_typ;
            if (isPolygon)
            {
                if (hasZ) shp_typ = 15; // polygonZ
                else if (hasM) shp_typ = 25; // polygonM
                else shp_typ = 5; // polygon
            }
            else
            {
                if (hasZ) shp_typ = 13; // polylineZ
                else if (hasM) shp_typ = 23; // polylineM
                else shp_typ = 3; // polyline
            }
            // Only a backslash separator is added, so this path handling assumes Windows-style
            // paths.
            if (!path.EndsWith(@"\"))
                path = path + @"\";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            string pathnfile = path + filename;

            int recbytes = 0;
            using (FileStream fs = File.Open(pathnfile + ".shp", FileMode.Create))
            {
                using (FileStream fsi = File.Open(pathnfile + ".shx", FileMode.Create))
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    BinaryWriter bwi = new BinaryWriter(fsi);
                    // The 100-byte headers are reserved now and filled in at the end. The file
                    // length and overall box are only known after every record is written.
                    bw.Write(new byte[100]);    // Write some space to be filled in later
                    bwi.Write(new byte[100]);

                    int rec = 0;
                    typBBox gbox;
                    // The box starts inverted (Max as low, Min as high), so the first Extend call
                    // sets it to the first point.
                    typBBox abox = new typBBox(double.MaxValue, double.MinValue, double.MaxValue, double.MinValue);
                    foreach (List<List<point>> poly in polys)
                    {
                        rec++;
                        int parts = poly.Count;
                        int[] idx = new int[parts];
                        int vert = 0;
                        gbox = new typBBox(double.MaxValue, double.MinValue, double.MaxValue, double.MinValue);
                        zmin = double.MaxValue; zmax = double.MinValue;
                        mmin = double.MaxValue; mmax = double.MinValue;
                        int part = -1;
                        foreach (List<point> subpoly in poly)
                        {
                            part++;
                            // idx holds each part's start as a running vertex count. For example,
                            // parts of 5 and 4 points give starts 0 and 5.
                            idx[part] = vert;
                            for (int i = 0; i < subpoly.Count; i++)
                            {
                                m = subpoly[i].x; n = subpoly[i].y;
                                gbox.Extend(m, n);
                                if (hasZ)
                                {
                                    if (subpoly[i].z < zmin) zmin = subpoly[i].z;
                                    if (subpoly[i].z > zmax) zmax = subpoly[i].z;
                                }
                                if (hasM)
                                {
                                    if (subpoly[i].zX < mmin) mmin = subpoly[i].zX;
                                    if (subpoly[i].zX > mmax) mmax = subpoly[i].zX;
                                }
                                vert++;
                            }
                        }
                        abox.Extend(gbox);
                        switch (shp_typ)
                        {
                            case 13:
                            // The content size is 44 bytes of fixed fields, plus 4 per part and 16
                            // per point. Z adds 16 for the range plus 8 per point, and M adds
                            // another 16 plus 8 per point. For example, a 1-part, 4-point polygon
                            // is 44 + 4 + 64 = 112 bytes.
                            case 15: recbytes = 44 + 4 * parts + 16 * vert + 32 + 8 * vert + 8 * vert; break;
                            case 23:
                            case 25: recbytes = 44 + 4 * parts + 16 * vert + 16 + 8 * vert; break;
                            case 5:
                            case 3: recbytes = 44 + 4 * parts + 16 * vert; break;
                        }
                        // The index entry stores the record's byte offset and content size, both
                        // as big-endian 16-bit words. It is written before the record, so
                        // fs.Position is still the record start.
                        bwi.Write(((int)(fs.Position / 2L)).ToBigEndian());
                        bwi.Write((recbytes / 2).ToBigEndian());

                        // The record header is a 1-based record number and the content length in
                        // words, both big-endian. The content after it is little-endian.
                        bw.Write(rec.ToBigEndian()); bw.Write((recbytes / 2).ToBigEndian());
                        bw.Write(shp_typ);
                        // Each record's own bounding box is written here, while abox gathers the
                        // box for the whole file.
                        bw.Write(gbox.Xlow); bw.Write(gbox.Ylow);             // Bounding box
                        bw.Write(gbox.Xhigh); bw.Write(gbox.Yhigh);
                        bw.Write(parts);              // Number of parts
                        bw.Write(vert);               // Number of points
                        foreach (int i in idx) bw.Write(i); // index over where each portion starts in array
                        foreach (List<point> subpoly in poly)
                        {
                            for (int i = 0; i < subpoly.Count; i++)
                            {
                                bw.Write(subpoly[i].x);
                                bw.Write(subpoly[i].y);
                            }
                        }
                        if (hasZ)
                        {
                            bw.Write(zmin);
                            bw.Write(zmax);
                            foreach (List<point> subpoly in poly)
                            {
                                for (int i = 0; i < subpoly.Count; i++)
                                {
                                    // Heights are kept as float in point and widened to double,
                                    // since the format stores 8-byte values.
                                    bw.Write((double)subpoly[i].z);
                                }
                            }
                        }
                        if (hasM)
                        {
                            bw.Write(mmin);
                            bw.Write(mmax);
                            foreach (List<point> subpoly in poly)
                            {
                                for (int i = 0; i < subpoly.Count; i++)
                                {
                                    // M values come from the point's zX field.
                                    bw.Write((double)subpoly[i].zX);
                                }
                            }
                        }
                    }
                    // The headers are built last, from the final stream lengths. The Z and M
                    // ranges in the file header are written as zero.
                    byte[] b = GetShapeHeader(((int)fs.Position), shp_typ, abox.Xlow, abox.Xhigh, abox.Ylow, abox.Yhigh, 0, 0, 0, 0);
                    bw.Seek(0, SeekOrigin.Begin);
                    bw.Write(b);
                    b = GetShapeHeader(((int)fsi.Position), shp_typ, abox.Xlow, abox.Xhigh, abox.Ylow, abox.Yhigh, 0, 0, 0, 0);
                    bwi.Seek(0, SeekOrigin.Begin);
                    bwi.Write(b);
                    // Both writers are flushed before the using blocks dispose the streams, so
                    // buffered bytes reach the files.
                    bw.Flush();
                    fs.Flush();
                    bwi.Flush();
                    fsi.Flush();
                }
            }
        }
    }
}
