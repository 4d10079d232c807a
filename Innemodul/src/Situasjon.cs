/*
 * Represents a named situation with an ID, a description and an ikkeInnestoy flag, and raises
 * PropertyChanged when any of these changes. CompareTo puts a set of known names in a fixed order
 * and places all other names after them in string order. Save and Load convert to and from a
 * versioned byte layout, and Load reads the flag only from data whose version carries it. The
 * other helpers look up situations in a SBindingList by ID or by trimmed, case-insensitive name,
 * and GetFields describes the database columns for the four stored fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using CommonUtils;

namespace Innemodul
{
    public class Situasjon : INotifyPropertyChanged, IComparable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 1;

        private int ID = -1;
        private string Navn;
        private string Beskrivelse = "";
        /// <summary>
        /// Defaults to false, which is also the value Load leaves when the data has no flag.
        /// </summary>
        private bool IkkeInnestoy;

        public Situasjon(int IDnr, string nvn)
        {
            if (nvn == null) { throw new ArgumentNullException("nvn", "Navn kan ikke være tomt"); }
            ID = IDnr;
            Navn = nvn;
        }

        public Situasjon(int IDnr, string nvn, string beskr)
        {
            if (nvn == null) { throw new ArgumentNullException("nvn", "Navn kan ikke være tomt"); }
            ID = IDnr;
            Navn = nvn;
            // A null beskr becomes an empty string, so Save can take its length.
            Beskrivelse = beskr == null ? "" : beskr;
        }

        public int id
        {
            get
            {
                return ID;
            }
            set
            {
                if (value != ID)
                {
                    ID = value;
                    NotifyPropertyChanged("id");
                }
            }
        }

        public string navn
        {
            get { return Navn; }
            set
            {
                if (Navn != value)
                {
                    if (value == null) { throw new ArgumentNullException("navn", "Navn på situasjon kan ikke være tomt"); }
                    Navn = value;
                    NotifyPropertyChanged("navn");
                }
            }
        }

        public string beskrivelse
        {
            get { return Beskrivelse; }
            set
            {
                if (Beskrivelse != value)
                {
                    if (value == null) { Beskrivelse = ""; }
                    else { Beskrivelse = value; }
                    NotifyPropertyChanged("beskrivelse");
                }
            }
        }

        public bool ikkeInnestoy
        {
            get { return IkkeInnestoy; }
            set
            {
                if (value != IkkeInnestoy)
                {
                    IkkeInnestoy = value;
                    NotifyPropertyChanged("ikkeInnestoy");
                }
            }
        }

        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Orders by upper-cased name: BASIS, TILTAK 1, TILTAK 2, EU 2012, EU 2017 and EU 2022 come
        /// first, then all other names compared with string.CompareTo. Names are not trimmed, and b
        /// must be a Situasjon or the cast fails.
        /// </summary>
        public int CompareTo(object b)
        {
            string aS = Navn.ToUpper();
            string bS = ((Situasjon)b).Navn.ToUpper();
            // For a known aS, any bS earlier in the fixed order gives 1, the same name gives 0 and
            // anything else gives -1. For example, "Tiltak 2" against "EU 2012" gives -1, and
            // against "basis" gives 1.
            switch (aS)
            {
                case "BASIS":
                    // When aS is BASIS and bS differs, the break leads to the final return of -1,
                    // because BASIS ranks first.
                    if (bS == "BASIS") { return 0; }
                    break;
                case "TILTAK 1":
                    switch (bS)
                    {
                        case "BASIS": return 1;
                        case "TILTAK 1": return 0;
                    }
                    return -1;
                case "TILTAK 2":
                    switch (bS)
                    {
                        case "BASIS":
                        case "TILTAK 1": return 1;
                        case "TILTAK 2": return 0;
                    }
                    return -1;
                case "EU 2012":
                    switch (bS)
                    {
                        case "BASIS":
                        case "TILTAK 1":
                        case "TILTAK 2": return 1;
                        case "EU 2012": return 0;
                    }
                    return -1;
                case "EU 2017":
                    switch (bS)
                    {
                        case "BASIS":
                        case "TILTAK 1":
                        case "TILTAK 2":
                        case "EU 2012": return 1;
                        case "EU 2017": return 0;
                    }
                    return -1;
                case "EU 2022":
                    switch (bS)
                    {
                        case "BASIS":
                        case "TILTAK 1":
                        case "TILTAK 2":
                        case "EU 2012":
                        case "EU 2017": return 1;
                        case "EU 2022": return 0;
                    }
                    return -1;
                // An unknown aS ranks after every known name. Two unknown names use string
                // comparison, so "MIX" against "ANNEN" gives a positive value.
                default:
                    switch (bS)
                    {
                        case "BASIS":
                        case "TILTAK 1":
                        case "TILTAK 2":
                        case "EU 2012":
                        case "EU 2017":
                        case "EU 2022": return 1;
                    }
                    return aS.CompareTo(bS);
            }
            return -1;
        }

        public byte[] Save()
        {
            // The size is 12 for the three ints, 4 plus the character count for each string, and 4
            // for the flag stored as an int.
            int length = 12;
            int pos = 0;
            length += 4 + Navn.Length;
            length += 4 + Beskrivelse.Length;
            length += 4;
            byte[] buffer = new byte[length];

            // The order must match Load. Writing VERSIONSUB as 1 is what tells Load that the flag
            // follows.
            CU.PutBytesInt(buffer, ref pos, VERSIONMAIN);
            CU.PutBytesInt(buffer, ref pos, VERSIONSUB);
            CU.PutBytesInt(buffer, ref pos, ID);
            CU.PutBytesString(buffer, ref pos, Navn);
            CU.PutBytesString(buffer, ref pos, Beskrivelse);
            CU.PutBytesInt(buffer, ref pos, IkkeInnestoy ? 1 : 0);

            return buffer;
        }

        public static Situasjon Load(byte[] bytes)
        {
            int i = 0, versjonmain, versjonsub;
            versjonmain = CU.GetBytesInt(bytes, ref i);
            versjonsub = CU.GetBytesInt(bytes, ref i);
            int iD = CU.GetBytesInt(bytes, ref i);
            String Navn = CU.GetBytesString(bytes, ref i);
            Situasjon situasjon = new Situasjon(iD, Navn);
            situasjon.Beskrivelse = CU.GetBytesString(bytes, ref i);
            // Data written as version 1.0 ends after beskrivelse. From 1.1 on, or with any main
            // version above 1, an int follows, and only the value 1 means true.
            if (versjonmain > 1 || versjonsub > 0)
                situasjon.IkkeInnestoy = CU.GetBytesInt(bytes, ref i) == 1 ? true : false;

            return situasjon;
        }

        public static Situasjon FinnSituasjon(SBindingList<Situasjon> liste, int IDnr)
        {
            foreach (Situasjon sit in liste)
            {
                if (sit.id == IDnr)
                { return sit; }
            }
            return null;
        }

        /// <summary>
        /// Matches ignore case and surrounding spaces; a null navn throws NullReferenceException.
        /// </summary>
        public static Situasjon FinnSituasjon(SBindingList<Situasjon> liste, String navn)
        {
            foreach (Situasjon sit in liste)
            {
                if (sit.Navn.Trim().ToUpper() == navn.Trim().ToUpper())
                { return sit; }
            }
            return null;
        }

        /// <summary>
        /// Two situations are equal when their trimmed, upper-cased names match; the ID and the
        /// other fields are ignored.
        /// </summary>
        public bool ErLik(Situasjon other)
        {
            return Navn.Trim().ToUpper() == other.navn.Trim().ToUpper();
        }

        public bool ErLik(String othernavn)
        {
            return Navn.Trim().ToUpper() == othernavn.Trim().ToUpper();
        }

        /// <summary>
        /// Returns three parallel lists with one entry per column at the same index, naming the
        /// four stored fields. The length is 0 for the integer columns and the character limit for
        /// the text ones; the flag is stored as an integer column.
        /// </summary>
        public static void GetFields(enDatabredde bredde, out List<String> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();

            felt.Add("id"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("navn"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("beskrivelse"); typ.Add(OleDbType.VarChar); len.Add(255);
            felt.Add("ikkeInnestoy"); typ.Add(OleDbType.Integer); len.Add(0);
        }
    }

}
