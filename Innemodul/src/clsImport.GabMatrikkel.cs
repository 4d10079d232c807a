/*
 * Merges building-element lists and imports buildings from the Matrikkel, either from a delimited
 * text file or from an Oracle database. FlettKonstruksjoner merges one Bygningselement list into
 * another according to an enFletting mode. FraGAB_TXTCSV reads a file line by line, reprojects
 * coordinates to 25833 when the source system differs, and passes each row to Matrikkel2Bygning.
 * FraMatrikkel_DB fetches data in batches of up to 1000 building numbers and sends each row to one
 * of three handlers. Each method checks the shared HardAbort stop signal and reports progress
 * through queues guarded by clsInMod.SignalLock. On abort or exception, each method clears the
 * lists it filled and returns false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using CommonUtils;
using ThinkGeo.MapSuite.Core;

namespace Innemodul
{
    public partial class clsImport
    {
        /// <summary>
        /// <para type="en">Fletter konstruksjonene.</para>
        /// <para type="no">Flette konstruksjonene.</para>
        /// </summary>
        private static bool FlettKonstruksjoner(SBindingList<Bygningselement> liste, SBindingList<Bygningselement> other, enFletting fletting, string What, clsSignal signal)
        {
            // These two modes leave both lists untouched, count as success and queue no progress
            // message.
            if (fletting == enFletting.Irrelevant || fletting == enFletting.SpørBruker)
            {
                return true;
            }

            bool ok = true;
            bool hadStoppSignal = false;

            int i;
            // h maps each konstruksjonsId in liste to its position. It is built separately in each
            // mode. A duplicate id in liste makes Add throw, and the catch then empties both
            // lists.
            var h = new Dictionary<string, int>();
            // fav remembers which ids were favourites before the merge, so the flag survives items
            // being swapped out. It is filled before the try, so a duplicate favourite id throws
            // straight to the caller instead of being caught below.
            var fav = new Dictionary<string, bool>();
            foreach (Bygningselement b in liste)
            {
                if (b.favoritt)
                {
                    fav.Add(b.konstruksjonsId, true);
                }
            }
            try
            {
                // Only this start message is queued on a successful merge; closing messages are
                // queued only on abort or failure.
                lock(clsInMod.SignalLock) { signal.MsgQueue.Enqueue(new typProgress(What,"Fletting av konstruksjoner pågår",-999f,TimeSpan.Zero,true)); }
                // Bytt puts the objects from other into liste in place of all its contents. It
                // does not check the stop signal.
                if (fletting == enFletting.Bytt)
                {
                    liste.Clear();
                    for (i = 0; i < other.Count; i++)
                    {
                        other[i].ClearNotify();
                        liste.Add(other[i]);
                    }
                }
                else if (fletting == enFletting.Erstatt)
                {
                    // Erstatt replaces a matching item at its own index with RemoveAt followed by
                    // Insert, so the list order and the positions stored in h stay valid. New ids
                    // are appended at the end. Example: liste [A,B] and other [B,C] give [A,B(from
                    // other),C]. h is not updated when items are appended, so two new entries with
                    // the same id are both added.
                    for (i = 0; i < liste.Count; i++)
                    {
                        h.Add(liste[i].konstruksjonsId, i);
                    }
                    for (i = 0; i < other.Count; i++)
                    {
                        // The stop signal is checked once per incoming item. Breaking out leaves a
                        // partial merge, and the abort branch below clears it.
                        lock (clsInMod.SignalLock) { if (signal.StoppIO.stoppSignal==enuStoppSignal.HardAbort) { hadStoppSignal=true; ok=false; break; } }
                        if (h.ContainsKey(other[i].konstruksjonsId))
                        {
                            other[i].ClearNotify();
                            liste.RemoveAt(h[other[i].konstruksjonsId]);
                            liste.Insert(h[other[i].konstruksjonsId],other[i]);
                        }
                        else
                        {
                            other[i].ClearNotify();
                            liste.Add(other[i]);
                        }
                    }
                }
                else if (fletting == enFletting.Oppdater)
                {
                    // Oppdater keeps the existing object and merges the incoming data into it at
                    // full width. Ids not yet present are appended as new items.
                    for (i = 0; i < liste.Count; i++)
                    {
                        h.Add(liste[i].konstruksjonsId, i);
                    }
                    for (i = 0; i < other.Count; i++)
                    {
                        lock (clsInMod.SignalLock) { if (signal.StoppIO.stoppSignal == enuStoppSignal.HardAbort) { hadStoppSignal = true; ok = false; break; } }
                        if (h.ContainsKey(other[i].konstruksjonsId))
                        {
                            liste[h[other[i].konstruksjonsId]].Merge(other[i],enFletting.Oppdater,enDatabredde.Full);
                        }
                        else
                        {
                            other[i].ClearNotify();
                            liste.Add(other[i]);
                        }
                    }
                }
                else if (fletting == enFletting.Vask)
                {
                    // Vask only merges into items that already exist. Incoming ids not in liste
                    // are ignored, so the list never grows.
                    for (i = 0; i < liste.Count; i++)
                    {
                        h.Add(liste[i].konstruksjonsId, i);
                    }
                    for (i = 0; i < other.Count; i++)
                    {
                        lock (clsInMod.SignalLock) { if (signal.StoppIO.stoppSignal == enuStoppSignal.HardAbort) { hadStoppSignal = true; ok = false; break; } }
                        if (h.ContainsKey(other[i].konstruksjonsId))
                        {
                            liste[h[other[i].konstruksjonsId]].Merge(other[i],enFletting.Oppdater,enDatabredde.Full);
                        }
                    }
                }
                else if (fletting == enFletting.Tilføy)
                {
                    // Tilføy only appends ids that are not yet present. Existing items are left
                    // unchanged.
                    for (i = 0; i < liste.Count; i++)
                    {
                        h.Add(liste[i].konstruksjonsId, i);
                    }
                    for (i = 0; i < other.Count; i++)
                    {
                        lock (clsInMod.SignalLock) { if (signal.StoppIO.stoppSignal == enuStoppSignal.HardAbort) { hadStoppSignal = true; ok = false; break; } }
                        if (!h.ContainsKey(other[i].konstruksjonsId))
                        {
                            other[i].ClearNotify();
                            liste.Add(other[i]);
                        }
                    }
                }
                else if (fletting == enFletting.Manuell)
                {
                    // This exception is caught below, so choosing Manuell empties both lists and
                    // returns false.
                    throw new Exception("Manuell fletting er ikke implementert");
                }

                // Each item whose id was a favourite before the merge gets favoritt set to its
                // aktiveData rather than to true, so an inactive replacement does not keep the
                // flag.
                for (i = 0; i < liste.Count; i++)
                {
                    if (fav.ContainsKey(liste[i].konstruksjonsId))
                    {
                        liste[i].favoritt=liste[i].aktiveData;
                    }
                }

                // hadStoppSignal is checked first so that an abort gets the abort message rather
                // than the generic error one.
                if (hadStoppSignal)
                {
                    liste.Clear();
                    other.Clear();
                    lock (clsInMod.SignalLock) { signal.MsgQueue.Enqueue(new typProgress(What,"Fletting av konstruksjoner avbrutt",0f,TimeSpan.Zero,false));}
                }
                else if (!ok)
                {
                    liste.Clear();
                    other.Clear();
                    lock (clsInMod.SignalLock) { signal.MsgQueue.Enqueue(new typProgress(What,"Fletting av konstruksjoner ferdig med feil",0f,TimeSpan.Zero,false));}
                }
            }
            catch (Exception ex)
            {
                // Clearing both lists makes the caller see an empty result along with false.
                liste.Clear();
                other.Clear();
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(signal.ErrorQueue,ex, "Feil ved fletting av konstruksjoner", ModName);
                    signal.MsgQueue.Enqueue(new typProgress(What, "Fletting av konstruksjoner avbrutt pga feil", 0f, TimeSpan.Zero, false));
                }
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// <para type="en">Import av data fra Matrikkel, via csv-fil.</para>
        /// <para type="no">Import av data fra Matrikkelen, via csv-fil.</para>
        /// </summary>
        public static bool FraGAB_TXTCSV(bool VaskEksisterende, string Fil, SBindingList<Bygning> Bygninger, clsSignal Signal, int MatrUpdate, int CSysSource)
        {
            // What names the current step and ends up in the error text if an exception is caught.
            string What = "";
            string line, x, y;
            string[] Parts;
            bool ok = true;
            bool hadStoppSignal = false;
            double xx, yy;
            StreamReader reader = null;
            // ProcessedIndex maps bygningsnummer to the building's position in Bygninger. It is
            // filled only when washing existing data, and the first occurrence wins for duplicate
            // numbers.
            var ProcessedIndex = new Dictionary<int, int>();
            int i;
            // The thread culture is restored in finally however the method ends.
            CultureInfo OldCulture = Thread.CurrentThread.CurrentCulture;
            string DecimalCharacter = ((CultureInfo)Thread.CurrentThread.CurrentCulture.Clone()).NumberFormat.NumberDecimalSeparator;
            // These four lookups are created once and passed to every Matrikkel2Bygning call, so
            // they are shared across all rows of the file.
            var Endringsaar = new Dictionary<int, Dictionary<int, string>>();
            var Datakvalitet = new Dictionary<int, Dictionary<int, string>>();
            var BeliggenhetsadresseMatrID = new Dictionary<int, Dictionary<int, string>>();
            var BygningAdresse = new Dictionary<int, Dictionary<int, string>>();
            Proj4Projection Projection = null;
            try
            {
                lock (clsInMod.SignalLock) { Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import","Import av bygninger fra matrikkel pågår",-999f,TimeSpan.Zero,true)); }
                // Without washing, the list is emptied and rebuilt from the file. With washing,
                // the existing buildings are indexed so rows can update them.
                if (!VaskEksisterende)
                {
                    What = "Tømme liste";
                    ClearBygninger(Bygninger);
                }
                else
                {
                    for (i = 0; i < Bygninger.Count; i++)
                    {
                        if (!ProcessedIndex.ContainsKey((int)Bygninger[i].bygningsnummer))
                        {
                            ProcessedIndex.Add((int)Bygninger[i].bygningsnummer, i);
                        }
                    }
                }

                What = "Åpne fil";
                reader = new StreamReader(Fil,Encoding.Default);
                if (VaskEksisterende)
                {
                    What = "Oppdatere bygninger";
                }
                else
                {
                    What = "Opprette innhold";
                }
                // The projection is created only when the source system differs, and it stays null
                // otherwise.
                if (CSysSource != 25833)
                {
                    Projection = new Proj4Projection(CSysSource, 25833);
                }
                while (!reader.EndOfStream)
                {
                    // The stop signal is checked once per line, before the line is read.
                    lock (clsInMod.SignalLock) { if (Signal.StoppIO.stoppSignal==enuStoppSignal.HardAbort) { hadStoppSignal=true; ok=false; break; } }
                    // All double quotes are removed from the whole line before splitting, so a
                    // separator inside a quoted field still splits it.
                    line=reader.ReadLine().Replace("\"","");
                    // A blank line ends reading altogether, so any rows after it are never
                    // imported.
                    if (line.Trim().Length==0)
                    {
                        break;
                    }
                    // Both semicolon and tab count as field separators.
                    Parts = line.Split(new char[] {';','\t'});
                    // Only rows with at least 18 fields and a numeric first field are reprojected,
                    // which leaves a header row unchanged. Every row, reprojected or not, is still
                    // passed on below.
                    if (CSysSource != 25833 && Parts.Length >= 18 && int.TryParse(Parts[0], out _))
                    {
                        x = Parts[14].Trim();
                        y = Parts[15].Trim();
                        if (x.Length > 0 && y.Length > 0)
                        {
                            xx = Convert.ToDouble(CU.ConvertDecimalToCurrentCulture(x));
                            yy = Convert.ToDouble(CU.ConvertDecimalToCurrentCulture(y));
                            // 0,0 is treated as a missing position and left as it is.
                            if (xx != 0 || yy != 0)
                            {
                                // Field 14 is north and 15 east: the projection takes (east,
                                // north), as in the other imports, and gives them back as X, Y.
                                Vertex v = Projection.ConvertToExternalProjection(yy, xx);
                                // The converted values are written back as strings in the current
                                // culture. North goes back to field 14 and east to field 15,
                                // keeping the row's order.
                                Parts[14] = v.Y.ToString();
                                Parts[15] = v.X.ToString();
                            }
                        }
                    }
                    Matrikkel2Bygning(Parts,Endringsaar,Datakvalitet,BeliggenhetsadresseMatrID,BygningAdresse,VaskEksisterende,Bygninger,ProcessedIndex,Signal, MatrUpdate, true);
                }
                // The finally block closes the reader again, because reader is not set to null
                // here. A second Close on a StreamReader has no effect.
                reader.Close();

                // Even with ok reset, a stop still leads to the abort branch through
                // hadStoppSignal.
                ok=true;
                if (hadStoppSignal)
                {
                    ClearBygninger(Bygninger);
                    lock (clsInMod.SignalLock) { Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import","Import av bygninger fra matrikkel avbrutt",0f,TimeSpan.Zero,false)); }
                    ok = false;
                }
                else if (!ok)
                {
                    ClearBygninger(Bygninger);
                    lock (clsInMod.SignalLock) { Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import","Import av bygninger fra matrikkel ferdig med feil",0f,TimeSpan.Zero,false)); }
                }
            }
            catch (Exception ex)
            {
                // This clears Bygninger even in wash mode, so the existing buildings are lost as
                // well.
                ClearBygninger(Bygninger);
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import", "Import av bygninger fra matrikkel avbrutt pga feil", 0f, TimeSpan.Zero, false));
                    CU.SetError(Signal.ErrorQueue,ex,"Feil ved import av bygninger fra '"+Fil+"' ("+What+")", ModName);
                }
                ok=false;
            }
            finally
            {
                if(reader!=null)
                {
                    reader.Close();
                    reader=null;
                }
                // The null-conditional is needed because a projection exists only when the source
                // system differs.
                Projection?.Close();
                Thread.CurrentThread.CurrentCulture=OldCulture;
            }
            return ok;
        }

        /// <summary>
        /// <para type="en">Import av data fra matrikkelen, via direkte database-tilkobling.</para>
        /// <para type="no">Import av data fra matrikkelen, via direkte database-tilkobling.</para>
        /// </summary>
        public static bool FraMatrikkel_DB(SBindingList<Bygning> Bygninger, clsSignal Signal, int MatrUpdate, bool ImporterEier, bool ImporterBAREEier, bool VaskBAREKoordinater)
        {
            int i, j, a, b;
            int trys = 3, Try;
            string key;
            bool ok = true;
            bool hadStoppSignal = false;
            var ProcessedIndex = new Dictionary<int, int>();
            var KeyValue = new Dictionary<int, int>();
            var ProcKeyLst = new List<int>();
            var KeyLst = new List<int>();
            var Result = new List<string[]>();
            clsDataIO Data = new clsDataIO();
            string DecimalCharacter = ((CultureInfo)Thread.CurrentThread.CurrentCulture.Clone()).NumberFormat.NumberDecimalSeparator;
            var Endringsaar = new Dictionary<int, Dictionary<int, string>>();
            var Datakvalitet = new Dictionary<int, Dictionary<int, string>>();
            var BeliggenhetsadresseMatrID = new Dictionary<int, Dictionary<int, string>>();
            var BygningAdresse = new Dictionary<int, Dictionary<int, string>>();
            try
            {
                // Keys come only from buildings already in the list, so an empty list returns true
                // without connecting.
                if (Bygninger.Count==0)
                {
                    return true;
                }
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import", "Kobler til matrikkeldatabase", -999f, TimeSpan.Zero, true));
                }
                // The connection string comes from the "Matrikkel" configuration path. If it is
                // empty, the exception below is caught and clears the list.
                key=Signal.InModKonfig.oppsett.GetPath("Matrikkel").Trim();
                if (key.Length == 0)
                {
                    throw new Exception("Oppkoblingsstreng er ikke definert");                      
                }
                // If the connection fails, ok is false. The batch loop is then skipped and the
                // failure branch clears Bygninger.
                ok=Data.ConnectionToDB(key,enDBInterfaceType.Oracle,-1,out _);
                if (!ok)
                {
                    lock(clsInMod.SignalLock) { Data.GetErrors(Signal.ErrorQueue); }
                }
                if (ok)
                {
                    lock(clsInMod.SignalLock) { Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import","Indekserer bygninger",-999f,TimeSpan.Zero,true));}
                    for (i = 0; i < Bygninger.Count; i++)
                    {
                        if (!ProcessedIndex.ContainsKey((int)Bygninger[i].bygningsnummer))
                        {
                            ProcessedIndex.Add((int)Bygninger[i].bygningsnummer, i);
                        }
                    }
                    ProcKeyLst = new List<int>(ProcessedIndex.Keys);
                    // Batches run from a to i, where i is a+999 capped at the last index j, so
                    // each batch holds at most 1000 keys. itemCount rounds up. Example: 2500 keys
                    // give itemCount 3 and batches of 1000, 1000 and 500 keys, with k taking those
                    // values.
                    j = ProcKeyLst.Count - 1; // Hvert kall som går over tingET håndterer opptil 1000 kall (Oracle-begrensningen)
                    a = 0;
                    b = 0;
                    int cMaxCount = 999;  
                    int itemCount = ProcKeyLst.Count/1000; 
                    if (ProcKeyLst.Count - (itemCount*1000) > 0)
                    { 
                        itemCount++;
                    }
                    // The loop stops after the first batch that fails.
                    while (ok && a <= j)
                    {
                        b++;
                        lock(clsInMod.SignalLock) { Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import","Laster data fra matrikkeldatabase (gruppe #"+b.ToString()+" av " + itemCount.ToString()+")",-999f,TimeSpan.Zero,true));}
                        KeyLst.Clear();
                        KeyValue.Clear();
                        Result.Clear();
                        i = a+cMaxCount;
                        if (i>j)
                        {
                            i=j;
                        }
                        int k = i-a+1;
                        for (int m = 0; m < k; m++)
                        {
                            int NyttBygningsnummer = ProcKeyLst[a + m];
                            KeyLst.Add(NyttBygningsnummer);
                            // KeyValue maps each building number in this batch to its list
                            // position. The row handlers use it to find the building to update.
                            KeyValue.Add(NyttBygningsnummer, ProcessedIndex[NyttBygningsnummer]);
                        }
                        // Forsøk å hente data 3 ganger hvis det oppstår feil ved oppkobling mot Oracle
                        Try=0;
                        // Each batch gets up to trys (3) fetch attempts, with a reconnect between
                        // attempts. Three lookups are reset before each attempt, but
                        // BygningAdresse is not, so it builds up across batches.
                        while (true)
                        {
                            Endringsaar.Clear();
                            Datakvalitet.Clear();
                            BeliggenhetsadresseMatrID.Clear();
                            if (VaskBAREKoordinater)
                            {
                                // The fetch is chosen only by VaskBAREKoordinater. hadStoppSignal
                                // is passed by ref so the fetch can report a stop.
                                ok=HentBareKoordFraMatrikkel(KeyLst, Data, Result, Signal, ref hadStoppSignal);
                            }
                            else
                            {
                                ok=HentDataFraMatrikkel(KeyLst,Data,Result,Endringsaar,Datakvalitet, BeliggenhetsadresseMatrID, BygningAdresse, Signal, ref hadStoppSignal);
                            }
                            if (ok)
                            {
                                break;
                            }
                            Try++;
                            if (Try >= trys)
                            {
                                break;
                            }
                            lock (clsInMod.SignalLock) { Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import", "Feil oppsto; prøver igjen", -999f, TimeSpan.Zero, true)); }
                            ok=Data.ConnectionToDB(key,enDBInterfaceType.Oracle,-1,out _);
                            if (!ok)
                            {
                                lock(clsInMod.SignalLock) { Data.GetErrors(Signal.ErrorQueue); }
                            }
                        }
                        if (ok)
                        {
                            // Result is read by position for the k keys of the batch, and null
                            // entries are skipped.
                            for (int n = 0; n < k; n++)
                            {
                                if (Result[n] != null)
                                {
                                    // ImporterBAREEier takes precedence over VaskBAREKoordinater
                                    // and passes only the row's first field. If both flags are
                                    // set, the coordinate fetch results go to the owner handler.
                                    if (ImporterBAREEier)
                                    {
                                        MatrikkelEier2Bygning(Result[n][0],Endringsaar,Datakvalitet, BeliggenhetsadresseMatrID, true,Bygninger,KeyValue,Signal);
                                    }
                                    else if (VaskBAREKoordinater)
                                    {
                                        MatrikkelKoord2Bygning(Result[n],Bygninger,KeyValue,Signal);
                                    }
                                    else
                                    {
                                        Matrikkel2Bygning(Result[n],Endringsaar,Datakvalitet,BeliggenhetsadresseMatrID,BygningAdresse,true,Bygninger,KeyValue,Signal, MatrUpdate, ImporterEier);
                                    }
                                    // The stop signal is checked after each handled row, so a stop
                                    // can land in the middle of a batch.
                                    lock (clsInMod.SignalLock) { if (Signal.StoppIO.stoppSignal==enuStoppSignal.HardAbort) { hadStoppSignal=true; ok=false; break; } }
                                }
                            }
                        }
                        // The next batch starts just after this one. After a failure, ok is false
                        // and the loop condition ends the import.
                        a=i+1;
                    }
                }
                if (hadStoppSignal)
                {
                    ClearBygninger(Bygninger);
                    lock (clsInMod.SignalLock) { Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import","Import fra matrikkel avbrutt",0f,TimeSpan.Zero,false)); }
                    ok = false;
                }
                else if (!ok)
                {
                    ClearBygninger(Bygninger);
                    lock (clsInMod.SignalLock) { Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import","Import fra matrikkel ferdig med feil",0f,TimeSpan.Zero,false)); }
                }
            }
            catch (Exception ex)
            {
                ClearBygninger(Bygninger);
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import", "Import fra matrikkel avbrutt pga feil", 0f, TimeSpan.Zero, false));
                    CU.SetError(Signal.ErrorQueue,ex, "Feil ved import fra matrikkel", ModName);
                }
                ok=false;
            }
            finally
            {
                // This also runs on the early return for an empty list, when no connection was
                // opened.
                if (Data != null)
                {
                    Data.CloseConnection();
                }
            }
            return ok;
        }
    }
}
