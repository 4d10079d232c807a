/*
 * Keeps a named, described list of Parametertype entries with an ID, and raises PropertyChanged
 * when a field changes or when the inner SBindingList reports a change. The list can be filled
 * from bytes by the static Load, which mutes notifications while it fills the new instance. It can
 * also be filled from a database by LoadParamlistFromDB, which reads the list row and then its
 * member parameter types through a join table. Save writes the same layout that Load reads. The
 * FinnParameter lookups search by name, ID or description and return the result of Clone instead
 * of the stored entry.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Concurrent;
using CommonUtils;

namespace Innemodul
{
    public class Parametertypeliste : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;

        private int ID = -1;
        private string Beskrivelse = "";
        private String Navn = "";
        private SBindingList<Parametertype> Parametertyper = new SBindingList<Parametertype>();
        /// <summary>
        /// While this is true, NotifyPropertyChanged sends nothing; Load sets it around the
        /// filling, so adding entries raises no events.
        /// </summary>
        private bool _IsUpdating;

        public Parametertypeliste(int IDnr)
        {
            ID = IDnr;
            // Every ListChanged from the inner list becomes a PropertyChanged named
            // parametertyper, which Kilde then forwards.
            Parametertyper.ListChanged += Parametertyper_ListChanged;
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

        public string beskrivelse
        {
            get { return Beskrivelse; }
            set
            {
                if (Beskrivelse != value)
                {
                    // Null is stored as an empty string, so Save can take Beskrivelse.Length
                    // directly.
                    if (value == null) { Beskrivelse = ""; }
                    else { Beskrivelse = value; }
                    NotifyPropertyChanged("beskrivelse");
                }
            }
        }

        public String navn
        {
            get { return Navn; }
            set
            {
                if (Navn != value)
                {
                    if (value == null) { Navn = ""; }
                    else { Navn = value; }
                    NotifyPropertyChanged("navn");
                }
            }
        }

        public SBindingList<Parametertype> parametertyper
        {
            get { return Parametertyper; }
        }

        void Parametertyper_ListChanged(object sender, ListChangedEventArgs e)
        {
            NotifyPropertyChanged("parametertyper");
        }

        private void NotifyPropertyChanged(String name)
        {
            if (_IsUpdating) return;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public byte[] Save()
        {
            // The fixed part is 12 bytes for the version, the subversion and the ID, then 4 plus
            // the length for each of the two strings.
            int length = 12 + 4 + Beskrivelse.Length + 4 + Navn.Length, pos = 0;
            List<byte[]> lst = new List<byte[]>();
            byte[] help;

            // This adds 4 for the list header, and the loop adds 4 plus each entry's byte count.
            // For example, a beskrivelse of 10 characters, a navn of 5 and two entries of 20 bytes
            // each give 12 + 14 + 9 + 4 + 24 + 24 = 87.
            length += 4; // Pad
            for (int i = 0; i < Parametertyper.Count; i++)
            {
                // Each entry is saved first, so its size is known before the buffer is allocated.
                help = ((Parametertype)Parametertyper[i]).Save();
                lst.Add(help);
                length += 4 + help.Length; // Pad
            }
            byte[] buffer = new byte[length];

            // The write order must match Load: versions, ID, beskrivelse, navn, then the entry
            // list.
            CU.PutBytesInt(buffer, ref pos, VERSIONMAIN);
            CU.PutBytesInt(buffer, ref pos, VERSIONSUB);
            CU.PutBytesInt(buffer, ref pos, ID);
            CU.PutBytesString(buffer, ref pos, Beskrivelse);
            CU.PutBytesString(buffer, ref pos, Navn);

            CU.PutBytesLstBytes(buffer, ref pos, lst);

            return buffer;
        }

        public static Parametertypeliste Load(byte[] bytes)
        {
            int i = 0;
            Parametertypeliste lst;

            CU.GetBytesInt(bytes, ref i);
            CU.GetBytesInt(bytes, ref i);
            lst = new Parametertypeliste(CU.GetBytesInt(bytes, ref i));
            // Fields are set directly and entries are added while notifications are muted, so
            // filling a freshly loaded list raises no PropertyChanged.
            lst._IsUpdating = true;
            lst.Beskrivelse = CU.GetBytesString(bytes, ref i);
            lst.Navn = CU.GetBytesString(bytes, ref i);
            List<byte[]> lB;
            int j, k;
            CU.GetBytesLstBytes(bytes, ref i, out lB);
            k = lB.Count;
            for (j = 0; j < k; j++)
            {
                lst.parametertyper.Add(Parametertype.Load(lB[j]));
            }

            // This is reset before returning, so later edits notify normally.
            lst._IsUpdating = false;
            return lst;
        }

        /// <summary>
        /// Returns true after replacing navn, beskrivelse and the entries with the database rows
        /// for plID. On any exception it records the error in Errors and returns false.
        /// </summary>
        public bool LoadParamlistFromDB(clsDataIO dbconn, int plID, ConcurrentQueue<typError> Errors)
        {
            try
            {
                List<System.Collections.Hashtable> lstDBeng;
                String SQL = "SELECT * FROM Parametertypeliste WHERE id=" + plID.ToString();

                    lstDBeng = dbconn.GetDataTable(SQL);
                    // A null result or a missing row for plID is thrown as an exception, so it
                    // ends in the same catch path as other failures.
                    if (lstDBeng == null) throw new InvalidOperationException("Kunne ikke lese tabellen 'Parametertypeliste'");
                    if (lstDBeng.Count == 0) throw new InvalidOperationException("Tabellen 'Parametertypeliste' inneholder ikke liste med ID " + plID.ToString());
                    // DBNull columns become empty strings. Setting through the properties raises
                    // PropertyChanged when the value differs.
                    navn = (String)(lstDBeng[0]["NAVN"] == DBNull.Value ? "" : (String)lstDBeng[0]["NAVN"]);
                    beskrivelse = (String)(lstDBeng[0]["BESKRIVELSE"] == DBNull.Value ? "" : (String)lstDBeng[0]["BESKRIVELSE"]);
                    // Entries are cleared before the member query runs. If anything fails after
                    // this, the list stays empty, with navn and beskrivelse already updated.
                    parametertyper.Clear();
                    // Member parameter types are found through Parametertypetilhorighet, whose
                    // rows link a list ID to a parameter-type ID.
                    SQL = "SELECT Parametertype.* FROM (Parametertypetilhorighet INNER JOIN Parametertypeliste ON Parametertypetilhorighet.parametertypeliste = Parametertypeliste.id) INNER JOIN Parametertype ON Parametertypetilhorighet.parametertype = Parametertype.id WHERE Parametertypeliste.id=" + plID.ToString();
                    lstDBeng = dbconn.GetDataTable(SQL);
                    int j;
                    foreach (System.Collections.Hashtable hsh in lstDBeng)
                    {
                        clsDatabase.Hash2Int(hsh, "ID", out j);
                        Parametertype Param = new Parametertype(j);
                        parametertyper.Add(Param);
                        Param.parameternavn = (String)(hsh["PARAMETERNAVN"] == DBNull.Value ? "" : (String)hsh["PARAMETERNAVN"]);
                        Param.parameterbeskrivelse = (String)(hsh["PARAMETERBESKRIVELSE"] == DBNull.Value ? "" : (String)hsh["PARAMETERBESKRIVELSE"]);
                        Param.måleenhet = (String)(hsh["MALEENHET"] == DBNull.Value ? "" : (String)hsh["MALEENHET"]);
                    }
                    return true;

            }
            catch (Exception e)
            {
                // The error is recorded while clsInMod.SignalLock is held.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e, "Feil ved innlesing av parameterliste # " + plID.ToString() + "' fra database", "");
                }
                return false;
            }
        }

        public Parametertype FinnParameter(String navn)
        {
            // Only the argument is upper-cased, not trimmed, while stored names are trimmed as
            // well, so "Temp" finds " temp " but " Temp" finds nothing. A null navn throws
            // NullReferenceException.
            navn = navn.ToUpper();
            foreach (Parametertype par in Parametertyper)
            {
                // The first match is returned through par.Clone() instead of as the stored entry
                // itself.
                if (par.parameternavn.Trim().ToUpper() == navn)
                { return par.Clone(); }
            }
            return null;
        }

        public Parametertype FinnParameter(int IDnr)
        {
            foreach (Parametertype par in Parametertyper)
            {
                if (par.id == IDnr)
                { return par.Clone(); }
            }
            return null;
        }

        /// <summary>
        /// Uses the same matching as the name search, applied to parameterbeskrivelse; only the
        /// argument is upper-cased, not trimmed.
        /// </summary>
        public Parametertype FinnParameterBeskrivelse(String beskr)
        {
            beskr = beskr.ToUpper();
            foreach (Parametertype par in Parametertyper)
            {
                if (par.parameterbeskrivelse.Trim().ToUpper() == beskr)
                { return par.Clone(); }
            }
            return null;
        }

    }
}
