using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using CommonUtils;
using ZedGraph;

namespace Innemodul
{
    /// <summary>
    /// Delete and insert in batches to speed up the process.
    /// Delete used when many rows need to be deleted before inserting new values
    /// Insert used when many rows need to be inserted without deletion
    /// The commands run on the clsDataIO connection, within the given transaction, with the ids
    /// as parameters.
    /// </summary>
    class DBBatchInserterDeleter<PKType>
    {
        /// <summary>
        /// Insert "all" values in table
        /// </summary>
        public static bool InsertIDBatch(clsDataIO dbconn, IDbTransaction trans, 
            string tabname, List<PKType> Ids, 
            clsSignal Signal, ref Boolean Avbryt)
        {
            bool ret = true;
            try
            {
                int batchSize = clsDatabase.CurrBatchSize;
                int totInsCount = 0;
                int insCount;

                // insert using batches
                if (Ids.Count > batchSize) 
                {
                    IDbCommand batchInsertRowCommand = CreateInsertIDCommand(dbconn, trans,
                        tabname, batchSize);
                    // The number of full batches is Ids.Count / batchSize. With 1250 ids and a
                    // size of 500, two batches run and 250 ids are left for the remainder command.
                    for (int batchCount = Ids.Count / batchSize; batchCount > 0; batchCount--)
                    {
                        for (insCount = 0; insCount < batchSize; insCount++)
                        {
                            // totInsCount carries on across batches and into the remainder, so
                            // each id is bound exactly once and in list order.
                            PKType id = Ids[totInsCount];
                            ((IDataParameter)batchInsertRowCommand.Parameters[insCount]).Value = id;
                            totInsCount++;
                        }
                        batchInsertRowCommand.ExecuteNonQuery();
                        // The stop request is checked only after a batch has executed. Batches
                        // already run stay in the transaction, and rolling them back is left to
                        // the caller.
                        lock (clsInMod.SignalLock)
                        {
                            if (Signal.StoppIO.stoppSignal == enuStoppSignal.Stopp)
                            {
                                Avbryt = true;
                                ret = false;
                                break;
                            }
                        }
                    }
                }
      
                // Avbryt is also checked on entry. If the caller passes it in as true, the
                // remainder is not inserted, and the method still returns true unless a batch
                // stopped it.
                if (!Avbryt) 
                {
                    // insert rest
                    int leftCount = Ids.Count - totInsCount;
                    if (leftCount > 0)
                    {
                        // The remainder gets its own command sized to leftCount. The full-size
                        // command would have unbound parameters left over.
                        IDbCommand leftInsertRowCommand = CreateInsertIDCommand(dbconn, trans,
                        tabname, leftCount);
                        for (insCount = 0; insCount < leftCount; insCount++)
                        {
                            PKType id = Ids[totInsCount];
                            ((IDataParameter)leftInsertRowCommand.Parameters[insCount]).Value = id;
                            totInsCount++;
                        }
                        leftInsertRowCommand.ExecuteNonQuery();
                    }
                }
                return ret;
            }
            catch (Exception e)
            {
                // Errors go to the shared queue under the same lock that guards the stop signal.
                // The exception is not rethrown, so callers see only the false return.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Signal.ErrorQueue, e, "Feil ved innsetting av rader i tabell '" + tabname + "'", 
                        "InModDatabase");
                }
                return false;
            }
        }

        /// <summary>
        /// Delete the rows with the given ids from table, in batches of delBatchSize ids, within
        /// trans. An error is thrown to the caller, who names the table and rolls back.
        /// </summary>
        public static void DeleteIDBatch(clsDataIO dbconn, IDbTransaction trans, string tabname, List<PKType> Ids, 
            int delBatchSize)
        {
            // The callers pass 500 (delete in smaller batch) instead of
            // clsDatabase.CurrBatchSize. Every id becomes one placeholder in a single IN list.
            int totDelCount = 0;
            int delCount;
            if (Ids.Count > delBatchSize)
            {
                IDbCommand batchDeleteLineCommand = CreateDeleteIDCommand(dbconn, trans,
                    tabname, delBatchSize);
                // With 1100 ids this runs two batches of 500 and then deletes the remaining
                // 100 in one command.
                for (int delBatchCount = Ids.Count / delBatchSize; delBatchCount > 0; delBatchCount--)
                {
                    for (delCount = 0; delCount < delBatchSize; delCount++)
                    {
                        PKType id = Ids[totDelCount];
                        ((IDataParameter)batchDeleteLineCommand.Parameters[delCount]).Value = id;
                        totDelCount++;
                    }
                    batchDeleteLineCommand.ExecuteNonQuery();
                }
                batchDeleteLineCommand.Dispose();
            }
            // delete rest
            int leftDelete = Ids.Count - totDelCount;
            if (leftDelete > 0)
            {
                IDbCommand leftDelCommand = CreateDeleteIDCommand(dbconn, trans,
                tabname, leftDelete);
                for (delCount = 0; delCount < leftDelete; delCount++)
                {
                    PKType id = Ids[totDelCount];
                    ((IDataParameter)leftDelCommand.Parameters[delCount]).Value = id;
                    totDelCount++;
                }
                leftDelCommand.ExecuteNonQuery();
                leftDelCommand.Dispose();
            }
        }

        /// <summary>
        /// Builds one prepared command with batchSize separate single-column inserts into tabname,
        /// all run within trans.
        /// </summary>
        public static IDbCommand CreateInsertIDCommand(clsDataIO dbconn, IDbTransaction trans, 
            string tabname, int batchSize) 
        {
            IDbCommand batchInsertLineCommand = dbconn.conn.CreateCommand();
            batchInsertLineCommand.Transaction = trans;
            // compose batch insert command string
            StringBuilder commStr = new StringBuilder();
            for (int i = 0; i < batchSize; i++)
            {
                // Each statement names its own parameter (@id0, @id1, ...): SQLite binds a
                // positional ? only within one statement.
                commStr.Append("insert into " + tabname + " values (@id" + i.ToString() + "); ");
                // The key type is checked once per placeholder. Any type other than byte[] or long
                // throws here, and the callers report that as a failure.
                if (typeof(PKType) == typeof(byte[]))
                {
                    batchInsertLineCommand.Parameters.Add(IDParameter(batchInsertLineCommand, DbType.Binary, 16, "@id" + i.ToString()));
                }
                else if (typeof(PKType) == typeof(long))
                {
                    batchInsertLineCommand.Parameters.Add(IDParameter(batchInsertLineCommand, DbType.Int64, 0, "@id" + i.ToString()));
                } 
                else
                {
                    throw new ApplicationException("Unknown primary key type " + typeof(PKType).ToString());
                }
            }
            // Only the trailing space is trimmed, so the text ends in "(@idN);". One named
            // parameter is added per statement, so the parameter count equals batchSize.
            commStr.Remove(commStr.Length - 1, 1);
            batchInsertLineCommand.CommandText = commStr.ToString();
            // Prepare is called once here. Batches then only rebind parameter values and run the
            // same command text again.
            batchInsertLineCommand.Prepare();
            return batchInsertLineCommand;
        }

        /// <summary>
        /// Builds one prepared delete that matches batchSize ids in the id column, run within
        /// trans.
        /// </summary>
        public static IDbCommand CreateDeleteIDCommand(clsDataIO dbconn, IDbTransaction trans, 
            string tabname, int batchSize)
        {
            IDbCommand batchDeleteLineCommand = dbconn.conn.CreateCommand();
            batchDeleteLineCommand.Transaction = trans;
            // use "in" statement when deleting
            StringBuilder commStr = new StringBuilder("delete from " + tabname + " where id in (");
            for (int i = 0; i < batchSize; i++)
            {
                String paramSt = "?,";
                commStr.AppendFormat(paramSt);
                if (typeof(PKType) == typeof(byte[]))
                {
                    batchDeleteLineCommand.Parameters.Add(IDParameter(batchDeleteLineCommand, DbType.Binary, 16, null));
                }
                else if (typeof(PKType) == typeof(long))
                {
                    batchDeleteLineCommand.Parameters.Add(IDParameter(batchDeleteLineCommand, DbType.Int64, 0, null));
                }
                else
                {
                    throw new ApplicationException("Unknown primary key type " + typeof(PKType).ToString());
                }
            }
            // Drops the comma after the last "?" so the list closes as "?,?,?)". There is one
            // parameter for each placeholder.
            commStr.Remove(commStr.Length - 1, 1);
            commStr.Append(")");
            batchDeleteLineCommand.CommandText = commStr.ToString();
            batchDeleteLineCommand.Prepare();
            return batchDeleteLineCommand;
        }

        /// <summary>
        /// One id parameter of the command, of type typ (size: bytes of a binary id), named
        /// name, or positional (?) when name is null.
        /// </summary>
        private static IDbDataParameter IDParameter(IDbCommand cmd, DbType typ, int size, string name)
        {
            IDbDataParameter p = cmd.CreateParameter();
            if (name != null) p.ParameterName = name;
            p.DbType = typ;
            if (size > 0) p.Size = size;
            return p;
        }
    }
}
