/*
 * Merges a list of imported buildings into an existing list according to a chosen merge mode, and
 * merges situations, sources and parameter types from a file configuration into the active
 * configuration. FlettBygninger first strips replaced situations and then empty facade points from
 * existing buildings that are about to be updated, then trims the incoming buildings with
 * ReduserBredde, and then runs the merge mode. For the update and cleaning modes it first calls
 * MetodeValg, which counts origin pairs of room situations and picks a method per pair, optionally
 * through a dialog. The chosen methods go on to Bygning.Merge. Progress and errors are reported
 * through the shared signal object under clsInMod.SignalLock, and a cancel or failure empties both
 * building lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using CommonUtils;
using GeoUtils;
namespace Innemodul
{
    public partial class clsImport
    {
        #region Big ugly static methods that really does not belong here but here they are

        /// <summary>
        /// Returns true when the merge ran, and false after a stop signal or an exception. The
        /// incoming buildings in other are added by reference, so after a merge they belong to
        /// liste.
        /// </summary>
        private static bool FlettBygninger(SBindingList<Bygning> liste, SBindingList<Bygning> other, enFletting fletting, enDatabredde bredde,
                                           bool IsBatch, string FlSrc, string FlDest, Dictionary<Situasjon, bool> DestSits, string What, clsSignal signal)
        {
            bool Success = true;
            bool Avbryt = false;
            int i;
            int bygningsnummer = 0;
            // Maps each existing building's bygningsnummer to its index in liste, so incoming
            // buildings can be matched without a linear search.
            Dictionary<long, int> dummy2 = new Dictionary<long, int>();
            // FindClosestFP and UseMethodABZ are filled by MetodeValg, keyed by the origin pair,
            // and are then read by each Merge call.
            Dictionary<string, bool> FindClosestFP = new Dictionary<string, bool>();
            Dictionary<string, string> UseMethodABZ = new Dictionary<string, string>();
            try
            {
                lock (clsInMod.SignalLock)
                {
                    // Progress messages go through the shared queue and are always enqueued under
                    // SignalLock, because another thread reads the same signal object.
                    signal.MsgQueue.Enqueue(new typProgress(What, "Fletting av bygninger pågår", -999, TimeSpan.Zero, true));
                }
                // Situations flagged true in DestSits are removed before merging from the existing
                // buildings that Oppdater merges an imported building into, so imported data for
                // them replaces the old data instead of mixing with it. Other buildings keep
                // theirs: Erstatt swaps whole buildings, Vask and Tilføy add nothing in its place.
                Dictionary<long, bool> flettes = new Dictionary<long, bool>();
                if (fletting == enFletting.Oppdater)
                    foreach (Bygning B in other)
                        flettes[B.bygningsnummer] = true;
                foreach (KeyValuePair<Situasjon, bool> P in DestSits)
                {
                    if (P.Value)
                        foreach (Bygning B in liste)
                            if (flettes.ContainsKey(B.bygningsnummer))
                                B.SlettSituasjon(P.Key, false);
                }
                foreach (Bygning B in liste)
                {
                    if (!flettes.ContainsKey(B.bygningsnummer)) continue;
                    // Walks backwards so RemoveAt does not shift entries that are still to be
                    // visited. A facade point whose outdoor situations have all just been deleted
                    // is dropped, so an emptied point does not survive the merge.
                    i = B.fasadepunkt.Count - 1;
                    while (i >= 0)
                    {
                        if (B.fasadepunkt[i].utesituasjoner.Count == 0)
                        {
                            B.fasadepunkt[i].ClearNotify();
                            B.fasadepunkt.RemoveAt(i);
                        }
                        i--;
                    }
                }
                // Fiks databredde i listen som flettes inn
                if (bredde < enDatabredde.Alt)
                {
                    // Only the incoming buildings are trimmed to the requested width; buildings
                    // already in liste keep all their data.
                    i = 0;
                    while (i < other.Count)
                    {
                        ReduserBredde(other[i], bredde);
                        i++;
                    }
                }
                switch (fletting)
                {
                    case enFletting.NullstillErstatt:
                        // Everything in liste is discarded and replaced by the incoming buildings
                        // in their own order, and the configuration's data width is set to match.
                        ClearBygninger(liste);
                        i = 0;
                        while (i < other.Count)
                        {
                            // Kept only so the error message in the catch block can name the
                            // building being handled. It stays 0 if the failure comes before any
                            // loop sets it.
                            bygningsnummer = (int)other[i].bygningsnummer;
                            other[i].ClearNotify();
                            liste.Add(other[i]);
                            i++;
                        }
                        // Only this mode records the width, since only here does the whole list
                        // come from the import.
                        signal.InModKonfig.konfig.databredde = bredde;
                        break;
                    case enFletting.Erstatt:
                        i = 0;
                        while (i < liste.Count)
                        {
                            // Add throws on a bygningsnummer that appears twice in liste. The
                            // catch block then empties both lists.
                            dummy2.Add(liste[i].bygningsnummer, i);
                            i++;
                        }
                        i = 0;
                        while (i < other.Count)
                        {
                            lock (clsInMod.SignalLock)
                            {
                                // The stop flag is read under the same lock that writers use. The
                                // break leaves the while loop, not just the lock block.
                                if (signal.StoppIO.stoppSignal == enuStoppSignal.Fullstopp)
                                {
                                    Avbryt = true;
                                    Success = false;
                                    break;
                                }
                            }
                            if (dummy2.ContainsKey(other[i].bygningsnummer))
                            {
                                other[i].ClearNotify();
                                // The existing building is removed and the new one is inserted at
                                // the same position, so the indexes stored in dummy2 stay correct.
                                // New buildings are appended at the end, which does not move
                                // indexed entries.
                                liste.RemoveAt(dummy2[other[i].bygningsnummer]);
                                liste.Insert(dummy2[other[i].bygningsnummer], other[i]);
                            }
                            else
                            {
                                other[i].ClearNotify();
                                liste.Add(other[i]);
                            }
                            i++;
                        }
                        break;
                    case enFletting.Oppdater:
                    case enFletting.Vask:
                        i = 0;
                        while (i < liste.Count)
                        {
                            dummy2.Add(liste[i].bygningsnummer, i);
                            i++;
                        }
                        // sjekk ABZ situasjoner
                        if (MetodeValg(liste, other, dummy2, FlSrc, FlDest, IsBatch, UseMethodABZ, FindClosestFP, ref Avbryt))
                        {
                            // MetodeValg returns false only when the user cancels its dialog. In
                            // that case it has already set Avbryt, this loop is skipped, and both
                            // lists are cleared below.
                            i = 0;
                            while (i < other.Count)
                            {
                                bygningsnummer = (int)other[i].bygningsnummer;
                                lock (clsInMod.SignalLock)
                                {
                                    if (signal.StoppIO.stoppSignal == enuStoppSignal.Fullstopp)
                                    {
                                        Avbryt = true;
                                        Success = false;
                                        break;
                                    }
                                }
                                if (dummy2.ContainsKey(other[i].bygningsnummer))
                                {
                                    // The existing building takes in data from the incoming one in
                                    // place, using the method and closest-point choices per origin
                                    // pair and the situations flagged in DestSits.
                                    liste[dummy2[other[i].bygningsnummer]].Merge(other[i], fletting, bredde, UseMethodABZ, FindClosestFP, DestSits, signal.InModKonfig.oppsett.bruker);
                                }
                                else if (fletting == enFletting.Oppdater)
                                {
                                    // Only Oppdater adds buildings that have no match. Vask
                                    // touches existing buildings only and discards the rest.
                                    other[i].ClearNotify();
                                    liste.Add(other[i]);
                                }
                                i++;
                            }
                        }
                        break;
                    case enFletting.Tilføy:
                        i = 0;
                        while (i < liste.Count)
                        {
                            dummy2.Add(liste[i].bygningsnummer, i);
                            i++;
                        }
                        i = 0;
                        while (i < other.Count)
                        {
                            bygningsnummer = (int)other[i].bygningsnummer;
                            lock (clsInMod.SignalLock)
                            {
                                if (signal.StoppIO.stoppSignal == enuStoppSignal.Fullstopp)
                                {
                                    Avbryt = true;
                                    Success = false;
                                    break;
                                }
                            }
                            // Tilføy never changes an existing building; only bygningsnummers not
                            // already in liste are appended.
                            if (!(dummy2.ContainsKey(other[i].bygningsnummer)))
                            {
                                other[i].ClearNotify();
                                liste.Add(other[i]);
                            }
                            i++;
                        }
                        break;
                    default:
                        // Any mode outside the five handled above fails here, and the catch block
                        // turns that into a reported error.
                        throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
                }
                if (Avbryt)
                {
                    // On cancel both lists are emptied rather than left half merged, so the caller
                    // must reload before using them.
                    ClearBygninger(liste);
                    ClearBygninger(other);
                    lock (clsInMod.SignalLock)
                    {
                        signal.MsgQueue.Enqueue(new typProgress(What, "Fletting av bygninger avbrutt", 0, TimeSpan.Zero, false));
                    }
                }
                else if (!Success)
                {
                    ClearBygninger(liste);
                    ClearBygninger(other);
                    lock (clsInMod.SignalLock)
                    {
                        signal.MsgQueue.Enqueue(new typProgress(What, "Fletting av bygninger ferdig med feil", 0, TimeSpan.Zero, false));
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including a duplicate key while indexing, leaves both lists empty
                // and puts one error and one progress message on the queues.
                ClearBygninger(liste);
                ClearBygninger(other);
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(signal.ErrorQueue, Ex, "Feil ved fletting av bygninger (bygning " + bygningsnummer.ToString() + ")", ModName);
                    signal.MsgQueue.Enqueue(new typProgress(What, "Fletting av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
                }
                Success = false;
            }
            // True also covers the path where MetodeValg was cancelled, because only the
            // stop-signal checks set Success to false.
            return Success;
        }

        // en eller flere ABZ situasjoner skal fiskes inn
        public static bool MetodeValg(SBindingList<Bygning> skygge, SBindingList<Bygning> temp, Dictionary<long, int> skyggeidx, string FlSrc, string FlDest,
                                      bool IsBatch, Dictionary<string, string> UseMethodABZ, Dictionary<string, bool> FindClosestFP, ref bool Avbryt)
        {
            // Counts how often each pair of origins (imported room situation, existing room
            // situation) occurs for buildings found in both lists. It then picks a method A, B or
            // Z and a closest-facade-point flag for each pair and writes them to UseMethodABZ and
            // FindClosestFP. It returns false only when the user cancels the dialog.
            bool success = true;
            // Declared outside the per-pair loop. Selection cases that do not assign it keep the
            // value from the previous pair, and the first pair starts at true.
            bool BestFP = true;
            int ld;
            // Key is the imported origin, "_", then the existing origin, with "NULL" and "*AUTO"
            // markers still attached. The value is the number of situation pairs.
            Dictionary<string, int> opprinn = new Dictionary<string, int>();
            foreach (Bygning B in temp)
            {
                if (skyggeidx.ContainsKey(B.bygningsnummer))
                {
                    Bygning bSkygge = skygge[skyggeidx[B.bygningsnummer]];
                    foreach (Bruksenhet Be in B.bruksenheter)
                    {
                        if (Be.autogenerert)
                            // opprinnelsekode for bruksenheten i temp
                            if (Be.rom.Count > 0 && Be.rom[0].romsituasjoner.Count > 0)
                            foreach (Romsituasjon Rs in Be.rom[0].romsituasjoner)
                            {
                                // An empty origin becomes "NULL". Because of the guard above,
                                // every "NULL" or "UKJENT" origin on the imported side gets
                                // "*AUTO".
                                string opprinnelse = Rs.opprinnelse;
                                if (opprinnelse.Length == 0)
                                    opprinnelse = "NULL";
                                if (opprinnelse.ToUpper() == "UKJENT" || opprinnelse == "NULL")
                                {
                                    if (Be.autogenerert) opprinnelse += "*AUTO";
                                }
                                foreach (Bruksenhet Bes in bSkygge.bruksenheter)
                                {
                                    foreach (Rom R in Bes.rom)
                                        foreach (Romsituasjon RS in R.romsituasjoner)
                                        {
                                            string opprnSkygge = RS.opprinnelse;
                                            if (opprnSkygge.Trim().Length == 0)
                                                opprnSkygge = "NULL";
                                            if (opprnSkygge.ToUpper() == "UKJENT" || opprnSkygge == "NULL")
                                            {
                                                if (Bes.autogenerert) opprnSkygge += "*AUTO";
                                            }
                                            // Every imported situation is paired with every
                                            // situation in every room of the existing building.
                                            // For example, 2 imported situations against 3
                                            // existing ones add 6 counts.
                                            string key = opprinnelse + "_" + opprnSkygge;
                                            if (!opprinn.ContainsKey(key))
                                                opprinn.Add(key, 0);
                                            opprinn[key]++;
                                        }
                                }
                            }
                    }
                }
            }

            foreach (KeyValuePair<string, int> K in opprinn)
            {
                // V[0] is the imported origin and V[1] the existing one, whatever the variable
                // names say. An origin containing "_" would split into more parts, and only the
                // first two are used.
                string[] V = K.Key.Split('_');
                string opprnSkygge = V[0];
                string opprn = V[1];
                bool Autogen1, Autogen2;
                // The "*AUTO" marker is turned into a flag and cut off, so the tables below
                // compare bare origin names.
                if (opprnSkygge.EndsWith("*AUTO"))
                {
                    ld = opprnSkygge.LastIndexOf("*AUTO");
                    opprnSkygge = opprnSkygge.Substring(0, ld);
                    Autogen1 = true;
                }
                else
                    Autogen1 = false;

                if (opprn.EndsWith("*AUTO"))
                {
                    ld = opprn.LastIndexOf("*AUTO");
                    opprn = opprn.Substring(0, ld);
                    Autogen2 = true;
                }
                else
                    Autogen2 = false;

                // "NULL" goes back to an empty string, which matches the "" cases below. Key is
                // rebuilt without markers, and it is the form that Merge looks up.
                if (opprnSkygge == "NULL") opprnSkygge = "";
                if (opprn == "NULL") opprn = "";
                string Key = opprnSkygge + "_" + opprn;
                string Method;
                switch (opprnSkygge.ToUpper())
                {
                    case "NORCALC":
                        switch (opprn.ToUpper())
                        {
                            case "NORCALC":
                            case "VSTØY":
                            case "CADNA":
                            case "NORTIM":
                                Method = "A";
                                // Only this branch turns the closest-facade-point flag off. Later
                                // pairs that do not set the flag inherit false from here.
                                BestFP = false;
                                break;
                            case "":
                            case "UKJENT":
                                Method = Autogen2 ? "A" : "Z";
                                BestFP = true; 
                                break;
                            default:
                                Method = "Z";
                                break;
                        }
                        break;
                    case "VSTØY":
                    case "CADNA":
                        switch (opprn.ToUpper())
                        {
                            case "VSTØY":
                            case "CADNA":
                                Method = "A";
                                BestFP = true;
                                break;
                            case "NORCALC":
                            case "NORTIM":
                                Method = "B";
                                break;
                            case "":
                            case "UKJENT":
                                Method = Autogen2 ? "B" : "Z";
                                break;
                            default:
                                Method = "Z";
                                break;
                        }
                        break;
                    case "NORTIM":
                        switch (opprn.ToUpper())
                        {
                            case "NORTIM":
                                Method = "A";
                                BestFP = true; 
                                break;
                            case "NORCALC":
                            case "VSTØY":
                            case "CADNA":
                                Method = "B";
                                break;
                            case "":
                            case "UKJENT":
                                Method = Autogen2 ? "B" : "Z";
                                break;
                            default:
                                Method = "Z";
                                break;
                        }
                        break;
                    case "":
                    case "UKJENT":
                        if (Autogen1 && Autogen2)
                        {
                            Method = "A";
                            BestFP = true;
                        }
                        else
                            Method = "Z";
                        break;
                    default:
                        Method = "Z";
                        break;
                }
                // In batch mode the table's choice is used unchanged. Interactively, each pair
                // that is not Z is shown with its count, and the user may change the method and
                // the flag.
                if (!IsBatch)
                {
                    if (Method != "Z")
                    {
                        frmVelgFlettingDetaljer Fletting = new frmVelgFlettingDetaljer();
                        // opprn holds the existing origin and opprnSkygge the imported one, so the
                        // two origins are passed in that order.
                        Fletting.SetData(FlSrc, FlDest, opprn, opprnSkygge, K.Value, Method, BestFP);
                        if (Fletting.ShowDialog() != DialogResult.OK)
                        {
                            Avbryt = true;
                            // Pairs that were handled before the cancel stay in the two
                            // dictionaries. The caller stops anyway, because Avbryt is set.
                            return false;
                        }
                        // The user's edited method and flag replace the table values for this
                        // pair, and BestFP carries on into the next pair.
                        Fletting.GetData(ref Method, ref BestFP);
                    }
                }
                // Counted pairs that reduce to the same key after "*AUTO" and "NULL" are
                // stripped share one entry, and the last choice is kept.
                UseMethodABZ[Key] = Method;
                FindClosestFP[Key] = BestFP;
            }
            return success;
        }

        /// <summary>
        /// Removes detail from one incoming building down to the requested width. Støy drops
        /// pictures and element sketches. Liste drops pictures, use units, building elements and
        /// facade points. Any other width leaves the building unchanged. _isUpdating is held true
        /// while removing and is reset in finally even if a step throws.
        /// </summary>
        private static void ReduserBredde(Bygning B, enDatabredde bredde)
        {
            B._isUpdating = true;
            try
            {
                if (bredde == enDatabredde.Støy)
                {
                    // Each removed child is passed to ClearNotify before the collection is
                    // cleared. That is the same order used elsewhere here when objects are
                    // discarded.
                    foreach (Bilde P in B.bilder)
                        P.ClearNotify();
                    B.bilder.Clear();
                    foreach (Bygningselement bel in B.bygningselement)
                        if (bel.skisse != null)
                        {
                            bel.skisse.ClearNotify();
                            bel.skisse = null;
                        }
                }
                else if (bredde == enDatabredde.Liste)
                {
                    // Liste keeps only the building record itself. Sketches need no separate
                    // handling because the building elements that hold them are removed.
                    foreach (Bilde P in B.bilder)
                        P.ClearNotify();
                    B.bilder.Clear();
                    foreach (Bruksenhet P in B.bruksenheter)
                        P.ClearNotify();
                    B.bruksenheter.Clear();
                    foreach (Bygningselement P in B.bygningselement)
                        P.ClearNotify();
                    B.bygningselement.Clear();
                    foreach (Fasadepunkt P in B.fasadepunkt)
                        P.ClearNotify();
                    B.fasadepunkt.Clear();
                }
            }
            finally
            {
                B._isUpdating = false;
            }

        }

        /// <summary>
        /// Discards every building in a list: each is passed to ClearNotify, then the list is
        /// emptied. A null list is ignored, so the error paths can call this on either argument.
        /// </summary>
        public static void ClearBygninger(SBindingList<Bygning> liste)
        {
            if (liste == null) return;
            foreach (Bygning B in liste)
                B.ClearNotify();
            liste.Clear();
        }

        /// <summary>
        /// Blanks the owner and contact name, address, e-mail and phone fields on every use unit of
        /// every building. The buildings and units themselves are kept, and a null list is a no-op.
        /// </summary>
        public static void ClearEierInfo(SBindingList<Bygning> liste)
        {
            if (liste == null) return;
            foreach (Bygning B in liste)
                foreach (Bruksenhet Be in B.bruksenheter)
                {
                    Be.eierNavn = Be.eierAdresse = Be.eiereMail_ = Be.eierTelefon = "";
                    Be.kontaktNavn = Be.kontaktAdresse = Be.kontakteMail_ = Be.kontaktTelefon = "";
                }
        }

        /// <summary>
        /// With Init true, the file's situations and sources that match master entries by ErLik are
        /// replaced by the master objects. Source parameter types the master lacks are added to it.
        /// With Init false, unmatched situations, sources, noise units and measures from the file
        /// are appended to the master instead. In both cases the master situations are re-sorted at
        /// the end.
        /// </summary>
        public static void FlettKonfigurasjon(bool Init, Konfigurasjon FilKonfig, clsSignal Signal)
        {
            SBindingList<Situasjon> MasterS = Signal.InModKonfig.konfig.situasjoner;
            SBindingList<Kilde> MasterK = Signal.InModKonfig.konfig.kilder;
            SBindingList<Situasjon> FilS = FilKonfig.situasjoner;
            SBindingList<Kilde> FilK = FilKonfig.kilder;
            Parametertypeliste MasterE = Signal.InModKonfig.konfig.lovligeEnheterStøy;
            Parametertypeliste FilE = FilKonfig.lovligeEnheterStøy;
            Parametertypeliste MasterL = Signal.InModKonfig.konfig.lovligeTiltak;
            Parametertypeliste FilL = FilKonfig.lovligeTiltak;
            bool Match;
            // Init only lines up the file's entries with the master. No situation or source is
            // added, and the unit and measure lists are not touched.
            if (Init)
            {
                // la oss først finne ID-ene
                for (int i = 0; i < FilS.Count; i++)
                    foreach (Situasjon Ms in MasterS)
                        if (FilS[i].ErLik(Ms))
                            FilS[i] = Ms;
                
                // Parameter names are compared after upper-casing and trimming, so " db " and "DB"
                // count as the same. Only names the master lacks are added to it.
                for (int i = 0; i < FilK.Count; i++)
                    foreach (Kilde Mk in MasterK)
                        if (FilK[i].ErLik(Mk))
                        {
                            Kilde K = FilK[i];
                            for (int j = 0; j < K.kildeparametre.parametertyper.Count; j++)
                            {
                                Match = false;
                                foreach (Parametertype Pa in Mk.kildeparametre.parametertyper)
                                    if (K.kildeparametre.parametertyper[j].parameternavn.ToUpper().Trim() == Pa.parameternavn.ToUpper().Trim())
                                    {
                                        Match = true;
                                        break;
                                    }
                                if (!Match)
                                    Mk.kildeparametre.parametertyper.Add(K.kildeparametre.parametertyper[j]);
                            }
                            for (int j = 0; j < K.kildeutvalgsparametre.parametertyper.Count; j++)
                            {
                                Match = false;
                                foreach (Parametertype Pa in Mk.kildeutvalgsparametre.parametertyper)
                                    if (K.kildeutvalgsparametre.parametertyper[j].parameternavn.ToUpper().Trim() == Pa.parameternavn.ToUpper().Trim())
                                    {
                                        Match = true;
                                        break;
                                    }
                                if (!Match)
                                    Mk.kildeutvalgsparametre.parametertyper.Add(K.kildeutvalgsparametre.parametertyper[j]);
                            }

                            // The file's source slot now points at the master source, which
                            // already holds the extra parameter types added just above.
                            FilK[i] = Mk;
                        } 
            }
            else
            {
                // A new file situation gets the next free situation ID before it is added, so it
                // does not take an ID the master already uses. Matched file situations keep their
                // own objects.
                for (int i = 0; i < FilS.Count; i++)
                {
                    Match = false;
                    foreach (Situasjon Ms in MasterS)
                    {
                        if (FilS[i].ErLik(Ms))
                        {
                            Match = true;
                            break;
                        }
                    }
                    if (!Match)
                    {
                        FilS[i].id = Signal.InModKonfig.konfig.FinnNesteSituasjonID();
                        MasterS.Add(FilS[i]);
                    }
                }

                // Unmatched sources are appended as they are, with no new ID, unlike situations.
                for (int i = 0; i < FilK.Count; i++)
                {
                    Match = false;
                    foreach (Kilde Mk in MasterK)
                    {
                        if (FilK[i].ErLik(Mk))
                        {
                            Match = true; break;
                        }
                    }
                    if (!Match)
                        MasterK.Add(FilK[i]);
                }
                // Noise units and measures are merged by name with the same trimmed,
                // case-insensitive comparison used for source parameters.
                for (int i = 0; i < FilE.parametertyper.Count; i++)
                {
                    Match = false;
                    foreach (Parametertype P in MasterE.parametertyper)
                    {
                        if (FilE.parametertyper[i].parameternavn.ToUpper().Trim() ==
                            P.parameternavn.ToUpper().Trim())
                        {
                            Match = true; break;
                        }
                    }
                    if (!Match)
                        MasterE.parametertyper.Add(FilE.parametertyper[i]);
                }
                for (int i = 0; i < FilL.parametertyper.Count; i++)
                {
                    Match = false;
                    foreach (Parametertype P in MasterL.parametertyper)
                    {
                        if (FilL.parametertyper[i].parameternavn.ToUpper().Trim() ==
                            P.parameternavn.ToUpper().Trim())
                        {
                            Match = true; break;
                        }
                    }
                    if (!Match)
                        MasterL.parametertyper.Add(FilL.parametertyper[i]);
                }
            }
            // The situations are sorted in a copy with Situasjon's own ordering and written back
            // into the same list object, so anything holding MasterS sees the sorted order.
            List<Situasjon> lst = new List<Situasjon>(MasterS);
            lst.Sort();
            MasterS.Clear();
            foreach (Situasjon Sp in lst)
                MasterS.Add(Sp);
        }

        #endregion // Big ugly static methods that really does not belong here but here they are
    }
}
