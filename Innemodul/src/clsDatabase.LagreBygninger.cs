/*
 * Saves changed buildings from memory to the database in batches, and copies buildings from one
 * database to another. LagreBygninger gets the changed building numbers from GetModifiedList. It
 * can check them against the Bygning table for edits made by others and let the user choose what
 * to do with each building. Then, batch by batch, it loads the stored rows through a temp table,
 * merges the in-memory buildings into them, writes the tables and deletes rows that no merged
 * building still refers to. KopierBygninger loads filtered tables from database A and B, adds A's
 * rows to B's tables and writes them to B. Both methods post progress and errors to Signal's
 * queues under clsInMod.SignalLock, and both run without a transaction on Access_2003_OleDB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
  public partial class clsDatabase
  {
    /// <summary>
    /// Returns false when a step fails or the stop signal ends the batch loop. When the user
    /// cancels the conflict dialog it returns true with ProcCount set to 0. Otherwise ProcCount is
    /// the number of changed buildings. The conflict check runs when ForceIt is 0 or below, or
    /// exactly 2; any other value skips it.
    /// </summary>
    private static bool LagreBygninger(
      SBindingList<Bygning> arbeid,
      Konfigurasjon DBkonfig,
      enDatabredde bredde,
      int ForceIt,
      clsSignal Signal,
      string connstr,
      out int ProcCount
    )
    {
      // ToBeDeleted holds, per batch, the buildings rebuilt from database rows by UpdateObjects.
      // DBFlettBygninger merges Writing into it, and its objects are what UpdateDBTable writes
      // back. Writing holds clones of the batch's in-memory buildings.
      SBindingList<Bygning> ToBeDeleted = new SBindingList<Bygning>();
      SBindingList<Bygning> Writing = new SBindingList<Bygning>();

      List<long> ToBeDeletedNos = new List<long>();
      // For each child table name, the raw ids of rows that no merged building references. The
      // entry is cleared and refilled per batch, and the rows are deleted after UpdateTables.
      Dictionary<string, List<Byte[]>> ToBeDeletedIDs = new Dictionary<string, List<byte[]>>();
      List<long> Modified;

      List<long> Writingslist = new List<long>();

      Dictionary<string, DataTable> tabledict = new Dictionary<string, DataTable>();
      Dictionary<string, dlgGetDBFields> Dictgetname = new Dictionary<string, dlgGetDBFields>();
      // Filled by GetAllTables and read by UpdateObjects and UpdateDBTable; it is cleared at the
      // start of every batch together with tabledict and Dictgetname.
      Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> reftable =
        new Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>>();
      IDbDataAdapter adapter = null;
      IDbTransaction transaction = null;
      bool ret = true;
      // dict0 maps a building number to its index in DBop, and dict1 maps it to its index in
      // arbeid; both come from GetModifiedList and are used with the same numbers throughout.
      Dictionary<long, int> dict0;
      Dictionary<long, int> dict1;
      // Table name mapped to the hash string of each row id that the merged buildings reference;
      // any loaded row whose id is absent here is removed and deleted.
      Dictionary<string, Dictionary<string, bool>> IDs =
        new Dictionary<string, Dictionary<string, bool>>();
      DataSet DataSet = null;
      byte[] idbyte;
      bool stop = false;
      bool NoneIsRead;
      bool Indices_Deleted = false;
      int j;
      int arbeidIx;
      string tablename;
      string EndretAv;
      clsDataIO DBconn = null;
      enDBSystem DBSystem = enDBSystem.Unknown;
      string WorkDescr = "DB Lagre data";
      List<enDBop> DBop;
      Dictionary<long, DBEndretStruct> DBEndretData = new Dictionary<long, DBEndretStruct>();
      DateTime DBEndretDato;
      List<string> tempTabs = new List<string>();
      List<string> tempTabsNotDeleted = new List<string>();

      ProcCount = 0;

      try
      {
        lock (clsInMod.SignalLock)
          Signal.MsgQueue.Enqueue(new typProgress(WorkDescr, "Lagring av bygninger til database pågår"));

        //identifiser hvilke bygninger som må lagres
        ret = GetModifiedList(
          arbeid,
          ForceIt,
          WorkDescr,
          "Finner nye/endrete bygninger",
          Signal,
          out Modified,
          out dict0,
          out dict1,
          out DBop
        );

        //antall objekter som behandles
        ProcCount = Modified.Count;
        // Nothing changed, so the method returns before a connection is opened, and the finally
        // has no temp tables to drop.
        if (ProcCount == 0)
        {
          lock (clsInMod.SignalLock)
            Signal.MsgQueue.Enqueue(new typProgress(WorkDescr, "Ferdig! (ingen oppdatering var nødvendig)", 0, TimeSpan.Zero, false));
          return true;
        }

        // The connection is opened only after a successful GetModifiedList; the batch loop further
        // down also runs only while ret stays true.
        if (ret)
        {
          //koble til database
          bool DBIsOpen = ConnectToDB(out DBconn, out DBSystem, Signal, connstr);
          if (!DBIsOpen)
            throw new InvalidOperationException("Oppkobling feilet");
          adapter = DBconn.GetAdapter();
        }

        //let etter endete/nye objekter i DB
        if (ForceIt <= 0 || ForceIt == 2)
        {
          // The conflict check uses its own temp table, filled with all of Modified at once. Every
          // temp table name goes into tempTabs so that the finally drops it.
          string bygningtempname = GetTempTableName("BygningEdit_");
          tempTabs.Add(bygningtempname);


          DataSet = new DataSet();
          ret = MakeBygningEdit(
            DBconn,
            DBSystem,
            Modified,
            DataSet,
            adapter,
            bygningtempname,
            true,
            WorkDescr,
            "Fyller temporær tabell 'BygningEdit_*')",
            Signal,
            ref stop);

          if (ret)
          {
            // The join returns only those modified buildings that already exist in Bygning, with
            // who changed each of them last and when.
            List<Hashtable> bygninger = DBconn.GetDataTable(
              "SELECT Bygning.id, Bygning.endretAv, Bygning.endretDen FROM " +
              "Bygning INNER JOIN " + bygningtempname + " ON Bygning.id =" +
              bygningtempname + ".id");

            bool endret = false;
            foreach (Hashtable bygning in bygninger)
            {
              long objid;
              Hash2Lng(bygning, "ID", out objid);
              DBEndretDato = CU.DecodeISODateString((string)bygning["ENDRETDEN"], "_");
              if (bygning["ENDRETAV"] != DBNull.Value)
                EndretAv = (string)bygning["ENDRETAV"];
              else
                EndretAv = "[Ukjent]";

              // An originalDBDato of DateTime.MaxValue marks a building that was never read from
              // the database. For a building that was read, a positive FuzzyDateTimeCompare result
              // (called with 15 as its third argument) means the stored date is later, so the
              // status is DBErNyest, a conflict; otherwise it is RAMErNyest.
              if (arbeid[dict1[objid]].originalDBDato < DateTime.MaxValue)
              {
                if (CU.FuzzyDateTimeCompare(DBEndretDato, arbeid[dict1[objid]].originalDBDato, 15) > 0)
                {
                  DBEndretData.Add(
                    objid,
                    new DBEndretStruct {EndretAv = EndretAv, EndretDen = DBEndretDato, status = enDBEndret.DBErNyest});
                  endret = true;
                }
                else
                  DBEndretData.Add(
                    objid,
                    new DBEndretStruct
                      {EndretAv = EndretAv, EndretDen = DBEndretDato, status = enDBEndret.RAMErNyest});
              }
              else
              {
                // A building that is new in memory but whose number already exists in the database
                // counts as a conflict as well.
                DBEndretData.Add(
                  objid,
                  new DBEndretStruct {EndretAv = EndretAv, EndretDen = DBEndretDato, status = enDBEndret.NyFinnesOgsåIDB});
                endret = true;
              }
            }

            // Every modified building gets an entry so the dialog can show all of them. Buildings
            // absent from the database get DateTime.MaxValue and NyFantesIkkeIDB.
            foreach (long o in Modified)
            {
              if (!DBEndretData.ContainsKey(o))
              {
                DBEndretData.Add(
                  o,
                  new DBEndretStruct
                    {
                      EndretAv = "",
                      EndretDen = DateTime.MaxValue,
                      status = enDBEndret.NyFantesIkkeIDB
                    });
              }
            }

            // Only a conflict opens the dialog. OK replaces DBop with the user's choice for each
            // building. Cancel sets stop and returns, so the finally posts the abort message and
            // drops the temp table.
            if (endret)
            {
              frmDBmodBygg temp = new frmDBmodBygg();
              temp.SetData(Modified, arbeid, dict1, DBEndretData);

              if (temp.ShowDialog() == DialogResult.OK)
                DBop = temp.GetData();
              else
              {
                ProcCount = 0;
                stop = true;
                return true;
              }
            }
          }
        }


        //rydd og forbered
        int pStart = 0;
        int pStop;
        bool ImLastBatch = false;
        int sqlBatchSize;

        // Example: 1200 changed buildings with CurrBatchSize 500 give the batches 0–499, 500–999
        // and 1000–1199, with the last pStop clamped to Count−1. ImLastBatch is set only when all
        // of Modified fits in one batch, and here it decides whether the sub-step progress
        // messages are posted.
        if (Modified.Count > CurrBatchSize)
          sqlBatchSize = CurrBatchSize;
        else
        {
          sqlBatchSize = Modified.Count;
          ImLastBatch = true;
        }
        CU.CalcNDiff(Modified.Count, 5, 20);

        while ((ret) && (pStart < Modified.Count))
        {
          pStop = pStart + sqlBatchSize - 1;
          if (pStop >= Modified.Count)
            pStop = Modified.Count - 1;

          clsImport.ClearBygninger(Writing);

          Writingslist.Clear();

          // The previous batch's transaction has already been committed or rolled back, so it is
          // only disposed here. A fresh DataSet, a new adapter and cleared lookups keep rows and
          // objects from the earlier batch from being written again.
          if (transaction != null)
          {
            transaction.Dispose();
            transaction = null;
          }

          //db write ops are NOT performed in same transaction
          //as data is read as not to lock the db

          //cleanup in previous intereation, release memory if possible
          if (DataSet != null)
          {
            DataSet.Clear();
            DataSet.Dispose();
          }
          DataSet = new DataSet();

          if (adapter != null)
          {
            adapter = null;
          }
          adapter = DBconn.GetAdapter();

          tabledict.Clear();
          Dictgetname.Clear();
          reftable.Clear();
          clsImport.ClearBygninger(ToBeDeleted);
          IDs.Clear();

          GC.Collect();


          // Clones are merged and written, not the arbeid objects themselves, and toBeDeleted is
          // set on each clone from its source. Writingslist keeps the building numbers in batch
          // order, for the temp table and for updating arbeid after the commit.
          for (var i = pStart; i <= pStop; i++)
          {
            arbeidIx = dict1[Modified[i]];
            Writing.Add(arbeid[arbeidIx].Clone(DBkonfig));
            Writing[Writing.Count - 1].toBeDeleted = arbeid[arbeidIx].toBeDeleted;

            Writingslist.Add(arbeid[arbeidIx].bygningsnummer);
          }

          lock (clsInMod.SignalLock)
            Signal.MsgQueue.Enqueue(new typProgress(WorkDescr, "Lagring av bygninger pågår"));


          //lag temporær BygningEdit_X og hent riktig data til den, ikke i transaction p.g.a. Access
          string bygningtempname = GetTempTableName("BygningEdit_");
          // Each batch gets a new temp table holding only that batch's building numbers, so
          // GetAllTables loads only their rows.
          tempTabs.Add(bygningtempname);

          // The steps are chained with ret &&, so no later step runs after the first failure. The
          // batch still reaches the rollback, and the loop condition then ends the loop.
          ret = ret && MakeBygningEdit
            (
              DBconn,
              DBSystem,
              Writingslist,
              DataSet,
              adapter,
              bygningtempname,
              ImLastBatch,
              WorkDescr,
              "Fyller temporær tabell 'BygningEdit_*')",
              Signal,
              ref stop
            );

          //hent riktig data fra databasen til datasettet
          ret = ret &&
                GetAllTables(
                  DBconn,
                  tabledict,
                  DataSet,
                  adapter,
                  Dictgetname,
                  bredde,
                  reftable,
                  "",
                  true,
                  bygningtempname,
                  ImLastBatch,
                  WorkDescr,
                  "Fyller tabeller med data fra database",
                  Signal,
                  ref stop
                );

          //pluggs til arbeid
          if (ret)
            ret = ret &&
                  UpdateObjects(
                    ToBeDeleted,
                    tabledict,
                    DBkonfig,
                    bredde,
                    reftable,
                    ImLastBatch,
                    WorkDescr,
                    "Fyller objekter med data fra tabeller",
                    DBVerM, DBVerS, Signal, ref stop);

          //hvis punkterte må flettes mot databasen
          if (ret)
            ret = ret && DBFlettBygninger(
              ToBeDeleted,
              Writing,
              dict0,
              DBop,
              ImLastBatch,
              WorkDescr,
              Signal);

          //IDs brukes for å slette de postene som ikke er i minnet
          //og må slettes fra databasen
          if (ret)
          {
            if (ImLastBatch)
            {
              lock (clsInMod.SignalLock)
                Signal.MsgQueue.Enqueue(new typProgress(WorkDescr, "Indekserer objekter"));
            }
            // GetAllIDs collects into IDs every row id that each merged building references, table
            // by table; this must finish before the orphan scan below reads IDs.
            for (j = 0; j < ToBeDeleted.Count; j++)
            {
              lock (clsInMod.SignalLock)
                if (Signal.StoppIO.stoppSignal == enuStoppSignal.Cancel)
                {
                  stop = true;
                  ret = false;
                  break;
                }
              ToBeDeleted[j].GetAllIDs(IDs);
            }
          }

          if (ret)
          {
            // Access_2003_OleDB gets no transaction, so transaction stays null when it is passed
            // to UpdateTables and DeleteIDBatch.
            if (DBSystem != enDBSystem.Access_2003_OleDB)
              transaction = DBconn.conn.BeginTransaction();

            if (ImLastBatch)
            {
              lock (clsInMod.SignalLock)
                Signal.MsgQueue.Enqueue(
                  new typProgress(WorkDescr, "Oppdaterer tabeller med data fra objekter"));
            }
            // UpdateDBTable gets the object's index j and writes the object's values into the
            // loaded tables. The first failure sets ret false, which leads to the rollback below.
            for (j = 0; j < ToBeDeleted.Count; j++)
            {
              lock (clsInMod.SignalLock)
                if (Signal.StoppIO.stoppSignal == enuStoppSignal.Cancel)
                {
                  stop = true;
                  ret = false;
                  break;
                }
              if (!ToBeDeleted[j].UpdateDBTable(j, tabledict, reftable, bredde, Signal.ErrorQueue))
              {
                ret = false;
                break;
              }
            }
          }

          if (ret)
          {
            if (ImLastBatch)
            {
              lock (clsInMod.SignalLock)
                Signal.MsgQueue.Enqueue(
                  new typProgress(WorkDescr, "Lager oversikt over data som skal fjernes fra database"));
            }
            ToBeDeletedNos.Clear();
            // Each table is scanned from its last row because RemoveAt shifts the later rows down.
            // RemoveAt takes the row out of the DataTable entirely rather than marking it deleted,
            // so UpdateTables does not touch it. Its id is queued here for the explicit delete
            // that follows. The bygning table is skipped; its deletions come from ToBeDeletedNos.
            foreach (string tablestr in taborder)
            {
              lock (clsInMod.SignalLock)
                if (Signal.StoppIO.stoppSignal == enuStoppSignal.Cancel)
                {
                  stop = true;
                  ret = false;
                  break;
                }

              if (tablestr != "bygning")
              {
                if (tabledict.ContainsKey(tablestr))
                {
                  if (!ToBeDeletedIDs.ContainsKey(tablestr))
                    ToBeDeletedIDs.Add(tablestr, new List<byte[]>());
                  else
                    ToBeDeletedIDs[tablestr].Clear();

                  int IDfield = tabledict[tablestr].Columns.IndexOf("id");
                  for (int i = tabledict[tablestr].Rows.Count - 1; i >= 0; i--)
                  {
                    idbyte = (Byte[])tabledict[tablestr].Rows[i][IDfield];
                    tablename = CU.Bytes2Hash(idbyte);
                    // Example: if a table holds rows with ids A, B and C and IDs lists only A for
                    // that table, then B and C are removed and queued. A table with no entry in
                    // IDs loses all of its loaded rows.
                    if (!IDs.ContainsKey(tablestr) || !IDs[tablestr].ContainsKey(tablename))
                    {
                      tabledict[tablestr].Rows.RemoveAt(i);
                      ToBeDeletedIDs[tablestr].Add(idbyte);
                    }
                  }
                }
              }
            }


            // A building flagged for deletion is removed from the database unless the operation
            // chosen for it is BeholdIDB.
            foreach (var objekt in ToBeDeleted)
              if (objekt.toBeDeleted && DBop[dict0[objekt.bygningsnummer]] != enDBop.BeholdIDB)
                ToBeDeletedNos.Add(objekt.bygningsnummer);

          }

          // Writes the inserts and changes of all loaded tables in taborder inside the batch
          // transaction, before the explicit deletes.
          ret = ret && UpdateTables(
                      DBconn,
                      taborder,
                      tabledict,
                      DataSet,
                      adapter,
                      transaction,
                      Dictgetname,
                      bredde,
                      ImLastBatch,
                      WorkDescr,
                      "Oppdaterer databasetabell",
                      Signal,
                      ref stop
                    );


          if (ret)
          {
            if (ImLastBatch)
            {
              lock (clsInMod.SignalLock)
                Signal.MsgQueue.Enqueue(
                  new typProgress(WorkDescr, "Fjerner gamle data fra database"));
            }
            string table = "";
            try
            {
              // Deletes in reverse taborder, so child tables are emptied before the building rows
              // they refer to. A table not read at this width (no entry in ToBeDeletedIDs) is left.
              for (int tableix = taborder.Count - 1; tableix >= 0; tableix--)
              {
                table = taborder[tableix];
                if (table == "bygning")
                  DBBatchInserterDeleter<long>.DeleteIDBatch(
                    DBconn, transaction, table, ToBeDeletedNos, 500);
                else if (ToBeDeletedIDs.ContainsKey(table))
                  DBBatchInserterDeleter<byte[]>.DeleteIDBatch(
                    DBconn, transaction, table, ToBeDeletedIDs[table], 500);
              }
            }
            catch (Exception exp)
            {
              throw new Exception("Error deleting rows from table '" + table + "' (" + exp.Message +
                                  ")");
            }
          }

          // ret decides between commit and rollback, covering the writes and the deletes of the
          // whole batch together.
          if (DBSystem != enDBSystem.Access_2003_OleDB)
          {
            if (ret)
              transaction.Commit();
            else
              if (transaction != null)
              transaction.Rollback();
          }

          // Runs only after a successful batch. Buildings kept as stored get toBeDeleted cleared
          // in arbeid and trigger the warning after the loop. Buildings that were written get
          // SetDBInfo on the arbeid object, not on the clone.
          if (ret)
          {
            for (int i = 0; i < Writingslist.Count; i++)
            {
              if (DBop[dict0[Writingslist[i]]] == enDBop.BeholdIDB)
              {
                Indices_Deleted = true;
                arbeid[dict1[Writingslist[i]]].toBeDeleted = false;
              }
              else if (DBop[dict0[Writingslist[i]]] == enDBop.SkrivTilIDB)
              {
                arbeid[dict1[Writingslist[i]]].SetDBInfo();
              }
            }
          }

          // pStart advances by the full batch size; the loop ends once pStart passes
          // Modified.Count or after a failure.
          pStart += sqlBatchSize;
        }

        if ((ret) && (Indices_Deleted))
        {
          MessageBox.Show(
            "ADVARSEL: Ved lagring av bygninger til database ble det for én eller flere " +
            "bygninger valgt å IKKE overskrive tilsvarende bygning i databasen.\n\n" +
            "Disse bygningene vil derfor nå være i uoverensstemmelse med tilsvarende " +
            "bygninger i databasen",
            "Lagre bygninger",
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);
        }
      }
      catch (Exception exp)
      {
        // A failing rollback is swallowed so that the original exception is the one that gets
        // reported.
        try
        {
          if (transaction != null)
            transaction.Rollback();
        }
        catch
        {
        }

        lock (clsInMod.SignalLock)
          CU.SetError(
            Signal.ErrorQueue,
            exp,
            "Feil ved lagring av bygninger til database",
            ModName
          );
        ret = false;
      }
      finally
      {
        // A cancel takes precedence and posts only the abort message; a failure without a cancel
        // posts the error variant.
        lock (clsInMod.SignalLock)
        {
          if (stop)
          {
            Signal.MsgQueue.Enqueue(
              new typProgress(WorkDescr, "Lagring av bygninger avbrutt", 0, TimeSpan.Zero, false));
          }
          else
          {
            if (!ret)
            {
              Signal.MsgQueue.Enqueue(
                new typProgress(
                  WorkDescr,
                  "Lagring av bygninger avbrutt pga feil",
                  0, TimeSpan.Zero,
                  false)
              );
            }
          }
        }

        // Every temp table is dropped, reconnecting first if the connection is missing or closed.
        // noTabToDelete counts the tables not yet dropped. An exception ends the loop, so the
        // remaining tables stay in that count for the warning below, and it also sets ret to
        // false.
        int noTabToDelete = tempTabs.Count;
        try
        {
          foreach (string tempTab in tempTabs)
          {
            NoneIsRead = DBconn != null && DBconn.conn.State == ConnectionState.Open;

            if (!NoneIsRead)
              NoneIsRead = ConnectToDB(out DBconn, out DBSystem, Signal, connstr);

            NoneIsRead = NoneIsRead && DBconn.Execute("DROP TABLE " + tempTab);

            if (NoneIsRead)
              noTabToDelete--;
            else
              tempTabsNotDeleted.Add(tempTab);
          }
        }
        catch (Exception e)
        {
          lock (clsInMod.SignalLock)
            CU.SetError(Signal.ErrorQueue, "DeleteTempTab", "Feil ved sletting av temporære tabeller: " + e.Message, ModName);
          ret = false;
        }
        finally
        {
          if (noTabToDelete > 0)
            lock (clsInMod.SignalLock)
              Signal.MsgQueue.Enqueue(new typProgress("DeleteTempTab",
                "Feil ved sletting av midlertidige tabeller: " + noTabToDelete.ToString() + " av " +
                tempTabs.Count.ToString() + " ble ikke slettet!", 0, TimeSpan.Zero, false));
        }

        // The connection is closed only after the temp tables are dropped, because the drops need
        // it.
        if (DBconn != null)
          DBconn.CloseConnection(null);



        if (transaction != null)
          transaction.Dispose();
        if (DataSet != null)
        {
          DataSet.Clear();
          DataSet.Dispose();
        }

        GC.Collect();
      }

      return ret;
    }

    /// <summary>
    /// Copies the buildings selected by filter from the database at connstrA to the one at
    /// connstrB. Returns false on an error or a cancel. SkipIndex stays true for the whole copy and
    /// is reset in finally.
    /// </summary>
    private static bool KopierBygninger(
      enDatabredde bredde,
      string           filter,
      clsSignal        Signal,
      string           connstrA,
      string           connstrB)
    {
      IDbDataAdapter adapter = null;
      IDbDataAdapter addedTotablesapter = null;
      IDbTransaction transaction = null;
      DataSet fromDataSet = new DataSet();
      DataSet toDataSet = new DataSet();
      Dictionary<string, DataTable> fromtables = new Dictionary<string, DataTable>();
      Dictionary<string, DataTable> totables = new Dictionary<string, DataTable>();
      Dictionary<string, dlgGetDBFields> Dictgetname = new Dictionary<string, dlgGetDBFields>();
      Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> reftable = new Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>>();
      int i;
      bool ret = true;
      bool stop = false;
      string WorkDescr = "DB Kopiere data";
      int verM, verS;
      enDBSystem DBSystem = enDBSystem.Unknown;
      clsDataIO DBconnFrom = null;
      Konfigurasjon DBkonfig = null;

      try
      {
        SkipIndex = true;

        // A's configuration and version are read first, and OppdaterDBSituasjoner is then called
        // with that configuration against B, before any rows are loaded.
        ret = ret && HentDBKonfig(out DBkonfig, out verM, out verS, Signal, connstrA);

        ret = ret && OppdaterDBSituasjoner(DBkonfig, Signal, connstrB, true);

        if (ret)
        {
          bool DBIsOpen = ConnectToDB(out DBconnFrom, out DBSystem, Signal, connstrA);
          if (!DBIsOpen)
            throw new InvalidOperationException("Oppkobling til database A feilet");
          adapter = DBconnFrom.GetAdapter();
        }
        ret = ret &&
              GetAllTables(
                DBconnFrom,
                fromtables,
                fromDataSet,
                adapter,
                Dictgetname,
                bredde,
                reftable,
                filter,
                false,
                "",
                true,
                WorkDescr,
                "Henter tabeller fra database A",
                Signal,
                ref stop);

        // A's connection is closed once its tables are loaded. reftable and Dictgetname are
        // cleared so that B's load rebuilds them, and from here on DBconnFrom holds B's
        // connection.
        if (DBconnFrom != null)
          DBconnFrom.CloseConnection(null);
        DBconnFrom = null;


        reftable.Clear();
        Dictgetname.Clear();

        if (ret)
        {
          bool DBIsOpen = ConnectToDB(out DBconnFrom, out DBSystem, Signal, connstrB);
          if (!DBIsOpen)
            throw new InvalidOperationException("Oppkobling til database B feilet");
          addedTotablesapter = DBconnFrom.GetAdapter();
        }

        ret = ret &&
              GetAllTables(
                DBconnFrom,
                totables,
                toDataSet,
                addedTotablesapter,
                Dictgetname,
                bredde,
                reftable,
                filter,
                false,
                "",
                true,
                WorkDescr,
                "Henter tabeller fra database B",
                Signal,
                ref stop);

        // The transaction is opened on B's connection; on Access_2003_OleDB it stays null.
        if ((ret) && (DBSystem != enDBSystem.Access_2003_OleDB))
        {
          transaction = DBconnFrom.conn.BeginTransaction();
        }

        if (ret)
        {
          lock (clsInMod.SignalLock)
            Signal.MsgQueue.Enqueue(new typProgress(WorkDescr, "Kopierer innhold mellom tabeller", -999, TimeSpan.Zero, false));

          // Every table in taborder must exist in both fromtables and totables; a missing one
          // raises KeyNotFoundException, which the catch reports. ImportRow copies the row with
          // its values and state. SetAdded, which accepts only unchanged rows, then marks each
          // copy as added so that UpdateTables inserts it into B.
          foreach (string tablestr in taborder)
          {
            for (i = 0; i < fromtables[tablestr].Rows.Count; i++)
            {
              totables[tablestr].ImportRow(fromtables[tablestr].Rows[i]);
              totables[tablestr].Rows[totables[tablestr].Rows.Count - 1].SetAdded();
            }
          }
        }

        // ImLastBatch is passed as true because the copy is done in a single pass.
        ret = ret && UpdateTables(
                    DBconnFrom,
                    taborder,
                    totables,
                    toDataSet,
                    addedTotablesapter,
                    transaction,
                    Dictgetname,
                    bredde,
                    true,
                    WorkDescr,
                    "Oppdaterer databasetabell",
                    Signal,
                    ref stop);

        if (DBSystem != enDBSystem.Access_2003_OleDB)
        {
          if (ret)
            transaction.Commit();
          else
            if (transaction != null)
            transaction.Rollback();
        }

        // These reports sit inside the try, so the catch posts its own abort message instead of
        // reaching them.
        lock (clsInMod.SignalLock)
        {
          if (stop)
          {
            Signal.MsgQueue.Enqueue(new typProgress(WorkDescr, "Kopiering av bygninger avbrutt", 0, TimeSpan.Zero, false));
          }
          else
          {
            if (!ret)
              Signal.MsgQueue.Enqueue(new typProgress(WorkDescr, "Kopiering av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
          }
        }
      }
      catch (Exception exp)
      {
        try
        {
          if (transaction != null)
            transaction.Rollback();
        }
        catch
        {
        }

        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress(WorkDescr, "Kopiering av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
          CU.SetError(Signal.ErrorQueue, exp, "Feil ved kopiering av bygninger mellom databaser", ModName);
        }
        ret = false;
      }
      finally
      {
        // SkipIndex is reset even after an error, and both DataSets are cleared and disposed
        // whatever the outcome.
        SkipIndex = false;
        if (DBconnFrom != null)
          DBconnFrom.CloseConnection(null);

        if (transaction != null)
          transaction.Dispose();
        if (fromDataSet != null)
        {
          fromDataSet.Clear();
          fromDataSet.Dispose();
        }
        if (toDataSet != null)
        {
          toDataSet.Clear();
          toDataSet.Dispose();
        }

        GC.Collect();
      }

      return ret;
    }
  }
}
