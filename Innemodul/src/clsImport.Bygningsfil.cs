/*
 * Reads and writes the module's building data files. Spectra and building types come from text
 * files split on semicolons or tabs. Buildings go to and from a binary file laid out as version, a
 * second Int32, configuration count, configuration byte length and bytes, building count, then one
 * length-prefixed byte record per building. LagreBygningerTilFil writes that layout, and
 * BygningIDFraFil, BygningSitFraFil and BygningerFraFil read it back as IDs, distinct situation
 * names or full buildings. Each method posts typProgress messages under clsInMod.SignalLock, keeps
 * a stage label in lblFeil for the error text, and returns false instead of throwing.
 */
#region Using directives

using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Text;
using CommonUtils;
using GeoUtils;

#endregion
namespace Innemodul
{
  public partial class clsImport
  {
    static public bool HentSpekterFraFil(string Fil, List<string> Kildenavn, List<string> Tags, List<Double[]> Spekter, clsSignal Signal)
    {
      // Declared outside the try so the finally block can close the reader even when opening or
      // parsing fails.
      StreamReader strSpekter = null;
      // Holds the current stage, which is copied into the error message so a failure names the
      // step that broke.
      var lblFeil = "";
      try
      {
        string snavn;
        string stags;
        string[] strsp;
        Double[] spekter;

        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av spekter pågår", -999, TimeSpan.Zero, true));
        }
        // The lists are emptied first so they hold only this file's rows; the catch block empties
        // them again, so callers never see a partial import.
        lblFeil = "Tømme liste";
        Kildenavn.Clear();
        Tags.Clear();
        Spekter.Clear();

        lblFeil = "Åpne fil";
        // Encoding.Default is the platform's default encoding, so non-ASCII source names depend on
        // the machine that wrote the file.
        strSpekter = new StreamReader(Fil, Encoding.Default);

        lblFeil = "Lese spekter";
        while (!strSpekter.EndOfStream)
        {
          // Semicolons and tabs are both separators and may be mixed. A valid line has exactly 29
          // fields (source name, tags, 27 values); a trailing separator adds an empty 30th field
          // and the whole import fails.
          strsp = strSpekter.ReadLine().Split(';', '\t');
          if (strsp.Length != 29) throw new Exception("Feil i syntaks: Må ha kildenavn; navn; og 27 spekterverdier");
          snavn = strsp[0].Trim(); stags = strsp[1].Trim();
          spekter = new Double[27];
          // double.Parse uses the thread's current culture, so whether "1.5" or "1,5" parses
          // depends on the system locale, unlike HentByggtyperFraFil, which forces a point.
          for (int i = 0; i < 27; i++) spekter[i] = double.Parse(strsp[i + 2]);

          Kildenavn.Add(snavn);
          Tags.Add(stags);
          Spekter.Add(spekter);

        }
        // The finally block closes the reader again; a second Close on a StreamReader has no
        // effect.
        strSpekter.Close();
        return true;
      }
      catch (Exception e)
      {
        // Any bad line discards the rows already read, so the three lists stay aligned by index
        // and are either complete or empty.
        if (Kildenavn != null) Kildenavn.Clear();
        if (Tags != null) Tags.Clear();
        if (Spekter != null) Spekter.Clear();
        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av spekter avbrutt pga feil", 0, TimeSpan.Zero, false));
          CU.SetError(Signal.ErrorQueue, e, "Feil ved import av spekter fra '" + Fil + "' (" + lblFeil + ")", ModName);
        }

