/*
 * Runs the import, export and split jobs of clsImport on a background worker and chains the
 * helpers each job needs. backwork_DoWork reads its arguments from a Hashtable, branches on the
 * enImpSource value, and passes the work through a chain of static helpers joined with &&. Each
 * helper reports its own error and returns false, so the later steps are skipped. For buildings,
 * records are read into a fresh temp list and converted to one coordinate system. FlettKalkErstatt
 * then merges them into a shadow list, recalculates it, and copies it into the working list with
 * SkyggeTilArbeid. Progress messages, errors, status flags and the stop request are shared with
 * other threads through the signal object, and the code touches these under a lock on
 * clsInMod.SignalLock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.Odbc;
using CommonUtils;
using GeoUtils;
using System.ComponentModel;
using ThinkGeo.MapSuite.Core;

namespace Innemodul
{
    public partial class clsImport
    {
        /// <summary>
        /// Handler for the worker's DoWork. e.Argument must be a Hashtable holding src, fletting,
        /// abredde, bredde, fil, idxS, idxE, isBatch, updflag, FlSrc, FlDest and CSysSource. Some
        /// branches also need arbeid, konstr, MaxPerFile or filBy, and sitcopy is optional. A
        /// missing required key makes its unboxing cast throw, and the catch below reports that
        /// like any other failure.
        /// </summary>
        private void backwork_DoWork(object sender, DoWorkEventArgs e)
        {
            // Execute the work thread
            Hashtable myArgument = null; // For generality, we will put the arguments in a hash table
            enImpSource isrc;
            // Each branch sets this label and also writes it back as optype. It names the job in
            // progress messages, including the final "Ferdig!" sent from the finally block.
            string What = ""; // The currently active operation
            string FlSrc = "";
            string FlDest = "";
            string FSitCopy = "";
            string filBy = "";
            // Declared outside the try so the finally block can still use the abredde value when
            // the job fails before or during its work.
            enDatabredde AvKal_Bredde = enDatabredde.Full;
            // Starts true and is only set false by a failing step or by the catch. The finally
            // block decides between the success message and the error state by its value alone.
            bool ret = true;
            bool isbatch = false;
            Konfigurasjon template;
            try
            {

                myArgument = (Hashtable)e.Argument;
                isrc = (enImpSource)myArgument["src"];
                enFletting fletting = (enFletting)myArgument["fletting"];
                AvKal_Bredde = (enDatabredde)myArgument["abredde"];
                enDatabredde bredde = (enDatabredde)myArgument["bredde"];
                string filename = (string)myArgument["fil"];
                int fromidx = (int)myArgument["idxS"];
                int toidx = (int)myArgument["idxE"];
                isbatch = (bool)myArgument["isBatch"];
                int updflag = (int)myArgument["updflag"];
                FlSrc = (string)myArgument["FlSrc"];
                FlDest = (string)myArgument["FlDest"];
                // sitcopy is the only key checked before it is read. When it is absent, FSitCopy
                // stays empty and the situation copy step is skipped.
                if (myArgument.ContainsKey("sitcopy"))
                    FSitCopy = (string)myArgument["sitcopy"];
                int CSysSource = (int)myArgument["CSysSource"];
                // Working on Files With bygningsdata

                if (isrc == enImpSource.FILEWIZARD)
                {
                    What = "Fil Import";
                    myArgument["optype"] = What;
                    SBindingList<Bygning> arbeid = (SBindingList<Bygning>)myArgument["arbeid"];
                    SBindingList<Bygning> skygge = null, temp = new SBindingList<Bygning>();
                    Dictionary<Situasjon, bool> DestSits = new Dictionary<Situasjon, bool>();
                    // Rows from fromidx to toidx are read into a new temp list, never into arbeid
                    // directly. A failed read therefore leaves the working buildings untouched.
                    ret = BygningerFraFil(filename, temp, fromidx, toidx, bredde, InModKonstruk, InModSignal, out template);
                    ret = ret && KoordinatTransformasjon(temp, CSysSource, InModSignal, What);
                    // Compares enum values by order. If the requested width is above what the
                    // file's template holds, a warning is queued and bredde drops to the
                    // template's width. If that width then differs from abredde, the width of the
                    // buildings in memory, only NullstillErstatt may proceed, because it does not
                    // keep the old buildings.
                    if (ret && bredde > template.databredde)
                    {
                        lock (clsInMod.SignalLock)
                        {
                            InModSignal.MsgQueue.Enqueue(new typProgress(What, "ADVARSEL: Ønsket databredde støttes ikke av importerte data. Databredde settes til " + clsInMod.enBredde2Str(template.databredde), 0, TimeSpan.Zero, false));
                        }
                        bredde = template.databredde;
                        if (template.databredde != AvKal_Bredde && fletting != enFletting.NullstillErstatt)
                        {
                            throw new ArgumentException("Databredde i fil samsvarer ikke med bygninger i minnet; Andre flettemetoder enn '" + clsInMod.enFletting2Str(enFletting.NullstillErstatt) + "' er ikke tillatt");
                        }
                    }

                    // "__SKIP__" is a sentinel value that turns off the situation copy just like
                    // an empty string does.
                    if (FSitCopy.Length > 0 && FSitCopy != "__SKIP__")
                    {
                        ret = ret && KopierSituasjonerFørMerge(FSitCopy, temp, DestSits, InModSignal, What);
                    }
                    // Only this branch can fill DestSits before the merge; the other building
                    // imports pass a new, empty dictionary.
                    ret = ret && FlettKalkErstatt(ref arbeid, ref skygge, ref temp, DestSits, isbatch, fletting, bredde, clsInMod.UseReducedSpectrum, FlSrc, FlDest, InModSignal, What);
                }
                else if (isrc == enImpSource.SPLIT_ByggFil)
                {
                    What = "Fil oppdeling";
                    int MaxPerFile = 0;
                    myArgument["optype"] = What;
                    MaxPerFile = (int)myArgument["MaxPerFile"];
                    // Splitting works only on the file and touches no in-memory list.
                    ret = BygningerFilSplit(filename, MaxPerFile, InModSignal);
                }
                else if (isrc == enImpSource.TIL_ByggFil)
                {
                    What = "Fil Eksport";
                    myArgument["optype"] = What;
                    SBindingList<Bygning> byg = (SBindingList<Bygning>)myArgument["arbeid"];
                    ret = LagreBygningerTilFil(filename, byg, What, InModSignal);
                    // A successful save clears BygningerErEndret; a failed save leaves the flag as
                    // it was.
                    if (ret) lock (clsInMod.SignalLock) InModSignal.InModStatus.BygningerErEndret = false;
                }
                else if (isrc == enImpSource.GABCSV)
                {
                    What = "Matrikkel Import";
                    myArgument["optype"] = What;
                    SBindingList<Bygning> arbeid = (SBindingList<Bygning>)myArgument["arbeid"];
                    SBindingList<Bygning> skygge = null, temp = new SBindingList<Bygning>();
                    ret = FraGAB_TXTCSV(false, filename, temp, InModSignal, updflag, CSysSource);
                    ret = ret && FlettKalkErstatt(ref arbeid, ref skygge, ref temp, new Dictionary<Situasjon, bool>(), isbatch, fletting, bredde, clsInMod.UseReducedSpectrum, FlSrc, FlDest, InModSignal, What);
                }
                else if (isrc == enImpSource.GABCSV_Update)
                {
                    What = "Matrikkel Oppdatering";
                    myArgument["optype"] = What;
                    SBindingList<Bygning> arbeid = (SBindingList<Bygning>)myArgument["arbeid"];
                    // In batch the update works in place on arbeid; otherwise it works on a clone
                    // and the working list is replaced only at SkyggeTilArbeid. In batch, a
                    // failing CalcBygninger runs ClearBygninger on arbeid itself.
                    SBindingList<Bygning> temp = isbatch ? arbeid : HentKopiAvArbeid(arbeid); ;
                    ret = FraGAB_TXTCSV(true, filename, temp, InModSignal, updflag, CSysSource);
                    ret = ret && CalcBygninger(temp, What, bredde, clsInMod.UseReducedSpectrum, InModSignal);
                    ret = ret && SkyggeTilArbeid(isbatch, temp, arbeid, InModSignal, What);
                    if (ret) lock (clsInMod.SignalLock) InModSignal.InModStatus.BygningerErEndret = false;
                }
                else if (isrc == enImpSource.MatrDB_Update)
                {
                    What = "Matrikkel Oppdatering";
                    myArgument["optype"] = What;
                    SBindingList<Bygning> arbeid = (SBindingList<Bygning>)myArgument["arbeid"];
                    SBindingList<Bygning> temp = isbatch ? arbeid : HentKopiAvArbeid(arbeid); ;
                    // The owner update in the next branch makes the same call, differing only in
                    // its fifth argument, which is true there.
                    ret = FraMatrikkel_DB(temp, InModSignal, updflag, false, false, false);
                    ret = ret && CalcBygninger(temp, What, bredde, clsInMod.UseReducedSpectrum, InModSignal);
                    ret = ret && SkyggeTilArbeid(isbatch, temp, arbeid, InModSignal, What);
                    if (ret) lock (clsInMod.SignalLock) InModSignal.InModStatus.BygningerErEndret = false;
                }
                else if (isrc == enImpSource.MatrEierDB_Update)
                {
                    What = "Matrikkel Eier-oppdatering";
                    myArgument["optype"] = What;
                    SBindingList<Bygning> arbeid = (SBindingList<Bygning>)myArgument["arbeid"];
                    SBindingList<Bygning> temp = isbatch ? arbeid : HentKopiAvArbeid(arbeid); ;
                    ret = FraMatrikkel_DB(temp, InModSignal, updflag, false, true, false);
                    ret = ret && CalcBygninger(temp, What, bredde, clsInMod.UseReducedSpectrum, InModSignal);
                    ret = ret && SkyggeTilArbeid(isbatch, temp, arbeid, InModSignal, What);
                    if (ret) lock (clsInMod.SignalLock) InModSignal.InModStatus.BygningerErEndret = false;
                }
                else if (isrc == enImpSource.CadnaText)
                {
                    What = "CADNA Import";
                    myArgument["optype"] = What;
                    SBindingList<Bygning> arbeid = (SBindingList<Bygning>)myArgument["arbeid"];
                    SBindingList<Bygning> skygge = null, temp = new SBindingList<Bygning>();
                    ret = FraCadnaA_TXT(filename, temp, InModKonstruk, InModSignal);
                    ret = ret && KoordinatTransformasjon(temp, CSysSource, InModSignal, What);
                    ret = ret && FlettKalkErstatt(ref arbeid, ref skygge, ref temp, new Dictionary<Situasjon, bool>(), isbatch, fletting, bredde, clsInMod.UseReducedSpectrum, FlSrc, FlDest, InModSignal, What);
                }
                else if (isrc == enImpSource.CadnaText_2)
                {
                    What = "CADNA Import";
                    myArgument["optype"] = What;
                    SBindingList<Bygning> arbeid = (SBindingList<Bygning>)myArgument["arbeid"];
                    SBindingList<Bygning> skygge = null, temp = new SBindingList<Bygning>();
                    // Same chain as the CadnaText branch; only the reader method differs.
                    ret = FraCadnaA_TXT_2(filename, temp, InModKonstruk, InModSignal);
                    ret = ret && KoordinatTransformasjon(temp, CSysSource, InModSignal, What);
                    ret = ret && FlettKalkErstatt(ref arbeid, ref skygge, ref temp, new Dictionary<Situasjon, bool>(), isbatch, fletting, bredde, clsInMod.UseReducedSpectrum, FlSrc, FlDest, InModSignal, What);
                }
                else if (isrc == enImpSource.NORTIMText)
                {
                    What = "Nortim Import";
                    myArgument["optype"] = What;
                    // filBy is read only for this source and passed straight to the Nortim reader.
                    filBy = (string)myArgument["filBy"];
                    SBindingList<Bygning> arbeid = (SBindingList<Bygning>)myArgument["arbeid"];
                    SBindingList<Bygning> skygge = null, temp = new SBindingList<Bygning>();
                    ret = FraNortim_TXT(filename, filBy, temp, InModKonstruk, InModSignal);
                    ret = ret && KoordinatTransformasjon(temp, CSysSource, InModSignal, What);
                    ret = ret && FlettKalkErstatt(ref arbeid, ref skygge, ref temp, new Dictionary<Situasjon, bool>(), isbatch, fletting, bredde, clsInMod.UseReducedSpectrum, FlSrc, FlDest, InModSignal, What);
                }
                else if (isrc == enImpSource.KonstrAccess)
                {
                    What = "Byggforsk Import (konstruksjoner)";
                    myArgument["optype"] = What;
                    SBindingList<Bygningselement> skygge, temp = new SBindingList<Bygningselement>();
                    SBindingList<Bygningselement> arbeid = (SBindingList<Bygningselement>)myArgument["konstr"];
                    ret = FraByggforsk_Access(filename, temp, InModSignal);
                    // NullstillErstatt starts from an empty shadow, so only the imported
                    // constructions remain. Any other merge mode starts from clones of the current
                    // constructions.
                    skygge = fletting == enFletting.NullstillErstatt ? new SBindingList<Bygningselement>() : HentKopiAvKonstruk(arbeid);
                    ret = ret && FlettKonstruksjoner(skygge, temp, fletting, What, InModSignal);
                    // temp is emptied whether or not the merge succeeded; the shadow now holds the
                    // result.
                    temp.Clear();
                    ret = ret && SkyggeTilKonstruk(skygge, arbeid, What);
                }
                else if (isrc == enImpSource.KonstrFil)
                {
                    {
                        What = "Fil Import (konstruksjoner)";
                        myArgument["optype"] = What;
                        SBindingList<Bygningselement> skygge, temp = new SBindingList<Bygningselement>();
                        SBindingList<Bygningselement> arbeid = (SBindingList<Bygningselement>)myArgument["konstr"];
                        ret = HentKonstruksjonerFraFil(filename, temp, InModSignal, false);
                        skygge = fletting == enFletting.NullstillErstatt ? new SBindingList<Bygningselement>() : HentKopiAvKonstruk(arbeid);
                        ret = ret && FlettKonstruksjoner(skygge, temp, fletting, What, InModSignal);
                        temp.Clear();
                        ret = ret && SkyggeTilKonstruk(skygge, arbeid, What);
                    }
                }
                else if (isrc == enImpSource.TIL_KonstrFil)
                {
                    What = "Fil Eksport (konstruksjoner)";
                    myArgument["optype"] = What;
                    SBindingList<Bygningselement> Konstr = (SBindingList<Bygningselement>)myArgument["konstr"];
                    ret = LagreKonstruksjonerTilFil(filename, Konstr, What, InModSignal);
                }
                else throw new Exception("Unknown import source '" + isrc.ToString() + "'");
            }
            catch (Exception err)
            {
                lock (clsInMod.SignalLock)
                {
                    // Records the exception in the error queue and queues an "Avbrutt" message
                    // under one lock, so readers see the two together.
                    CU.SetError(InModSignal.ErrorQueue, err, "Feil i tråd for import/eksport", ModName);
                    InModSignal.MsgQueue.Enqueue(new typProgress("Import/eksport", "Avbrutt pga feil", 0, TimeSpan.Zero, false));
                }
                ret = false;
            }
            finally
            {
                if (ret)
                {
                    lock (clsInMod.SignalLock) InModSignal.MsgQueue.Enqueue(new typProgress(What, "Ferdig!", 0, TimeSpan.Zero, false));
                }
                else
                {
                    // On any failure, the configured databredde is set back to the abredde
                    // argument.
                    InModSignal.InModKonfig.konfig.databredde = AvKal_Bredde;
                    lock (clsInMod.SignalLock) InModSignal.InModStatus.IOError = true;
                }
                // myArgument is still null only if the cast of e.Argument threw. Clearing empties
                // the caller's Hashtable, dropping its list references.
                if (myArgument != null)
                    myArgument.Clear();
                // Resets the stop signal after every job, successful or not, so a stop request
                // left from this job does not end the next one.
                lock (clsInMod.SignalLock) InModSignal.StoppIO.stoppSignal = enuStoppSignal.KjørFritt;
                backwork.Dispose();
            }
        }

        /// <summary>
        /// Converts building positions and facade points in place from the projection code
        /// CSysSource to 25833. A source already in 25833 returns true at once without opening a
        /// projection. On failure the list is cleared and false is returned.
        /// </summary>
        public static bool KoordinatTransformasjon(SBindingList<Bygning> temp, int CSysSource, clsSignal signal, string What)
        {
            // Koordinattransformasjon
            if (CSysSource == 25833) return true;
            try
            {
                // The using block disposes the projection even when a conversion throws; Close is
                // reached only when every building converts.
                using (var CSTransf = new ThinkGeo.MapSuite.Core.Proj4Projection(CSysSource, 25833))
                {
                    CSTransf.Open();
                    foreach (Bygning values in temp)
                    {
                        // A position of exactly (0, 0) is taken to mean no position and is not
                        // transformed, so it stays at zero instead of becoming a bogus projected
                        // point. The facade points have their own positions (CADNA and Nortim give
                        // only those), so they are transformed also when the building has none.
                        {
                            try
                            {
                                // The update flags on the building and on each facade point are
                                // reset in finally blocks, so a throw partway through never leaves
                                // them set.
                                values._isUpdating = true;
                                Vertex Ved;
                                if (values.posisjonE != 0 || values.posisjonN != 0)
                                {
                                    Ved = CSTransf.ConvertToExternalProjection(values.posisjonE, values.posisjonN);
                                    values.posisjonE = Ved.X;
                                    values.posisjonN = Ved.Y;
                                }
                                foreach (Fasadepunkt Fas in values.fasadepunkt)
                                {
                                    // A facade point with no sted is skipped, as is one at exactly
                                    // (0, 0), following the rule for building positions above.
                                    if (Fas.sted != null)
                                        if (Fas.sted.posisjonE != 0 || Fas.sted.posisjonN != 0)
                                        {
                                            try
                                            {
                                                Fas._IsUpdating = true;
                                                Ved = CSTransf.ConvertToExternalProjection(Fas.sted.posisjonE, Fas.sted.posisjonN);
                                                Fas.sted.posisjonE = Ved.X;
                                                Fas.sted.posisjonN = Ved.Y;
                                            }
                                            finally { Fas._IsUpdating = false; }
                                        }
                                }
                            }
                            finally { values._isUpdating = false; }
                        }
                    }
                    CSTransf.Close();
                }
                return true;
            }
            catch (Exception err)
            {
                // A partly converted list is cleared, not returned, so a caller's && chain never
                // merges a mix of converted and unconverted positions.
                ClearBygninger(temp);
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(signal.ErrorQueue, err, "Feil ved koordinattransformasjon", ModName);
                    signal.MsgQueue.Enqueue(new typProgress(What, "Koordinattransformasjon avbrutt pga feil", 0, TimeSpan.Zero, false));
                }
                return false;
            }
        }

        /// <summary>
        /// Trims each of the four tag/A list pairs back to its HCCount length. The tag list's count
        /// sets the range removed from both lists of a pair; the A list must be at least as long.
        /// With 12 tags and an HCCount of 8, RemoveRange(8, 4) drops entries 8 to 11 from both
        /// lists; a pair already at or below HCCount is left alone.
        /// </summary>
        public static void TømBrukerSpekter()
        {
            int cnt = VegSpektTag.Count;
            if (cnt > VegSpektHCCount)
            {
                VegSpektTag.RemoveRange(VegSpektHCCount, cnt - VegSpektHCCount);
                VegSpektA.RemoveRange(VegSpektHCCount, cnt - VegSpektHCCount);
            }
            cnt = JBSpektTag.Count;
            if (cnt > JBSpektHCCount)
            {
                JBSpektTag.RemoveRange(JBSpektHCCount, cnt - JBSpektHCCount);
                JBSpektA.RemoveRange(JBSpektHCCount, cnt - JBSpektHCCount);
            }
            cnt = FlySpektTag.Count;
            if (cnt > FlySpektHCCount)
            {
                FlySpektTag.RemoveRange(FlySpektHCCount, cnt - FlySpektHCCount);
                FlySpektA.RemoveRange(FlySpektHCCount, cnt - FlySpektHCCount);
            }
            cnt = AnnetSpektTag.Count;
            if (cnt > AnnetSpektHCCount)
            {
                AnnetSpektTag.RemoveRange(AnnetSpektHCCount, cnt - AnnetSpektHCCount);
                AnnetSpektA.RemoveRange(AnnetSpektHCCount, cnt - AnnetSpektHCCount);
            }
        }

        /// <summary>
        /// Returns a new list holding Clone(null) of each building in the same order, so edits to
        /// the copy do not reach arbeid. An empty arbeid gives an empty list.
        /// </summary>
        public static SBindingList<Bygning> HentKopiAvArbeid(SBindingList<Bygning> arbeid)
        {
            // Copy temp list
            SBindingList<Bygning> skygge = new SBindingList<Bygning>();
            for (int i = 0; i < arbeid.Count; i++)
            {
                skygge.Add(arbeid[i].Clone(null));
            }
            return skygge;
        }

        /// <summary>
        /// Copies the shadow buildings into arbeid. In batch the caller already worked on arbeid
        /// itself, so nothing is copied and true is returned.
        /// </summary>
        public static bool SkyggeTilArbeid(bool IsBatch, SBindingList<Bygning> skygge, SBindingList<Bygning> arbeid, clsSignal Signal, string What)
        {
            if (IsBatch) return true;
            try
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(What, "Etterbehandling pågår", -999f, TimeSpan.Zero, true));
                }
                // arbeid is emptied and refilled in place, so the same list object the caller
                // holds receives the shadow's own building objects, not copies.
                arbeid.Clear();
                for (int i = 0; i < skygge.Count; i++)
                {
                    skygge[i].ClearNotify();
                    arbeid.Add(skygge[i]);
                }
                return true;
            }
            catch (Exception err)
            {
                // If a ClearNotify or Add throws, arbeid may already be partly refilled, so it is
                // emptied before false is returned.
                arbeid.Clear();
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Signal.ErrorQueue, err, "Feil ved etterbehandling av bygninger", ModName);
                    Signal.MsgQueue.Enqueue(new typProgress(What, "Etterbehandling avbrutt pga feil", 0, TimeSpan.Zero, false));
                }
                return false;
            }
        }

        /// <summary>
        /// Rewrites the situations of freshly imported buildings before they are merged.
        /// GetSubsInOrder yields pairs; for each pair, Itm[1] is deleted from every building and
        /// then refilled from Itm[0]. After that, every configured situation that is not a key in
        /// DestSits is deleted.
        /// </summary>
        public static bool KopierSituasjonerFørMerge(string sitcopy, SBindingList<Bygning> temp, Dictionary<Situasjon, bool> DestSits, clsSignal InModSignal, string optype)
        {
            bool b = true;
            try
            {
                // With no imported buildings there is nothing to rewrite. The method returns
                // before GetSubsInOrder is called, so DestSits is left as it was passed in.
                if (temp.Count == 0) { return true; }
                foreach (Situasjon[] Itm in SitNode.GetSubsInOrder(sitcopy, DestSits, InModSignal.InModKonfig.konfig))
                {
                    foreach (Bygning byg in temp)
                    {
                        // The target is deleted before the copy so it ends up holding only what
                        // was copied from the source situation.
                        byg.SlettSituasjon(Itm[1], false);
                        byg.KopierSituasjon(Itm[0], Itm[1]);
                    }
                }
                // DestSits is empty when backwork_DoWork creates it. Any configured situation
                // still missing from it after the loop above is removed from all imported
                // buildings.
                foreach (Situasjon Sit in InModSignal.InModKonfig.konfig.situasjoner)
                {
                    if (!DestSits.ContainsKey(Sit))
                    {
                        foreach (Bygning byg in temp)
                        {
                            byg.SlettSituasjon(Sit, false);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(InModSignal.ErrorQueue, err, "Feil ved kopiering av situasjoner i importerte bygninger", ModName);
                    InModSignal.MsgQueue.Enqueue(new typProgress(optype, "Kopiering av situasjoner avbrutt pga feil", 0, TimeSpan.Zero, false));
                }
                b = false;
            }
            return b;
        }

        /// <summary>
        /// Picks the shadow list, merges temp into it, recalculates it and, if both succeed, copies
        /// it into arbeid. In batch the shadow is arbeid itself, so the merge and calculation write
        /// straight into the working list. Otherwise NullstillErstatt starts from an empty shadow
        /// and every other mode from a copy of arbeid.
        /// </summary>
        public static bool FlettKalkErstatt(ref SBindingList<Bygning> arbeid, ref SBindingList<Bygning> skygge, ref SBindingList<Bygning> temp,
            Dictionary<Situasjon, bool> DestSits, bool isBatch, enFletting fletting, enDatabredde bredde, bool UseRedSpec, string FlSrc, string FlDest, clsSignal InModSignal, string optype)
        {
            bool b = true;
            if (isBatch)
                skygge = arbeid;
            else
                skygge = fletting == enFletting.NullstillErstatt ? new SBindingList<Bygning>() : HentKopiAvArbeid(arbeid);
            // b is still true here, so FlettBygninger always runs; each later && step runs only if
            // everything before it succeeded.
            b = b && FlettBygninger(skygge, temp, fletting, bredde, isBatch, FlSrc, FlDest, DestSits, optype, InModSignal);
            // The imported buildings are no longer needed once merged, so temp is emptied whatever
            // the merge returned.
            temp.Clear();
            b = b && CalcBygninger(skygge, optype, bredde, UseRedSpec, InModSignal);
            if (b)
            {
                b = SkyggeTilArbeid(isBatch, skygge, arbeid, InModSignal, optype);
                // BygningerErEndret is cleared once merge and calculation have succeeded, after
                // the copy into arbeid has been attempted.
                lock (clsInMod.SignalLock) InModSignal.InModStatus.BygningerErEndret = false;
            }
            return b;
        }

        /// <summary>
        /// Clones each construction in order into a new list, the construction counterpart of
        /// HentKopiAvArbeid.
        /// </summary>
        private static SBindingList<Bygningselement> HentKopiAvKonstruk(SBindingList<Bygningselement> konstruk)
        {
            // Copy temp list
            SBindingList<Bygningselement> skygge = new SBindingList<Bygningselement>();
            for (int i = 0; i < konstruk.Count; i++)
            {
                skygge.Add(konstruk[i].Clone());
            }
            return skygge;
        }

        /// <summary>
        /// Construction counterpart of SkyggeTilArbeid, with no batch shortcut. konstr is emptied
        /// and refilled in place with the shadow's own objects, and it is emptied again if anything
        /// throws.
        /// </summary>
        private bool SkyggeTilKonstruk(SBindingList<Bygningselement> skygge, SBindingList<Bygningselement> konstr, string What)
        {
            try
            {
                lock (clsInMod.SignalLock)
                {
                    InModSignal.MsgQueue.Enqueue(new typProgress(What, "Etterbehandling pågår", -999f, TimeSpan.Zero, true));
                }
                konstr.Clear();
                for (int i = 0; i < skygge.Count; i++)
                {
                    skygge[i].ClearNotify();
                    konstr.Add(skygge[i]);
                }
                return true;
            }
            catch (Exception err)
            {
                konstr.Clear();
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(InModSignal.ErrorQueue, err, "Feil ved etterbehandling av konstruksjoner", ModName);
                    InModSignal.MsgQueue.Enqueue(new typProgress(What, "Etterbehandling avbrutt pga feil", 0, TimeSpan.Zero, false));
                }
                return false;
            }
        }

        /// <summary>
        /// Recalculates every building in the list. Widths above Sammendrag run DoCalc, labelled
        /// "Støyberegning", and lower widths run RefreshAlleSammendrag, labelled "Oppdaterering". A
        /// stop request or an exception clears the whole list and returns false, so no
        /// half-calculated set is kept.
        /// </summary>
        public static bool CalcBygninger(SBindingList<Bygning> liste, string What, enDatabredde bredde, bool UseRedSpec, clsSignal signal)
        {
            // Calculate values in buildings using preloaded data
            bool ret = true;
            bool stopp = false;
            int idx;
            string oppd = "Oppdaterering";
            if (bredde > enDatabredde.Sammendrag)
            {
                oppd = "Støyberegning";
            }
            try
            {
                lock (clsInMod.SignalLock) signal.MsgQueue.Enqueue(new typProgress(What, oppd + " pågår", -999f, TimeSpan.Zero, true));
                // count is taken once, before the loop, so the loop runs over the length the list
                // had at the start.
                int NDiff = CU.CalcNDiff(liste.Count, 5, 20);
                int count = liste.Count;
                for (idx = 0; idx < count; idx++)
                {
                    // Sjekke etter Stopp
                    lock (clsInMod.SignalLock)
                    {
                        // The stop request is checked under the lock before each building. When it
                        // is set, the loop ends before that building is calculated, and the list
                        // is cleared after the loop.
                        if (signal.StoppIO.stoppSignal == enuStoppSignal.StoppKommando)
                        {
                            stopp = true;
                            ret = false;
                            break; // løkke
                        }
                    }
                    // Status
                    if (idx % NDiff == 0)
                    {
                        // A progress message goes out every NDiff buildings. If NDiff were 10 with
                        // 200 buildings, messages would go at indices 0, 10, 20 and so on, and
                        // index 50 would report 50 / 200 × 100 = 25 percent.
                        lock (clsInMod.SignalLock)
                            signal.MsgQueue.Enqueue(new typProgress(What, oppd + " pågår", (float)idx / (float)count * 100, TimeSpan.Zero, true));
                    }
                    // Jobbe med beregninger
                    liste[idx]._isUpdating = true;
                    if (bredde > enDatabredde.Sammendrag)
                    {
                        liste[idx].DoCalc(UseRedSpec);
                    }
                    else
                    {
                        liste[idx].RefreshAlleSammendrag(UseRedSpec);
                    }
                    liste[idx]._isUpdating = false;
                }
                // Clearing after a stop keeps a partly recalculated list from being handed on as
                // if complete.
                if (stopp)
                {
                    ClearBygninger(liste);
                    lock (clsInMod.SignalLock) signal.MsgQueue.Enqueue(new typProgress(What, oppd + " avbrutt", 0, TimeSpan.Zero, false));
                }
            }
            catch (Exception err)
            {
                ClearBygninger(liste);
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(signal.ErrorQueue, err, "Feil ved " + oppd.LowLeft(1), ModName);
                    signal.MsgQueue.Enqueue(new typProgress(What, oppd + " avbrutt pga feil", 0, TimeSpan.Zero, false));
                }
                ret = false;
            }
            return ret;
        }
    }
}
