using CommonUtils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace Innemodul
{
    /// <summary>
    /// Informasjon om en person som er knyttet til bygget
    /// </summary>
    public class Person
    {
        /// <summary>
        /// Versjon
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;
        /// <summary>
        /// GUID
        /// </summary>
        private byte[] Guid_;
        /// <summary>
        /// Navn på person
        /// </summary>
        public string Navn = "";
        /// <summary>
        /// Adresse til person
        /// </summary>
        public string Adresse = "";
        /// <summary>
        /// Telefonnummer til person
        /// </summary>
        public string Telefon = "";
        /// <summary>
        /// Epost
        /// </summary>
        public string eMail_ = "";
        
        /// <summary>
        /// Kontruktør
        /// </summary>
        /// <param name="GUID">GUID for objektet</param>
        /// <param name="nvn">Navn</param>
        /// <param name="adr">Adresse</param>
        /// <param name="tlf">telefonnummer</param>
        /// <param name="eml">epost</param>
        public Person(byte[] GUID, string nvn, string adr, string tlf, string eml)
        {
            if (GUID is null)
            {
                throw new System.ArgumentNullException("GUID", "GUID kan ikke være tom");
            }
            Guid_ = GUID;
            Navn = (nvn is null) ? "" : nvn;
            Adresse = (adr is null) ? "" : adr;
            Telefon = (tlf is null) ? "" : tlf;
            eMail_ = (eml is null) ? "" : eml;
        }


        //Lagre til bytes
        /// <summary>
        /// Lagre til Bytes-array
        /// </summary>
        /// <returns>bytes</returns>
        public byte[] Save()
        {
            // The 36-byte fixed part is carried over from Bilde's layout. Each string adds its
            // 4-byte length and its character count, so the size is only exact for one-byte
            // characters.
            int len = 36 + (sizeof(Int32) + Adresse.Length) + (sizeof(Int32) + eMail_.Length) +
                (sizeof(Int32) + Navn.Length) + (sizeof(Int32) + Telefon.Length);
            //Lag byte array, med riktig lengde, til lagring
            int bytind = 0;
            byte[] bytes = new byte[len];
            CU.PutBytesInt(bytes, ref bytind, VERSIONMAIN);
            CU.PutBytesInt(bytes, ref bytind, VERSIONSUB);
            CU.PutBytesHash(bytes, ref bytind, Guid_);
            // The strings are written in the order Adresse, eMail, Navn, Telefon. Load reads them
            // back by position 0 to 3, so the two lists must change together.
            CU.PutBytesValues(bytes, ref bytind, new int[] { },
                new double[] { }, new string[] { Adresse, eMail_, Navn, Telefon });
            return bytes;
        }

        /// <summary>
        /// Last p fra array av bytes
        /// </summary>
        /// <param name="bytes">bytearray</param>
        /// <param name="NewGUID">Gi personen en ny GUID</param>
        /// <returns>p</returns>
        static public Person Load(byte[] bytes, bool NewGUID)
        {
            int bytind = 0;
            // Both version numbers are read only to move past them. Every stored version is parsed
            // with the same layout.
            CU.GetBytesInt(bytes, ref bytind);
            CU.GetBytesInt(bytes, ref bytind);
            // The stored GUID is always read so that the read position reaches the string values,
            // even when NewGUID replaces it.
            byte[] GUID = CU.GetBytesHash(bytes, ref bytind);
            if (NewGUID)
            {
                GUID = System.Guid.NewGuid().ToByteArray();
            }
            // Empty strings are given here only to create the object. All four fields are
            // overwritten from the stored values below.
            Person p = new Person(GUID, "", "", "", "");
            CU.GetBytesValues(bytes, ref bytind, out int[] _,
                out double[] _, out string[] st);
            p.Adresse = st[0];
            p.eMail_ = st[1];
            p.Navn = st[2];
            p.Telefon = st[3];
            return p;
        }


        /// <summary>
        /// Oppdater dette objektet med data fra tables-tabell
        /// </summary>
        /// <param name="idx">Indeks i materialeliste som objektet har i tables</param>
        /// <param name="tables">Dictionary med tabell som benyttes til oppdatering av objektet</param>
        /// <param name="tabidcs">Indeksering av datakolonne i tables som string(hexstring), Dictionary,
        /// key er tabellnavn, Dictionary: key er GUID som string</param>
        /// <param name="bredde">Max tilnærmet db bredde som er hentet</param>
        /// <param name="DBverM">DB-versjon som databasen er i</param>
        /// <param name="DBverS">DB-sub-versjon som databasen er i</param>
        /// <param name="Errors">Eventuelle databasefeil som oppstår listes med feilmelding</param>
        /// <returns>True hvis OK</returns>
        public bool UpdateFromTable(int idx, Dictionary<string, DataTable> tables,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, 
            int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
        {
            DataTable dt;
            DataRow dr;
            Dictionary<string, Dictionary<string, List<int>>> idcs;
            const string STRREF = "person";
            string tid = "";
            try
            {
                // A missing person table counts as success, and the object keeps its current
                // values.
                if (!tables.ContainsKey(STRREF))
                {
                    return true;
                }
                dt = tables[STRREF];
                idcs = tabidcs[STRREF];
                tid = CU.Bytes2Hash(Guid_);
                //Hent datarow med benyttelse av indeks
                if (idcs["id"].ContainsKey(tid))
                {
                    dr = dt.Rows[(idcs["id"][tid])[0]];
                }
                else
                {
                    // A person with no row in the loaded table is reported as an error rather than
                    // left unchanged.
                    throw new Exception("Finner ikke data for " + STRREF + " med id " + tid);
                }
                // Each field is trimmed after reading, because database values may come back
                // padded with spaces.
                clsDatabase.TabCol2Str(dr, "navn", ref Navn);
                Navn = Navn.Trim();
                clsDatabase.TabCol2Str(dr, "adresse", ref Adresse);
                Adresse = Adresse.Trim();
                clsDatabase.TabCol2Str(dr, "telefon", ref Telefon);
                Telefon = Telefon.Trim();
                clsDatabase.TabCol2Str(dr, "eMail", ref eMail_);
                eMail_ = eMail_.Trim();
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved oppdatering av " + STRREF.ToLower() + " med id " + tid, STRREF);
                }
                return false;
            }
        }
    }
}
