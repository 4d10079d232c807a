/*
 * Small value types that pair a code or object with a display text, most exposing them as
 * read-only val and desc properties that only the constructor sets. KommuneStruct also carries a
 * county number and name that can be changed after construction. ByggtypeStruct adds public fields
 * for a default unit count, residents per unit and four flags. Being structs, they are copied on
 * assignment, and a default instance has a null desc.
 */
using System.Collections.Generic;

namespace Innemodul
{
    public struct HimmelretningStruct
    {
        private GeoUtils.enHimmelretning Val;
        private string Desc;
        public GeoUtils.enHimmelretning val { get { return Val; } }
        public string desc { get { return Desc; } }
        public HimmelretningStruct(GeoUtils.enHimmelretning value, string descr)
        {
            Val = value;
            Desc = descr;
        }
    }

    public struct KvalitetStruct
    {
        private enKvalitet Val;
        private string Desc;
        public enKvalitet val { get { return Val; } }
        public string desc { get { return Desc; } }
        public KvalitetStruct(enKvalitet value, string descr)
        {
            Val = value;
            Desc = descr;
        }
    }

    public struct KommuneStruct
    {
        private int Val;
        private string Desc;
        private string Fylke;
        private int FylkeNr;
        public int val { get { return Val; } }
        public string desc { get { return Desc; } }
        /// <summary>
        /// Because this is a struct, setting fylke or fylkeNr changes only the instance it is
        /// called on, not other copies already stored elsewhere.
        /// </summary>
        public string fylke { get { return Fylke; } set { Fylke = value; } }
        public int fylkeNr { get { return FylkeNr; } set { FylkeNr = value; } }
        public KommuneStruct(int value, string descr, int fynr, string fy)
        {
            Val = value;
            Desc = descr;
            FylkeNr = fynr;
            Fylke = fy;
        }
    }

    public struct FylkeStruct
    {
        private int Val;
        private string Desc;
        public int val { get { return Val; } }
        public string desc { get { return Desc; } }
        public FylkeStruct(int value, string descr)
        {
            Val = value;
            Desc = descr;
        }
    }

    /// <summary>
    /// Only the constructor creates the BosattePerEnhet dictionary, so default(ByggtypeStruct)
    /// leaves it null. Copies of one instance share the same dictionary, so an entry added through
    /// one copy shows in all of them. The constructor starts StdAntBoenheter at 0 and the four
    /// flags at false.
    /// </summary>
    public struct ByggtypeStruct
    {
        private int Val;
        private string Desc;
        public double StdAntBoenheter;              // Antall bolig/klasserom
        public Dictionary<int, double> BosattePerEnhet;
        public bool Støyfølsom;                     // Lagres ikke i db
        public bool ErBolig;                        // Lagres ikke i db
        public bool ErSkole;                        // Lagres ikke i db
        public bool ErHelse;                        // Lagres ikke i db

        public int val { get { return Val; } }
        public string desc { get { return Desc; } }

        public ByggtypeStruct(int value, string descr)
        {
            Val = value;
            Desc = descr;
            BosattePerEnhet = new Dictionary<int, double>();
            StdAntBoenheter = 0;
            Støyfølsom = false;
            ErBolig = false;
            ErSkole = false;
            ErHelse = false;
        }
    }

    public struct FPunktStruct
    {
        private Fasadepunkt FP;
        private string Desc;
        public Fasadepunkt fp { get { return FP; } }
        public string desc { get { return Desc; } }
        public FPunktStruct(Fasadepunkt fpunkt, string descr)
        {
            FP = fpunkt;
            Desc = descr;
        }
    }

    public struct BelemStruct
    {
        private Bygningselement BE;
        private string Desc;
        public Bygningselement be { get { return BE; } }
        public string desc { get { return Desc; } }
        /// <summary>
        /// desc is taken from bel.HentIDBeskrivelse() once, here, so it keeps that text even if the
        /// element changes later.
        /// </summary>
        public BelemStruct(Bygningselement bel)
        {
            BE = bel;
            Desc = bel.HentIDBeskrivelse();
        }
    }

    public struct RefleksjonStruct
    {
        private enFasaderefleksjontype Val;
        private string Desc;
        public enFasaderefleksjontype val { get { return Val; } }
        public string desc { get { return Desc; } }
        public RefleksjonStruct(enFasaderefleksjontype value, string descr)
        {
            Val = value;
            Desc = descr;
        }
    }

    public struct StoyspektertypeStruct
    {
        private enSpektertype Val;
        private string Desc;
        public enSpektertype val { get { return Val; } }
        public string desc { get { return Desc; } }
        public StoyspektertypeStruct(enSpektertype value, string descr)
        {
            Val = value;
            Desc = descr;
        }
    }

    public struct ElementKategoriStruct
    {
        private string Val;
        private string Desc;
        public string val { get { return Val; } }
        public string desc { get { return Desc; } }
        public ElementKategoriStruct(string value, string descr)
        {
            Val = value;
            Desc = descr;
        }
    }

    public struct BildeklasseStruct
    {
        private enBildeKlasse Val;
        private string Desc;
        public enBildeKlasse val { get { return Val; } }
        public string desc { get { return Desc; } }
        public BildeklasseStruct(enBildeKlasse value, string descr)
        {
            Val = value;
            Desc = descr;
        }
    }
}
