/*
 * Runs clsImport's import and export jobs end to end, the way the program runs them. Each test
 * builds buildings in memory or writes input files into its own temporary folder, takes the
 * module's IO lock and calls OnImport. It then polls until the background worker releases the
 * lock. Dialogs that the non-batch paths show are answered by a background thread, which finds
 * visible forms by caption prefix and runs a scripted action on each form's own thread. Results
 * are read back from the module's building and construction lists and its error queue. The static
 * building type tables are snapshotted before a test replaces them and are put back in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonUtils;
using GeoUtils;
using Innemodul;
using ThinkGeo.MapSuite.Core;
using Xunit;

namespace Stoybygg.Tests
{
    /// <summary>
    /// The import and export jobs of the main window and frmKonstruksjoner, each through
    /// clsImport.OnImport and its worker as the program runs them, on files the tests write.
    /// Arguments are given as the batch mode (IsBatch) takes them; dialogs the code shows anyway
    /// are answered as a user would.
    /// </summary>
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// xunit creates a new instance of the class for each test, so each test gets its own
        /// module, with its own lists, signal and error queue.
        /// </summary>
        private readonly clsInMod inMod = new clsInMod();
        /// <summary>
        /// Built from the module's own signal and lists, so imports write straight into
        /// inMod.bygninger and inMod.konstruksjoner, which the assertions read.
        /// </summary>
        private readonly clsImport imp;
        /// <summary>
        /// A unique folder per test instance. The "N" format gives 32 hex digits with no dashes,
        /// and the whole folder is removed in Dispose.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "imptest_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Stays null until LastByggtyper runs. After that it holds a copy of the static type list
        /// at index 0 and of the static index at index 1, for Dispose to restore.
        /// </summary>
        private object[] byggtyper;

        public ImportTests()
        {
            Directory.CreateDirectory(dir);
            // Created here rather than in the field initialiser, because it needs inMod's signal
            // and lists.
            imp = new clsImport(inMod.signal, inMod.bygninger, inMod.konstruksjoner);
            // The program's standard construction library (the "VS_" elements the imports use)
            typeof(clsInMod).GetMethod("LagKonstruksjoner", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(inMod, new object[] { inMod.konstruksjoner, false });
        }

        public void Dispose()
        {
            // Only a test that called LastByggtyper changed the static tables, so the others skip
            // the restore.
            if (byggtyper != null)
            {
                // The same static list and dictionary objects are cleared and refilled, so later
                // tests in the process no longer see this test's type 111 values.
                Bygning.byggtypeliste.Clear(); Bygning.byggtypeliste.AddRange((List<ByggtypeStruct>)byggtyper[0]);
                Bygning.byggtypeindex.Clear();
                foreach (var kv in (Dictionary<int, int>)byggtyper[1]) Bygning.byggtypeindex.Add(kv.Key, kv.Value);
            }
            // Any exception from the delete is swallowed, so cleanup never fails a test.
            try { Directory.Delete(dir, true); } catch { }
        }

        #region helpers
        /// <summary>
        /// The module's configuration. Its first source (kilder[0]) and first situation
        /// (situasjoner[0]) serve as defaults when test buildings are built.
        /// </summary>
        private Konfigurasjon Konfig => inMod.signal.InModKonfig.konfig;
        private string Fil(string navn) => Path.Combine(dir, navn);

        /// <summary>As a menu item: take the IO slot, start the job, wait until the worker frees it.</summary>
        private void Kjør(enImpSource src, enFletting fletting, enDatabredde bredde, string fil, string sitcopy = "__SKIP__", bool batch = true)
        {
            // OnImport is started only while the IO slot is held. A false result here means
            // another job still holds it.
            Assert.True(inMod.GetIOLock("Test", "ImportTests"));
            // xunit's context would hold the test open until the worker's completion is posted
            var sc = SynchronizationContext.Current;
            // A plain SynchronizationContext posts to the thread pool. The finally restores
            // xunit's context for the rest of the test.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            // Tests that leave sitcopy and batch at their defaults get the batch path. The
            // situation-plan test passes "" with batch false, to get the dialog.
            try { imp.OnImport(src, fletting, bredde, fil, sitcopy, -1, -1, batch); }
            finally { SynchronizationContext.SetSynchronizationContext(sc); }
            // The wait lasts up to 1200 polls of 50 ms, about 60 s, and ends as soon as
            // CheckIOLock reports the slot free.
            for (int i = 0; i < 1200 && inMod.CheckIOLock(); i++) Thread.Sleep(50);
            // Tells the answering thread to stop, whether or not every scripted dialog appeared.
            stoppSvar = true;
            // Failures are checked in order: a job that never finished, then a failed dialog
            // answer, then any scripted dialog that never came.
            Assert.False(inMod.CheckIOLock(), "Importen ble ikke ferdig");
            Assert.Null(svarFeil);
            Assert.Equal(0, ubesvarte);
        }

        /// <summary>
        /// Joins every queued error as "ErrMsg: ExMsg", one per line, for use as an assertion
        /// message.
        /// </summary>
        private string Feil() => string.Join("\n", inMod.signal.ErrorQueue.Select(e => e.ErrMsg + ": " + e.ExMsg));
        private void IngenFeil() => Assert.True(inMod.signal.ErrorQueue.IsEmpty, Feil());

        /// <summary>
        /// Yields each child control followed by all its descendants, so nested panels and group
        /// boxes are searched too.
        /// </summary>
        private static IEnumerable<Control> Alle(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Alle(x)));

        /// <summary>
        /// These three are volatile because the answering thread writes them and the test thread
        /// reads them in Kjør.
        /// </summary>
        private volatile int ubesvarte;
        private volatile bool stoppSvar;
        private volatile string svarFeil;

        /// <summary>
        /// Answers the dialogs the code shows, in order: waits for a form whose caption starts
        /// with the text and acts on it on the form's own thread (some are shown by the worker).
        /// A failed answer closes the dialog; Kjør reports it and any dialog that did not come.
        /// </summary>
        private void Svar(params (string tittel, Action<Form> svar)[] svar)
        {
            // Counts down by one for each dialog that is found, so a value above zero after the
            // job means a dialog never appeared.
            ubesvarte = svar.Length;
            stoppSvar = false;
            new Thread(() =>
            {
                // i moves to the next dialog only when the current one is found. n counts every
                // poll since the script started, so the give-up check happens once, at poll 600,
                // about 30 s at 50 ms.
                for (int i = 0, n = 0; i < svar.Length && !stoppSvar; n++)
                {
                    Thread.Sleep(50);
                    Form[] åpne = { };
                    // OpenForms can change while another thread enumerates it. The exception
                    // leaves the array empty, and the next poll tries again.
                    try { åpne = Application.OpenForms.Cast<Form>().Where(x => x.Visible).ToArray(); }
                    catch (InvalidOperationException) { }
                    // The first visible form whose caption starts with the expected text is taken.
                    Form f = åpne.FirstOrDefault(x => x.Text.StartsWith(svar[i].tittel));
                    if (f == null && n == 600)
                    {
                        // Another dialog holds the job: close it, so that the job ends
                        svarFeil = "Ventet på '" + svar[i].tittel + "', fikk " + string.Join(", ", åpne.Select(x => "'" + x.Text + "'"));
                        // Each form is closed through Invoke, on its own thread, so the job
                        // waiting on it can return and Kjør can report svarFeil.
                        foreach (Form x in åpne) x.Invoke((Action)x.Close);
                        break;
                    }
                    if (f == null) continue;
                    // The entry is read and i is advanced in one step, so the next poll looks for
                    // the following dialog.
                    var (tittel, handling) = svar[i++];
                    ubesvarte--;
                    // Invoke runs the action on the form's UI thread and blocks until it is done.
                    // If the action throws, the message is recorded and the form is closed, so the
                    // job is not left hanging.
                    try { f.Invoke(handling, f); }
                    catch (Exception e) { svarFeil = tittel + ": " + e.Message; f.Invoke((Action)f.Close); }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Mnemonic ampersands are removed before the button text is compared, so "&amp;Yes"
        /// matches "Yes". First throws if no button matches, and Svar turns that into svarFeil.
        /// </summary>
        private static Action<Form> Knapp(string tekst) => f => Alle(f).OfType<Button>().First(b => b.Text.Replace("&", "") == tekst).PerformClick();
        private static Action<Form> Kryss(string navn) => f => { Alle(f).OfType<CheckBox>().First(c => c.Text == navn).Checked = true; Knapp("OK")(f); };
        /// <summary>
        /// Only selects the button and presses nothing, so a caller that needs OK combines it with
        /// Knapp, as the construction test does.
        /// </summary>
        private static Action<Form> Velg(string navn) => f => Alle(f).OfType<RadioButton>().First(r => r.Visible && r.Text.StartsWith(navn)).Checked = true;
        /// <summary>
        /// Fills the form's first text box, then presses its AcceptButton.
        /// </summary>
        private static Action<Form> Tekst(string tekst) => f => { Alle(f).OfType<TextBox>().First().Text = tekst; f.AcceptButton.PerformClick(); };
        /// <summary>Types a path into the open-file dialog's file name box and presses Open.</summary>
        private static Action<Form> Åpne(string fil) => f => { Alle(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text == "").Text = fil; Knapp("Open")(f); };

        /// <summary>
        /// Builds a building with one dwelling unit of 3 persons per name given, and one facade
        /// point on the first source. That point has one outdoor situation for the first situation,
        /// holding a single LEQ level. For example, NyBygning(101, "Storgata 1", 61.5, "H0101",
        /// "H0102") gives two units and LEQ 61.5.
        /// </summary>
        private Bygning NyBygning(long nr, string adr, double leq, params string[] enheter)
        {
            var b = new Bygning(Konfig, inMod.signal.InModKonfig.oppsett.bruker) { bygningsnummer = nr, adresse = adr };
            foreach (string e in enheter)
                b.bruksenheter.Add(new Bruksenhet(b, Guid.NewGuid().ToByteArray()) { bruksenhetsnummer = e, brukskategori = enBrukskategori.Bolig, antallPersoner = 3 });
            var fp = new Fasadepunkt(b, Guid.NewGuid().ToByteArray(), Konfig.kilder[0]);
            b.fasadepunkt.Add(fp);
            var us = new Utesituasjon(fp, Guid.NewGuid().ToByteArray(), Konfig.situasjoner[0]);
            fp.utesituasjoner.Add(us);
            // The level gets a clone of the configuration's LEQ parameter rather than the object
            // found in lovligeEnheterStøy.
            us.utestøy.nivå.Add(new Støynivå(Guid.NewGuid().ToByteArray(), leq, Konfig.lovligeEnheterStøy.FinnParameter("LEQ").Clone()));
            return b;
        }

        /// <summary>
        /// Reads the value of the named level in the point's first outdoor situation.
        /// </summary>
        private static double Nivå(Fasadepunkt fp, string navn) => fp.utesituasjoner[0].utestøy.FinnNivå(navn).verdi;
        /// <summary>
        /// Single also proves that exactly one building has the number: zero matches or duplicates
        /// throw.
        /// </summary>
        private Bygning Bygg(long nr) => inMod.bygninger.Single(b => b.bygningsnummer == nr);

        /// <summary>Building type 111 (dwelling) with 2.5 residents per unit in municipality 301, read as the program reads byggtyper.txt.</summary>
        private void LastByggtyper()
        {
            // The snapshot is taken before HentByggtyperFraFil fills the static tables.
            byggtyper = new object[] { new List<ByggtypeStruct>(Bygning.byggtypeliste), new Dictionary<int, int>(Bygning.byggtypeindex) };
            // The columns after Nr and Navn are category flags, a standard value and one column
            // per municipality. Here municipality 301 gives type 111 a value of 2.5.
            File.WriteAllText(Fil("byggtyper.txt"), "Nr;Navn;Bolig;Helse;Skole;Annet;Std;301\n111;Enebolig;1;0;0;0;1;2.5\n", Encoding.Default);
            // Only the type list and its index are kept. The two other dictionaries it fills are
            // thrown away.
            Assert.True(clsImport.HentByggtyperFraFil(Fil("byggtyper.txt"), Bygning.byggtypeliste, new Dictionary<string, int>(),
                new Dictionary<int, string>(), Bygning.byggtypeindex, inMod.signal), Feil());
        }

        /// <summary>A small cadastre: stubs/matrikkel/matrikkel.sql and rows for building 5001 (UTM 32, two dwellings, one owner).</summary>
        private void LagMatrikkel()
        {
            string fil = Fil("matrikkel.sqlite");
            var db = new clsDataIO();
            Assert.True(db.ConnectionToDB(fil, "SQLITE", 1, out _), db.GetErrors(true));
            // The schema comes from matrikkel.sql in the test's startup folder.
            Assert.True(db.Execute(File.ReadAllText(Path.Combine(Application.StartupPath, "matrikkel.sql"))), db.GetErrors(true));
            // Building 5001 sits at north 6643000 and east 597000 and has two dwelling units
            // (BRUKSENHET 1 and 2). Its status history holds TB from 2001-05-01 and IG from
            // 1999-03-02, and it has one registered owner.
            Assert.True(db.Execute(
                "INSERT INTO BYGG VALUES (1, 5001, 111, 2, 6643000.0, 597000.0, 22, 2, 'BYGNING');" +
                "INSERT INTO GATE VALUES (1, 'Storgata', 1234);" +
                "INSERT INTO MATRIKKELENHET VALUES (1, 301, 207, 45);" +
                "INSERT INTO ADRESSE VALUES (1, 1, 1, 5, 'A', 0);" +
                "INSERT INTO BRUKSENHET VALUES (1, 1, 1, 1, 'B', 'H', 1, 1), (2, 1, 1, 1, 'B', 'H', 1, 2);" +
                "INSERT INTO KRETS VALUES (1, 150, 'OSLO', 'Postkrets');" +
                "INSERT INTO KRETSERFORADRESSE VALUES (1, 1);" +
                "INSERT INTO BYGNINGSTATUSHISTORIKK VALUES (1, 'TB', '2001-05-01'), (1, 'IG', '1999-03-02');" +
                "INSERT INTO PERSON VALUES (1, 'Kari Nordmann', 'Storgata 5A', '', '', 150);" +
                "INSERT INTO TINGLYSTEIERFORHOLD VALUES (1, 1);"), db.GetErrors(true));
            db.CloseConnection();
            // Points the program's "Matrikkel" path at the new file, as a Data Source connection
            // string.
            inMod.signal.InModKonfig.oppsett.paths["Matrikkel"] = "Data Source=" + fil;
        }

        /// <summary>A GAB/Matrikkel CSV line: fields 0-17 as Matrikkel2Bygning reads them.</summary>
        private static string Gab(long nr, string gate, string hus, string bokstav) =>
            nr + ";" + gate + ";1234;" + hus + ";" + bokstav + ";0;0150;OSLO;301;207;45;111;3;20010501;6643000.5;597000.5;2;TB";
        #endregion

        /// <summary>
        /// Exports two buildings, clears memory, then imports the file with NullstillErstatt at
        /// Full width, and expects the same numbers, addresses, unit numbers and LEQ levels back.
        /// </summary>
        [Fact]
        public void ArkivEksportOgImportGirSammeBygninger()
        {
            inMod.bygninger.Add(NyBygning(101, "Storgata 1", 61.5, "H0101", "H0102"));
            inMod.bygninger.Add(NyBygning(102, "Storgata 3", 55.0, "H0201"));
            Kjør(enImpSource.TIL_ByggFil, enFletting.Irrelevant, enDatabredde.Irrelevant, Fil("ut.dat"));
            inMod.bygninger.Clear();
            Kjør(enImpSource.ByggFil, enFletting.NullstillErstatt, enDatabredde.Full, Fil("ut.dat"));
            IngenFeil();
            // The invariant culture prints 61.5 with a dot and 55.0 as "55", matching the expected
            // strings.
            Assert.Equal(new[] { "101 Storgata 1 H0101,H0102 61.5", "102 Storgata 3 H0201 55" }, inMod.bygninger.Select(b =>
                b.bygningsnummer + " " + b.adresse + " " + string.Join(",", b.bruksenheter.Select(e => e.bruksenhetsnummer)) + " " +
                Nivå(b.fasadepunkt[0], "LEQ").ToString(System.Globalization.CultureInfo.InvariantCulture)));

            // An export stopped by the user reports failure, and the file holds what was written.
            inMod.signal.StoppIO.stoppSignal = enuStoppSignal.Hard;
            // LagreBygningerTilFil is called directly, with the Hard stop already set, and returns
            // false.
            Assert.False(clsImport.LagreBygningerTilFil(Fil("stoppet.dat"), inMod.bygninger, "Eksport", inMod.signal));
            // Reset to Ledig, so the next import is not stopped as well.
            inMod.signal.StoppIO.stoppSignal = enuStoppSignal.Ledig;
            Kjør(enImpSource.ByggFil, enFletting.NullstillErstatt, enDatabredde.Full, Fil("stoppet.dat"));
            IngenFeil();
            // The stopped export left nothing that imports as a building, and reading its file
            // raises no error.
            Assert.Empty(inMod.bygninger);
        }

        /// <summary>
        /// MetodeValg asks for a merge method per origin key. Because both pairs give "_", the
        /// dictionary ends up with that single key.
        /// </summary>
        [Fact]
        public void FletteMetodeVelgesÉnGangForOpprinnelserSomBlirLike()
        {
            // In memory: a unit made by hand and an autogenerated one, both of unknown origin; from
            // the file: an autogenerated unit of unknown origin. Both pairs give the key "_".
            Bygning MedEnheter(params bool[] autogenerert)
            {
                var b = NyBygning(101, "Lia 1", 50);
                // _isUpdating is set while the units, rooms and room situations are added, and
                // cleared before the building is returned.
                b._isUpdating = true;
                foreach (bool auto in autogenerert)
                {
                    var e = new Bruksenhet(b, Guid.NewGuid().ToByteArray()) { autogenerert = auto };
                    b.bruksenheter.Add(e);
                    var rom = new Rom(e, Guid.NewGuid().ToByteArray(), "Stue");
                    e.rom.Add(rom);
                    // An empty origin string is what makes the key "_", per the comment above.
                    rom.romsituasjoner.Add(new Romsituasjon(rom, Guid.NewGuid().ToByteArray(), Konfig.situasjoner[0]) { opprinnelse = "" });
                }
                b._isUpdating = false;
                return b;
            }
            var iMinnet = new SBindingList<Bygning> { MedEnheter(false, true) };
            var fraFil = new SBindingList<Bygning> { MedEnheter(true) };
            var metode = new Dictionary<string, string>();
            var nærmeste = new Dictionary<string, bool>();
            bool avbryt = false;
            // Building 101 is mapped to index 0, the one building in each list.
            Assert.True(clsImport.MetodeValg(iMinnet, fraFil, new Dictionary<long, int> { { 101, 0 } }, "fra fil", "i minnet", true, metode, nærmeste, ref avbryt));
            Assert.Equal(new[] { "_" }, metode.Keys);
        }

        /// <summary>
        /// Exports 102 and 103, then imports them over memory that holds 101 and an older 102,
        /// using Erstatt through the non-batch path that asks for the situation plan.
        /// </summary>
        [Fact]
        public void ArkivImportFletterEtterValgtMetodeOgSituasjonsplan()
        {
            inMod.bygninger.Add(NyBygning(102, "Ny adresse", 50, "H0101"));
            inMod.bygninger.Add(NyBygning(103, "Lia 2", 50, "H0101"));
            Kjør(enImpSource.TIL_ByggFil, enFletting.Irrelevant, enDatabredde.Irrelevant, Fil("fil.dat"));
            inMod.bygninger.Clear();
            inMod.bygninger.Add(NyBygning(101, "Lia 1", 50));
            inMod.bygninger.Add(NyBygning(102, "Gammel adresse", 50));
            // As from the main window (not batch): the situation plan is asked for each situation in
            // the file; 'Basis' is preselected, replacing (the default) its data in memory
            Svar(("Sett 'Basis' inn som", Knapp("OK")));
            // Batch false with an empty sitcopy brings up the "Sett 'Basis' inn som" dialog, which
            // is answered OK.
            Kjør(enImpSource.ByggFil, enFletting.Erstatt, Konfig.databredde, Fil("fil.dat"), "", false);
            IngenFeil();
            // Erstatt: buildings in the file replace those with the same number, the rest are added;
            // 101, not in the file, keeps its facade point
            Assert.Equal(new[] { "101 Lia 1 1", "102 Ny adresse 1", "103 Lia 2 1" }, inMod.bygninger.Select(b => b.bygningsnummer + " " + b.adresse + " " + b.fasadepunkt.Count));
        }

        /// <summary>
        /// Splits an archive of five buildings into parts of at most 2 buildings each.
        /// </summary>
        [Fact]
        public void OppdelingGirDelerMedHøyst2Bygninger()
        {
            for (int i = 1; i <= 5; i++) inMod.bygninger.Add(NyBygning(200 + i, "Vei " + i, 50));
            Kjør(enImpSource.TIL_ByggFil, enFletting.Irrelevant, enDatabredde.Irrelevant, Fil("alle.dat"));
            // The split asks for the number of buildings per part, and the answer is 2.
            Svar(("Antall bygninger", Tekst("2")));
            Kjør(enImpSource.SPLIT_ByggFil, enFletting.Irrelevant, enDatabredde.Irrelevant, Fil("alle.dat"));
            var deler = new List<string>();
            // Reads alle_1.dat, alle_2.dat and so on, stopping at the first part number with no
            // file.
            for (int d = 1; File.Exists(Fil("alle_" + d + ".dat")); d++)
            {
                var id = new List<long>();
                Assert.True(clsImport.BygningIDFraFil(Fil("alle_" + d + ".dat"), id, inMod.signal, out _), Feil());
                deler.Add(string.Join(",", id));
            }
            // Five buildings split into parts of 2 give 201,202, then 203,204, then 205 alone.
            Assert.Equal(new[] { "201,202", "203,204", "205" }, deler);
        }

        [Fact]
        public void CadnaGirFasadepunkterNivåerOgStandardRom()
        {
            // Building 7001 has two rows, so it gets two facade points. Building 7002's Lden is
            // "-INF".
            File.WriteAllText(Fil("cadna.txt"),
                "ID;Type;Adr;Nr;Bruk;No;Floor;Lden;Leq;Lnight;Z_UK;X;Y;Z;Buk;Richtung;Vol;Areal\n" +
                "7001;111;Storgata;1;B;1;1;58.5;60.1;50.2;10.0;597010.5;6643020.5;14.5;0;S;30;12\n" +
                "7001;111;Storgata;1;B;2;2;52.0;53.0;44.0;10.0;597012.0;6643025.0;17.5;0;W;30;12\n" +
                "7002;121;Lia;2;B;1;1;-INF;48.0;40.0;8.0;597100.0;6643100.0;9.5;0;NO;30;12\n");
            // Two dialogs come up: the situation list, where "Basis" is checked and OK is pressed,
            // and the source choice, where "Veg" is selected.
            Svar(("Velg situasjoner", Kryss("Basis")), ("Velg kilde", Velg("Veg")));
            Kjør(enImpSource.CadnaText, enFletting.NullstillErstatt, enDatabredde.Hybrid, Fil("cadna.txt"));
            IngenFeil();
            Assert.Equal(new long[] { 7001, 7002 }, inMod.bygninger.Select(b => b.bygningsnummer));
            var fp = Bygg(7001).fasadepunkt;
            Assert.Equal(2, fp.Count);
            // Height is Z minus Z_UK, for example 14.5 - 10.0 = 4.5. East comes from X, and the
            // direction letter S maps to enHimmelretning.S.
            Assert.Equal((58.5, 60.1, 50.2, 4.5, 597010.5, enHimmelretning.S), (Nivå(fp[0], "LDEN"), Nivå(fp[0], "LEQ"), Nivå(fp[0], "LNIGHT"), fp[0].sted.h, fp[0].sted.posisjonE, fp[0].fasaderetning));
            // The "-INF" Lden is stored as -999.
            Assert.Equal(-999, Nivå(Bygg(7002).fasadepunkt[0], "LDEN"));
            // One generated unit with a room in Basis, wall and window towards the loudest point
            var rs = Bygg(7001).bruksenheter.Single().rom.Single().romsituasjoner.Single();
            Assert.Equal(Konfig.situasjoner[0], rs.situasjon);
            // Every sound path of the generated room points at fp[0], the point with LEQ 60.1
            // rather than 53.0.
            Assert.All(rs.innestøy.Single().lydveger, l => Assert.Same(fp[0], l.fasadepunkt));
        }

        [Fact]
        public void CadnaUtvidetGirAdresseOgEiendom()
        {
            // The extended layout adds address, municipality, gnr and bnr columns ahead of the
            // ones the plain layout uses.
            File.WriteAllText(Fil("cadna2.txt"),
                "ID;Adresse;Kommune;Gnr;Bnr;Type;Beskr;Beskr2;X;No;Floor;Lden;Leq;Lnight;Z_UK;X;Y;Z;Buk;Richtung\n" +
                "7101;Storgata 1;301;207;45;111;Storgata;1;0;1;2;61.0;62.5;52.0;10.0;597010.5;6643020.5;13.6;0;O");
            Svar(("Velg situasjoner", Kryss("Basis")), ("Velg kilde", Velg("Veg")));
            Kjør(enImpSource.CadnaText_2, enFletting.NullstillErstatt, enDatabredde.Hybrid, Fil("cadna2.txt"));
            IngenFeil();
            var b = inMod.bygninger.Single();
            Assert.Equal((7101L, "Storgata 1", 301, 207, 45, 111), (b.bygningsnummer, b.adresse, b.kommune, b.gårdsnummer, b.bruksnummer, b.bygningstype));
            var fp = b.fasadepunkt.Single();
            // Height is 13.6 - 10.0 = 3.6. North comes from Y (6643020.5), and "O" maps to
            // enHimmelretning.O.
            Assert.Equal((61.0, 62.5, 52.0, 3.6, 6643020.5, enHimmelretning.O), (Nivå(fp, "LDEN"), Nivå(fp, "LEQ"), Nivå(fp, "LNIGHT"), fp.sted.h, fp.sted.posisjonN, fp.fasaderetning));
            Assert.Single(b.bruksenheter);
        }

        [Fact]
        public void NortimGirFlypunktMedSpekterOgKoordinater()
        {
            // 24 band values, 30 through 53.
            string bånd = string.Join(" ", Enumerable.Range(0, 24).Select(i => (30 + i).ToString()));
            File.WriteAllText(Fil("ENGM_buildspec.prn"), "Bygg X Spekter\n8001 0 " + bånd + "\n");
            // Counting from 0, fields 2, 7, 11 and 13 hold 55.5, 57.5, 70.5 and 82.5. The test
            // expects these as LEQ, LDEN, L5A and LMAX.
            File.WriteAllText(Fil("ENGM_buildings.prn"), "Bygg X LEQ\n8001 0 55.5 0 0 0 0 57.5 0 0 0 70.5 0 82.5\n");
            File.WriteAllText(Fil("buildings_ENGM.txt"), "8001 597000.5 6643000.5\n");
            // The import asks for the coordinate file in a file dialog and then asks which
            // situations to fill.
            Svar(("Velg fil som inneholder Nortim", Åpne(Fil("buildings_ENGM.txt"))), ("Velg situasjoner", Kryss("Basis")));
            Kjør(enImpSource.NORTIMText, enFletting.NullstillErstatt, enDatabredde.Hybrid, Fil("ENGM_buildspec.prn"));
            IngenFeil();
            var fp = inMod.bygninger.Single(b => b.bygningsnummer == 8001).fasadepunkt.Single();
            Assert.Equal(("Fly", 597000.5, 6643000.5), (fp.kilde.navn, fp.sted.posisjonE, fp.sted.posisjonN));
            Assert.Equal((55.5, 57.5, 70.5, 82.5), (Nivå(fp, "LEQ"), Nivå(fp, "LDEN"), Nivå(fp, "L5A"), Nivå(fp, "LMAX")));
            double[] sp = fp.utesituasjoner[0].utestøy.spekter[0].getSpekterverdier(true);
            // The 24 bands land at positions 3 through 26 of the returned array, so the first band
            // reads 30 and the last reads 53.
            Assert.Equal((30.0, 53.0), (sp[3], sp[26]));
        }

        /// <summary>
        /// Imports a GAB/Matrikkel CSV through the non-batch path, where the file and its
        /// coordinate system are asked for, and expects the building converted from UTM 32 to UTM
        /// 33.
        /// </summary>
        [Fact]
        public void MatrikkelfilFraHovedvinduetGirBygningIUtm33()
        {
            // The coordinate systems the program registers at start (clsInMod)
            if (clsCSys.GetDescription(25832) == null)
                foreach (var cs in new[] { ("(Ikke valgt)", 0, "(None)"), ("Euref89 UTM Sone 32", 25832, "UTM32"), ("Euref89 UTM Sone 33", 25833, "UTM33") })
                    clsCSys.AddCSystem(new clsCSys(cs.Item1, cs.Item2, 2, cs.Item3));
            // Written in Encoding.Default, which the reader uses: UTF-8 under Mono's UTF-8 locales,
            // ASCII without a locale (then Æ comes back as '?' on both sides)
            // A header line is skipped, in UTM 32 as in UTM 33
            File.WriteAllText(Fil("gab.csv"), "ByggNr;Gatenavn;Gatenavnkode;Husnummer;Bokstav;Undernummer;Postnr;Poststed;Kommunenummer;Gnr;Bnr;ByggTypeNr;" +
                "Etasjer;Dato;KoordNord;KoordØst;Boliger;Statuskode\n" + Gab(300001, "Ærfuglveien", "12", "B") + "\n", Encoding.Default);
            // The expected street name goes through the same encoding round trip as the file, so
            // it matches whatever Encoding.Default keeps.
            string gate = Encoding.Default.GetString(Encoding.Default.GetBytes("Ærfuglveien"));
            // As the menu item does: the file and the coordinate system (UTM 32) are asked for
            Svar(("Velg fil som inneholder matrikkel-data", Åpne(Fil("gab.csv"))),
                ("Koordinatsystem", f => { Alle(f).OfType<ComboBox>().Single().SelectedItem = "Euref89 UTM Sone 32"; Knapp("OK")(f); }));
            // With an empty path and batch false, the file is asked for in the open dialog.
            Kjør(enImpSource.Matrikkel, enFletting.Pre, enDatabredde.Hybrid, "", "", false);
            IngenFeil();
            var b = inMod.bygninger.Single();
            // The address is built from street, house number and letter, then postcode and place,
            // here "… 12 B, 0150 OSLO". The date field 20010501 becomes 1 May 2001.
            Assert.Equal((gate + " 12 B, 0150 OSLO", 301, 207, 45, 111, 3, new DateTime(2001, 5, 1), "TB"),
                (b.adresse, b.kommune, b.gårdsnummer, b.bruksnummer, b.bygningstype, b.antallEtasjer, b.datoForBygning, b.kodeForHistorikk));
            // The expected position is the CSV's east 597000.5 and north 6643000.5, converted from
            // 25832 to 25833. The sum of the two differences must stay within 1 mm.
            Vertex v = new Proj4Projection(25832, 25833).ConvertToExternalProjection(597000.5, 6643000.5);
            Assert.InRange(Math.Abs(b.posisjonE - v.X) + Math.Abs(b.posisjonN - v.Y), 0, 0.001);
            Assert.True(b.bruksenheter.Single().autogenerert);
        }

        /// <summary>
        /// Updates only buildings already in memory: 300002 from the file is not added.
        /// </summary>
        [Fact]
        public void MatrikkelVaskFilOppdatererBareKjenteBygninger()
        {
            LastByggtyper();
            inMod.bygninger.Add(NyBygning(300001, "Gammel adresse", 50, "H0101"));
            // The letter "0" is dropped from the address ("Nygata 3"). Building 300002 has an
            // empty letter.
            File.WriteAllText(Fil("vask.csv"), Gab(300001, "Nygata", "3", "0") + "\n" + Gab(300002, "Lia", "1", "") + "\n", Encoding.Default);
            // "Oppdatere ... uansett tidligere verdi?": Ja
            Svar(("Oppdatere verdier fra matrikkel?", Knapp("Yes")));
            Kjør(enImpSource.GABCSV_Update, enFletting.Vask, enDatabredde.Hybrid, Fil("vask.csv"));
            IngenFeil();
            var b = inMod.bygninger.Single();
            var e = b.bruksenheter.Single();
            // Two dwellings in the register: the one unit gets the residents and represents both
            Assert.Equal(("Nygata 3, 0150 OSLO", 2.5, 1), (b.adresse, e.antallPersoner, e.representererAnt));
        }

        /// <summary>
        /// Runs the database update twice with different answers to the two questions, and checks
        /// what each combination overwrites.
        /// </summary>
        [Fact]
        public void MatrikkelDBEndrerBareDetFlaggeneNevner()
        {
            LastByggtyper();
            LagMatrikkel();
            var b = NyBygning(5001, "Gammel adresse", 50, "H0101");
            b.bruksenheter[0].eierNavn = "Gammel eier";
            inMod.bygninger.Add(b);
            // Opprette bruksenheter: Ja; overskrive personer og kategori: Nei (flagg 1)
            Svar(("Opprette bruksenheter?", Knapp("Yes")), ("Oppdatere verdier fra matrikkel?", Knapp("No")));
            Kjør(enImpSource.MatrDB_Update, enFletting.Vask, enDatabredde.Hybrid, "");
            IngenFeil();
            b = Bygg(5001);
            // Of the two status entries, IG from 1999-03-02 is the one that is kept. The postcode
            // comes out as 150, with no leading zero.
            Assert.Equal(("Storgata 5 A, 150 OSLO", 301, new DateTime(1999, 3, 2), "IG"), (b.adresse, b.kommune, b.datoForBygning, b.kodeForHistorikk));
            // UTM 32 in the register, UTM 33 in the program
            Assert.InRange(b.posisjonE, 261000, 262000);
            // H0101 keeps its 3 persons and its owner. H0102 is created from the register with 2.5
            // persons and no owner name.
            Assert.Equal(new[] { "H0101 3 Gammel eier", "H0102 2.5 " }, b.bruksenheter.Select(e =>
                e.bruksenhetsnummer + " " + e.antallPersoner.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + e.eierNavn));
            // Both: the existing unit's residents are overwritten too (flagg 1 + 2)
            Svar(("Opprette bruksenheter?", Knapp("Yes")), ("Oppdatere verdier fra matrikkel?", Knapp("Yes")));
            Kjør(enImpSource.MatrDB_Update, enFletting.Vask, enDatabredde.Hybrid, "");
            // With both answers Yes, the existing unit's persons become 2.5 as well, while its
            // owner name still stays.
            Assert.Equal(new[] { 2.5, 2.5 }, Bygg(5001).bruksenheter.Select(e => e.antallPersoner));
            Assert.Equal("Gammel eier", Bygg(5001).bruksenheter[0].eierNavn);
        }

        /// <summary>
        /// The owner update leaves address, municipality and residents alone, and sets only the
        /// owner name and owner address from PERSON.
        /// </summary>
        [Fact]
        public void MatrikkelEierDBEndrerBareEiere()
        {
            LagMatrikkel();
            inMod.bygninger.Add(NyBygning(5001, "Gammel adresse", 50, "H0101"));
            Kjør(enImpSource.MatrEierDB_Update, enFletting.Vask, enDatabredde.Hybrid, "");
            IngenFeil();
            var b = Bygg(5001);
            var e = b.bruksenheter.Single();
            // The owner address is the PERSON row's address plus its postcode and place, giving
            // "Storgata 5A, 150 OSLO".
            Assert.Equal(("Gammel adresse", 0, 3.0, "Kari Nordmann", "Storgata 5A, 150 OSLO"), (b.adresse, b.kommune, e.antallPersoner, e.eierNavn, e.eierAdresse));
            // H0102 is in the register only: not added, but noted
            Assert.Contains("IKKE lagt til", b.kommentarer);
        }

        /// <summary>
        /// Exports the constructions, trims the list to 2, renames the first, then imports with
        /// ERSTATT. Every ID comes back in the original order, and the first name is restored.
        /// </summary>
        [Fact]
        public void KonstruksjonerEksportOgImportErstatter()
        {
            var ider = inMod.konstruksjoner.Select(k => k.konstruksjonsId).ToList();
            string navn = inMod.konstruksjoner[0].kortnavn;
            // inMod.konstruksjoner holds the standard library loaded in the constructor.
            Kjør(enImpSource.TIL_KonstrFil, enFletting.Irrelevant, enDatabredde.Irrelevant, Fil("konstruk.dat"));
            while (inMod.konstruksjoner.Count > 2) inMod.konstruksjoner.RemoveAt(2);
            inMod.konstruksjoner[0].kortnavn = "Endret";
            // As frmKonstruksjoner asks: the merge method is the user's choice
            Svar(("Fletting av konstruksjoner", f => { Velg("ERSTATT")(f); Knapp("OK")(f); }));
            Kjør(enImpSource.KonstrFil, enFletting.SpørBruker, enDatabredde.Irrelevant, Fil("konstruk.dat"));
            IngenFeil();
            Assert.Equal(ider, inMod.konstruksjoner.Select(k => k.konstruksjonsId));
            Assert.Equal(navn, inMod.konstruksjoner[0].kortnavn);
        }

        /// <summary>
        /// A text file named .mdb is imported as a construction database.
        /// </summary>
        [Fact]
        public void ByggforskAccessMelderAtDriverenMangler()
        {
            File.WriteAllText(Fil("byggforsk.mdb"), "ikke en database");
            Kjør(enImpSource.KonstrAccess, enFletting.Erstatt, enDatabredde.Irrelevant, Fil("byggforsk.mdb"));
            Assert.Contains("Access-driveren", Feil());
            Assert.True(inMod.signal.InModStatus.IOError);
            // The library loaded in the constructor is left unchanged, at 9 elements.
            Assert.Equal(9, inMod.konstruksjoner.Count);
        }

        /// <summary>
        /// Converts UTM 32 to UTM 33, checks the result against GeoUtils' own series, then converts
        /// back and expects less than 1 mm error on each axis.
        /// </summary>
        [Fact]
        public void Utm32TilUtm33OgTilbakeInnenEnMillimeter()
        {
            // The second building has only a facade point (as from CADNA): (0, 0) means no position
            var liste = new SBindingList<Bygning> { NyBygning(1, "", 50), NyBygning(2, "", 50) };
            liste[0].posisjonE = 597000; liste[0].posisjonN = 6643000;
            liste[1].fasadepunkt[0].sted.posisjonE = 597010; liste[1].fasadepunkt[0].sted.posisjonN = 6643020;
            Assert.True(clsImport.KoordinatTransformasjon(liste, 25832, inMod.signal, "Test"), Feil());
            // Building 2's own (0, 0) position stays (0, 0). Only its facade point is converted.
            Assert.Equal((0.0, 0.0), (liste[1].posisjonE, liste[1].posisjonN));
            // Against the GeoUtils series through lat/long (GRS80 and WGS84 differ by far less than this)
            Vertex ll = new Proj4Projection(25832, 4258).ConvertToExternalProjection(597000, 6643000);
            int sone = 33;
            // The zone is passed in as 33, so the result is in the same zone as the converted
            // building. The tolerance is 0.5 m, summed over both axes.
            Geo.LLtoUTM(23, ll.Y, ll.X, out double n33, out double e33, ref sone);
            Assert.InRange(Math.Abs(liste[0].posisjonE - e33) + Math.Abs(liste[0].posisjonN - n33), 0, 0.5);
            using (var tilbake = new Proj4Projection(25833, 25832))
            {
                Vertex v = tilbake.ConvertToExternalProjection(liste[0].posisjonE, liste[0].posisjonN);
                Vertex f = tilbake.ConvertToExternalProjection(liste[1].fasadepunkt[0].sted.posisjonE, liste[1].fasadepunkt[0].sted.posisjonN);
                Assert.InRange(Math.Max(Math.Abs(v.X - 597000), Math.Abs(v.Y - 6643000)), 0, 0.001);
                Assert.InRange(Math.Max(Math.Abs(f.X - 597010), Math.Abs(f.Y - 6643020)), 0, 0.001);
            }
        }

        /// <summary>
        /// A CSV whose second line has only 4 fields fails as one queued error, and the buildings
        /// in memory stay as they were.
        /// </summary>
        [Fact]
        public void FeilformetFilMeldesEnGangOgLarMinnetVære()
        {
            inMod.bygninger.Add(NyBygning(9, "Lia 9", 50));
            // The first line is complete. The second stops after the street code.
            File.WriteAllText(Fil("feil.csv"), Gab(300001, "Lia", "1", "") + "\n300002;Lia;1234;2\n", Encoding.Default);
            Kjør(enImpSource.GABCSV, enFletting.NullstillErstatt, enDatabredde.Hybrid, Fil("feil.csv"));
            var feil = inMod.signal.ErrorQueue.Single();
            Assert.Equal("Feil ved import av bygninger fra '" + Fil("feil.csv") + "' (Opprette innhold)", feil.ErrMsg);
            Assert.StartsWith("Feil i syntaks", feil.ExMsg);
            Assert.True(inMod.signal.InModStatus.IOError);
            // Building 9 survives, even though NullstillErstatt was asked for.
            Assert.Equal(9, inMod.bygninger.Single().bygningsnummer);

            // A file that is no archive file, imported as one
            while (inMod.signal.ErrorQueue.TryDequeue(out _)) { }
            Kjør(enImpSource.ByggFil, enFletting.NullstillErstatt, enDatabredde.Full, Fil("feil.csv"));
            // Reading the CSV as an archive fails with the same ErrMsg.
            Assert.Equal("Feil ved import av bygninger fra '" + Fil("feil.csv") + "' (Opprette innhold)", inMod.signal.ErrorQueue.Single().ErrMsg);
            Assert.Equal(9, inMod.bygninger.Single().bygningsnummer);
        }
    }
}
