#region ================== using =======================
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;        // bare OleDbType (en enum); ingen OleDb-objekter lages her
using System.IO;
using System.Text;
using Mono.Data.Sqlite;
#endregion

namespace CommonUtils
{
    /// <summary>
    /// Databaseforbindelse for Støybygg: åpner, leser og skriver gjennom ADO.NET.
    /// </summary>
    /// <remarks>
    /// Her går alt gjennom SQLite (Mono.Data.Sqlite). Access (OLE DB) og Oracle krever drivere som
    /// bare finnes på Windows: slike forespørsler gir false og en feil i Errors, og det lages aldri
    /// noe OleDb-objekt (under Mono kan selv en ubrukt OleDbCommand stoppe prosessen fra
    /// finalizeren sin).
    /// SQLite har én transaksjon per forbindelse: kommandoer som kjøres mens en transaksjon er åpen
    /// på conn, går inn i den også når de ikke har fått transaksjonen (Mono.Data.Sqlite krever
    /// den ikke), og en rollback tar dem med.
    /// Kolonnetyper kommer som SQLite-leverandøren gir dem for de deklarerte typene: integer →
    /// Int64, double → Double, varchar/text → String, blob → byte[]; en type den ikke kjenner
    /// (f.eks. short) gir Int64 når tabellen har rader, og Object når den er tom.
    /// </remarks>
    public class clsDataIO
    {
        #region ================== Konstanter ==================
        private const string ModName = "clsDataIO";

        /// <summary>OLE DB-leverandøren for Access 2003 (.mdb), med store bokstaver.</summary>
        public static readonly string AccessProvider = "MICROSOFT.JET.OLEDB.4.0";
        /// <summary>OLE DB-leverandøren for Access 2007 og senere (.accdb), med store bokstaver.</summary>
        public static readonly string AccessProvider2 = "MICROSOFT.ACE.OLEDB.12.0";

        /// <summary>Filendelser som regnes som SQLite-filer.</summary>
        private static readonly string[] SQLiteEndelser = { ".SQLITE", ".SQLITE3", ".DB", ".DB3", ".S3DB", ".SL3" };
        /// <summary>De 16 første bytene i hver SQLite 3-fil.</summary>
        private static readonly byte[] SQLiteHode = Encoding.ASCII.GetBytes("SQLite format 3\0");
        #endregion

        #region ================== Variabler ==================
        private SqliteConnection sqlconn = null;

        /// <summary>Den åpne forbindelsen (null når ingen er åpen).</summary>
        public IDbConnection conn { get { return sqlconn; } }

        /// <summary>Grensesnittet den åpne forbindelsen går gjennom.</summary>
        public enDBInterfaceType DBtyp { get; private set; } = enDBInterfaceType.Unknown;

        /// <summary>Feil samlet siden de sist ble hentet (GetErrors).</summary>
        public ConcurrentQueue<typError> Errors { get; } = new ConcurrentQueue<typError>();
        #endregion

        #region ================== Oppkobling ==================
        /// <summary>
        /// Kobler til en databasefil.
        /// </summary>
        /// <param name="fil">Filnavn</param>
        /// <param name="provider">"SQLITE" for SQLite, ellers en OLE DB-leverandør (AccessProvider);
        /// "" gir SQLite når filen er en SQLite-fil og Access ellers</param>
        /// <param name="recreate">&gt; 0: filen slettes og lages på nytt; 0 eller -1: filen beholdes</param>
        /// <param name="created">true når filen ble laget nå (den fantes ikke, eller ble slettet)</param>
        /// <returns>true hvis forbindelsen er åpen</returns>
        public bool ConnectionToDB(string fil, string provider, int recreate, out bool created)
        {
            CloseConnection();
            created = false;
            string prov = (provider ?? "").Trim().ToUpper();

            if (prov == "SQLITE" || (prov.Length == 0 && ErSQLiteFil(fil)))
            {
                return ÅpneSQLite(fil, recreate, out created);
            }

            CU.SetError(Errors, "ConnectionToDB", "Kan ikke åpne databasefilen '" + fil + "' med OLE DB-leverandøren '" +
                (prov.Length == 0 ? AccessProvider : provider) + "': Access-driveren (OLE DB) finnes bare på Windows", ModName);
            return false;
        }

