// Stand-in for ThinkGeo.MapSuite.Core (Proj4Projection, Vertex): the library is not served here.
// Only the members the imports (clsImport.GabMatrikkel, .HentDataFraMatrikkel,
// .KoordinaterOgNortim, .Bakgrunnsarbeid) call are here. The conversion is
// real: the proj4-style parameter strings are read into coordinate systems and the work is handed
// to ProjNET (NuGet ProjNET 2.0.0). The strings are this stand-in's own, written for the codes the
// program uses (clsCSys): ETRS89 / UTM zones 32, 33, 35 (EPSG 25832, 25833, 25835) and ETRS89
// lat/long (EPSG 4258). All share the ETRS89/GRS80 datum, so no datum shift takes place.
using System;
using System.Collections.Generic;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace ThinkGeo.MapSuite.Core
{
    /// <summary>Et punkt (X = øst/lengde, Y = nord/bredde).</summary>
    public struct Vertex
    {
        public Vertex(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    /// <summary>
    /// Projeksjon mellom et internt og et eksternt koordinatsystem, gitt som proj4-parametertekster.
    /// Open() bygger transformasjonen; konverteres det før Open() (som FraGAB_TXTCSV gjør), bygges
    /// den da. Close() slipper den.
    /// </summary>
    public class Proj4Projection : IDisposable
    {
        // proj4-parametre for kodene programmet bruker. EPSG og ESRI beskriver disse kodene likt.
        private static readonly Dictionary<int, string> parametre = new Dictionary<int, string>
        {
            { 25832, "+proj=utm +zone=32 +ellps=GRS80 +towgs84=0,0,0,0,0,0,0 +units=m +no_defs" },
            { 25833, "+proj=utm +zone=33 +ellps=GRS80 +towgs84=0,0,0,0,0,0,0 +units=m +no_defs" },
            { 25835, "+proj=utm +zone=35 +ellps=GRS80 +towgs84=0,0,0,0,0,0,0 +units=m +no_defs" },
            { 4258, "+proj=longlat +ellps=GRS80 +towgs84=0,0,0,0,0,0,0 +no_defs" },
        };

        private string intern, ekstern;
        private ICoordinateTransformation transformasjon;

        public Proj4Projection()
        {
        }

        public Proj4Projection(int internalSrid, int externalSrid)
        {
            InternalProjectionParametersString = GetEpsgParametersString(internalSrid);
            ExternalProjectionParametersString = GetEpsgParametersString(externalSrid);
        }

        public string InternalProjectionParametersString
        {
            get { return intern; }
            set { intern = value; transformasjon = null; }
        }

        public string ExternalProjectionParametersString
        {
            get { return ekstern; }
            set { ekstern = value; transformasjon = null; }
        }

        public static string GetEsriParametersString(int srid)
        {
            return HentParametre(srid);
        }

        public static string GetEpsgParametersString(int srid)
        {
            return HentParametre(srid);
        }

        public void Open()
        {
            var ctf = new CoordinateTransformationFactory();
            transformasjon = ctf.CreateFromCoordinateSystems(LagKoordinatsystem(intern), LagKoordinatsystem(ekstern));
        }

        public void Close()
        {
            transformasjon = null;
        }

        /// <summary>Konverterer (x, y) fra det interne til det eksterne systemet (grader for lat/long).</summary>
        public Vertex ConvertToExternalProjection(double x, double y)
        {
            if (transformasjon == null)
                Open();
            double[] p = transformasjon.MathTransform.Transform(new double[] { x, y });
            return new Vertex(p[0], p[1]);
        }

        public void Dispose()
        {
            Close();
        }

        private static string HentParametre(int srid)
        {
            string s;
            if (!parametre.TryGetValue(srid, out s))
                throw new ArgumentException("Koordinatsystem " + srid + " er ikke kjent", "srid");
            return s;
        }

        /// <summary>
        /// Leser en proj4-tekst (+proj=utm eller longlat, +zone, +south, +ellps=GRS80/WGS84, +towgs84,
        /// +units=m) og lager koordinatsystemet som WKT for ProjNET.
        /// </summary>
        private static CoordinateSystem LagKoordinatsystem(string proj4)
        {
            if (string.IsNullOrWhiteSpace(proj4))
                throw new InvalidOperationException("Projeksjonsparametre er ikke satt");
            var p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string del in proj4.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string d = del.TrimStart('+');
                int i = d.IndexOf('=');
                if (i < 0) p[d] = "";
                else p[d.Substring(0, i)] = d.Substring(i + 1);
            }

            string ellps = p.ContainsKey("ellps") ? p["ellps"].ToUpperInvariant() : "WGS84";
            string sfære;
            if (ellps == "GRS80") sfære = "SPHEROID[\"GRS 1980\",6378137,298.257222101]";
            else if (ellps == "WGS84") sfære = "SPHEROID[\"WGS 84\",6378137,298.257223563]";
            else throw new NotSupportedException("Ellipsoiden '" + ellps + "' støttes ikke");
            if (p.ContainsKey("units") && p["units"] != "m")
                throw new NotSupportedException("Enheten '" + p["units"] + "' støttes ikke");
            string towgs84 = p.ContainsKey("towgs84") ? ",TOWGS84[" + p["towgs84"] + "]" : "";
            string geogcs = "GEOGCS[\"" + ellps + "\",DATUM[\"D_" + ellps + "\"," + sfære + towgs84 + "]," +
                            "PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";

            string proj = p.ContainsKey("proj") ? p["proj"] : "";
            double lon0, k, x0, y0;
            switch (proj)
            {
                case "longlat":
                case "latlong":
                    return new CoordinateSystemFactory().CreateFromWkt(geogcs);
                case "utm":
                    int sone = int.Parse(p["zone"], CultureInfo.InvariantCulture);
                    lon0 = sone * 6 - 183;
                    k = 0.9996;
                    x0 = 500000;
                    y0 = p.ContainsKey("south") ? 10000000 : 0;
                    break;
                default:
                    throw new NotSupportedException("Projeksjonen '" + proj + "' støttes ikke");
            }
            string wkt = "PROJCS[\"" + proj4.Trim() + "\"," + geogcs + ",PROJECTION[\"Transverse_Mercator\"]," +
                         Parameter("latitude_of_origin", 0) + Parameter("central_meridian", lon0) +
                         Parameter("scale_factor", k) + Parameter("false_easting", x0) +
                         Parameter("false_northing", y0) + "UNIT[\"metre\",1]]";
            return new CoordinateSystemFactory().CreateFromWkt(wkt);
        }

        private static string Parameter(string navn, double verdi)
        {
            return "PARAMETER[\"" + navn + "\"," + verdi.ToString("R", CultureInfo.InvariantCulture) + "],";
        }
    }
}
