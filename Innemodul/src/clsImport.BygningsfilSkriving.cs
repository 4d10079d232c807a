/*
 * Reads and writes a binary building file: three header integers, a length-prefixed configuration
 * block, then a building count and length-prefixed building records. BygningerTilFilÅpne,
 * BygningTilFilSkriv and BygningerTilFilLukk must be called in that order on one stream. Opening
 * writes the header with a zero placeholder for the count, each write appends one building, and
 * closing seeks back to patch in the count. BygningerFilSplit and BygningFilErstattKonfig rewrite
 * existing files in that layout, while the other two methods adjust building objects in memory.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using CommonUtils;
using GeoUtils;

namespace Innemodul
{
    public partial class clsImport
    {
        private struct Adresse
        {
            public int Gatenummer;
            public string Gatenavn;
            public int Husnummer;
            public string Bokstav;
            public int Undernummer;
        }

        /// <summary>
        /// Splits a building file into numbered files named by CU.AppendToFileName with suffix _1,
        /// _2 and so on. Each file gets the source header values, one copy of the configuration and
        /// at most MaxPerFile non-empty records. Example: 250 non-empty records with MaxPerFile 100
        /// give _1, _2 and _3 holding 100, 100 and 50. Progress and errors go to Signal's queues
        /// under clsInMod.SignalLock. Returns false when stopped by the user or on an exception.
        /// </summary>
        private static bool BygningerFilSplit(string Fil, int MaxPerFile, clsSignal Signal)
        {
            string Melding = "";

            int i, n, d, a, Antall, ANt2, OutAnt, Teller, FilNr;
            long PosOutAntall = 0L;
            bool Fortsett = true, Avbrutt = false;
            byte[] b1 = new byte[0]; byte[] b2 = new byte[0];
            FileStream fsin = null, fsout = null;
            BinaryReader br = null; BinaryWriter bw = null;

            try
            {
                lock (clsInMod.SignalLock)
                    Signal.MsgQueue.Enqueue(new typProgress("Fil Oppdeling", "Oppdeling av fil pågår", -999f, TimeSpan.Zero, true));

                Melding = "Åpne fil";
                fsin = new FileStream(Fil, FileMode.Open);
                br = new BinaryReader(fsin);
                Melding = "Lese header fra fil";
                Antall = br.ReadInt32();    // Antall byggninger
                ANt2 = br.ReadInt32();  // Kladdebyggninger
                n = br.ReadInt32();     // Antall i konfigurasjon
                // The configuration length and bytes are read only when the configuration count is
                // positive; otherwise b1 stays empty and each output file gets a zero-length
                // configuration.
                if (n > 0)
                {
                    a = br.ReadInt32();
                    if (a > 0)
                        b1 = br.ReadBytes(a);
                }
                n = br.ReadInt32(); // Antall byggninger
                d = CU.CalcNDiff(n, 5, 20);

                Teller = 0; FilNr = 0; OutAnt = 0;
                for (i = 1; i <= n; i++)
                {
                    Teller++;
                    lock (clsInMod.SignalLock)
                    {
                        // The stop flag is checked before each record is read. A file already open
                        // at that point still holds its zero count placeholder and is closed in
                        // finally.
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.PåStoppesAvBruker)
                        { Avbrutt = true; Fortsett = false; break; }
                    }
                    if ((i % d) == 0)
                    {   // Oppdaterer status i GUI
                        lock (clsInMod.SignalLock)
                            Signal.MsgQueue.Enqueue(new typProgress("Fil Oppdeling", "Oppdeling av fil pågår", (float)i / (float)n * 100, TimeSpan.Zero, true));
                    }

                    // Teller is reset to 0 after each file is closed, so the next record opens the
                    // next numbered file; with n = 0 no output file is created.
                    if (Teller == 1)
                    { // Åpne ny fil
                        FilNr++;
                        fsout = new FileStream(CU.AppendToFileName(Fil, "_" + FilNr), FileMode.Create);
                        bw = new BinaryWriter(fsout);
                        bw.Write(Antall);
                        bw.Write(ANt2);
                        bw.Write(1);            // Antall konfigurasjoner
                        bw.Write(b1.Length);
                        bw.Write(b1);
                        // The count position is remembered so the real number of records can be
                        // written once the file is done.
                        PosOutAntall = fsout.Position;  // Plassholder for senere
                        bw.Write(0);            // Plassholder for senere
                    }

                    a = br.ReadInt32();     // Byggningslengde
                    // A zero-length record is read only as its length and is neither copied nor
                    // counted, so one output file can span more than MaxPerFile source records.
                    if (a > 0)
                    {
                        OutAnt++;
                        b2 = br.ReadBytes(a);
                        bw.Write(a);
                        bw.Write(b2);
                    }

                    // i == n closes the last, possibly partial file; the count is patched at the
                    // saved position before closing.
                    if (OutAnt == MaxPerFile || i == n)
                    {

                        bw.Seek((int)PosOutAntall, SeekOrigin.Begin);
                        bw.Write(OutAnt);
                        bw.Close();
                        if (fsout != null) fsout.Close();
                        Teller = 0;
                        OutAnt = 0;
                    }
                }
                br.Close();

                // Only a user stop sets Avbrutt; both a stop and an exception make the method
                // return false.
                if (Avbrutt)
                {
                    lock (clsInMod.SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Fil Oppdeling", "Oppdeling av fil avbrutt", 0, TimeSpan.Zero, false));
                    Fortsett = false;
                }
                else
                {
                    if (!Fortsett)
                    {
                        lock (clsInMod.SignalLock)
                            Signal.MsgQueue.Enqueue(new typProgress("Fil Oppdeling", "Oppdeling av fil ferdig med feil", 0, TimeSpan.Zero, false));
                    }
                }
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Fil Oppdeling", "Oppdeling av fil avbrutt pga feil", 0, TimeSpan.Zero, false));
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved oppdeling av fil '" + Fil + "' (" + Melding + ")", ModName);
                }
                Fortsett = false;
            }
            finally
            {
                if (fsin != null) fsin.Close();
                if (fsout != null) fsout.Close();
            }

            return Fortsett;
        }

        /// <summary>
        /// Gives B one generated unit with one room of standard volume and reverberation time. For
        /// each outdoor situation of the first facade point it adds a room situation with indoor
        /// noise from that point's source. Two sound paths are added through the matching facade
        /// point with the highest LEQ: a copy of the standard light wall with ArealVegg and a copy
        /// of the single window with ArealVindu. Throws when either standard element is missing
        /// from Konstruksjoner.
        /// </summary>
        private static void LagDummyRomOgLydveg(Bygning B,
            SBindingList<Bygningselement> Konstruksjoner, double ArealVegg,
            double ArealVindu, string Opprinnelse)
        {
            Bruksenhet Eiend;
            Rom rom;
            Romsituasjon romSit;
            StøyInne StøyInne;
            Lydveg Lyd1, Lyd2;
            Bygningselement Vegg = null;
            Bygningselement Vindu = null;
            Kilde Veg = null;


            Fasadepunkt FP;
            Støynivå SStøy;
            double MaxSpl;
            List<Situasjon> Sitas = new List<Situasjon>();

            // Without facade points there is no source or situation to take, so B is left
            // unchanged.
            if (B.fasadepunkt.Count == 0) return;  // Ingen fasadepunkter..?

            // _isUpdating stays true during all additions and is reset in finally, also when an
            // exception leaves.
            B._isUpdating = true;
            try
            {
                // Finn hvilke situasjoner og veglyd
                Veg = B.fasadepunkt[0].kilde;
                foreach (Utesituasjon es in B.fasadepunkt[0].utesituasjoner)
                    Sitas.Add(es.situasjon);

                // Admin
                Eiend = new Bruksenhet(B, Guid.NewGuid().ToByteArray());
                B.bruksenheter.Add(Eiend);
                rom = new Rom(Eiend, Guid.NewGuid().ToByteArray(), "(Ikke navngitt)");
                Eiend.rom.Add(rom);
                rom.volum = StdVolum;
                rom.etterklangstid = StdEtterklang;

                // Bygningselement
                Vegg = Bygningselement.FinnElement(Konstruksjoner, "VS_Lett vegg");
                Vindu = Bygningselement.FinnElement(Konstruksjoner, "VS_Enkeltvindu");
                if (Vegg == null || Vindu == null) throw new Exception("Fant ikke standard konstruksjonselement");
                Vegg = Vegg.CopyNew();
                Vindu = Vindu.CopyNew();
                B.bygningselement.Add(Vegg);
                B.bygningselement.Add(Vindu);

                foreach (Situasjon SSit in Sitas)
                {
                    romSit = new Romsituasjon(rom, Guid.NewGuid().ToByteArray(), SSit);
                    rom.romsituasjoner.Add(romSit);
                    StøyInne = new StøyInne(romSit, Guid.NewGuid().ToByteArray(), Veg);
                    romSit.innestøy.Add(StøyInne);
                    // MaxSpl starts at double.MinValue so any found LEQ wins, and the strict
                    // greater-than keeps the first point on ties: levels 55, 62, 62 pick the
                    // second point. If no point has an LEQ for the situation, FP stays null and no
                    // sound paths are made, but the origin is still set.
                    FP = null; MaxSpl = double.MinValue;
                    foreach (Fasadepunkt F in B.fasadepunkt)
                    {
                        if (F.kilde == Veg)
                        {
                            foreach (Utesituasjon ESit in F.utesituasjoner)
                            {
                                if (ESit.situasjon == SSit)
                                {
                                    SStøy = ESit.utestøy.FinnNivå("LEQ");
                                    if ((SStøy != null))
                                        if (SStøy.verdi > MaxSpl) { MaxSpl = SStøy.verdi; FP = F; }
                                }
                            }
                        }
                    }

                    if (FP != null)
                    {
                        Lyd1 = new Lydveg(StøyInne, Guid.NewGuid().ToByteArray(), FP, Vegg);
                        StøyInne.lydveger.Add(Lyd1);
                        Lyd1.areal = ArealVegg;
                        Lyd1.beskrivelse = "Standard areal for 1 vegg";

                        Lyd2 = new Lydveg(StøyInne, Guid.NewGuid().ToByteArray(), FP, Vindu);
                        StøyInne.lydveger.Add(Lyd2);
                        Lyd2.areal = ArealVindu;
                        Lyd2.beskrivelse = "Standard areal for 1 vindu";
                    }
                    romSit.opprinnelse = Opprinnelse;
                }

                // autogenerert is set only after every situation is done; an exception skips it.
                Eiend.autogenerert = true;
            }
            finally
            {
                B._isUpdating = false;
            }
        }


        /// <summary>
        /// Reclassifies drawings whose trimmed, upper-cased description starts with SKISSE
        /// FASADEPUNKT as outdoor-situation pictures; other pictures keep their class.
        /// </summary>
        public static void FixFasadepunktSkisse(Bygning bygg)
        {
            foreach (Bilde b in bygg.bilder)
            {
                if (b.beskrivelse.Trim().ToUpper().StartsWith("SKISSE FASADEPUNKT")
                        && b.bildeKlasse == enBildeKlasse.Tegning)
                {
                    b.bildeKlasse = enBildeKlasse.UtendørsSituasjon;
                }

            }
        }

        /// <summary>
        /// Creates or overwrites Fil and writes the header; the out values are then passed to
        /// BygningTilFilSkriv and BygningerTilFilLukk. On failure the error is logged, the stream
        /// closed and false returned.
        /// </summary>
        public static bool BygningerTilFilÅpne(string Fil,
            Konfigurasjon Konfig, ConcurrentQueue<typError> Errors, out FileStream fs,
            out BinaryWriter bw, out long AntByggPos)
        {
            string Melding = "";
            byte[] KonfigByte;
            bool Fortsett = true;

            fs = null; bw = null; AntByggPos = 0;
            try
            {
                Melding = "Åpne fil";
                fs = new FileStream(Fil, FileMode.Create);
                bw = new BinaryWriter(fs);

                Melding = "Serialisere konfigurasjon";
                KonfigByte = Konfig.Save();


                Melding = "Skrive til fil";
                // The first field is always written as 1 here; the real building count goes into
                // the placeholder after the configuration.
                bw.Write(1);    // Antall byggninger
                bw.Write(0);    // Antall kladdebyggninger
                bw.Write(1);    // Antall konfigurasjoner
                bw.Write(KonfigByte.Length);
                if (KonfigByte.Length > 0) bw.Write(KonfigByte);
                AntByggPos = fs.Position;   // Plassholder for senere....
                bw.Write(0);        // Antall byggninger
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock) { CU.SetError(Errors, ex, "Feil ved lagring til '" + Fil + "' (" + Melding + ")", ModName); }
                if (fs != null) fs.Close();
                Fortsett = false;
            }

            return Fortsett;
        }

        /// <summary>
        /// Appends one length-prefixed record from bygg.Save(true); an empty result writes only its
        /// zero length, which BygningerFilSplit skips. On failure the stream is closed, so later
        /// writes on it fail as well.
        /// </summary>
        public static bool BygningTilFilSkriv(FileStream fs,
           BinaryWriter bw, Bygning bygg,
            ConcurrentQueue<typError> Errors)
        {
            byte[] BygByte;
            int Lengde;
            bool Fortsett = true;

            try
            {
                BygByte = bygg.Save(true);
                Lengde = BygByte.Length;
                bw.Write(Lengde);
                if (Lengde > 0) bw.Write(BygByte);
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock) { CU.SetError(Errors, ex, "Feil ved lagring av bygning til fil", ModName); }
                if (fs != null) fs.Close();
                Fortsett = false;
            }

            return Fortsett;
        }

        /// <summary>
        /// Writes the caller's building count at AntByggPos and closes the file; fs is closed in
        /// finally whether or not the patch succeeds.
        /// </summary>
        public static bool BygningerTilFilLukk(FileStream fs,
            BinaryWriter bw, long AntByggPos, int AntBygg,
            ConcurrentQueue<typError> Errors)
        {

            bool Fortsett = true;
            try
            {
                bw.Flush();
                bw.Seek((int)AntByggPos, SeekOrigin.Begin);
                bw.Write(AntBygg);
                bw.Flush();
                bw.Close();
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock) { CU.SetError(Errors, ex, "Feil ved lagring av bygning til fil", ModName); }
                Fortsett = false;
            }
            finally
            {
                if (fs != null) fs.Close();
            }

            return Fortsett;
        }

        /// <summary>
        /// Replaces the configuration in an existing building file through a copy in Fil + "_tmp".
        /// The three header integers are copied unchanged, the old configuration is skipped by its
        /// length, the new one is written with its length, and the rest, building count and
        /// records, is copied in 1 MB blocks.
        /// </summary>
        public static bool BygningFilErstattKonfig(string Fil, Konfigurasjon NyKonfig, ConcurrentQueue<typError> Errors)
        {
            string Melding = "";

            byte[] KonfigByte;
            byte[] b = new byte[1048576];   // 1 MB

            bool Fortsett = true;

            int n;
            // Starting above zero only lets the copy loop run; Read returning 0 at end of file
            // stops it.
            int antRestByte = 9999999;

            FileStream fs = null;
            FileStream fss = null;
            BinaryReader br = null;
            BinaryWriter bws = null;

            try
            {
                Melding = "Åpne fil";
                string FilTmp = Fil + "_tmp";
                fs = new FileStream(Fil, FileMode.Open);
                fss = new FileStream(FilTmp, FileMode.Create);
                br = new BinaryReader(fs);
                bws = new BinaryWriter(fss);

                Melding = "Serialisere konfigurasjon";
                KonfigByte = NyKonfig.Save();

                // Overfør bygninger til midlertidig fil og erstatt bygninger
                Melding = "Oppdatere konfigurasjon";
                bws.Write(br.ReadInt32());  // Antall byggninger
                bws.Write(br.ReadInt32());  // Antall kladdebyggninger
                bws.Write(br.ReadInt32());  // Antall konfigurasjoner

                n = br.ReadInt32();     // Lengde på gammel konfigurasjon
                br.BaseStream.Seek(n, SeekOrigin.Current);

                bws.Write(KonfigByte.Length);
                if (KonfigByte.Length > 0)
                    bws.Write(KonfigByte);

                Melding = "Kopiere bygninger";
                while (antRestByte > 0)
                {
                    antRestByte = br.Read(b, 0, b.Length);
                    if (antRestByte > 0)
                        bws.Write(b, 0, antRestByte);
                }

                // All streams are closed before Delete and Move, since the files are still held
                // open by them; the original is removed only after the copy is complete.
                br.Close();
                bws.Close();
                fs.Close();
                fss.Close();
                Melding = "Erstatte fil";
                File.Delete(Fil);
                File.Move(Fil + "_tmp", Fil);
            }
            catch (Exception ex)
            {
                // An error before Delete leaves the original file unchanged.
                lock (clsInMod.SignalLock) { CU.SetError(Errors, ex, "Feil ved oppdatering av konfigurasjon i '" + Fil + "' (" + Melding + ")", ModName); }
                if (fs != null) fs.Close();
                if (fss != null) fss.Close();
                Fortsett = false;
            }

            return Fortsett;
        }
    }
}