        /// <summary>
        /// Kobler til med en fullstendig tilkoblingsstreng.
        /// </summary>
        /// <param name="connstr">Tilkoblingsstreng ("Data Source=fil.sqlite;..."), eller bare et filnavn</param>
        /// <param name="iface">Grensesnittet strengen er ment for. En streng som peker på en
        /// SQLite-fil åpnes med SQLite uansett.</param>
        /// <param name="recreate">&gt; 0: en databasefil slettes og lages på nytt; 0 eller -1: filen beholdes</param>
        /// <param name="created">true når databasefilen ble laget nå</param>
        /// <returns>true hvis forbindelsen er åpen</returns>
        public bool ConnectionToDB(string connstr, enDBInterfaceType iface, int recreate, out bool created)
        {
            CloseConnection();
            created = false;

            string fil = DataSource(connstr, out string provider);
            if (fil.Length > 0 && (iface == enDBInterfaceType.SQLite || provider.ToUpper() == "SQLITE" ||
                                   (provider.Length == 0 && ErSQLiteFil(fil))))
            {
                return ÅpneSQLite(fil, recreate, out created);
            }

            if (iface == enDBInterfaceType.OracleDB || provider.ToUpper().StartsWith("ORAOLEDB"))
                CU.SetError(Errors, "ConnectionToDB", "Kan ikke koble til Oracle-databasen '" + fil +
                    "': Oracle-driveren finnes ikke på denne maskinen", ModName);
            else
                CU.SetError(Errors, "ConnectionToDB", "Kan ikke koble til databasen '" + fil + "'" +
                    (provider.Length > 0 ? " med OLE DB-leverandøren '" + provider + "'" : "") +
                    ": bare SQLite-filer kan åpnes her (Access og Oracle krever drivere for Windows)", ModName);
            return false;
        }

        /// <summary>
        /// Kobler til en Oracle-tjener.
        /// </summary>
        /// <param name="user">Bruker</param>
        /// <param name="pwd">Passord</param>
        /// <param name="host">Tjener (adresse)</param>
        /// <param name="port">Port</param>
        /// <param name="provider">"OraOLEDB.Oracle" (OLE DB) eller "ORACLE" (Oracles egen driver)</param>
        /// <returns>false: ingen Oracle-driver finnes her</returns>
        public bool ConnectionToDB(string user, string pwd, string host, int port, string provider)
        {
            CloseConnection();
            CU.SetError(Errors, "ConnectionToDB", "Kan ikke koble til Oracle (" + user + "@" + host + ":" + port.ToString() +
                ", " + provider + "): Oracle-driveren finnes ikke på denne maskinen", ModName);
            return false;
        }

        /// <summary>
        /// Lukker forbindelsen; en transaksjon som fortsatt er åpen, rulles tilbake.
        /// </summary>
        /// <param name="obj">Et objekt som er brukt mot forbindelsen og skal frigis sammen med den
        /// (f.eks. adapteren), eller null</param>
        public void CloseConnection(object obj = null)
        {
            if (obj is IDisposable d) d.Dispose();

            if (sqlconn != null)
            {
                try
                {
                    sqlconn.Close();
                    sqlconn.Dispose();
                }
                catch (Exception ex)
                {
                    CU.SetError(Errors, ex, "Feil ved lukking av databaseforbindelse", ModName);
                }
                sqlconn = null;
            }
            DBtyp = enDBInterfaceType.Unknown;
        }

        /// <summary>Åpner (og lager om nødvendig) en SQLite-fil.</summary>
        private bool ÅpneSQLite(string fil, int recreate, out bool created)
        {
            created = false;
            try
            {
                if (recreate > 0 && File.Exists(fil))
                    File.Delete(fil);
                created = !File.Exists(fil);

                // The callers run their own transactions on conn; the connection never joins an
                // ambient System.Transactions transaction.
                sqlconn = new SqliteConnection("Data Source=" + fil + ";Version=3;Enlist=False");
                sqlconn.Open();
                DBtyp = enDBInterfaceType.SQLite;
                return true;
            }
            catch (Exception ex)
            {
                CU.SetError(Errors, ex, "Kan ikke åpne SQLite-databasen '" + fil + "'", ModName);
                if (sqlconn != null) sqlconn.Dispose();
                sqlconn = null;
                created = false;
                return false;
            }
        }

