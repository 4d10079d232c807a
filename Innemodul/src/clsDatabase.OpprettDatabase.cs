/*
 * Builds a database schema and fills it with initial rows, issuing SQL through a clsDataIO
 * connection and echoing most statements into a script file under the user data folder.
 * OpprettBygningsdatabasen runs four phases in order: drop existing tables, create tables with
 * their optional alter statements, create triggers (Oracle only), then create indexes.
 * FyllBygningsdatabasen inserts the rows listed in each clsDBSpec. Both carry an OK flag through
 * every step, so the first failed statement stops the current loop and later phases are skipped.
 * The errors are then fetched from the connection, written to the script, and posted as progress
 * and error messages under clsInMod.SignalLock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using CommonUtils;
using GeoUtils;
using ZedGraph;

namespace Innemodul
{
    public partial class clsDatabase
    {
        private static string ModName = "clsDatabase";
        public static int DBVerM = 1;
        public static int DBVerS = 5;

        /// <summary>
        /// One named schema item. Spec holds the column list for a table, the text after "on" for
        /// an index, or the whole statement for a trigger. Alter is an extra statement run right
        /// after its table is created when non-empty. DataValues holds one comma-separated value
        /// list per row to insert, with null meaning no rows.
        /// </summary>
        public class clsDBSpec
        {
            public string Name = "";
            public string Spec = "";
            public string Alter = "";
            public string[] DataValues = null;

            public clsDBSpec(string Name_)
            {
                Name = Name_;
            }
        }

        private static List<string> taborder = new List<string>() {
            "bygning", "bygningselement", "tiltak", "situasjonskostnad", "tiltakstype", "sammendrag", "sammendragK",
            "bruksenhet", "rom", "romsituasjon", "stoyInne", "fasadepunkt", "sted", "utesituasjon", "beregningsparameter",
            "stoy", "spekter", "stoyniva", "bilde", "lydveg", "kildeutvalgparameter" };
        private static bool SkipIndex = false;

        public static int InitBatchSize = 500;       // Opprinnelig antall records hentet ad gangen
        public static int MinBatchSize = 1;          // Min antall records som hentes ad gangen 
        public static int CurrBatchSize = 500;       // Nåværende antall records hentet ad gangen 

        /// <summary>
        /// Returns true only if every executed statement succeeded; otherwise Feil holds the text
        /// from DataBase.GetErrors(true). A DropSQL entry runs only when its third word names an
        /// existing table, so "drop table bygning" runs only if bygning exists, and entries of
        /// fewer than three words are skipped. For SQLite the drop, create and index phases each
        /// run in their own transaction and commit separately, so a failure in a later phase leaves
        /// the earlier phases' changes in place.
        /// </summary>
        private static bool OpprettBygningsdatabasen(string optype, enDBSystem DBSys, List<clsDBSpec> DBTables, List<clsDBSpec> DBIndexs, 
            List<clsDBSpec> DBStoPro, List<string> DropSQL, clsDataIO DataBase, clsSignal Signal, out string Feil)
        {
            bool OK = true;
            Feil = "";

            lock (clsInMod.SignalLock) Signal.MsgQueue.Enqueue(new typProgress(optype, "Oppretting av database pågår", -999.0f, new TimeSpan(0),true));

            bool WriteSQL = true;
            StreamWriter srDBscript = null;
            if (WriteSQL)
                srDBscript = new StreamWriter(CU.GetUserDataPath(Application.ProductName) + "\\DB_script_Struct.txt");

            // NumDrops counts the table specs, not the drop statements, and it decides whether the
            // drop and create phases end with a commit line in the script.
            int NumDrops = DBTables.Count;
            IDbTransaction trans = null;

            lock (clsInMod.SignalLock) Signal.MsgQueue.Enqueue(new typProgress(optype, "Fjerner alle tabeller", -999.0f, new TimeSpan(0), false));

            try
            {
                if (DBSys == enDBSystem.SQLite_SQLite)        // Bedre ytelse med SQLite backend
                    trans = DataBase.conn.BeginTransaction();

                if (DBSys == enDBSystem.Oracle_OleDB || DBSys == enDBSystem.Oracle_Oracle)
                {
                    // Oracle runs the drop statements in list order and sends each one whole.
                    for (int Drop = 0; Drop < DropSQL.Count; Drop++)
                    {
                        string[] words = DropSQL[Drop].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length > 2 && DataBase.TableExists(words[2]))
                        {
                            if (WriteSQL)
                                srDBscript.Write(DropSQL[Drop] + "\r\n/\r\n");
                            // OK && Execute short-circuits, so no further statement is executed
                            // once a step has failed; the break then leaves the loop.
                            OK = OK && DataBase.Execute(DropSQL[Drop]);
                            if (!OK)
                                break;
                        }
                    }
                }
                else
                {
                    // Other systems walk the list from the end and send only the first three
                    // words, so an entry "drop table rom cascade" would be sent as "drop table
                    // rom".
                    for (int Drop = DropSQL.Count - 1; Drop >= 0; Drop--)
                    {
                        string[] words = DropSQL[Drop].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length > 2 && DataBase.TableExists(words[2]))
                        {
                            string Cmd = string.Join(" ", new string[] { words[0], words[1], words[2] });
                            if (WriteSQL)
                                srDBscript.Write(Cmd + "\r\n/\r\n");
                            OK = OK && DataBase.Execute(Cmd);
                            if (!OK)
                                break;
                        }
                    }
                }
            }
            finally
            {
                if (DBSys == enDBSystem.SQLite_SQLite)
                {
                    if (OK && trans != null)
                        trans.Commit();               // Strander databasen her men går greit ved neste oppstart
                    else
                        try
                        {
                            trans.Rollback();
                        }
                        catch { }
                }
            }

            if (WriteSQL && NumDrops > 0)
                srDBscript.Write("commit;\r\n");


            if (OK)
            {
                lock (clsInMod.SignalLock) Signal.MsgQueue.Enqueue(new typProgress(optype, "Oppretter tabeller", -999.0f, new TimeSpan(0), false));

                try
                {
                    if (DBSys == enDBSystem.SQLite_SQLite)        // Bedre ytelse med SQLite backend
                        trans = DataBase.conn.BeginTransaction();


                    foreach (clsDBSpec DBTable in DBTables)
                    {
                        // Example: Name "rom" with Spec "id integer, navn varchar(50)" gives
                        // "Create table rom (id integer, navn varchar(50))".
                        string Cmd = "Create table " + DBTable.Name + " (" + DBTable.Spec + ")";
                        if (WriteSQL)
                            srDBscript.Write(Cmd + "\r\n/\r\n");
                        OK = OK && DataBase.Execute(Cmd);
                        if (!OK)
                            break;
                        // The Alter statement runs right after its table and inside the same
                        // SQLite transaction, but it is not written to the script file.
                        if (DBTable.Alter.Length > 0)
                        {
                            OK = OK && DataBase.Execute(DBTable.Alter);
                            if (!OK)
                                break;
                        }

                    }
                }
                finally
                {
                    if (DBSys == enDBSystem.SQLite_SQLite)
                    {
                        if (OK && trans != null)
                            trans.Commit();               // Strander databasen her men går greit ved neste oppstart
                        else
                        {
                            try
                            {
                                trans.Rollback();
                            }
                            catch { }
                        }
                    }
                }
            }

            if (WriteSQL && NumDrops > 0)
                srDBscript.Write("commit;\r\n");

            if (OK)
            {
                // Each DBStoPro Spec is executed verbatim with no transaction around it. For other
                // systems the list is not used.
                if (DBSys == enDBSystem.Oracle_OleDB || DBSys == enDBSystem.Oracle_Oracle)
                { 
                    lock (clsInMod.SignalLock) Signal.MsgQueue.Enqueue(new typProgress(optype, "Oppretter triggere", -999.0f, new TimeSpan(0),false));

                    foreach (clsDBSpec DBTrigger in DBStoPro)
                    {
                        string Cmd = DBTrigger.Spec;
                        if (WriteSQL)
                            srDBscript.Write(Cmd + "\r\n/\r\n");
                        OK = OK && DataBase.Execute(Cmd);
                        if (!OK)
                            break;
                    }
                }   
            }

            // The commit line depends on the trigger count, so it is written even when no triggers
            // were run for a non-Oracle system.
            if (WriteSQL && DBStoPro.Count > 0)
                srDBscript.Write("commit;\r\n");

            if (OK)
            {
                lock (clsInMod.SignalLock) Signal.MsgQueue.Enqueue(new typProgress(optype, "Oppretter indekser", -999.0f, new TimeSpan(0), false));

                try
                {
                    if (DBSys == enDBSystem.SQLite_SQLite)        // Bedre ytelse med SQLite backend
                        trans = DataBase.conn.BeginTransaction();


                    foreach (clsDBSpec DBIndex in DBIndexs)
                    {
                        // Spec carries the table and columns. For example, Name "ix_rom" with Spec
                        // "rom (id)" gives "Create index ix_rom on rom (id)".
                        string Cmd = "Create index " + DBIndex.Name + " on " + DBIndex.Spec;
                        if (WriteSQL)
                            srDBscript.Write(Cmd + "\r\n/\r\n");
                        OK = OK && DataBase.Execute(Cmd);
                        if (!OK)
                            break;
                    }
                }
                finally
                {
                    if (DBSys == enDBSystem.SQLite_SQLite)
                    {
                        if (OK && trans != null)
                            trans.Commit();               // Strander databasen her men går greit ved neste oppstart
                        else
                        {
                            try
                            {
                                trans.Rollback();
                            }
                            catch { }
                        }
                    }
                }
            }

            if (WriteSQL && DBIndexs.Count > 0)
                srDBscript.Write("commit;\r\n");


            // Errors are collected once here, from whichever phase failed. The progress value 0.0
            // replaces the -999 passed while the phases run.
            if (!OK)
            {
                Feil = DataBase.GetErrors(true);

                if (WriteSQL)
                    srDBscript.Write("ERROR:\r\n" + Feil + "\r\n\r\n");

                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, "Oppretting av database avbrutt pga feil", 0.0f, new TimeSpan(0), false));
                    CU.SetError(Signal.ErrorQueue, "Feil ved oppretting av database.\n\n" + Feil, "Opprette ny database", "InModDatabase");
                }

            }
            else
                lock (clsInMod.SignalLock) Signal.MsgQueue.Enqueue(new typProgress(optype, "Oppretting av database OK", 0.0f, new TimeSpan(0), false));

            // Closing flushes the buffered script text to disk; until then the file may be
            // incomplete.
            if (WriteSQL)
                srDBscript.Close();

            return OK;
        }

        /// <summary>
        /// Inserts the DataValues rows of each table in list order and returns true only if all
        /// inserts succeeded, setting Feil from DataBase.GetErrors(true) otherwise. For SQLite all
        /// tables share one transaction, so a failed insert rolls back every row inserted in this
        /// call. The tables must already exist before the call.
        /// </summary>
        private static bool FyllBygningsdatabasen(string optype, enDBSystem DBSys, List<clsDBSpec> DBTables, clsDataIO DataBase, clsSignal Signal, out string Feil)
        {
            bool OK = true;
            Feil = "";

            string cmdstr;
            bool WriteSQL = true;
            StreamWriter srDBscript = null;
            if (WriteSQL)
                srDBscript = new StreamWriter(CU.GetUserDataPath(Application.ProductName) + "\\DB_script_Data.txt");

            IDbTransaction trans = null;
            // OK is still true at this point, so this block always runs.
            if (OK)
            {
                lock (clsInMod.SignalLock) Signal.MsgQueue.Enqueue(new typProgress(optype, "Setter inn data i tabeller", -999.0f, new TimeSpan(0), false));
                try
                {
                    if (DBSys == enDBSystem.SQLite_SQLite)        // Bedre ytelse med SQLite backend
                        trans = DataBase.conn.BeginTransaction();

                    foreach (clsDBSpec DBTable in DBTables)
                    {
                        if (DBTable.DataValues != null)
                        {
                            foreach (string DataVal in DBTable.DataValues)
                            {
                                // Example: Name "sted" with DataVal "1, 'x'" gives "insert into
                                // sted values ( 1, 'x' )". Values are pasted in as text, so
                                // DataVal must already hold valid SQL literals in column order.
                                cmdstr = "insert into " + DBTable.Name + " values ( " + DataVal + " )";
                                if (WriteSQL)
                                    srDBscript.Write(cmdstr + "\r\n/\r\n");
                                OK = OK && DataBase.Execute(cmdstr);
                                if (!OK)
                                    break;
                            }
                            // A commit line follows each table's rows in the script, even when the
                            // loop broke on an error.
                            if (WriteSQL)
                                srDBscript.Write("commit;\r\n");
                        }
                        // Also stops the outer loop once an insert has failed.
                        if (!OK)
                            break;
                    }

                }
                finally
                {
                    if (DBSys == enDBSystem.SQLite_SQLite)
                    {
                        if (OK && trans != null)
                            trans.Commit();               // Strander databasen her men går greit ved neste oppstart
                        else
                        {
                            try
                            {
                                trans.Rollback();
                            }
                            catch { }
                        }
                    }
                }

            }

            if (!OK)
            {
                Feil = DataBase.GetErrors(true);

                if (WriteSQL)
                    srDBscript.Write("ERROR:\r\n" + Feil + "\r\n\r\n");

                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, "Innsetting av data i tabeller avbrutt pga feil", 0.0f, new TimeSpan(0), false));
                    CU.SetError(Signal.ErrorQueue, "Feil ved innsetting av data i tabeller.\n\n" + Feil, "Innsetting av data", "InModDatabase");
                }
            }
            else
                lock (clsInMod.SignalLock) Signal.MsgQueue.Enqueue(new typProgress(optype, "Innsetting av data i tabeller OK", 0.0f, new TimeSpan(0), false));

            if (WriteSQL)
                srDBscript.Close();

            return OK;
        }
    }
}
