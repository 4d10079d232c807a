/*
 * Imports buildings from a CADNA A text export into the shared building list. There are two
 * layouts: a basic one and an extended one that also carries address, municipality, gårdsnummer
 * and bruksnummer columns. Each method clears the list, asks through three dialogs for the target
 * situations, a source and a standard spectrum, then reads the file row by row. Rows with the same
 * integer in the first column are grouped into one building, and each row becomes a facade point
 * with one outdoor situation holding three noise levels and the chosen spectrum. Afterwards the
 * first situation is copied to the other chosen ones and a dummy room and sound path is made per
 * building. Cancelling, the stop signal or any exception leaves the list empty and makes the
 * method return false.
 */
using CommonUtils;
using GeoUtils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Innemodul
{
    public partial class clsImport
    {
        /// <summary>
        /// Basic layout. Every data row must have at least 16 fields (indexes 0 to 15). A shorter
        /// row throws IndexOutOfRangeException, which the catch below turns into an aborted,
        /// emptied import.
        /// </summary>
        static bool FraCadnaA_TXT(string Fil, SBindingList<Bygning> Bygninger, SBindingList<Bygningselement> Konstruksjoner, clsSignal Signal)
        {
            // Names the current step. The catch block puts it into the error message so a failure
            // can be traced to the column being read.
            string lokasjon = "";
            string Linje;
            string[] Data;
            string sSpektBeskr = "";
            // Default spectrum. It stays empty unless the spectrum dialog returns a choice.
            double[] dSpekter = Spekter.HentTomtSpekter();

            bool OK = true;
            bool Stop = false;

            ///////////////
            /// Data fra CADNA A 
            ///////////////

            // "ID"	"Address"	"P_KOM"	"BuildingsNumber@Archive"	"BuildingsUsage"	"No."	"Floor"	"Lday_total@FasadePoint"	"Lday_total_L_p_f_ges1999@FasadePoint"	"Levening_total@FasadePoint"	"Höhe_UK@FasadePoint"	"Coord_x@FasadePoint"	"Coord_y@FasadePoint"	"Höhe Ziel@FasadePoint"	"IGeoBuk1999"	"Richtung@FasadePoint"	"Raum_volumen@Rooms"	"Raum_fläche@Rooms"


            StreamReader sr = null;
            // piBygningstype is reused as the index returned by the spectrum dialog, not as a
            // building type.
            int piLineID, piBygningstype = 0;
            double pdZ1, pdZ2, pdPosisjonE, pdPosisjonN;

            // Maps the building number from column 0 to that building's index in Bygninger. The
            // indexes stay valid because the list is only appended to while the file is read.
            Dictionary<int, int> dici_BygningsNrTilPos = new Dictionary<int, int>();   // <Bygningsnr, Plassering i liste>
            Bygning enBygning;

            Kilde enStdKilde = null;

            // Looked up once. Each noise level created below gets its own Clone of one of these.
            Parametertype enLeq = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("LEQ");
            Parametertype enLden = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("LDEN");
            Parametertype enLnight = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("LNIGHT");


            try
            {
                //Start import
                lock (clsInMod.SignalLock)
                {
                    // Enqueued under SignalLock, the same lock held when the stop flag is read in
                    // the loop, because MsgQueue and StoppIO are shared through Signal.
                    Signal.MsgQueue.Enqueue(new typProgress("CADNA Import", "Import av bygninger fra CADNA pågår", -999, TimeSpan.Zero, true));
                }


                lokasjon = "Tømme liste";
                // Cleared before any dialog, so a cancelled import also leaves the list empty.
                Bygninger.Clear();

                // Situasjoner og kilder det skal importeres for
                List<Kilde> KI = null;
                List<Situasjon> SI = null;
                List<int> antall;
                bool bTomme;

                frmVelgSitKld F = new frmVelgSitKld();
                // First dialog, multi-select of situations. Only the returned situation list is
                // used. If the dialog is cancelled, Stop skips every later step.
                F.SetData(1, "Velg situasjoner", "Velg situasjon(er) for importerte bygninger", null, null, Signal.InModKonfig.konfig.situasjoner, true, false, true, "", "", null);
                if (F.ShowDialog() == DialogResult.OK)
                    F.GetDataMulti(out SI, out KI, out antall, out bTomme);
                else
                    Stop = true;


                // Situasjon for import
                Situasjon enStdSituasjon = null;  // Situasjonen for import

                if (!Stop)
                {
                    // Thrown to the catch below, which empties the list and reports the message
                    // through the error queue.
                    if (SI.Count == 0) throw new Exception("Minst én situasjon må velges");

                    // Rows are written only into the first selected situation. The others are
                    // filled by copying after the whole file is read.
                    enStdSituasjon = SI[0];

                    F = new frmVelgSitKld();
                    // Second dialog picks one source. That source is attached to every facade
                    // point and decides which spectrum set is offered next.
                    F.SetData(-1, "Velg kilde", "Velg kilde for importerte bygninger", Signal.InModKonfig.konfig.kilder, null, null, false, false, true, "", "", Signal.InModKonfig.konfig._kildesnarveier);
                    if (F.ShowDialog() == DialogResult.OK)
                    {
                        Situasjon dummySit;
                        int dummyAntall;

                        F.GetData(out dummySit, out enStdKilde, out dummyAntall, out bTomme);
                    }
                    else
                        Stop = true;
                }

                // Spekter for import

                if (!Stop)
                {
                    F = new frmVelgSitKld();
                    Situasjon dummySit;
                    Kilde eKilde;
                    string[] spektertags;

                    // The spectrum set is picked by the exact source name. For example, a source
                    // named "Veg" offers VegSpektTag. If the user picks its third entry, index 2
                    // is used for both VegSpektA and VegSpektTag, so each tag list must line up
                    // with its spectrum list.
                    if (enStdKilde.navn == "Veg") spektertags = VegSpektTag.ToArray();
                    else if (enStdKilde.navn == "Jernbane") spektertags = JBSpektTag.ToArray();
                    else if (enStdKilde.navn == "Fly") spektertags = FlySpektTag.ToArray();
                    else if (AnnetSpektTag.Count > 0) spektertags = AnnetSpektTag.ToArray();
                    else spektertags = new string[0];


                    if (spektertags.Length > 0)
                    {
                        F.SetData(0, "Spekter", "Velg standard spekter", null, spektertags, null, false, false, true, "", "", null);

                        if (F.ShowDialog() == DialogResult.OK)
                        {
                            // The integer out parameter carries the index of the chosen spectrum.
                            // The situation and source outputs are ignored.
                            F.GetData(out dummySit, out eKilde, out piBygningstype, out bTomme);
                            if (enStdKilde.navn == "Veg")
                            {
                                dSpekter = VegSpektA[piBygningstype];
                                sSpektBeskr = VegSpektTag[piBygningstype];
                            }
                            else if (enStdKilde.navn == "Jernbane")
                            {
                                dSpekter = JBSpektA[piBygningstype];
                                sSpektBeskr = JBSpektTag[piBygningstype];
                            }
                            else if (enStdKilde.navn == "Fly")
                            {
                                dSpekter = FlySpektA[piBygningstype];
                                sSpektBeskr = FlySpektTag[piBygningstype];
                            }
                            else
                            {
                                dSpekter = AnnetSpektA[piBygningstype];
                                sSpektBeskr = AnnetSpektTag[piBygningstype];
                            }


                        }
                        else
                            Stop = true;
                    }
                    else
                    {
                        // With no tags at all, no dialog is shown and every point gets an empty
                        // spectrum described as "SPEKTER MANGLER".
                        dSpekter = Spekter.HentTomtSpekter();
                        sSpektBeskr = "SPEKTER MANGLER";
                    }


                }




                if (!Stop)
                {
                    lokasjon = "Åpne fil";
                    // Opened only after all dialogs succeed. The reader is also closed in finally
                    // if reading throws.
                    sr = new StreamReader(Fil, Encoding.Default);

                    lokasjon = "Leser innhold";
                    // The stop flag is checked before each row, so a stop takes effect between
                    // rows.
                    while (!sr.EndOfStream)
                    {
                        // Stopp hvis aktuelt
                        lock (clsInMod.SignalLock)
                            if (Signal.StoppIO.stoppSignal == enuStoppSignal.Innemodul)
                            {
                                // The break leaves the read loop. The post-loop steps still run,
                                // and Stop then empties the list and forces a false result.
                                Stop = true;
                                OK = false;
                                break;
                            }


                        Linje = sr.ReadLine();

                        // Blank lines are skipped before splitting. Fields are split on both ';'
                        // and tab, so either separator works.
                        if (Linje.Trim().Length == 0)
                            continue;

                        // Split at ";" or Tab
                        Data = Linje.Split(new char[] { (char)';', (char)'\t' });

                        // Sjekk om vi har ett gyldig nummer i første kolonne
                        if (!int.TryParse(Data[0], out piLineID))
                            continue;


                        // Rows whose first field is not an integer, such as a quoted header row,
                        // have already been skipped. A repeated building number adds another
                        // facade point to the existing building.
                        if (dici_BygningsNrTilPos.ContainsKey(piLineID))
                        {
                            enBygning = Bygninger[dici_BygningsNrTilPos[piLineID]];
                            enBygning._isUpdating = true;
                        }
                        else  // Ikke funnet
                        {
                            // The update flag set here stays on until all rows are read and is
                            // cleared in the loop after reading.
                            enBygning = new Bygning(Signal.InModKonfig.konfig, Signal.InModKonfig.oppsett.bruker);
                            enBygning._isUpdating = true;

                            // The index is recorded before Add, so it equals the new building's
                            // position. For example, with 4 buildings already listed, the new
                            // number maps to 4.
                            dici_BygningsNrTilPos.Add(piLineID, Bygninger.Count);
                            Bygninger.Add(enBygning);
                            enBygning.bygningsnummer = piLineID;
                            lokasjon = "Leser innhold (bygningstype)";
                            // Read only on a building's first row; later rows with the same number
                            // do not change it. A non-integer value throws and aborts the import,
                            // with this lokasjon in the message.
                            enBygning.bygningstype = Convert.ToInt32(Data[1]);
                        }

                        // Every data row yields one new facade point with a fresh GUID, tied to
                        // the chosen source.
                        var fasadepunkt = new Fasadepunkt(enBygning, Guid.NewGuid().ToByteArray(), enStdKilde);
                        enBygning.fasadepunkt.Add(fasadepunkt);
                        
                        fasadepunkt.fasaderefleksjon = enFasaderefleksjontype.Frittfelt;
                        fasadepunkt.kvalitet = enKvalitet.Middels;
                        fasadepunkt.opprinnelse = "CADNA";
                        // The floor is kept as the raw text of column 6.
                        fasadepunkt.sted.etasje = Data[6];


                        lokasjon = "Leser innhold (høyder)";
                        // Height is column 13 minus column 10, rounded to two decimals. For
                        // example, 14.506 − 2.0 = 12.506 gives 12.51. If either field fails to
                        // parse, h is left unset.
                        if (NumAndStringExtensions.TryParseDouble(Data[13], out pdZ1) && NumAndStringExtensions.TryParseDouble(Data[10], out pdZ2))  // Koordinatene er i NorStøy KS M/NN1954
                        {
                            fasadepunkt.sted.h = pdZ1 - pdZ2;
                            fasadepunkt.sted.h = Math.Round(fasadepunkt.sted.h, 2);
                        }


                        lokasjon = "Leser innhold (posisjon)";
                        // The position is set only when both coordinates parse. Otherwise neither
                        // is written.
                        if (NumAndStringExtensions.TryParseDouble(Data[11], out pdPosisjonE) && NumAndStringExtensions.TryParseDouble(Data[12], out pdPosisjonN)) // Koordinatene er i UTM 33 Euref89
                        {
                            fasadepunkt.sted.posisjonE = pdPosisjonE;
                            fasadepunkt.sted.posisjonN = pdPosisjonN;
                        }


                        // For example, columns 5, 2 and 3 holding "3", "A" and "B" give "Nr. 3: A
                        // B".
                        fasadepunkt.sted.beskrivelse = "Nr. " + Data[5] + ": " + Data[2] + " " + Data[3];


                        lokasjon = "Leser innhold (himmelretning)";
                        // Matches the English codes S, SW, W, NW and N, and also NO, O and SO. Any
                        // other text, including "NE", "E" or "SE", gives ingen. For example, " sw
                        // " becomes "SW" and maps to SV.
                        switch (Data[15].Trim().ToUpper())   // Case insensitiv og fjern mellomrom
                        {
                            case "S":
                                fasadepunkt.fasaderetning = enHimmelretning.S;
                                break;
                            case "SW":
                                fasadepunkt.fasaderetning = enHimmelretning.SV;
                                break;
                            case "W":
                                fasadepunkt.fasaderetning = enHimmelretning.V;
                                break;
                            case "NW":
                                fasadepunkt.fasaderetning = enHimmelretning.NV;
                                break;
                            case "N":
                                fasadepunkt.fasaderetning = enHimmelretning.N;
                                break;
                            case "NO":
                                fasadepunkt.fasaderetning = enHimmelretning.NO;
                                break;
                            case "O":
                                fasadepunkt.fasaderetning = enHimmelretning.O;
                                break;
                            case "SO":
                                fasadepunkt.fasaderetning = enHimmelretning.SO;
                                break;
                            default:
                                fasadepunkt.fasaderetning = enHimmelretning.ingen;
                                break;
                        }

                        // One outdoor situation per facade point, for the first selected situation
                        // only.
                        var utesituasjon = new Utesituasjon(fasadepunkt, Guid.NewGuid().ToByteArray(), enStdSituasjon);
                        fasadepunkt.utesituasjoner.Add(utesituasjon);

                        lokasjon = "Leser innhold (støynivå)";
                        double pdVerdi;

                        // Column 7 is stored as LDEN, column 8 as LEQ and column 9 as LNIGHT. Any
                        // value that does not parse, such as the text -INF, becomes -999.
                        if (!NumAndStringExtensions.TryParseDouble(Data[7], out pdVerdi))  //erstatter -INF med '-999'
                            pdVerdi = -999;

                        utesituasjon.utestøy.nivå.Add(new Støynivå(Guid.NewGuid().ToByteArray(), pdVerdi, enLden.Clone()));

                        if (!NumAndStringExtensions.TryParseDouble(Data[8], out pdVerdi))  //erstatter -INF med '-999'
                            pdVerdi = -999;

                        utesituasjon.utestøy.nivå.Add(new Støynivå(Guid.NewGuid().ToByteArray(), pdVerdi, enLeq.Clone()));

                        if (!NumAndStringExtensions.TryParseDouble(Data[9], out pdVerdi))  //erstatter -INF med '-999'
                            pdVerdi = -999;

                        utesituasjon.utestøy.nivå.Add(new Støynivå(Guid.NewGuid().ToByteArray(), pdVerdi, enLnight.Clone()));

                        // Each point gets its own Spekter object, filled from the same selected
                        // values and description.
                        Spekter spekter = new Spekter(Guid.NewGuid().ToByteArray(), enSpektertype.Leq);
                        spekter.setSpekterverdier(dSpekter, true);
                        spekter.beskrivelse = sSpektBeskr;
                        utesituasjon.utestøy.spekter.Add(spekter);

                    }



                    // Reaching this line means the read loop has ended, either at end of file or
                    // through a stop.
                    sr.Close();

                    // Copies the first situation into each other selected one. With three
                    // situations chosen, SI[0] is copied to SI[1] and to SI[2]. With only one, the
                    // loop body never runs.
                    foreach (Bygning b in Bygninger)
                    {
                        // Kopier også andre valgte situasjoner (viktig når man importerer til flere situasjoner samtidig)
                        for (int i = 1; i < SI.Count; i++)  // MERK start på 1
                            b.KopierSituasjon(SI[0], SI[i]);

                        // Clears the update flag that was set on each row.
                        b._isUpdating = false;
                    }

                    OK = true;
                }

                lokasjon = "Opprette innhold (2)";


                // Opprette 7.5 m2 vegg og 7.5 + 2.5 m2 vindu
                foreach (Bygning b in Bygninger)
                {
                    // Runs for every building, after the reading step or when it was skipped,
                    // using the standard wall and window areas and the tag "CADNA".
                    LagDummyRomOgLydveg(b, Konstruksjoner, StdArealVegg, StdArealVindu, "CADNA");
                }


                // Er det stoppet?
                if (Stop)
                {
                    // Stop is set by a cancelled dialog or by the stop signal. Either way the
                    // buildings are dropped and the result is false.
                    Bygninger.Clear();
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress("CADNA Import", "Import av bygninger fra CADNA avbrutt", 0, TimeSpan.Zero, false));
                    }
                    OK = false;
                }
                else
                        if (!OK)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress("CADNA Import", "Import av bygninger fra CADNA ferdig med feil", 0, TimeSpan.Zero, false));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception empties the list and reports the file name and lokasjon. The error
                // and its progress message are enqueued under the same lock.
                if (Bygninger != null)
                    Bygninger.Clear();
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("CADNA Import", "Import av bygninger fra CADNA avbrutt pga feil", 0, TimeSpan.Zero, false));
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved import av bygninger fra \n\n'" + Fil + "'\n\n (" + lokasjon + ")", ModName);
                }
                OK = false;
            }
            finally
            {
                // Runs on every path. If the reader was already closed normally, this second Close
                // has no further effect.
                if (sr != null)
                    sr.Close();
            }

            // True when the file was fully read; false on cancel, stop or exception.
            return OK;
        }

        /// <summary>
        /// Extended layout with the same flow. Column 1 is the address, 2 the municipality, 3
        /// gårdsnummer, 4 bruksnummer, 5 building type, 6, 7 and 9 the description, 10 the floor,
        /// 11 to 13 the levels, 14 and 17 the heights, 15 and 16 the position, and 19 the
        /// direction. Rows need at least 20 fields.
        /// </summary>
        static bool FraCadnaA_TXT_2(string Fil, SBindingList<Bygning> Bygninger, SBindingList<Bygningselement> Konstruksjoner, clsSignal Signal)
        {
            string lokasjon = "";
            string Linje;
            string[] Data;
            string sSpektBeskr = "";
            double[] dSpekter = Spekter.HentTomtSpekter();

            bool OK = true;
            bool Stop = false;

            ///////////////
            /// Data fra CADNA A 
            ///////////////

            StreamReader sr = null;
            // piBygningstype is reused for the spectrum index and as the parse target for the
            // municipality, gårdsnummer and bruksnummer.
            int piLineID, piBygningstype;
            double pdZ1, pdZ2, pdPosisjonE, pdPosisjonN;

            Dictionary<int, int> dici_BygningsNrTilPos = new Dictionary<int, int>();   // <Bygningsnr, Plassering i liste>
            Bygning enBygning;
            Støynivå enStøy;
            Spekter enSpekter;

            Situasjon enStdSituasjon = null;  // Situasjonen for import
            Kilde enStdKilde = null;


            Parametertype enLeq = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("LEQ");
            Parametertype enLden = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("LDEN");
            Parametertype enLnight = Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("LNIGHT");

            // Local constants initialised from StdArealVegg and StdArealVindu, which therefore
            // must themselves be compile-time constants.
            const double gnAreal = StdArealVegg;
            const double gvAreal = StdArealVindu;


            try
            {
                //Start import
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("CADNA Import", "Import av bygninger fra CADNA (utvidet) pågår", -999, TimeSpan.Zero, true));
                }


                lokasjon = "Tømme liste";
                Bygninger.Clear();


                // Situasjoner og kilder det skal importeres for
                List<Kilde> nyeKilder = null;
                List<Situasjon> nySituasjoner = null;
                List<int> antall;
                bool alleErTomme;

                frmVelgSitKld F = new frmVelgSitKld();
                F.SetData(1, "Velg situasjoner", "Velg situasjon(er) for importerte bygninger", null, null, Signal.InModKonfig.konfig.situasjoner, true, false, true, "", "", null);
                if (F.ShowDialog() == DialogResult.OK)
                    F.GetDataMulti(out nySituasjoner, out nyeKilder, out antall, out alleErTomme);
                else
                    Stop = true;

                if (!Stop)
                {
                    // Thrown into the catch below, which empties the list and reports the message.
                    if (nySituasjoner.Count == 0) throw new Exception("Minst én situasjon må velges");
                    // Rows are written only into this first situation. The rest are filled by
                    // copying after reading.
                    enStdSituasjon = nySituasjoner[0];

                    F = new frmVelgSitKld();
                    F.SetData(-1, "Velg kilde", "Velg kilde for importerte bygninger", Signal.InModKonfig.konfig.kilder, null, null, false, false, true, "", "", Signal.InModKonfig.konfig._kildesnarveier);
                    if (F.ShowDialog() == DialogResult.OK)
                    {
                        Situasjon dummySit;
                        int dummyAntall;

                        F.GetData(out dummySit, out enStdKilde, out dummyAntall, out alleErTomme);
                    }
                    else
                        Stop = true;
                }


                // Spekter for import
                if (!Stop)
                {
                    F = new frmVelgSitKld();
                    Situasjon situasjon;
                    Kilde kilde;
                    string[] eSpektertags;

                    // Same exact-name choice of spectrum set as in the basic import. Each tag list
                    // must line up index by index with its spectrum list.
                    if (enStdKilde.navn == "Veg") eSpektertags = VegSpektTag.ToArray();
                    else if (enStdKilde.navn == "Jernbane") eSpektertags = JBSpektTag.ToArray();
                    else if (enStdKilde.navn == "Fly") eSpektertags = FlySpektTag.ToArray();
                    else if (AnnetSpektTag.Count > 0) eSpektertags = AnnetSpektTag.ToArray();
                    else eSpektertags = new string[0];


                    if (eSpektertags.Length > 0)
                    {
                        F.SetData(0, "Spekter", "Velg standard spekter", null, eSpektertags, null, false, false, true, "", "", null);

                        if (F.ShowDialog() == DialogResult.OK)
                        {
                            // The returned integer is the index into the chosen tag and spectrum
                            // lists.
                            F.GetData(out situasjon, out kilde, out piBygningstype, out alleErTomme);
                            if (enStdKilde.navn == "Veg")
                            {
                                dSpekter = VegSpektA[piBygningstype];
                                sSpektBeskr = VegSpektTag[piBygningstype];
                            }
                            else if (enStdKilde.navn == "Jernbane")
                            {
                                dSpekter = JBSpektA[piBygningstype];
                                sSpektBeskr = JBSpektTag[piBygningstype];
                            }
                            else if (enStdKilde.navn == "Fly")
                            {
                                dSpekter = FlySpektA[piBygningstype];
                                sSpektBeskr = FlySpektTag[piBygningstype];
                            }
                            else
                            {
                                dSpekter = AnnetSpektA[piBygningstype];
                                sSpektBeskr = AnnetSpektTag[piBygningstype];
                            }


                        }
                        else
                            Stop = true;
                    }
                    else
                    {
                        // No tags means no dialog, an empty spectrum and the description "SPEKTER
                        // MANGLER".
                        dSpekter = Spekter.HentTomtSpekter();
                        sSpektBeskr = "SPEKTER MANGLER";
                    }


                }




                if (!Stop)
                {
                    lokasjon = "Åpne fil";
                    sr = new StreamReader(Fil, Encoding.Default);

                    lokasjon = "Leser innhold";

                    // The stop flag is checked under SignalLock before every row.
                    while (!sr.EndOfStream)
                    {
                        //Stopp hvis aktuelt
                        lock (clsInMod.SignalLock)
                            if (Signal.StoppIO.stoppSignal == enuStoppSignal.Innemodul)
                            {
                                // Leaves the read loop. Stop later empties the list and the method
                                // returns false.
                                Stop = true;
                                OK = false;
                                break;
                            }


                        Linje = sr.ReadLine();

                        // Blank lines are skipped. A first field that is not an integer, such as a
                        // header row, skips the row further down.
                        if (Linje.Trim().Length == 0)
                            continue;


                        //Split at ";" or Tab
                        Data = Linje.Split(new char[] { (char)';', (char)'\t' });


                        // Sjekk om vi har ett gyldig nummer i første kolonne
                        if (!int.TryParse(Data[0], out piLineID))
                            continue;


                        // Repeated building numbers add facade points to the building already in
                        // the list.
                        if (dici_BygningsNrTilPos.ContainsKey(piLineID))
                        {
                            enBygning = Bygninger[dici_BygningsNrTilPos[piLineID]];
                            enBygning._isUpdating = true;
                        }
                        else  // Ikke funnet
                        {
                            enBygning = new Bygning(Signal.InModKonfig.konfig, Signal.InModKonfig.oppsett.bruker);
                            enBygning._isUpdating = true;

                            // The index is stored before Add, so it points at the building just
                            // appended.
                            dici_BygningsNrTilPos.Add(piLineID, Bygninger.Count);
                            Bygninger.Add(enBygning);
                            enBygning.bygningsnummer = piLineID;
                            lokasjon = "Leser innhold (bygningstype)";
                            // Only the first row of a building sets its type, here from column 5.
                            // A non-integer value throws and aborts the import.
                            enBygning.bygningstype = Convert.ToInt32(Data[5]);
                        }




                        // Set on every row, so the address from the last row of a building wins.
                        enBygning.adresse = Data[1];

                        lokasjon = "Leser innhold (kommune)";
                        // The municipality, gårdsnummer and bruksnummer are each written only when
                        // their column parses as an integer. Otherwise the value from an earlier
                        // row, or the default, remains.
                        if (int.TryParse(Data[2], out piBygningstype))
                        {
                            enBygning.kommune = piBygningstype;
                        }
                        lokasjon = "Leser innhold (gårdsnummer)";
                        if (int.TryParse(Data[3], out piBygningstype))
                        {
                            enBygning.gårdsnummer = piBygningstype;
                        }
                        lokasjon = "Leser innhold (bruksnummer)";
                        if (int.TryParse(Data[4], out piBygningstype))
                        {
                            enBygning.bruksnummer = piBygningstype;
                        }

                        var fasadepunkt = new Fasadepunkt(enBygning, Guid.NewGuid().ToByteArray(), enStdKilde);
                        enBygning.fasadepunkt.Add(fasadepunkt);

                        fasadepunkt.fasaderefleksjon = enFasaderefleksjontype.Frittfelt;
                        fasadepunkt.kvalitet = enKvalitet.Middels;
                        fasadepunkt.opprinnelse = "CADNA";
                        // The floor is kept as the raw text of column 10.
                        fasadepunkt.sted.etasje = Data[10];
                        

                        lokasjon = "Leser innhold (høyder)";
                        // Height is column 17 minus column 14, rounded to two decimals. For
                        // example, 14.506 − 2.0 = 12.506 gives 12.51.
                        if (NumAndStringExtensions.TryParseDouble(Data[17], out pdZ1) && NumAndStringExtensions.TryParseDouble(Data[14], out pdZ2))  // Koordinatene er i NorStøy KS M/NN1954
                        {
                            fasadepunkt.sted.h = pdZ1 - pdZ2;
                            fasadepunkt.sted.h = Math.Round(fasadepunkt.sted.h, 2);
                        }


                        lokasjon = "Leser innhold (posisjon)";
                        // The position is written only when both columns 15 and 16 parse.
                        if (NumAndStringExtensions.TryParseDouble(Data[15], out pdPosisjonE) && NumAndStringExtensions.TryParseDouble(Data[16], out pdPosisjonN)) // Koordinatene er i UTM 33 Euref89
                        {
                            fasadepunkt.sted.posisjonE = pdPosisjonE;
                            fasadepunkt.sted.posisjonN = pdPosisjonN;
                        }


                        // Built from columns 9, 6 and 7 in the same "Nr. x: y z" form as the basic
                        // import.
                        fasadepunkt.sted.beskrivelse = "Nr. " + Data[9] + ": " + Data[6] + " " + Data[7];


                        lokasjon = "Leser innhold (himmelretning)";
                        // Same mapping as the basic import: unlisted codes such as "E" or "NE"
                        // give ingen.
                        switch (Data[19].Trim().ToUpper())   // Case insensitiv og fjern mellomrom
                        {
                            case "S":
                                fasadepunkt.fasaderetning = enHimmelretning.S;
                                break;
                            case "SW":
                                fasadepunkt.fasaderetning = enHimmelretning.SV;
                                break;
                            case "W":
                                fasadepunkt.fasaderetning = enHimmelretning.V;
                                break;
                            case "NW":
                                fasadepunkt.fasaderetning = enHimmelretning.NV;
                                break;
                            case "N":
                                fasadepunkt.fasaderetning = enHimmelretning.N;
                                break;
                            case "NO":
                                fasadepunkt.fasaderetning = enHimmelretning.NO;
                                break;
                            case "O":
                                fasadepunkt.fasaderetning = enHimmelretning.O;
                                break;
                            case "SO":
                                fasadepunkt.fasaderetning = enHimmelretning.SO;
                                break;
                            default:
                                fasadepunkt.fasaderetning = enHimmelretning.ingen;
                                break;
                        }

                        // One outdoor situation per point, for the first selected situation.
                        var utesituasjon = new Utesituasjon(fasadepunkt, Guid.NewGuid().ToByteArray(), enStdSituasjon);
                        fasadepunkt.utesituasjoner.Add(utesituasjon);

                        lokasjon = "Leser innhold (støynivå)";
                        double pdVerdi;

                        // LR REDDAY/EVE_
                        if (!NumAndStringExtensions.TryParseDouble(Data[11], out pdVerdi))  //erstatter -INF med '-999'
                            pdVerdi = -999;

                        // Column 11 is stored as LDEN, 12 as LEQ and 13 as LNIGHT. Unparseable
                        // text becomes -999.
                        enStøy = new Støynivå(Guid.NewGuid().ToByteArray(), pdVerdi, enLden.Clone());
                        utesituasjon.utestøy.nivå.Add(enStøy);

                        // LR REDDAY_
                        if (!NumAndStringExtensions.TryParseDouble(Data[12], out pdVerdi))  //erstatter -INF med '-999'
                            pdVerdi = -999;

                        enStøy = new Støynivå(Guid.NewGuid().ToByteArray(), pdVerdi, enLeq.Clone());
                        utesituasjon.utestøy.nivå.Add(enStøy);

                        // LR REDDAY_NIGHT
                        if (!NumAndStringExtensions.TryParseDouble(Data[13], out pdVerdi))  //erstatter -INF med '-999'
                            pdVerdi = -999;

                        enStøy = new Støynivå(Guid.NewGuid().ToByteArray(), pdVerdi, enLnight.Clone());
                        utesituasjon.utestøy.nivå.Add(enStøy);

                        // A separate spectrum object per point, built from the values and
                        // description chosen before reading.
                        enSpekter = new Spekter(Guid.NewGuid().ToByteArray(), enSpektertype.Leq);
                        enSpekter.setSpekterverdier(dSpekter, true);
                        enSpekter.beskrivelse = sSpektBeskr;
                        enSpekter.beskrivelse = sSpektBeskr;

                        utesituasjon.utestøy.spekter.Add(enSpekter);
                    }





                    sr.Close();


                    // For every building, copies the first situation into each further selected
                    // one, then clears the update flag set while reading.
                    foreach (Bygning enBygg in Bygninger)
                    {
                        // Kopier også andre valgte situasjoner (viktig når man importerer til flere situasjoner samtidig)
                        for (int i = 1; i < nySituasjoner.Count; i++)  // MERK start på 1
                            enBygg.KopierSituasjon(nySituasjoner[0], nySituasjoner[i]);

                        enBygg._isUpdating = false;
                    }

                    OK = true;
                }

                lokasjon = "Opprette innhold (2)";
                // Opprette 7.5 m2 vegg og 7.5 + 2.5 m2 vindu
                foreach (Bygning b in Bygninger)
                {
                    // Adds a dummy room and sound path to each building using the constant
                    // standard areas.
                    LagDummyRomOgLydveg(b, Konstruksjoner, gnAreal, gvAreal, "CADNA");
                }


                //Er det stoppet?
                if (Stop)
                {
                    // Dialog cancel or the stop signal: the buildings are dropped and the
                    // "(utvidet)" progress message reports the abort.
                    Bygninger.Clear();
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress("CADNA Import (utvidet)", "Import av bygninger fra CADNA avbrutt", 0, TimeSpan.Zero, false));
                    }
                    OK = false;
                }
                else
                        if (!OK)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress("CADNA Import (utvidet)", "Import av bygninger fra CADNA ferdig med feil", 0, TimeSpan.Zero, false));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, dialogs or short rows end here. The list is emptied and
                // the error carries the file name and lokasjon.
                if (Bygninger != null)
                    Bygninger.Clear();
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("CADNA Import (utvidet)", "Import av bygninger fra CADNA avbrutt pga feil", 0, TimeSpan.Zero, false));
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved import av bygninger fra \n\n'" + Fil + "'\n\n (" + lokasjon + ")", ModName);
                }
                OK = false;
            }
            finally
            {
                // Closes the reader on every path where it was opened.
                if (sr != null)
                    sr.Close();
            }

            // True only when the file was read to the end without cancel, stop or exception.
            return OK;
        }
    }
}