        /// <summary>
        /// Filen/kilden en tilkoblingsstreng peker på ("Data Source=..."), og leverandøren den
        /// nevner ("Provider=...", ellers ""). En streng uten '=' er selv et filnavn.
        /// </summary>
        private static string DataSource(string connstr, out string provider)
        {
            string kilde = "";
            provider = "";
            connstr = (connstr ?? "").Trim();
            if (connstr.IndexOf('=') < 0)
                return connstr;

            foreach (string del in connstr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = del.IndexOf('=');
                if (i < 0) continue;
                string nøkkel = del.Substring(0, i).Trim().ToUpper();
                string verdi = del.Substring(i + 1).Trim();
                if (nøkkel == "DATA SOURCE") kilde = verdi;
                else if (nøkkel == "PROVIDER") provider = verdi;
            }
            return kilde;
        }

        /// <summary>
        /// true når filen har en SQLite-endelse, eller finnes og begynner med SQLite-hodet.
        /// </summary>
        private static bool ErSQLiteFil(string fil)
        {
            if (string.IsNullOrWhiteSpace(fil)) return false;
            string endelse = Path.GetExtension(fil.Trim()).ToUpper();
            if (Array.IndexOf(SQLiteEndelser, endelse) >= 0) return true;
            try
            {
                if (!File.Exists(fil)) return false;
                byte[] hode = new byte[SQLiteHode.Length];
                using (FileStream fs = File.OpenRead(fil))
                {
                    if (fs.Read(hode, 0, hode.Length) != hode.Length) return false;
                }
                return CU.ByteArraysEqual(hode, SQLiteHode);
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region ================== SQL ==================
        /// <summary>
        /// Utfører en SQL-setning (DDL eller DML) uten resultat, i en åpen transaksjon hvis
        /// forbindelsen har en.
        /// </summary>
        /// <returns>true hvis OK; ved feil ligger feilen i Errors</returns>
        public bool Execute(string sql)
        {
            try
            {
                using (SqliteCommand cmd = NyKommando(sql))
                {
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                CU.SetError(Errors, ex, "Feil ved utføring av SQL: " + sql, ModName);
                return false;
            }
        }

        /// <summary>
        /// true hvis tabellen finnes (navnet sammenlignes uten hensyn til store og små bokstaver).
        /// </summary>
        public bool TableExists(string name)
        {
            try
            {
                using (SqliteCommand cmd = NyKommando("SELECT count(*) FROM sqlite_master WHERE type='table' AND upper(name)=upper(?)"))
                {
                    cmd.Parameters.Add(new SqliteParameter(DbType.String) { Value = name });
                    return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                CU.SetError(Errors, ex, "Feil ved oppslag av tabellen '" + name + "'", ModName);
                return false;
            }
        }

        /// <summary>
        /// Leser resultatet av en spørring: én Hashtable per rad, med kolonnenavnene i store
        /// bokstaver som nøkler (uten tabellnavn: "BYGG.BYGNINGSNR" gir "BYGNINGSNR") og
        /// DBNull.Value for NULL. Kommer samme kolonnenavn flere ganger, gjelder den første.
        /// </summary>
        /// <returns>radene, eller null ved feil (feilen ligger i Errors)</returns>
        public List<Hashtable> GetDataTable(string sql)
        {
            try
            {
                List<Hashtable> rader = new List<Hashtable>();
                using (SqliteCommand cmd = NyKommando(sql))
                using (SqliteDataReader rdr = cmd.ExecuteReader())
                {
                    string[] navn = new string[rdr.FieldCount];
                    for (int i = 0; i < navn.Length; i++)
                        navn[i] = rdr.GetName(i).ToUpper();

                    while (rdr.Read())
                    {
                        Hashtable rad = new Hashtable();
                        for (int i = 0; i < navn.Length; i++)
                        {
                            if (!rad.ContainsKey(navn[i]))
                                rad.Add(navn[i], rdr.GetValue(i));
                        }
                        rader.Add(rad);
                    }
                }
                return rader;
            }
            catch (Exception ex)
            {
                CU.SetError(Errors, ex, "Feil ved lesing fra database: " + sql, ModName);
                return null;
            }
        }

        /// <summary>En ny kommando på den åpne forbindelsen.</summary>
        private SqliteCommand NyKommando(string sql)
        {
            if (sqlconn == null)
                throw new InvalidOperationException("Ingen åpen databaseforbindelse");
            return new SqliteCommand(sql, sqlconn);
        }

        private static void Frigi(IDbCommand cmd)
        {
            if (cmd != null) cmd.Dispose();
        }
        #endregion

        #region ================== DataSet / adapter ==================
        /// <summary>
        /// En ny adapter for denne forbindelsen. Den kan brukes om igjen for flere tabeller:
        /// GetRecordset/AddRecordset knytter den til en tabell.
        /// </summary>
        public IDbDataAdapter GetAdapter()
        {
            return new SqliteDataAdapter();
        }

        /// <summary>
        /// Fyller tabellen tableName i ds med resultatet av sql (tømmer den først hvis den finnes).
        /// Adapteren knyttes til spørringen: Insert/Update/Delete-kommandoer fra en tidligere
        /// tabell fjernes, og UpdateRecordset lager dem fra spørringen til MakeCommands gir andre.
        /// </summary>
        /// <param name="table">Tabellen i ds (null ved feil)</param>
        /// <returns>true hvis OK; ved feil ligger feilen i Errors</returns>
        public bool GetRecordset(string sql, string tableName, DataSet ds, IDbDataAdapter adapt, out DataTable table)
        {
            table = null;
            try
            {
                if (ds.Tables.Contains(tableName))
                    ds.Tables[tableName].Clear();
                FyllTabell(sql, tableName, ds, adapt);
                table = ds.Tables[tableName];
                return true;
            }
            catch (Exception ex)
            {
                CU.SetError(Errors, ex, "Feil ved lesing av tabell '" + tableName + "': " + sql, ModName);
                return false;
            }
        }

        /// <summary>
        /// Legger radene fra sql til tabellen tableName i ds (etter radene som er der).
        /// </summary>
        /// <returns>true hvis OK; ved feil ligger feilen i Errors</returns>
        public bool AddRecordset(string sql, string tableName, DataSet ds, IDbDataAdapter adapt)
        {
            try
            {
                FyllTabell(sql, tableName, ds, adapt);
                return true;
            }
            catch (Exception ex)
            {
                CU.SetError(Errors, ex, "Feil ved lesing til tabell '" + tableName + "': " + sql, ModName);
                return false;
            }
        }

        private void FyllTabell(string sql, string tableName, DataSet ds, IDbDataAdapter adapt)
        {
            SqliteDataAdapter a = (SqliteDataAdapter)adapt;
            Frigi(a.SelectCommand);
            Frigi(a.InsertCommand);
            Frigi(a.UpdateCommand);
            Frigi(a.DeleteCommand);
            a.InsertCommand = null;
            a.UpdateCommand = null;
            a.DeleteCommand = null;
            a.SelectCommand = NyKommando(sql);
            // Uten nøkkelskjema (MissingSchemaAction.Add): kallerne legger til en rad før de
            // setter id, og samme rad kan komme fra både GetRecordset og AddRecordset.
            a.Fill(ds, tableName);
        }

        /// <summary>
        /// Skriver endringene i tabellen tableName i ds til databasen. Kommandoer adapteren mangler
        /// (ingen MakeCommands), lages fra spørringen den sist ble fylt med.
        /// </summary>
        /// <returns>antall rader skrevet</returns>
        /// <exception cref="Exception">Feil (også DBConcurrencyException) går videre til kalleren,
        /// som ruller tilbake</exception>
        public int UpdateRecordset(IDbDataAdapter adapt, DataSet ds, string tableName)
        {
            SqliteDataAdapter a = (SqliteDataAdapter)adapt;
            SqliteCommandBuilder cb = null;
            if (a.InsertCommand == null || a.UpdateCommand == null || a.DeleteCommand == null)
                cb = new SqliteCommandBuilder(a);
            try
            {
                return a.Update(ds, tableName);
            }
            finally
            {
                // frigir også koblingen til adapterens RowUpdating
                if (cb != null) cb.Dispose();
            }
        }

        /// <summary>
        /// Lager Insert-, Update- og Delete-kommandoer for en tabell, nøkkel fields[0], i trans.
        /// </summary>
        /// <param name="table">Tabellnavn</param>
        /// <param name="fields">Feltene (kolonnenavnene i DataTable); fields[0] er nøkkelen</param>
        /// <param name="types">Felttypene (OleDbType, som i GetFields)</param>
        /// <param name="lengths">Feltlengdene</param>
        /// <param name="adapt">Adapteren som får kommandoene</param>
        /// <param name="trans">Transaksjonen kommandoene kjører i (null: ingen)</param>
        /// <param name="concurrencyCheck">Update og Delete treffer bare en rad som fortsatt har
        /// alle verdiene den ble lest med (se AddRemoveRowUpdatedConcurrencyCheckEvent)</param>
        /// <param name="mask">Hvilke kommandoer: 1 Insert, 2 Update, 4 Delete (7 alle)</param>
        public void MakeCommands(string table, List<string> fields, List<OleDbType> types, List<int> lengths,
            IDbDataAdapter adapt, IDbTransaction trans, bool concurrencyCheck, int mask)
        {
            SqliteDataAdapter a = (SqliteDataAdapter)adapt;
            StringBuilder sb;
            SqliteCommand cmd;
            int i;

            if ((mask & 1) != 0)
            {
                // INSERT INTO t (f0, f1, ...) VALUES (?, ?, ...)
                cmd = NyKommando("");
                sb = new StringBuilder("INSERT INTO " + table + " (" + string.Join(", ", fields) + ") VALUES (");
                for (i = 0; i < fields.Count; i++)
                {
                    sb.Append(i == 0 ? "?" : ", ?");
                    cmd.Parameters.Add(NyParameter(fields[i], types[i], lengths[i], DataRowVersion.Current));
                }
                sb.Append(")");
                Frigi(a.InsertCommand);
                a.InsertCommand = FerdigKommando(cmd, sb, trans);
            }

            if ((mask & 2) != 0)
            {
                // UPDATE t SET f1 = ?, ... WHERE f0 = ? [AND f1 IS ? ...]
                cmd = NyKommando("");
                sb = new StringBuilder("UPDATE " + table + " SET ");
                for (i = 1; i < fields.Count; i++)
                {
                    sb.Append((i == 1 ? "" : ", ") + fields[i] + " = ?");
                    cmd.Parameters.Add(NyParameter(fields[i], types[i], lengths[i], DataRowVersion.Current));
                }
                LagWhere(cmd, sb, fields, types, lengths, concurrencyCheck);
                Frigi(a.UpdateCommand);
                a.UpdateCommand = FerdigKommando(cmd, sb, trans);
            }

            if ((mask & 4) != 0)
            {
                // DELETE FROM t WHERE f0 = ? [AND f1 IS ? ...]
                cmd = NyKommando("");
                sb = new StringBuilder("DELETE FROM " + table);
                LagWhere(cmd, sb, fields, types, lengths, concurrencyCheck);
                Frigi(a.DeleteCommand);
                a.DeleteCommand = FerdigKommando(cmd, sb, trans);
            }
        }

        /// <summary>
        /// WHERE på nøkkelen med verdien raden ble lest med; med concurrencyCheck også alle
        /// de andre feltene ("IS" er lik også når begge er NULL).
        /// </summary>
        private static void LagWhere(SqliteCommand cmd, StringBuilder sb, List<string> fields, List<OleDbType> types,
            List<int> lengths, bool concurrencyCheck)
        {
            sb.Append(" WHERE " + fields[0] + " = ?");
            cmd.Parameters.Add(NyParameter(fields[0], types[0], lengths[0], DataRowVersion.Original));
            if (concurrencyCheck)
            {
                for (int i = 1; i < fields.Count; i++)
                {
                    sb.Append(" AND " + fields[i] + " IS ?");
                    cmd.Parameters.Add(NyParameter(fields[i], types[i], lengths[i], DataRowVersion.Original));
                }
            }
        }

        private static SqliteCommand FerdigKommando(SqliteCommand cmd, StringBuilder sb, IDbTransaction trans)
        {
            cmd.CommandText = sb.ToString();
            if (trans != null) ((IDbCommand)cmd).Transaction = trans;
            cmd.UpdatedRowSource = UpdateRowSource.None;
            return cmd;
        }

        /// <summary>En posisjonsparameter (?) som henter verdien fra kolonnen felt.</summary>
        private static SqliteParameter NyParameter(string felt, OleDbType typ, int lengde, DataRowVersion versjon)
        {
            SqliteParameter p = new SqliteParameter();
            DbType? dbt = DbTypeFraOleDb(typ);
            if (dbt.HasValue) p.DbType = dbt.Value;
            p.Size = lengde;
            p.SourceColumn = felt;
            p.SourceVersion = versjon;
            return p;
        }

        /// <summary>
        /// Typen SQLite skal binde en OleDbType-verdi som (heltall er 64 bit i SQLite);
        /// null: bindes etter verdiens egen type.
        /// </summary>
        private static DbType? DbTypeFraOleDb(OleDbType typ)
        {
            switch (typ)
            {
                case OleDbType.Integer:
                case OleDbType.SmallInt:
                case OleDbType.BigInt:
                    return DbType.Int64;
                case OleDbType.Double:
                case OleDbType.Single:
                    return DbType.Double;
                case OleDbType.Decimal:
                case OleDbType.Numeric:
                    return DbType.Decimal;
                case OleDbType.VarChar:
                case OleDbType.VarWChar:
                case OleDbType.LongVarChar:
                case OleDbType.LongVarWChar:
                case OleDbType.Char:
                case OleDbType.WChar:
                    return DbType.String;
                case OleDbType.Binary:
                case OleDbType.VarBinary:
                case OleDbType.LongVarBinary:
                    return DbType.Binary;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Kobler samtidighetskontrollen til (add) eller fra adapteren: en Update eller Delete som
        /// ikke traff noen rad (raden er endret eller slettet av andre etter at den ble lest), gir
        /// en DBConcurrencyException som sier hvilken rad det gjelder, og raden får RowError.
        /// </summary>
        public void AddRemoveRowUpdatedConcurrencyCheckEvent(IDbDataAdapter adapt, bool add)
        {
            SqliteDataAdapter a = (SqliteDataAdapter)adapt;
            a.RowUpdated -= RowUpdatedConcurrencyCheck;
            if (add)
                a.RowUpdated += RowUpdatedConcurrencyCheck;
        }

        private void RowUpdatedConcurrencyCheck(object sender, RowUpdatedEventArgs e)
        {
            // Adapteren har alt lagt en DBConcurrencyException (uten rad-id) i e.Errors; den byttes ut.
            if (e.RecordsAffected == 0 && (e.Errors == null || e.Errors is DBConcurrencyException) &&
                (e.StatementType == StatementType.Update || e.StatementType == StatementType.Delete))
            {
                string id = "";
                if (e.Row.Table.Columns.Contains("id") && e.Row.HasVersion(DataRowVersion.Original))
                    id = " med id " + Convert.ToString(e.Row["id", DataRowVersion.Original]);
                string msg = "Raden" + id + " i tabellen '" + e.Row.Table.TableName +
                    "' er endret eller slettet av en annen bruker etter at den ble lest";
                e.Row.RowError = msg;
                e.Errors = new DBConcurrencyException(msg, null, new DataRow[] { e.Row });
                e.Status = UpdateStatus.ErrorsOccurred;
            }
        }
        #endregion

        #region ================== Feil ==================
        /// <summary>
        /// Feilene som tekst, én per linje (melding og eventuelt unntakets melding).
        /// </summary>
        /// <param name="clear">true: feilene fjernes fra Errors</param>
        public string GetErrors(bool clear)
        {
            StringBuilder sb = new StringBuilder();
            List<typError> liste = new List<typError>();
            if (clear)
            {
                while (Errors.TryDequeue(out typError e)) liste.Add(e);
            }
            else
            {
                liste.AddRange(Errors);
            }
            foreach (typError e in liste)
            {
                if (sb.Length > 0) sb.Append(Environment.NewLine);
                sb.Append(e.ErrMsg);
                if (!string.IsNullOrEmpty(e.ExMsg)) sb.Append(": " + e.ExMsg);
            }
            return sb.ToString();
        }

        /// <summary>Flytter feilene over i Q.</summary>
        public void GetErrors(ConcurrentQueue<typError> Q)
        {
            while (Errors.TryDequeue(out typError e)) Q.Enqueue(e);
        }

        /// <summary>Flytter feilene over i Q.</summary>
        public void GetErrors(Queue<typError> Q)
        {
            while (Errors.TryDequeue(out typError e)) Q.Enqueue(e);
        }
        #endregion
    }
}
