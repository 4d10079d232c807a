/*
 * Reads and writes the module's data files. It imports building-element constructions from an
 * Access database or from the module's own binary list format, and it exports that list format. It
 * reads and writes the module configuration in binary form, and it reads element categories,
 * counties and municipalities from semicolon-separated text. The list import and export routines
 * follow one pattern: they post a start message to Signal.MsgQueue, work item by item while
 * polling Signal.StoppIO for a stop request, and finish with a closing message and a bool result.
 * The Signal queues and the stop flag are only touched while holding clsInMod.SignalLock.
 * LagreKonstruksjonerTilFil and HentKonstruksjonerFraFil share one layout: two Int32 header
 * values, a record count, then a length-prefixed byte block per construction.
 */
namespace Innemodul;

using CommonUtils;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

public partial class clsImport
{

    // ***************************************************************
    // Byggforsk Konstruksjoner
    // ***************************************************************

    //  ******************************************************************
    // import konstruksjoner fra access fil 
    //  ******************************************************************
    //
    static private bool FraByggforsk_Access(string Fil, SBindingList<Bygningselement> Konstruksjoner, clsSignal Signal)
    {
        // Result flag. It is cleared by a stop request, by any row that throws, or by a failure of
        // the whole run. Rows skipped for a non-positive ID do not clear it.
        bool finish = true;
        bool cancelled = false;
        clsDataIO dio = null;
        List<Hashtable> konstruksjoner;
        Hashtable h;
        Bygningselement element;
        Spekter r;
        // Name of the current step, put into the outer error message so a failure reports the
        // stage it stopped at, e.g. "(Hent tabell (Konstruksjoner))".
        string navn = "";
        string imagedir;
        int version;
        double Rw;
        double[] data;
        string st, ds;
        bool ok;
        string konstruksjonsId = "";
        try
        {
            lock (clsInMod.SignalLock)
            {
                // Start message. A closing message is only posted on cancel, on error or when some
                // row failed; a clean run posts none.
                Signal.MsgQueue.Enqueue(new typProgress("Byggforsk Import", "Import av konstruksjoner pågår", -999, TimeSpan.Zero, true));
            }
            navn = "Tømme liste";
            // The list is emptied first, so afterwards it holds only rows from this database.
            Konstruksjoner.Clear();

            // åpne database
            navn = "Åpne fil";
            dio = new clsDataIO();
            // Sketch images are looked up in a "Bilder" folder beside the database file (found
            // with Path, so that '/' paths work too).
            imagedir = Path.Combine(Path.GetDirectoryName(Fil), "Bilder") + Path.DirectorySeparatorChar;
            dio.ConnectionToDB(Fil,"", -1, out ok);

            // hent konstruksjonstabell; a failed connection (no Access driver off Windows) and the
            // failed read are both reported through the exception
            navn = "Hent tabell (Konstruksjoner)";
            // A null table is turned into an exception carrying the driver's error text. The outer
            // catch then empties the list and reports it together with the step name.
            if ((konstruksjoner = dio.GetDataTable("SELECT * FROM Konstruksjoner")) == null)
                throw new Exception(dio.GetErrors(true));
            for (int i = 0; i < konstruksjoner.Count; i++)
            {
                // Reset on every pass, so a row that throws before its ID is read is not reported
                // under the previous row's id.
                konstruksjonsId = "";
                navn = "Opprette innhold for konstruksjon # " + i.ToString();
                // The stop request is checked once per row, before the row is read. On a stop the
                // loop breaks and the cancel branch after the loop discards everything read so
                // far.
                lock (clsInMod.SignalLock)
                {
                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.stopp)
                    {
                        cancelled = true;
                        finish = false;
                        break;
                    }
                }
                // Per-row guard: an exception logs the row and clears finish, but the loop
                // continues with the next row, so one bad row does not abort the import.
                try
                {
                    h = konstruksjoner[i];
                    string kat = "";
                    CU.GetString(h["KATEGORI"], true, ref kat);
                    // The category is trimmed and upper-cased before the lookup, so " 21.1 " is
                    // looked up as "21.1". Any code that is not in
                    // ElementKategori.elementkategoriindex, an empty one included, is replaced by
                    // "00.00".
                    kat = kat.Trim().ToUpper();
                    if (!ElementKategori.elementkategoriindex.ContainsKey(kat))
                    {
                        kat = "00.00";
                    }
                    // Every element gets fresh Guid bytes as its identity, so importing the same
                    // database twice gives distinct elements.
                    element = new(Guid.NewGuid().ToByteArray(), kat);
                    ds = "";
                    CU.GetString(h["REFERANSENR"], true, ref ds);
                    element.opprinnelse = "Byggforsk " + ds;
                    version = 0;
                    // With version preset to 0, a row whose ID ends up 0 or negative is skipped by
                    // the continue below. It is never added and is not counted as an error.
                    CU.GetInt(h["ID"], true, ref version);
                    if (version <= 0)
                    {
                        continue;
                    }
                    element.konstruksjonsId = konstruksjonsId = version.ToString();
                    st = "";
                    CU.GetString(h["BESKRIVELSE"], false, ref st);
                    element.beskrivelse = st;
                    // Short name example: a 45-character description gives its first 30 characters
                    // plus "...", 33 in all. Descriptions of 30 characters or fewer are kept
                    // whole.
                    if (element.beskrivelse.Length > 30)
                    {
                        element.kortnavn = element.beskrivelse.Substring(0, 30) + "...";
                    }
                    else
                    {
                        element.kortnavn = element.beskrivelse;
                    }
                    // version is reused and preset to 1, so the element is active unless
                    // AKTIVEDATA yields 0. Any non-zero value means active.
                    version = 1;
                    CU.GetInt(h["AKTIVEDATA"], false, ref version);
                    element.aktiveData = (version != 0);
                    st = "";
                    CU.GetString(h["VERSJONDATO"], false, ref st);
                    // VERSJONDATO is read as a year number. Empty or non-numeric text makes
                    // Convert.ToInt32 throw, and a year outside 1 to 9999 makes the DateTime
                    // constructor throw. Either lands in the per-row catch, so that row is logged
                    // and left out.
                    element.dato = new DateTime(Convert.ToInt32(st), 1, 1);
                    Rw = 0;
                    CU.GetDouble(h["RW"], false, ref Rw);
                    // An Rw of 0 counts as absent and adds no level. The unit parameter is looked
                    // up by the name "Rw" among the configured allowed noise units.
                    if (Rw != 0)
                    {
                        element.lydisolering.nivå.Add(new(Guid.NewGuid().ToByteArray(), Rw, Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("Rw")));
                    }
                    // The spectrum starts from the empty template with every entry negated. Only
                    // indexes 3 to 23 are overwritten below, so the other slots keep their negated
                    // template values.
                    data = Spekter.HentTomtSpekter();
                    for (int j = 0; j < data.Length; j++)
                    {
                        data[j] = -data[j];
                    }
                    // Each band column goes to a fixed slot: V50 at index 3, V63 at 4, and so on
                    // up to V5000 at 23, which is 21 columns. The value is preset to 999 before
                    // every read, so whatever CU.GetDouble leaves in place is what gets stored.
                    Rw = 999;
                    CU.GetDouble(h["V50"], false, ref Rw);
                    data[3] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V63"], false, ref Rw);
                    data[4] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V80"], false, ref Rw);
                    data[5] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V100"], false, ref Rw);
                    data[6] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V125"], false, ref Rw);
                    data[7] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V160"], false, ref Rw);
                    data[8] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V200"], false, ref Rw);
                    data[9] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V250"], false, ref Rw);
                    data[10] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V315"], false, ref Rw);
                    data[11] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V400"], false, ref Rw);
                    data[12] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V500"], false, ref Rw);
                    data[13] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V630"], false, ref Rw);
                    data[14] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V800"], false, ref Rw);
                    data[15] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V1000"], false, ref Rw);
                    data[16] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V1250"], false, ref Rw);
                    data[17] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V1600"], false, ref Rw);
                    data[18] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V2000"], false, ref Rw);
                    data[19] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V2500"], false, ref Rw);
                    data[20] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V3150"], false, ref Rw);
                    data[21] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V4000"], false, ref Rw);
                    data[22] = Rw;
                    Rw = 999;
                    CU.GetDouble(h["V5000"], false, ref Rw);
                    data[23] = Rw;
                    // Every imported element gets exactly one spectrum of type R here, whether or
                    // not the band columns held values.
                    r = new(Guid.NewGuid().ToByteArray(), enSpektertype.R);
                    r.setSpekterverdier(data, true);
                    element.lydisolering.spekter.Add(r);
                    // The sketch lookup is done only for active elements; inactive ones are added
                    // without one.
                    if (element.aktiveData)
                    {
                        // prøv å finne bilde knyttet til konstruksjonen med navn = konstruksjonsId
                        st = imagedir + konstruksjonsId + ".jpg";
                        if (!System.IO.File.Exists(st))
                        {
                            st = imagedir + konstruksjonsId + ".jpeg";
                            if (!System.IO.File.Exists(st))
                            {
                                st = imagedir + konstruksjonsId + ".png";
                                if (!System.IO.File.Exists(st))
                                {
                                    st = imagedir + konstruksjonsId + ".gif";
                                    if (!System.IO.File.Exists(st))
                                    {
                                        st = imagedir + konstruksjonsId + ".bmp";
                                        if (!System.IO.File.Exists(st))
                                        {
                                            st = imagedir + konstruksjonsId + ".tif";
                                            if (!System.IO.File.Exists(st))
                                            {
                                                st = imagedir + konstruksjonsId + ".tiff";
                                                if (!System.IO.File.Exists(st))
                                                {
                                                    st = "";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (st.Length > 0)
                        {
                            // imagedir må ha root med filnavn med fast konstruksjonsId som navn og riktig filendelse
                            Image im = null;
                            Bilde b = null;
                            try
                            {
                                // Image.FromFile keeps the file open as long as the Image object
                                // lives, so im is disposed in the finally below.
                                im = Image.FromFile(st);
                                // The upper-cased text after the last dot picks the format. The
                                // image is re-encoded in that format into a byte array. The
                                // description becomes e.g. "Konstruksjon 123 (short name)",
                                // without the parentheses when the short name is blank.
                                string s2 = st.Substring(st.LastIndexOf('.') + 1).Trim().ToUpper();
                                MemoryStream ms = new();
                                string beskrivelse = "Konstruksjon " + konstruksjonsId;
                                if (element.kortnavn.Trim().Length > 0)
                                {
                                    beskrivelse += " (" + element.kortnavn + ")";
                                }
                                switch (s2)
                                {
                                    case "JPG":
                                    case "JPEG":
                                        im.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                                        byte[] img = ms.ToArray();
                                        b = new(Guid.NewGuid().ToByteArray(), enBildeType.JPEG, img, beskrivelse);
                                        break;
                                    case "GIF":
                                        im.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                                        img = ms.ToArray();
                                        b = new(Guid.NewGuid().ToByteArray(), enBildeType.GIF, img, beskrivelse);
                                        break;
                                    case "PNG":
                                        im.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                        img = ms.ToArray();
                                        b = new(Guid.NewGuid().ToByteArray(), enBildeType.PNG, img, beskrivelse);
                                        break;
                                    case "BMP":
                                        im.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                                        img = ms.ToArray();
                                        b = new(Guid.NewGuid().ToByteArray(), enBildeType.BMP, img, beskrivelse);
                                        break;
                                    case "TIF":
                                    case "TIFF":
                                        im.Save(ms, System.Drawing.Imaging.ImageFormat.Tiff);
                                        img = ms.ToArray();
                                        b = new(Guid.NewGuid().ToByteArray(), enBildeType.TIFF, img, beskrivelse);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            catch
                            {
                                // Any failure to load or encode the image leaves b null. The
                                // element is then kept without a sketch, and the row does not
                                // count as failed.
                                b = null;
                            }
                            finally
                            {
                                im?.Dispose();
                            }
                            if (b != null)
                            {
                                element.skisse = b;
                            }
                        }
                    }
                    // An element is added only after all its fields are set, so rows that throw
                    // earlier never reach the list.
                    Konstruksjoner.Add(element);
                }
                catch (Exception ex)
                {
                    lock (clsInMod.SignalLock)
                    {
                        // The error text names the file and the id of the row being read; the lock
                        // is held because ErrorQueue is shared Signal state.
                        CU.SetError(Signal.ErrorQueue, ex, "Feil ved import fra '" + Fil + "', konstruksjonID " + konstruksjonsId, ModName);
                    }
                    finish = false;
                }
            }
            // A cancelled run returns nothing: every row read before the stop request is
            // discarded.
            if (cancelled)
            {
                Konstruksjoner.Clear();
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Byggforsk Import", "Import av konstruksjoner avbrutt", 0, TimeSpan.Zero, false));
                }
                finish = false;
            }
            else if (!finish)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Byggforsk Import", "Import av konstruksjoner ferdig med feil", 0, TimeSpan.Zero, false));
                }
            }
        }
        catch (Exception ex)
        {
            // A failure of the whole run, such as a table that cannot be read, also empties the
            // list, so the caller is not left with partial data.
            if (Konstruksjoner != null)
            {
                Konstruksjoner.Clear();
            }
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress("Byggforsk Import", "Import av konstruksjoner avbrutt pga feil", 0, TimeSpan.Zero, false));
                CU.SetError(Signal.ErrorQueue, ex, "Feil ved import av konstruksjoner fra '" + Fil + "' (" + navn + ")", ModName);
            }
            finish = false;
        }
        finally
        {
            // The database connection is closed on every path, including cancel and failure.
            if (dio != null)
            {
                dio.CloseConnection(null);
            }
            dio = null;
        }
        return finish;
    }

    /// <summary>
    /// Reads the list format written by LagreKonstruksjonerTilFil. It skips two header Int32
    /// values, reads a count, then for each record reads an Int32 length and that many bytes, which
    /// go to Bygningselement.Load. HideErrors only suppresses the error-queue entry; the closing
    /// progress message is still posted.
    /// </summary>
    public static bool HentKonstruksjonerFraFil(string Fil, SBindingList<Bygningselement> Konstruksjoner, clsSignal Signal,
        bool HideErrors)
    {
        string s = "";
        int i, len, count;
        bool finish = true;
        bool cancelled = false;
        byte[] b;
        System.IO.FileStream fs = null;
        System.IO.BinaryReader br = null;
        try
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av konstruksjoner pågår", -999, TimeSpan.Zero, true));
            }
            s = "Tømme liste";
            Konstruksjoner.Clear();
            s = "Åpne fil";
            fs = new System.IO.FileStream(Fil, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            br = new System.IO.BinaryReader(fs);
            s = "Opprette innhold";
            // The two header values are not checked, so any file with this layout is accepted.
            br.ReadInt32(); // ikke i bruk
            br.ReadInt32(); // ikke i bruk
            count = br.ReadInt32();
            for (i = 0; i < count; i++)
            {
                lock (clsInMod.SignalLock)
                {
                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.stopp)
                    {
                        cancelled = true;
                        finish = false;
                        break;
                    }
                }
                // An entry with a length of 0 or less is skipped but still counts toward count. If
                // the file ends before count entries, ReadInt32 throws EndOfStreamException; the
                // catch then empties the list.
                len = br.ReadInt32();
                if (len > 0)
                {
                    b = br.ReadBytes(len);
                    // A record that fails to load aborts the whole import and empties the list.
                    // Unlike the Access import, there is no per-record recovery here.
                    Konstruksjoner.Add(Bygningselement.Load(b,false));
                }
            }
            br.Close();
            if (cancelled)
            {
                Konstruksjoner.Clear();
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av konstruksjoner avbrutt", 0, TimeSpan.Zero, false));
                }
                finish = false;
            }
            else if (!finish)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av konstruksjoner ferdig med feil", 0, TimeSpan.Zero, false));
                }
            }
        }
        catch (Exception ex)
        {
            if (Konstruksjoner != null)
            {
                Konstruksjoner.Clear();
            }
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av konstruksjoner avbrutt pga feil", 0, TimeSpan.Zero, false));
                if (!HideErrors)
                {
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved import av konstruksjoner fra '" + Fil + "' (" + s + ")", ModName);
                }
            }
            finish = false;
        }
        finally
        {
            // Closes the file on paths where br.Close was not reached because of an exception.
            if (fs != null)
            {
                fs.Close();
            }
        }
        return finish;
    }

    /// <summary>
    /// Writes Konstruksjoner in the layout HentKonstruksjonerFraFil reads. optype is used only as
    /// the title of the progress messages. FileMode.Create replaces any existing file of that name.
    /// </summary>
    private static bool LagreKonstruksjonerTilFil(string Fil, SBindingList<Bygningselement> Konstruksjoner, string optype, clsSignal Signal)
    {
        string s = "";
        byte[] b;
        int i, count, save;
        bool finish = true;
        bool cancelled = false;
        System.IO.FileStream fs = null;
        System.IO.BinaryWriter bw = null;
        try
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(optype, "Eksport av konstruksjoner pågår", -999, TimeSpan.Zero, true));
            }
            s = "Åpne fil";
            fs = new System.IO.FileStream(Fil, System.IO.FileMode.Create);
            bw = new System.IO.BinaryWriter(fs);
            s = "Serialisere konstruksjoner";
            // The count is taken once, and the loop runs over exactly that many entries.
            count = Konstruksjoner.Count;
            if (finish && !cancelled)
            {
                s = "Skrive til fil";
                // Header: the values 1 and 0, then the record count. The reader skips the first
                // two and uses the third.
                bw.Write(1);
                bw.Write(0);
                // The count is written before the loop. On cancel it is rewritten with the number
                // of records actually written, so the file can still be read back.
                bw.Write(Konstruksjoner.Count);
                for (i = 0; i < count; i++)
                {
                    lock (clsInMod.SignalLock)
                    {
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.stopp)
                        {
                            cancelled = true;
                            break;
                        }
                    }
                    // Each element is serialized by its own Save. The length is written even when
                    // it is 0; the reader skips such entries.
                    b = Konstruksjoner[i].Save();
                    save = b.Length;
                    bw.Write(save);
                    if (save > 0)
                    {
                        bw.Write(b);
                    }
                }
                if (cancelled)
                {
                    // Offset 8 is the count field, right after the two 4-byte header values. i
                    // holds the number of records fully written when the loop broke. Example: a
                    // stop seen at i = 5 of 10 means records 0 to 4 are in the file, and the count
                    // is rewritten to 5.
                    bw.Seek(8, System.IO.SeekOrigin.Begin);
                    bw.Write(i);
                }
            }
            bw.Flush();
            bw.Close();
            // On cancel the shortened file is kept, and the method reports the cancel and returns
            // false.
            if (cancelled)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, "Eksport av konstruksjoner avbrutt", 0, TimeSpan.Zero, false));
                }
                finish = false;
            }
            else if (!finish)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, "Eksport av konstruksjoner feilet", 0, TimeSpan.Zero, false));
                }
            }
        }
        catch (Exception ex)
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(optype, "Eksport av konstruksjoner avbrutt pga feil", 0, TimeSpan.Zero, false));
                CU.SetError(Signal.ErrorQueue, ex, "Feil ved eksport av konstruksjoner til '" + Fil + "' (" + s + ")", ModName);
            }
            finish = false;
        }
        finally
        {
            if (fs != null)
            {
                fs.Close();

            }
        }
        return finish;
    }

    //
    // *************************************************
    // Lesing av konfigurasjon
    // *************************************************
    //
    public static bool LesKonfigurasjon(string Fil, out Konfigurasjon FilKonfigurasjon)
    {

        // EQueue is local, so read errors from CU.GetBytesFromFile go nowhere. The method just
        // returns false with FilKonfigurasjon still null.
        ConcurrentQueue<typError> EQueue = new();
        FilKonfigurasjon = null;
        try
        {
            // A null or blank file name returns false without any message.
            if (Fil == null || Fil.Trim().Length == 0)
            {
                return false;
            }

            // ***************************************************
            // filen skal allerede være kontrollert for eksistens
            // ***************************************************
            // Les den inn
            // ***************************************************
            CU.GetBytesFromFile(out byte[] b, Fil, EQueue, ModName);
            if (EQueue.Count > 0)
            {
                return false;
            }

            // **********************************************
            // Sjekk om filen er en konfigurasjonsfil
            // **********************************************

            int offs = 0;
            // Skips the two header values that SkrivKonfigurasjon writes first (1 and 0).
            CU.GetBytesInt(b, ref offs);
            CU.GetBytesInt(b, ref offs);

            CU.GetBytesLstBytes(b, ref offs, out List<byte[]> lst);

            // Only the first entry of the list is loaded. An empty list makes lst[0] throw, which
            // lands in the catch. That catch is the only place in these routines that reports
            // through a message box instead of the error queue.
            FilKonfigurasjon = Konfigurasjon.Load(lst[0]);

            return true;
        }
        catch (Exception ex)
        {
            MessageBox.Show("Feil ved innlesing av konfigurasjon:\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }

    //
    // *************************************************
    // Skriv konfigurasjon til fil
    // *************************************************
    //
    public static bool SkrivKonfigurasjon(string Fil, Konfigurasjon konfig, string optype, clsSignal Signal)
    {
        // Writes a single configuration in the same header style as the construction list. It
        // posts no progress messages; failures go only to Signal.ErrorQueue.
        string s = "";
        byte[] b;
        bool fin = true;
        System.IO.FileStream fs = null;
        System.IO.BinaryWriter bw = null;
        try
        {
            s = "Åpne fil";
            fs = new System.IO.FileStream(Fil, System.IO.FileMode.Create);
            bw = new System.IO.BinaryWriter(fs);
            s = "Serialisere konfigurasjon";
            b = konfig.Save();
            s = "Skrive til fil";
            // After the header values 1 and 0, the configuration is written as a one-entry list: a
            // count of 1, then its length and its bytes. LesKonfigurasjon skips the first two
            // values and loads entry 0 of that list.
            bw.Write(1);
            bw.Write(0);
            bw.Write(1);
            bw.Write(b.Length);
            // An empty serialization writes only its length of 0.
            if (b.Length > 0)
            {
                bw.Write(b);
            }
            bw.Flush();
            bw.Close();
        }
        catch (Exception ex)
        {
            lock (clsInMod.SignalLock)
            {
                CU.SetError(Signal.ErrorQueue, ex, "Feil ved lagring til '" + Fil + "' (" + s + ")", ModName);
            }
            fin = false;
        }
        finally
        {
            if (fs != null)
            {
                fs.Close();
            }
        }
        return fin;
    }

    // *************************************************
    // Import av elementkategorier
    // *************************************************
    public static bool HentElementkategorierFraFil(string Fil, List<ElementKategoriStruct> Kategorier,
        Dictionary<string, string> KategoriIndex, Dictionary<string, int> KategoriCount, clsSignal Signal)
    {
        // Each line must split on ';' into exactly two parts: the main category, kept untrimmed,
        // and the detail category, trimmed. A blank line or one with extra separators throws "Feil
        // i syntaks". A repeated main category makes KategoriIndex.Add throw. Either case aborts
        // the whole import.
        string s = "";
        string hovedkat, detaljkat;
        bool fin;
        System.IO.StreamReader sr = null;
        try
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av elementkategorier pågår", -999, TimeSpan.Zero, true));
            }

            s = "Tømme liste";
            Kategorier.Clear();
            KategoriIndex.Clear();
            KategoriCount.Clear();
            s = "Åpne fil";
            sr = new System.IO.StreamReader(Fil, System.Text.Encoding.Default);
            s = "Lese elementkategorier";
            while (!sr.EndOfStream)
            {
                string[] acsvstreng = sr.ReadLine().Split(';');
                if (acsvstreng.Length != 2)
                {
                    throw new Exception("Feil i syntaks");
                }
                hovedkat = acsvstreng[0];
                detaljkat = acsvstreng[1].Trim();
                Kategorier.Add(new ElementKategoriStruct(hovedkat, detaljkat));
                KategoriIndex.Add(hovedkat, detaljkat);
                // The count for a main category is created at 0 and then incremented, so the
                // category's first line gives 1.
                if (!KategoriCount.ContainsKey(hovedkat))
                {
                    KategoriCount.Add(hovedkat, 0);
                }
                KategoriCount[hovedkat]++;
            }
            sr.Close();
            // fin becomes true only after the whole file has been read without an exception.
            fin = true;
        }
        catch (Exception ex)
        {
            // On any error all three outputs are emptied, so a caller never keeps a partial
            // category set.
            if (Kategorier != null)
            {
                Kategorier.Clear();
            }
            if (KategoriIndex != null)
            {
                KategoriIndex.Clear();
            }
            if (KategoriCount != null)
            {
                KategoriCount.Clear();
            }
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av elementkategorier avbrutt pga feil", 0, TimeSpan.Zero, false));
                CU.SetError(Signal.ErrorQueue, ex, "Feil ved import av elementkategorier fra '" + Fil + "' (" + s + ")", ModName);
            }
            fin = false;
        }
        finally
        {
            if (sr != null)
            {
                sr.Close();
            }
        }
        return fin;
    }

    // *************************************************
    // Import av kommuner
    // *************************************************
    public static bool HentKommunerFraFil(string Fil,
        List<FylkeStruct> Fylker, List<KommuneStruct> Kommuner,
        Dictionary<string, int> KommuneNavn2Num, Dictionary<int, string> KommuneNum2Navn,
        Dictionary<int, int> Kommuneidx, clsSignal Signal)
    {
        // The file has two sections. County lines "number;name" come first, up to the first blank
        // line, and municipality lines "number;name" follow. Before the file is read, every output
        // gets a number-0 "Ukjent" entry, so lookups have a fallback.
        string s = "";
        string sF, sK, sKN;
        bool fin;
        int F, K;
        System.IO.StreamReader sr = null;
        // Local county-name lookup used to fill each municipality's county name. Add throws on a
        // repeated county number, which aborts the import.
        Dictionary<int, string> FylkeNum2Navn = new();
        try
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av kommuner pågår", -999, TimeSpan.Zero, true));
            }

            s = "Tømme liste";
            Fylker.Clear();
            Kommuner.Clear();
            KommuneNavn2Num.Clear();
            KommuneNum2Navn.Clear();
            Kommuneidx.Clear();
            // The placeholder county and municipality entries go in at number 0 before any file
            // data. Kommuneidx maps 0 to index 0, the placeholder in Kommuner.
            Fylker.Add(new(0, "Ukjent"));
            Kommuner.Add(new(0, "Ukjent", 0, "Ukjent"));
            KommuneNavn2Num.Add("UKJENT", 0);
            KommuneNum2Navn.Add(0, "Ukjent");
            Kommuneidx.Add(0, 0);
            s = "Åpne fil";
            sr = new System.IO.StreamReader(Fil, System.Text.Encoding.Default);
            s = "Lese fylker";
            while (!sr.EndOfStream)
            {
                // Quotes are stripped from county lines only. The first blank line ends the county
                // section and is consumed. If the file ends without one, the municipality loop
                // never runs.
                sF = sr.ReadLine().Replace("\"", "");
                if (sF.Trim().Length == 0)
                {
                    break;
                }
                string[] acsvstreng = sF.Split(';');
                if (acsvstreng.Length != 2)
                {
                    throw new Exception("Feil i syntaks");
                }
                sF = acsvstreng[0];
                sK = acsvstreng[1].Trim();
                // A non-numeric county number makes Convert.ToInt32 throw, and the whole import
                // fails.
                F = Convert.ToInt32(sF);
                FylkeNum2Navn.Add(F, sK);
                Fylker.Add(new(F, sK));
            }

            s = "Lese kommuner";
            while (!sr.EndOfStream)
            {
                sF = sr.ReadLine();
                string[] acsvstreng = sF.Split(';');
                if (acsvstreng.Length != 2)
                {
                    throw new Exception("Feil i syntaks");
                }
                sKN = acsvstreng[0];
                sK = acsvstreng[1].Trim();
                K = Convert.ToInt32(sKN);
                // The county is derived from the municipality number by dropping the last two
                // digits: 301 gives 3, and 5001 gives 50. If that county was not listed in the
                // first section, FylkeNum2Navn[F] throws KeyNotFoundException and the import
                // aborts.
                F = (int)Math.Truncate(K / 100.0);
                Kommuner.Add(new(K, sK, F, FylkeNum2Navn[F]));
                // The name lookup is keyed by the upper-cased name. When a name repeats, the first
                // municipality with that name keeps it and later ones are ignored.
                if (!KommuneNavn2Num.ContainsKey(sK.Trim().ToUpper()))
                {
                    KommuneNavn2Num.Add(sK.ToUpper(), K);
                }
                if (!KommuneNum2Navn.ContainsKey(K))
                {
                    KommuneNum2Navn.Add(K, sK);
                }

                // Kommuneidx maps a number to its position in Kommuner, which is Count - 1 right
                // after the Add. A repeated number is still appended to Kommuner, but the index
                // keeps pointing at the first occurrence.
                if (!Kommuneidx.ContainsKey(K))
                {
                    Kommuneidx.Add(K, Kommuner.Count - 1);
                }
            }
            sr.Close();
            fin = true;
        }
        catch (Exception ex)
        {
            // On any error the municipality list and its three lookups are emptied before the
            // failure is reported.
            if (Kommuner != null)
            {
                Kommuner.Clear();
            }
            if (KommuneNavn2Num != null)
            {
                KommuneNavn2Num.Clear();
            }
            if (KommuneNum2Navn != null)
            {
                KommuneNum2Navn.Clear();
            }
            if (Kommuneidx != null)
            {
                Kommuneidx.Clear();
            }
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av kommuner avbrutt pga feil", 0, TimeSpan.Zero, false));
                CU.SetError(Signal.ErrorQueue, ex, "Feil ved import av kommuner fra '" + Fil + "' (" + s + ")", ModName);
            }
            fin = false;
        }
        finally
        {
            if (sr != null)
            {
                sr.Close();
            }
        }
        return fin;
    }
}