        return false;
      }
      finally
      {
        if (strSpekter != null) strSpekter.Close();
      }
    }
    /// <summary>
    /// Fills Byggtyper and three lookups from a text file whose header names municipality numbers
    /// and whose rows give one building type each. The current culture is swapped while parsing and
    /// is always restored in finally.
    /// </summary>
    static public bool HentByggtyperFraFil(string Fil, List<ByggtypeStruct> Byggtyper, Dictionary<string, int> ByggtypeNavn2Num, Dictionary<int, string> ByggtypeNum2Navn, Dictionary<int, int> Byggtypeidx, clsSignal Signal)
    {
      var ModErrs = new ConcurrentQueue<typError>();

      StreamReader strByggtyper = null;
      // Saved so the finally block can put the thread's culture back whatever happens.
      var culSave = Thread.CurrentThread.CurrentCulture;
      var lblFeil = "";
      try
      {
        string[] strField;
        string navn;
        int btype;
        bool res;
        ByggtypeStruct byggtype;
        var kommuner = new Dictionary<int, int>();

        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av byggtyper pågår", -999, TimeSpan.Zero, true));
        }
        var culClone = (System.Globalization.CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
        culClone.NumberFormat.NumberDecimalSeparator = ".";
        Thread.CurrentThread.CurrentCulture = culClone;

        lblFeil = "Tømme liste";
        Byggtyper.Clear();
        ByggtypeNavn2Num.Clear();
        ByggtypeNum2Navn.Clear();
        Byggtypeidx.Clear();
        // Position 0 is reserved for type number 0 "Ukjent", so the first file row gets index 1 in
        // Byggtyper, and a file row named Ukjent cannot replace the UKJENT key.
        Byggtyper.Add(new ByggtypeStruct(0, "Ukjent"));
        ByggtypeNavn2Num.Add("UKJENT", 0);
        ByggtypeNum2Navn.Add(0, "Ukjent");
        Byggtypeidx.Add(0, 0);

        lblFeil = "Åpne fil";
        strByggtyper = new StreamReader(Fil, Encoding.Default);

        lblFeil = "Lese kommuneindekser";
        // Header columns from index 7 onward hold municipality numbers; kommuner maps column
        // offset to number, e.g. a header whose fields 7 and 8 are 301 and 1103 gives {0→301,
        // 1→1103}.
        strField = strByggtyper.ReadLine().Split(';', '\t');
        for (int i = 7; i < strField.Length; i++)
        {
          int num = Convert.ToInt32(strField[i]);
          kommuner.Add(i - 7, num);
        }

        lblFeil = "Lese byggtyper";
        while (!strByggtyper.EndOfStream)
        {
          // Quotes are stripped from data rows (not the header) before splitting, and each row
          // must have 7 fields plus one per municipality column.
          strField = strByggtyper.ReadLine().Replace("\"", "").Split(';', '\t');
          if (strField.Length != 7 + kommuner.Count) throw new Exception("Feil i syntax");
          btype = Convert.ToInt32(strField[0]);
          navn = strField[1].Trim();
          // The display name joins number and name, so type 12 named X becomes "12 - X".
          byggtype = new ByggtypeStruct(btype, btype.ToString() + " - " + navn);
          // Lookups keep the first row for a repeated name or number, while Byggtyper still
          // receives every row; Byggtypeidx therefore points at the first row with a given number.
          if (!ByggtypeNavn2Num.ContainsKey(navn.Trim().ToUpper())) ByggtypeNavn2Num.Add(navn.ToUpper(), btype);
          if (!ByggtypeNum2Navn.ContainsKey(btype)) ByggtypeNum2Navn.Add(btype, navn);
          // Byggtyper.Count before the Add below is the position this row will take.
          if (!Byggtypeidx.ContainsKey(btype)) Byggtypeidx.Add(btype, Byggtyper.Count);

          // A flag is set for any non-zero integer; column 5 is not read here. Støyfølsom is true
          // when any of the three flags is set.
          byggtype.ErBolig = Convert.ToInt32(strField[2]) != 0;
          byggtype.ErHelse = Convert.ToInt32(strField[3]) != 0;
          byggtype.ErSkole = Convert.ToInt32(strField[4]) != 0;
          byggtype.Støyfølsom = byggtype.ErBolig || byggtype.ErHelse || byggtype.ErSkole;
          byggtype.StdAntBoenheter = Convert.ToDouble(strField[6]);

          for (int j = 0; j < kommuner.Count; j++)
          {
            // Column 7+j is stored under the municipality number from the header, not under the
            // column offset.
            byggtype.BosattePerEnhet[kommuner[j]] = Convert.ToDouble(strField[7 + j]);
          }
          Byggtyper.Add(byggtype);
        }
        strByggtyper.Close();
        return true;
      }
      catch (Exception e)
      {
        if (Byggtyper != null) Byggtyper.Clear();
        if (ByggtypeNavn2Num != null) ByggtypeNavn2Num.Clear();
        if (ByggtypeNum2Navn != null) ByggtypeNum2Navn.Clear();
        if (Byggtypeidx != null) Byggtypeidx.Clear();
        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av byggtyper avbrutt pga feil", 0, TimeSpan.Zero, false));
          CU.SetError(Signal.ErrorQueue, e, "Feil ved import av byggtyper fra '" + Fil + "' (" + lblFeil + ")", ModName);
        }
        return false;
      }
      finally
      {
        // Restoring here covers both the normal return and the catch path.
        Thread.CurrentThread.CurrentCulture = culSave;
        if (strByggtyper != null) strByggtyper.Close();
      }
    }

    /// <summary>
    /// Writes the configuration and every building to the binary format. A hard stop leaves a
    /// shorter file whose count matches the records written.
    /// </summary>
    static public bool LagreBygningerTilFil(string Fil, SBindingList<Bygning> Bygninger, string optype, clsSignal Signal)
    {
      var lblFeil = "";
      FileStream filS = null;
      BinaryWriter binS = null;
      var res = true;
      var stoppet = false;
      try
      {
        int idx, antall;
        byte[] bytesK;
        int bytesB;

        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress(optype, "Eksport av bygninger pågår", -999, TimeSpan.Zero, true));
        }

        lblFeil = "Åpne fil";
        // FileMode.Create replaces any existing file.
        filS = new FileStream(Fil, FileMode.Create);
        binS = new BinaryWriter(filS);

        lblFeil = "Serialisere konfigurasjon";
        // The configuration is serialized before anything is written, so a failure here leaves an
        // empty file.
        var filKonfig = Signal.InModKonfig.konfig.Save();

        lblFeil = "Serialisere bygninger";
        int ant = Bygninger.Count;
        if (res && !stoppet)
        {
          lblFeil = "Skrive til fil";
          // Header order must match what the three readers expect: version, a second Int32,
          // configuration count (always 1 here), byte length, bytes.
          binS.Write((Int32)1); //Versjon
          binS.Write((Int32)0);
          binS.Write((Int32)1); //antall konfigurasjoner
          binS.Write(filKonfig.Length);
          if (filKonfig.Length > 0) binS.Write(filKonfig);

          // Remembered so the building count can be overwritten in place if the export is stopped.
          long antPos = filS.Position;
          binS.Write(ant);
          // Progress is posted only when idx is a multiple of tel, limiting how many messages a
          // large export sends.
          var tel = CU.CalcNDiff(ant, 5, 20);
          for (idx = 0; idx < ant; idx++)
          {
            lock (clsInMod.SignalLock)
            {
              // A hard stop ends the loop, and the count written above is then set to the
              // number of buildings written, so a stopped file can still be read.
              if (Signal.StoppIO.stoppSignal == enuStoppSignal.Hard)
              {
                stoppet = true;
                res = false;
                break;
              }
            }
            if (idx % tel == 0)
            {
              lock (clsInMod.SignalLock)
              {
                Signal.MsgQueue.Enqueue(new typProgress(optype, "Eksport av bygninger pågår", (float)idx / (float)ant * 100, TimeSpan.Zero, true));
              }
            }
            // Each record is its byte length followed by the bytes; a zero-length record is just
            // the length, and readers skip it.
            bytesK = Bygninger[idx].Save(true);
            bytesB = bytesK.Length;
            binS.Write(bytesB);
            if (bytesB > 0) binS.Write(bytesK);
          }
          if (stoppet)
          {
            // idx is the number of buildings fully written before the break. Records after it are
            // not read, because readers stop after the stored count.
            binS.Seek((int)antPos, SeekOrigin.Begin);
            binS.Write(idx);
          }
        }
        // Flushes the writer's buffered data into the stream before the finally block closes it.
        binS.Flush();

        if (stoppet)
        {
          lock (clsInMod.SignalLock)
          {
            Signal.MsgQueue.Enqueue(new typProgress(optype, "Eksport av bygninger avbrutt", 0, TimeSpan.Zero, false));
          }
        }
        else if (!res)
        {
          lock (clsInMod.SignalLock)
          {
            Signal.MsgQueue.Enqueue(new typProgress(optype, "Eksport av bygninger feilet", 0, TimeSpan.Zero, false));
          }
        }
        // False after a hard stop, true otherwise.
        return res;
      }
      catch (Exception e)
      {
        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress(optype, "Eksport av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
          CU.SetError(Signal.ErrorQueue, e, "Feil ved eksport av bygninger til '" + Fil + "' (" + lblFeil + ")", ModName);
        }
        return false;
      }
      finally
      {
        if (filS != null) filS.Close();
      }
    }
    /// <summary>
    /// Reads only the building IDs from a binary file and returns the stored configuration through
    /// FilKonfigurasjon (null if none). IDs are appended to ByggID without clearing it first, and
    /// zero-length records add nothing.
    /// </summary>
    static public bool BygningIDFraFil(string Fil, List<long> ByggID, clsSignal Signal, out Konfigurasjon FilKonfigurasjon)
    {
      var lblFeil = "";
      FileStream filS = null;
      BinaryReader binS = null;
      var res = true;
      FilKonfigurasjon = null;
      try
      {
        int antByggSit, idx, antB;
        byte[] bytesB;

        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger pågår", -999, TimeSpan.Zero, true));
        }

        lblFeil = "Åpne fil";
        filS = new FileStream(Fil, FileMode.Open);
        binS = new BinaryReader(filS);

        lblFeil = "Opprette innhold";

        // Version and the second field are read only to advance past them; their values are not
        // checked.
        var versjon = binS.ReadInt32();
        var preci = binS.ReadInt32();
        var konfiger = binS.ReadInt32();
        // The configuration block is present only when the count is positive, and it is loaded
        // only when its byte length is positive.
        if (konfiger > 0)
        {
          var konfbyte = binS.ReadInt32();
          if (konfbyte > 0)
          {
            var konfbytes = binS.ReadBytes(konfbyte);
            FilKonfigurasjon = Konfigurasjon.Load(konfbytes);
          }
        }

        antByggSit = binS.ReadInt32();
        for (idx = 0; idx < antByggSit; idx++)
        {
          antB = binS.ReadInt32();
          if (antB > 0)
          {
            bytesB = binS.ReadBytes(antB);
            // Bygning.LoadID reads just the ID from the record bytes.
            ByggID.Add(Bygning.LoadID(bytesB));
          }
        }

        binS.Close();
        return true;
      }
      catch (Exception e)
      {
        if (ByggID != null) ByggID.Clear();
        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
          CU.SetError(Signal.ErrorQueue, e, "Feil ved import av bygninger fra '" + Fil + "' (" + lblFeil + ")", ModName);
        }
        return false;
      }
      finally
      {
        if (filS != null) filS.Close();
      }
    }
    /// <summary>
    /// Collects the names of all situations used by any building in a binary file, in first-seen
    /// order, into SitsInUse.
    /// </summary>
    static public bool BygningSitFraFil(string Fil, List<string> SitsInUse, clsSignal Signal)
    {
      var lblFeil = "";
      FileStream filS = null;
      BinaryReader binS = null;
      var res = true;
      var situasjoner = new List<Situasjon>();
      Konfigurasjon FilKonfigurasjon = null;
      try
      {
        int antByggSit, idx, antB;
        byte[] bytesB;

        // Cleared at the start and again on failure, so the list holds either this file's names or
        // nothing.
        SitsInUse.Clear();
        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger pågår", -999, TimeSpan.Zero, true));
        }

        lblFeil = "Åpne fil";
        filS = new FileStream(Fil, FileMode.Open);
        binS = new BinaryReader(filS);

        lblFeil = "Opprette innhold";

        var versjon = binS.ReadInt32();
        var preci = binS.ReadInt32();
        var konfiger = binS.ReadInt32();
        if (konfiger > 0)
        {
          var konfbyte = binS.ReadInt32();
          if (konfbyte > 0)
          {
            var konfbytes = binS.ReadBytes(konfbyte);
            FilKonfigurasjon = Konfigurasjon.Load(konfbytes);
          }
        }

        antByggSit = binS.ReadInt32();
        for (idx = 0; idx < antByggSit; idx++)
        {
          antB = binS.ReadInt32();
          if (antB > 0)
          {
            bytesB = binS.ReadBytes(antB);
            // Situations are decoded with the file's own configuration (possibly null) and the
            // current user setting.
            var liste = Bygning.LoadSits(bytesB, true, FilKonfigurasjon, Signal.InModKonfig.oppsett.bruker);
            foreach (var sit in liste)
            {
              // List.Contains uses Situasjon equality, so a situation shared by many buildings is
              // listed once.
              if (!situasjoner.Contains(sit)) situasjoner.Add(sit);
            }
          }
        }
        binS.Close();

        foreach (var sit in situasjoner)
        {
          SitsInUse.Add(sit.navn);
        }
        return true;
      }
      catch (Exception e)
      {
        SitsInUse.Clear();
        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
          CU.SetError(Signal.ErrorQueue, e, "Feil ved import av bygninger fra '" + Fil + "' (" + lblFeil + ")", ModName);
        }
        return false;
      }
      finally
      {
        if (filS != null) filS.Close();
      }
    }

    static private bool BygningerFraFil(string Fil, SBindingList<Bygning> Bygninger, int idxS, int idxE, enDatabredde bredde, SBindingList<Bygningselement> Konstruksjoner, clsSignal Signal, out Konfigurasjon FilKonfigurasjon)
    {
      var lblFeil = "";
      FileStream filS = null;
      BinaryReader binS = null;
      var res = true;
      var stoppet = false;
      var ModErrs = new ConcurrentQueue<typError>();
      Bygning bygg;
      var bygningsnr = new Dictionary<long, bool>();
      FilKonfigurasjon = null;
      try
      {
        int antByggSit, idx, antB, tellIdx, tellResl;
        byte[] bytesB;

        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger pågår", -999, TimeSpan.Zero, true));
        }

        lblFeil = "Tømme liste";
        Bygninger.Clear();

        lblFeil = "Åpne fil";
        filS = new FileStream(Fil, FileMode.Open);
        binS = new BinaryReader(filS);

        lblFeil = "Opprette innhold";

        var versjon = binS.ReadInt32();
        var preci = binS.ReadInt32();
        var konfiger = binS.ReadInt32();
        if (konfiger > 0)
        {
          var konfbyte = binS.ReadInt32();
          if (konfbyte > 0)
          {
            var konfbytes = binS.ReadBytes(konfbyte);
            FilKonfigurasjon = Konfigurasjon.Load(konfbytes);
          }
        }
        // The file's configuration is merged with the flag true before any building is loaded, and
        // with false after duplicates are removed below.
        if (FilKonfigurasjon != null) FlettKonfigurasjon(true, FilKonfigurasjon, Signal);

        antByggSit = binS.ReadInt32();
        // A negative bound on either end selects the whole file, e.g. 40 records gives 0..39.
        if ((idxS<0)||(idxE<0))
        {
          idxS = 0;
          idxE = antByggSit - 1;
        }
        tellResl = CU.CalcNDiff(antByggSit, 5, 20);
        for (idx = 0; idx < antByggSit; idx++)
        {
          lock (clsInMod.SignalLock)
          {
            if (Signal.StoppIO.stoppSignal == enuStoppSignal.Hard)
            {
              stoppet = true;
              res = false;
              break;
            }
          }
          if (idx % tellResl == 0)
          {
            lock (clsInMod.SignalLock)
            {
              Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger pågår", (float)idx / (float)antByggSit * 100, TimeSpan.Zero, true));
            }
          }
          antB = binS.ReadInt32();
          if (antB > 0)
          {
            if ((idx >= idxS) && (idx <= idxE))
            {
              bytesB = binS.ReadBytes(antB);
              // Non-fatal problems go into ModErrs and are reported together after the loop.
              bygg = Bygning.Load(bytesB, false, FilKonfigurasjon, Signal.InModKonfig.oppsett.bruker, ModErrs);
              bygg.SetFILInfo();
              Bygninger.Add(bygg);

              // A building with no usage units and a description starting with the NorCalc marker
              // gets its description cleared and a dummy room and sound path tagged "NORCALC";
              // _isUpdating is set before these changes.
              if (bygg.bruksenheter.Count == 0 && bygg.beskrivelse.StartsWith("Autogenerert fra NorCalc"))
              {
                bygg._isUpdating = true;
                bygg.beskrivelse = ""; //Vil ikke ha informasjon om dette her lenger.
                LagDummyRomOgLydveg(bygg, Konstruksjoner, StdArealVegg, StdArealVindu, "NORCALC");
              }
              else
              {
                // Otherwise the source tag is the text after "Autogenerert fra " (17 characters)
                // up to ";", else a space, else the end. "Autogenerert fra ABC; x" gives opp
                // "ABC", and the description becomes "; x".
                var opp = "Ukjent";
                var p1 = bygg.beskrivelse.IndexOf("Autogenerert fra ");
                if (p1 >= 0)
                {
                  var p2 = p1 + 17;
                  var p3 = bygg.beskrivelse.IndexOf(";", p2);
                  if (p3 < 0)
                  {
                    p3 = bygg.beskrivelse.IndexOf(" ", p2);
                    if (p3 < 0) p3 = bygg.beskrivelse.Length;
                  }
                  if (p3 >= p1)
                  {
                    opp = bygg.beskrivelse.Substring(p2, p3 - p2).ToUpper();
                    bygg.beskrivelse = bygg.beskrivelse.Remove(p1, p3 - p1);
                  }
                }
                // Only room situations with an empty or "Ukjent" origin take the parsed tag, and
                // every unit is marked autogenerert; with no marker the tag stays "Ukjent".
                if (bygg.IsProbablyAutoGen())
                {
                  foreach (var enhet in bygg.bruksenheter)
                  {
                    foreach (var rom in enhet.rom)
                    {
                      foreach (var sit in rom.romsituasjoner)
                      {
                        if (sit.opprinnelse.Trim().Length == 0 || sit.opprinnelse.Trim().ToUpper() == "UKJENT")
                        {
                          sit.opprinnelse = opp;
                        }
                      }
                    }
                    enhet.autogenerert = true;
                  }
                }
              }

              FixFasadepunktSkisse(bygg);

              // Width is reduced only when the requested width is below Double and below the width
              // the file was saved with.
              if ((bredde < enDatabredde.Double) && (bredde < FilKonfigurasjon.databredde))
              {
                ReduserBredde(bygg, bredde);
              }
            }
            else
            {
              // Records outside the range are skipped by seeking past their bytes, so the stream
              // stays aligned with the next length field.
              binS.BaseStream.Seek(antB, SeekOrigin.Current);
            }
          }
        }
        binS.Close();
        // Warnings are reported even when loading succeeded.
        if (ModErrs.Count > 0)
        {
          lock (clsInMod.SignalLock)
          {
            Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Advarsler under import:\r\n"+CU.FormatErrorList(ModErrs, true), 0, TimeSpan.Zero, false));
          }    
        }
        if (res)
        {
          lock (clsInMod.SignalLock)
          {
            Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger pågår", -999, TimeSpan.Zero, true));
          }
          // Walking backwards keeps RemoveAt indexes valid, and the last copy of each building
          // number is kept; numbers [5, 7, 5] end up as [7, 5].
          antByggSit = Bygninger.Count;
          for (idx = antByggSit - 1; idx >= 0; idx--)
          {
            if (bygningsnr.ContainsKey(Bygninger[idx].bygningsnummer))
            {
              Bygninger.RemoveAt(idx);
            }
            else
            {
              bygningsnr.Add(Bygninger[idx].bygningsnummer, true);
            }
          }
          FlettKonfigurasjon(false, FilKonfigurasjon, Signal);
          foreach (var bg in Bygninger)
          {
            // Every remaining building is pointed at the module's current configuration after the
            // merge.
            bg.SettKonfigurasjon(Signal.InModKonfig.konfig);
          }
        }
        if (stoppet)
        {
          // A hard stop discards everything loaded so far, and because res is false the duplicate
          // removal and second merge above are skipped.
          Bygninger.Clear();
          lock (clsInMod.SignalLock)
          {
            Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger avbrutt", 0, TimeSpan.Zero, false));
          }
          res = false;
        }
        else if (!res)
        {
          lock (clsInMod.SignalLock)
          {
            Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger ferdig med feil", 0, TimeSpan.Zero, false));
          }
        }
        return res;
      }
      catch (Exception e)
      {
        Bygninger.Clear();
        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
          CU.SetError(Signal.ErrorQueue, e, "Feil ved import av bygninger fra '" + Fil + "' (" + lblFeil + ")", ModName);
        }
        res = false;
        return false;
      }
      finally
      {
        if (filS != null) filS.Close();
      }
    }
  }
}
