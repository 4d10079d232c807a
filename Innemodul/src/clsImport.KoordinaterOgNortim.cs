/*
 * Fills building coordinates from the matrikkel database, reads apartment and institution-place
 * counts out of a description text, and builds Bygning objects from a pair of Nortim export files
 * plus an optional coordinate file. The matrikkel lookup converts coordinates stored in one of two
 * local systems into one shared output system, so all coordinate columns end up in the same
 * system. Both loaders read Signal.StoppIO and write to Signal's message and error queues only
 * while holding clsInMod.SignalLock, and they check for cancellation between units of work.
 * HentLeilInst stands alone and keeps no shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using CommonUtils;

using ThinkGeo.MapSuite.Core;

namespace Innemodul
{
    public partial class clsImport
    {
        /// <summary>
        /// Henter koordinater for liste med bygninger fra matrikkel
        /// </summary>
        /// <param name="ByggNr">Byggnr som skal hentes inn i samme rekkefølge som i List&lt;string[]&gt;</param>
        /// <param name="matcon">Matrikkel-koblingen med tilgang til SQL-databasen</param>
        /// <param name="deler">Liste som fylles med én linje per bygning</param>
        /// <param name="Signal"></param>
        /// <param name="Avbryt"></param>
        /// <returns></returns>
        private static bool HentBareKoordFraMatrikkel(List<int> ByggNr, clsDataIO matcon, List<string[]> deler, clsSignal Signal, ref bool Avbryt)
        {
            string sql;

            List<Hashtable> rows;

            int i, j, netytypeindeks = 0;

            // projektor32 converts from SRIDLOCAL32 and projektor35 from SRIDLOCAL35, and both
            // convert to the same SRIDSWEREF. Whichever local system a row uses, the output
            // coordinates are therefore in one system.
            const int SRIDLOCAL32 = 25832, SRIDSWEREF = 25833, SRIDLOCAL35 = 25835;

            // Holds the building number currently being handled in both loops. It is reset to -1
            // before each database read.
            int forrigebygg = -1;
            double east, north; // øst og nord

            // Maps each building number to the indexes of its rows in rows. Each requested
            // building can then be looked up directly instead of scanning every row. A building
            // that has several distinct rows gets several indexes.
            Dictionary<int, List<int>> perbyggning = new Dictionary<int, List<int>>();
            List<int> gjeldende;
            bool gikkbra = true;

            // The projectors are created before the try block so that the finally block can always
            // close them.
            Proj4Projection projektor32 = new Proj4Projection();
            Proj4Projection projektor35 = new Proj4Projection();

            try
            {
                // Initialiser projeksjoner
                projektor32.InternalProjectionParametersString = Proj4Projection.GetEsriParametersString(SRIDLOCAL32);
                projektor32.ExternalProjectionParametersString = Proj4Projection.GetEpsgParametersString(SRIDSWEREF);
                projektor32.Open();

                projektor35.InternalProjectionParametersString = Proj4Projection.GetEsriParametersString(SRIDLOCAL35);
                projektor35.ExternalProjectionParametersString = Proj4Projection.GetEpsgParametersString(SRIDSWEREF);
                projektor35.Open();

                // The integer numbers are joined with ", ", so ByggNr {101, 205} gives "WHERE
                // BYGG.BYGNINGSNR IN (101, 205);". DISTINCT removes rows that are identical in
                // number, coordinates and system code.
                sql = "SELECT DISTINCT BYGG.BYGNINGSNR, BYGG.NORD, BYGG.OST, BYGG.KOORDINATSYSTEMKODE\r\n" +
                      $"\t              FROM BYGG \r\n\t              WHERE BYGG.BYGNINGSNR IN ("
                      +
                      string.Join(", ", ByggNr) + ");";

                // A null result means the query failed. The connection's error text becomes the
                // exception message, and the catch block below reports it.
                rows = matcon.GetDataTable(sql);
                if (rows == null)
                    throw new Exception(matcon.GetErrors(true));

                // Groups row indexes by building number before any output is written, so the
                // output loop below can follow the order of ByggNr.
                for (i = 0; i < rows.Count; i++)
                {
                    forrigebygg = -1;
                    CU.GetInt(rows[i][enMatrikkelByggTabell.BYGNINGSNR.ToString()], false, ref forrigebygg);

                    if (!perbyggning.ContainsKey(forrigebygg))
                        perbyggning.Add(forrigebygg, new List<int>());
                    perbyggning[forrigebygg].Add(i);
                }

                // Checks for cancellation after the query and grouping and before any output line
                // is added. On cancel the method returns false and sets Avbryt.
                lock (clsInMod.SignalLock)
                {
                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.avbryt)
                    {
                        Avbryt = true;
                        return false;
                    }
                }

                // The loop runs over ByggNr, not over rows. deler therefore gets exactly one line
                // per requested number, in the same order, and a building with no database rows
                // still gets a line holding only its number.
                for (i = 0; i < ByggNr.Count; i++)
                {
                    lock (clsInMod.SignalLock)
                    {
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.avbryt)
                        {
                            Avbryt = true;
                            return false;
                        }
                    }
                    forrigebygg = ByggNr[i];

                    // Creates 22 empty columns. Only column 0 (number), 14 (north) and 15 (east)
                    // are filled here.
                    string[] linje = new string[] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
                    deler.Add(linje);

                    linje[0] = forrigebygg.ToString();

                    if (perbyggning.ContainsKey(forrigebygg))
                    {
                        gjeldende = perbyggning[forrigebygg];
                        // When a building has several rows, each row is handled in turn. A later
                        // row with non-zero coordinates overwrites the columns written by an
                        // earlier one.
                        for (j = 0; j < gjeldende.Count; j++)
                        {
                            Hashtable felt = rows[gjeldende[j]];

                            north = 0;
                            CU.GetDouble(felt[enMatrikkelByggTabell.NORD.ToString()], false, ref north);

                            east = 0;
                            CU.GetDouble(felt[enMatrikkelByggTabell.OST.ToString()], false, ref east);
                            netytypeindeks = 0;
                            CU.GetInt(felt[enMatrikkelByggTabell.KOORDINATSYSTEMKODE.ToString()], false, ref netytypeindeks);

                            Proj4Projection ext = null;

                            // System code 22 selects projektor32 and code 25 selects projektor35.
                            // For any other code, ext stays null and the raw values are written
                            // unconverted.
                            if (netytypeindeks == 22) 
                                ext = projektor32;
                            else if (netytypeindeks == 25) 
                                ext = projektor35;

                            if (ext != null)
                            {
                                // (0, 0) stands for "no coordinate" and is not sent through the
                                // projection.
                                if (!(east == 0 && north == 0))
                                {
                                    Vertex end = ext.ConvertToExternalProjection(east, north);
                                    east = end.X;
                                    north = end.Y;
                                }
                            }

                            // Written with one decimal using the current culture's formatting. For
                            // example, north 6650123.456 becomes "6650123.5" in a culture that
                            // uses a decimal point. A (0, 0) pair leaves both columns empty.
                            if (!(east == 0 && north == 0))
                            {
                                linje[14] = north.ToString("0.0");
                                linje[15] = east.ToString("0.0");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports the failure through Signal's message and error queues and returns false.
                // Lines already added to deler stay in the list.
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import (koordinater)", "Lasting av koordinater fra matrikkel avbrutt pga feil", 0f, TimeSpan.Zero, false));
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved lasting av koordinater fra matrikkel", ModName);
                }
                gikkbra = false;
            }
            finally
            {
                // Always runs, including on cancellation and on error, so both projections are
                // closed.
                projektor32.Close();
                projektor35.Close();
            }

            return gikkbra;
        }

        /// <summary>
        /// Denne metoden leter i den angitte beskrivelsen etter en streng av formen "Bruksenheten representerer <antall> leiligheter og et ukjent
        /// antall inst.plasser" eller tilsvarende med "Ukjent" i stedet for tall. Hvis den finner strengen returneres "true", ellers "false".
        /// I begge tilfeller returneres antall leiligheter og antall instplasser som er funnet, eller 0 hvis ingen ble funnet.
        /// </summary>
        /// <param name="beskrivelse">Beskrivelsen til støypunktet.</param>
        /// <param name="numleil">Det numeriske antallet leiligheter som er angitt i den støttede strengen</param>
        /// <param name="numinst">Det numeriske antallet instplasser som er angitt i den støttede strengen</param>
        /// <param name="Remove">true betyr at den støttede strengen vil bli fjernet fra den angitte beskrivelsen</param>
        /// <returns>false hvis ingen av de støttede strengene ble funnet i den angitte beskrivelsen</returns>
        public static bool HentLeilInst(ref string beskrivelse, out int numleil, out int numinst, bool Remove)
        {
            // Both counts are zeroed first, so a description that matches no pattern returns 0 and
            // 0.
            numleil = 0;
            numinst = 0;

            // The patterns are tried from most specific to least specific. The order matters
            // because the plain "N leiligheter" pattern also matches the longer phrases; with
            // Remove set, its trailing group would keep the "og ..." tail in the text. Each
            // leading (.*) is greedy, so if the phrase occurs twice, the last occurrence is the
            // one parsed and removed.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"(.*)(Bruksenheten\s*representerer\s*)([0-9]+)(\s*leiligheter\s*og\s*et\s*ukjent\s*antall\s*inst.plasser)(.*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Match mat = re.Match(beskrivelse);
            if (mat.Success)
            {
                // Group 3 holds only digits, but a run of digits too large for int makes
                // Convert.ToInt32 throw. Nothing here catches that.
                numleil = Convert.ToInt32(mat.Groups[3].Value);
                numinst = 0;
                if (Remove)
                    beskrivelse = re.Replace(beskrivelse, @"$1$5");
            }
            else
            {
                re = new System.Text.RegularExpressions.Regex(@"(.*)(Bruksenheten\s*representerer\s*)([0-9]+)(\s*leiligheter\s*og\s*)([0-9]+)(\s*inst.plasser)(.*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                mat = re.Match(beskrivelse);
                if (mat.Success)
                {
                    numleil = Convert.ToInt32(mat.Groups[3].Value);
                    numinst = Convert.ToInt32(mat.Groups[5].Value);
                    if (Remove)
                        beskrivelse = re.Replace(beskrivelse, @"$1$7");
                }
                else
                {
                    re = new System.Text.RegularExpressions.Regex(@"(.*)(Bruksenheten\s*representerer\s*)([0-9]+)(\s*leiligheter)(.*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    mat = re.Match(beskrivelse);
                    if (mat.Success)
                    {
                        numleil = Convert.ToInt32(mat.Groups[3].Value);
                        numinst = 0;
                        if (Remove)
                            beskrivelse = re.Replace(beskrivelse, @"$1$5");
                    }
                    else
                    {
                        re = new System.Text.RegularExpressions.Regex(@"(.*)(Bruksenheten\s*representerer\s*)([0-9]+)(\s*inst.plasser)(.*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        mat = re.Match(beskrivelse);
                        // This form carries only institution places, so the single number in group
                        // 3 goes to numinst and numleil stays 0.
                        if (mat.Success)
                        {
                            numleil = 0;
                            numinst = Convert.ToInt32(mat.Groups[3].Value);
                            if (Remove)
                                beskrivelse = re.Replace(beskrivelse, @"$1$5");
                        }
                        else
                        {
                            re = new System.Text.RegularExpressions.Regex(@"(.*)(Bruksenheten\s*representerer\s*et\s*ukjent\s*antall\s*leiligheter/inst.plasser)(.*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            mat = re.Match(beskrivelse);
                            // The "unknown number" phrase leaves both counts at 0, but the phrase
                            // is still removed when Remove is set.
                            if (mat.Success)
                            {
                                numleil = 0;
                                numinst = 0;
                                if (Remove)
                                    beskrivelse = re.Replace(beskrivelse, @"$1$3");
                            }
                        }
                    }
                }
            }

            // The result depends on the counts, not on whether a pattern matched. A match with
            // zero counts, or with the unknown phrase, returns false even though the text may
            // already have been changed.
            return (numleil > 0 || numinst > 0);
        }

        #region Nortim

        /// <summary>
        /// Laster fila med bygninger importert fra beregningsprogrammet "Nortim", samt fila med utstrekning på bygningene.
        /// </summary>
        /// <param name="Fil">Filnavn på fila med bygninger, som bør eksportere sin utstrekning i en fil med samme navn og sluttelsen ".prn"</param>
        /// <param name="FilBygg">Filnavn på en fil med koordinater. Angis på samme (tidligere) format som kommer fra .dbf-fil levert av Kartverket.</param>
        /// <param name="Bygninger">liste som skal tømmes og oppdateres</param>
        /// <param name="Konstruksjoner">De tilgjengelige konstruksjonene som kan knyttes til veggene</param>
        /// <param name="Signal">Referanse til degenerert klasse med signalkø, mm</param>
        /// <returns></returns>
        private static bool FraNortim_TXT(string Fil, string FilBygg, SBindingList<Bygning> Bygninger, SBindingList<Bygningselement> Konstruksjoner, clsSignal Signal)
        {
            string ststeg = "";
            string s, linje, linje2;
            string[] felt, felt2;

            bool gikkbra = true;
            bool avbryt = false;

            StreamReader sr = null, sr2 = null;

            Bygning gjeldende;
            Fasadepunkt fp;
            Utesituasjon utesituasjon;
            Støynivå støvnvå;
            Spekter nyttspekter;
            // index1 holds east and index2 holds north, both keyed by building number from the
            // optional coordinate file FilBygg.
            Dictionary<long, double> index1 = new Dictionary<long, double>();
            Dictionary<long, double> index2 = new Dictionary<long, double>();

            double[] innledende;

            long bygning;
            Situasjon situasjonen = null;
            List<Situasjon> situasjonene = null;
            Kilde kilden = null;

            // Lovlige enheter som skal settes
            Parametertype leqsdbtype = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("LEQ");
            Parametertype ldentype = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("LDEN");
            Parametertype l5atype = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("L5A");
            Parametertype lmaxtype = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("LMAX");
            // The thread's culture is saved here and restored in the finally block, so the change
            // below never leaks out of this method.
            System.Globalization.CultureInfo originalinfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // Sett desimalskilletegn til punktum slik at ToString og Convert bruker punktum
                System.Globalization.CultureInfo ci = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
                ci.NumberFormat.NumberDecimalSeparator = ".";
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;

                // Filnavn på .prn-fil (Nortim4) er det samme som .texts-fil (med endelsen "buildings.prn")
                int len = Fil.LastIndexOf("buildspec");
                s = Fil.Substring(0, len) + "buildings.prn";
                if (!File.Exists(s))
                    throw new Exception("Finner ikke tilhørende fil '" + s + "'");

                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Nortim Import", "Import av bygninger fra Nortim pågår", -999f, TimeSpan.Zero, true));
                }

                // ststeg names the current step. It is included in the error message so a failure
                // can be traced to its stage.
                ststeg = "Tømme liste";
                Bygninger.Clear();

                kilden = null;

                List<Kilde> kilder = null;
                List<int> subsituasjon = null;

                frmVelgSitKld frm = new frmVelgSitKld();
                // Lets the user choose one or more situations. Cancelling the dialog sets avbryt,
                // so every later block is skipped and the method ends with an emptied list and
                // false.
                frm.SetData(1, "Velg situasjoner", "Velg situasjon(er) for importerte bygninger", null, null, Signal.InModKonfig.konfig.situasjoner, true, false, true, "", "", null);
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    bool gibeskjed;
                    frm.GetDataMulti(out situasjonene, out kilder, out subsituasjon, out gibeskjed);
                }
                else
                    avbryt = true;

                if (!avbryt)
                {
                    // The first chosen situation is the one the noise data is built in. Any
                    // further situations are filled by copying it after all buildings are read.
                    if (situasjonene.Count == 0)
                        throw new Exception("Minst én situasjon må velges");

                    situasjonen = situasjonene[0];
                }

                // The coordinate file is optional; a blank name skips this step, and buildings
                // keep their default position.
                if (!avbryt && FilBygg.Trim().Length > 0)
                {
                    ststeg = "Laster fil for koordinater";
                    sr = new StreamReader(FilBygg, System.Text.Encoding.Default);
                    while (!sr.EndOfStream)
                    {
                        lock (clsInMod.SignalLock)
                        {
                            if (Signal.StoppIO.stoppSignal == enuStoppSignal.avbryt)
                            {
                                avbryt = true;
                                gikkbra = false;
                                break;
                            }
                        }
                        linje = sr.ReadLine();
                        // A blank line ends reading, so any lines after it are ignored.
                        if (linje.Trim().Length == 0)
                            break;

                        // Splits on semicolon, tab or space, with runs of separators counting as
                        // one. Field 0 is the building number, field 1 east and field 2 north. For
                        // a repeated building number, the first line wins.
                        felt = linje.Split(new char[] { ';', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        bygning = Convert.ToInt64(felt[0]);
                        if (!index1.ContainsKey(bygning))
                        {
                            index1.Add(bygning, Convert.ToDouble(felt[1]));
                            index2.Add(bygning, Convert.ToDouble(felt[2]));
                        }
                    }
                    sr.Close();
                }

                if (!avbryt)
                {
                    // Every facade point created below is tied to the "FLY" source. If that source
                    // is missing from the configuration, the import stops with an error.
                    kilden = Signal.InModKonfig.konfig.FinnKilde("FLY");
                    if (kilden == null)
                        throw new ArgumentException("Liste over kilder inneholder ikke 'Fly'");

                    ststeg = "Åpne fil";
                    sr = new StreamReader(Fil, System.Text.Encoding.Default);
                    // The first line of each file is skipped as a header.
                    sr.ReadLine();
                    sr2 = new StreamReader(s, System.Text.Encoding.Default);
                    sr2.ReadLine();
                    ststeg = "Opprette innhold (1)";
                    // Both files are read in lockstep, one line from each per building. Reading
                    // stops at the end of the shorter file or at a blank line in either file.
                    while (!sr.EndOfStream && !sr2.EndOfStream)
                    {
                        lock (clsInMod.SignalLock)
                        {
                            if (Signal.StoppIO.stoppSignal == enuStoppSignal.avbryt)
                            {
                                avbryt = true;
                                gikkbra = false;
                                break;
                            }
                        }
                        linje = sr.ReadLine();
                        if (linje.Trim().Length == 0)
                            break;
                        felt = linje.Split(new char[] { ';', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                        linje2 = sr2.ReadLine();
                        if (linje2.Trim().Length == 0)
                            break;
                        felt2 = linje2.Split(new char[] { ';', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Line n of one file must describe the same building as line n of the
                        // other, judged by the first field only.
                        if (felt[0] != felt2[0])
                            throw new Exception("Filene '" + Fil + "' og '" + s + "' inneholder forskjellige bygninger");

                        gjeldende = new Bygning(Signal.InModKonfig.konfig, Signal.InModKonfig.oppsett.bruker);
                        Bygninger.Add(gjeldende);

                        // Situation updates are held back while points, levels and spectra are
                        // added. They are switched back on once every situation has been copied.
                        gjeldende._isUpdating = true; // disabler oppdatering av situasjon
                        gjeldende.bygningsnummer = Convert.ToInt64(felt[0]);
                        
                        fp = new Fasadepunkt(gjeldende, Guid.NewGuid().ToByteArray(), kilden);
                        gjeldende.fasadepunkt.Add(fp);
                        fp.fasaderefleksjon = enFasaderefleksjontype.Frittfelt;
                        fp.kvalitet = enKvalitet.Middels;
                        fp.opprinnelse = "NORTIM";
                        // Only buildings listed in the coordinate file get a position; the others
                        // keep whatever Fasadepunkt sets by default.
                        if (index1.ContainsKey(gjeldende.bygningsnummer))
                        {
                            fp.sted.posisjonE = index1[gjeldende.bygningsnummer];
                            fp.sted.posisjonN = index2[gjeldende.bygningsnummer];
                        }
                        fp.sted.beskrivelse = "Beregningspunktet tilsvarer bygningens koordinater i matrikkel";

                        utesituasjon = new Utesituasjon(fp, Guid.NewGuid().ToByteArray(), situasjonen);
                        fp.utesituasjoner.Add(utesituasjon);

                        // Columns 2, 7, 11 and 13 of the .prn line become the LEQ, LDEN, L5A and
                        // LMAX levels, in that order. The line must therefore have at least 14
                        // fields.
                        støvnvå = new Støynivå(Guid.NewGuid().ToByteArray(), Convert.ToDouble(felt2[2]), leqsdbtype.Clone());
                        utesituasjon.utestøy.nivå.Add(støvnvå);

                        støvnvå = new Støynivå(Guid.NewGuid().ToByteArray(), Convert.ToDouble(felt2[7]), ldentype.Clone());
                        utesituasjon.utestøy.nivå.Add(støvnvå);

                        støvnvå = new Støynivå(Guid.NewGuid().ToByteArray(), Convert.ToDouble(felt2[11]), l5atype.Clone());
                        utesituasjon.utestøy.nivå.Add(støvnvå);

                        støvnvå = new Støynivå(Guid.NewGuid().ToByteArray(), Convert.ToDouble(felt2[13]), lmaxtype.Clone());
                        utesituasjon.utestøy.nivå.Add(støvnvå);

                        nyttspekter = new Spekter(Guid.NewGuid().ToByteArray(), enSpektertype.Leq);
                        // Copies columns 2 to 25 of the buildspec line into positions 3 to 26 of
                        // an empty spectrum. For example, j = 0 copies felt[2] to innledende[3],
                        // and j = 23 copies felt[25] to innledende[26]. The line needs at least 26
                        // fields, and the array must have room for index 26.
                        innledende = Spekter.HentTomtSpekter();
                        for (int j = 0; j < 24; j++)
                            innledende[j + 3] = Convert.ToDouble(felt[2 + j]);
                        nyttspekter.setSpekterverdier(innledende, true);
                        utesituasjon.utestøy.spekter.Add(nyttspekter);
                    }

                    sr.Close();

                    // Once every building is read, situation 0 is copied to each further chosen
                    // situation, and then updating is switched back on.
                    foreach (Bygning byggn in Bygninger)
                    {
                        for (int ij = 1; ij < situasjonene.Count; ij++)
                            byggn.KopierSituasjon(situasjonene[0], situasjonene[ij]);

                        byggn._isUpdating = false; // enabler oppdatering av situasjon
                    }

                    gikkbra = true;
                }

                ststeg = "Opprette innhold (2)";
                // Adds dummy rooms and sound paths, built from the given constructions and the
                // standard wall and window areas, to every building in the list. After a cancel,
                // the list is cleared just below anyway.
                foreach (Bygning byggn in Bygninger)
                {
                    LagDummyRomOgLydveg(byggn, Konstruksjoner, StdArealVegg, StdArealVindu, "NORTIM");
                }

                // A cancel, whether from the dialog or from the stop signal, empties the list,
                // posts a message and returns false.
                if (avbryt)
                {
                    Bygninger.Clear();

                    lock (clsInMod.SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Nortim Import", "Import av bygninger fra Nortim avbrutt", 0f, TimeSpan.Zero, false));

                    gikkbra = false;
                }
                else if (!gikkbra)
                {
                    lock (clsInMod.SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Nortim Import", "Import av bygninger fra Nortim ferdig med feil", 0f, TimeSpan.Zero, false));
                }
            }
            catch (Exception ex)
            {
                // On any error the partly built list is emptied, so callers never see a
                // half-finished import. The error text includes ststeg.
                if (Bygninger != null)
                    Bygninger.Clear();

                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Nortim Import", "Import av bygninger fra Nortim avbrutt pga feil", 0f, TimeSpan.Zero, false));
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved import av bygninger fra '" + Fil + "' (" + ststeg + ")", ModName);
                }

                gikkbra = false;
            }
            finally
            {
                // Restores the saved culture and closes both readers on every path, including when
                // an exception is thrown.
                System.Threading.Thread.CurrentThread.CurrentCulture = originalinfo;
                if (sr != null)
                    sr.Close();
                if (sr2 != null)
                    sr2.Close();
            }
            return gikkbra;
        }
        #endregion
    }
}
