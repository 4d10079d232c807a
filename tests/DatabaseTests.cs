/*
 * Drives clsDatabase and clsInMod the way the main window's Database menu does, against SQLite
 * files in a temp folder that belongs to one test instance. Buildings are made in memory by Lag
 * and stored through Lagre, then fetched, imported, merged or queried. The tests then check
 * memory, the error queue, and row counts read back over a separate clsDataIO connection. Kjør
 * takes the IO slot, starts an OnDbIO job and polls until the worker frees the slot, so assertions
 * run only after the job has ended. Svar answers modal dialogs through Application.Idle handlers,
 * and a test asserting that svar is empty proves that every expected dialog appeared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonUtils;
using Innemodul;
using Xunit;

namespace Stoybygg.Tests
{
    /// <summary>
    /// The Database menu's jobs on an SQLite file, through clsDatabase as the main window calls
    /// it: TestConnectToDB for "Velg database..." and the recent list, OnDbIO for the rest.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own clsInMod and its
        /// memory, IO slot and signal state are not shared with other tests.
        /// </summary>
        private readonly clsInMod inMod = new clsInMod();
        /// <summary>
        /// The GUID keeps the folder unique to the instance; the constructor creates it and Dispose
        /// deletes it with everything in it.
        /// </summary>
        private readonly string mappe = Path.Combine(Path.GetTempPath(), "dbtest_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Jobs write their error queue, status flags and stop signal here, and the assertions read
        /// them back.
        /// </summary>
        private clsSignal Sig { get { return inMod.signal; } }

        public DatabaseTests() { Directory.CreateDirectory(mappe); }
        public void Dispose()
        {
            // Detaches every Idle handler still listed, meaning its dialog never showed, so it
            // cannot fire during a later test. ToArray takes a snapshot because a running handler
            // removes itself from svar.
            foreach (EventHandler h in svar.ToArray()) Application.Idle -= h;
            // A failed delete, for example of a file still held open, is ignored so that it cannot
            // fail the test.
            try { Directory.Delete(mappe, true); } catch { }
        }

        #region helpers
        /// <summary>As a menu item: take the IO slot, start the job, wait until the worker frees the slot.</summary>
        private void Kjør(enDbIO mode, string filter, enDatabredde bredde, enFletting fletting, int doForce = -1, bool avbryt = false)
        {
            // The job expects the slot to be held already; if something else held it, the test
            // stops here.
            Assert.True(inMod.GetIOLock("test", "DatabaseTests"));
            // "Avbryt" in the menu turns a held slot into Abort (toolCancelImport_Click)
            if (avbryt) lock (clsInMod.SignalLock) Sig.StoppIO.stoppSignal = enuStoppSignal.Abort;
            inMod.Database.OnDbIO(mode, filter, bredde, fletting, doForce, true, "", "", false, false);
            // Polls at most 600 × 50 ms, that is 30 s, and leaves the loop as soon as the worker
            // frees the slot.
            for (int i = 0; i < 600 && inMod.CheckIOLock(); i++) Thread.Sleep(50);
            // Checked again after the loop so that a timeout fails here rather than in later
            // assertions.
            Assert.False(inMod.CheckIOLock(), "IO-jobben ble ikke ferdig");
        }

        private string Feil()
        {
            // Puts each queued error on its own line, as the message of a failing assert, so the
            // failure shows what the job reported.
            return string.Join("\n", Sig.ErrorQueue.Select(e => e.ErrMsg + ": " + e.ExMsg));
        }

        /// <summary>The recent-database list's connect (MenuRecentDatabase_Click).</summary>
        private string Koble(string navn)
        {
            // With a file name, TestConnectToDB connects without opening the connect dialog.
            string fil = Path.Combine(mappe, navn);
            Assert.True(clsDatabase.TestConnectToDB(Sig, fil), Feil());
            return fil;
        }

        /// <summary>
        /// Idle handlers still waiting for their dialog; each one removes itself once it has acted.
        /// </summary>
        private readonly List<EventHandler> svar = new List<EventHandler>();

        /// <summary>
        /// Answers the next open dialog of type T that hvem picks, once a modal loop is idle, as a
        /// user would (Mono's Application.Idle fires on whichever thread shows the dialog).
        /// </summary>
        private void Svar<T>(Func<T, bool> hvem, Action<T> gjør) where T : Form
        {
            // Declared before it is assigned so that the lambda can unsubscribe itself by
            // reference.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // If no matching form is open yet, the handler stays subscribed and looks again on
                // the next idle.
                T frm = Application.OpenForms.OfType<T>().FirstOrDefault(hvem);
                if (frm == null) return;
                // Unsubscribed before gjør runs, because gjør may close the dialog and pump
                // messages; this way the dialog is answered only once.
                Application.Idle -= idle;
                // Locked because Idle may fire on the thread that shows the dialog, not the test
                // thread.
                lock (svar) svar.Remove(idle);
                gjør(frm);
            };
            // Listed before subscribing, so Dispose can detach the handler even if it never fires.
            svar.Add(idle);
            Application.Idle += idle;
        }

        /// <summary>
        /// Counts rows over its own connection, independent of clsDatabase's connection; the query
        /// must name its count column N. The connection is closed even if the read throws.
        /// </summary>
        private int Tell(string fil, string sql)
        {
            clsDataIO db = new clsDataIO();
            Assert.True(db.ConnectionToDB(fil, "SQLITE", 0, out bool _));
            try { return Convert.ToInt32(db.GetDataTable(sql)[0]["N"]); }
            finally { db.CloseConnection(); }
        }

        /// <summary>
        /// Builds the smallest full building: one bruksenhet with one room "Stue" holding a room
        /// situation for situasjoner[0], one facade point for kilder[1] and one tiltak for
        /// situasjoner[1]. Each child gets a fresh GUID, so repeated calls never share ids.
        /// </summary>
        private Bygning Lag(long nr, string adresse, string kommentar = "")
        {
            Konfigurasjon k = Sig.InModKonfig.konfig;
            Bygning b = new Bygning(k, Sig.InModKonfig.oppsett.bruker);
            b.bygningsnummer = nr;
            b.adresse = adresse;
            b.kommentarer = kommentar;
            Bruksenhet be = new Bruksenhet(b, Guid.NewGuid().ToByteArray());
            b.bruksenheter.Add(be);
            Rom r = new Rom(be, Guid.NewGuid().ToByteArray(), "Stue");
            be.rom.Add(r);
            r.romsituasjoner.Add(new Romsituasjon(r, Guid.NewGuid().ToByteArray(), k.situasjoner[0]));
            b.fasadepunkt.Add(new Fasadepunkt(b, Guid.NewGuid().ToByteArray(), k.kilder[1]));
            b.tiltak.Add(new Tiltak(b, Guid.NewGuid().ToByteArray(), k.situasjoner[1]));
            return b;
        }

        /// <summary>Stores the buildings through "Lagre" and leaves memory empty.</summary>
        private void Lagre(params Bygning[] bygg)
        {
            // Stores at the configured width with doForce 0, as the menu does, fails on any queued
            // error, then empties memory so that later fetches start from nothing.
            foreach (Bygning b in bygg) inMod.bygninger.Add(b);
            Kjør(enDbIO.StoreDB, null, Sig.InModKonfig.konfig.databredde, enFletting.Ingen, 0);
            Assert.True(Sig.ErrorQueue.IsEmpty, Feil());
            inMod.bygninger.Clear();
        }

        /// <summary>The database choice the next start reads from settings.dat.</summary>
        private DBInf Lagret()
        {
            // settings.dat must exist in the user data folder; the saved settings are then
            // reloaded and their database choice is returned, as the next start would see it.
            Assert.True(File.Exists(Path.Combine(CU.GetUserDataPath(Application.ProductName), "settings.dat")), "oppsettet ble ikke lagret");
            return Oppsett.LoadSettings(Sig).dbinfo;
        }

        /// <summary>
        /// Keeps memory order, so a comparison without OrderBy also checks the order.
        /// </summary>
        private long[] Numre() { return inMod.bygninger.Select(b => b.bygningsnummer).ToArray(); }
        #endregion

        [Fact]
        public void ConnectDialogToNewFileCreatesTablesAndKeepsChoiceForNextStart()
        {
            string fil = Path.Combine(mappe, "ny.sqlite");
            // Removing settings.dat first makes Lagret's existence check show that this connect
            // wrote it.
            File.Delete(Path.Combine(CU.GetUserDataPath(Application.ProductName), "settings.dat"));
            Svar<frmDBconnect>(frm => true, frm =>
            {
                DBInf valg = new DBInf { connType = enDBConntype.SQLite, filename = fil };
                frm.SetData(valg, "", 0);
                ((IButtonControl)frm.AcceptButton).PerformClick();
            });

            // Without a file name, TestConnectToDB opens frmDBconnect, which the handler above
            // answers.
            Assert.True(clsDatabase.TestConnectToDB(Sig), Feil());

            // A new file gets 37 tables and two Metadata rows on connect.
            Assert.Equal(37, Tell(fil, "SELECT count(*) AS N FROM sqlite_master WHERE type = 'table'"));
            Assert.Equal(2, Tell(fil, "SELECT count(*) AS N FROM Metadata"));
            DBInf lest = Lagret();
            Assert.Equal(enDBConntype.SQLite, lest.connType);
            Assert.Equal(fil, lest.filename);
        }

        [Fact]
        public void CreateTablesReplacesWhatTheFileHeld()
        {
            string fil = Path.Combine(mappe, "gammel.sqlite");
            clsDataIO db = new clsDataIO();
            // A table foreign to the schema, which ByggDB_CREATE must drop.
            Assert.True(db.ConnectionToDB(fil, "SQLITE", 0, out bool _) && db.Execute("CREATE TABLE Gammel (id integer)"));
            db.CloseConnection();
            Koble("gammel.sqlite");   // an existing file: connecting creates no tables
            Assert.Equal(0, Tell(fil, "SELECT count(*) AS N FROM sqlite_master WHERE name = 'Bygning'"));

            // ByggDB_CREATE replaces the file's tables with the full set: 37 tables, and Gammel is
            // gone.
            Kjør(enDbIO.ByggDB_CREATE, "", enDatabredde.Irrelevant, enFletting.Irrelevant, 0);

            Assert.True(Sig.ErrorQueue.IsEmpty, Feil());
            Assert.Equal(37, Tell(fil, "SELECT count(*) AS N FROM sqlite_master WHERE type = 'table'"));
            Assert.Equal(0, Tell(fil, "SELECT count(*) AS N FROM sqlite_master WHERE name = 'Gammel'"));
        }

        [Fact]
        public void StoreThenGetReturnsTheSameBuildingsWithTheirChildren()
        {
            Koble("lagre.sqlite");
            Bygning a = Lag(101, "Storgata 1"), b = Lag(102, "Bakken 2");
            Lagre(a, b);

            // The filter is a comma-separated list of building numbers; doForce is left at −1.
            Kjør(enDbIO.GetDB, "101, 102", enDatabredde.Full, enFletting.Ingen);

            Assert.True(Sig.ErrorQueue.IsEmpty, Feil());
            Assert.Equal(new long[] { 101, 102 }, Numre().OrderBy(n => n));
            Bygning h = inMod.bygninger.Single(x => x.bygningsnummer == 101);
            Assert.Equal("Storgata 1", h.adresse);
            Rom r = h.bruksenheter.Single().rom.Single();
            // The GUIDs of the children come back unchanged, so children are stored under their
            // own ids.
            Assert.Equal(a.bruksenheter[0].guid, h.bruksenheter[0].guid);
            Assert.Equal("Stue", r.navn);
            Assert.Equal(a.bruksenheter[0].rom[0].romsituasjoner[0].guid, r.romsituasjoner.Single().guid);
            Assert.Equal("Basis", r.romsituasjoner[0].situasjon.navn);
            Assert.Equal(a.fasadepunkt[0].guid, h.fasadepunkt.Single().guid);
            Assert.Equal("Jernbane", h.fasadepunkt[0].kilde.navn);
            Assert.Equal("Tiltak 1", h.tiltak.Single().situasjon.navn);
            Assert.False(Sig.InModStatus.IOError);
        }

        [Fact]
        public void StoringAgainWritesChangesAndDeletesWhatWasRemoved()
        {
            Koble("endre.sqlite");
            Lagre(Lag(101, "Storgata 1"), Lag(102, "Bakken 2"));
            Kjør(enDbIO.GetDB, "101, 102", enDatabredde.Full, enFletting.Ingen);
            Bygning a = inMod.bygninger.Single(b => b.bygningsnummer == 101);
            a.adresse = "Storgata 1B";
            a.tiltak.RemoveAt(0);
            a.bruksenheter[0].rom.Add(new Rom(a.bruksenheter[0], Guid.NewGuid().ToByteArray(), "Kjøkken"));
            // toBeDeleted marks 102 for removal from the database; after the store it is also gone
            // from memory.
            inMod.bygninger.Single(b => b.bygningsnummer == 102).toBeDeleted = true;

            // doForce 1 as the batch job: within 15 s of the fetch the menu's 0 sees no change and asks
            Kjør(enDbIO.StoreDB, null, enDatabredde.Full, enFletting.Ingen, 1);

            Assert.True(Sig.ErrorQueue.IsEmpty, Feil());
            Assert.Equal(new long[] { 101 }, Numre());
            inMod.bygninger.Clear();
            Kjør(enDbIO.GetDB, "101, 102", enDatabredde.Full, enFletting.Ingen);
            Bygning h = inMod.bygninger.Single();
            Assert.Equal("Storgata 1B", h.adresse);
            Assert.Empty(h.tiltak);
            // Ordinal ordering makes the comparison independent of culture.
            Assert.Equal(new[] { "Kjøkken", "Stue" }, h.bruksenheter.Single().rom.Select(r => r.navn).OrderBy(n => n, StringComparer.Ordinal));
        }

        /// <summary>A new building whose number the database holds: the store asks, and by default keeps the database's.</summary>
        [Fact]
        public void StoringANumberTheDatabaseHoldsAsksAndKeepsItsVersionByDefault()
        {
            Koble("konflikt.sqlite");
            Lagre(Lag(101, "Storgata 1", "db"));
            // First dialog: the number conflict, answered with its OK button, which keeps the
            // database version.
            Svar<frmDBmodBygg>(f => true, f => f.Controls.OfType<Button>().Single(k => k.DialogResult == DialogResult.OK).PerformClick());
            Svar<Form>(f => f.Text == "Lagre bygninger", f => f.Close());   // warning: memory and database now differ

            // 101 carries the comment "minne" in memory against "db" in the file, and 102 is new.
            Lagre(Lag(101, "Storgata 1", "minne"), Lag(102, "Bakken 2"));

            // Empty only if both dialogs were shown and answered.
            Assert.Empty(svar);
            Kjør(enDbIO.GetDB, "101, 102", enDatabredde.Full, enFletting.Ingen);
            Assert.Equal(new long[] { 101, 102 }, Numre().OrderBy(n => n));
            // The comment "db" shows that the database's 101 was kept.
            Assert.Equal("db", inMod.bygninger.Single(b => b.bygningsnummer == 101).kommentarer);
        }

        /// <summary>
        /// A CADNA text import (Basis, road) through the import worker, as ImportTests runs it: the
        /// standard construction library, the menu's dialogs answered, the worker awaited.
        /// </summary>
        private void ImporterCadna(enImpSource kilde, string tekst)
        {
            string cadna = Path.Combine(mappe, Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(cadna, tekst);
            // Fills the construction library through the private LagKonstruksjoner method before
            // the import runs.
            typeof(clsInMod).GetMethod("LagKonstruksjoner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(inMod, new object[] { inMod.konstruksjoner, false });
            Svar<frmVelgSitKld>(f => f.Text == "Velg situasjoner", f =>
            {
                // Checks Basis in the situation dialog, then accepts it.
                f.Controls.OfType<CheckBox>().First(c => c.Text == "Basis").Checked = true;
                ((IButtonControl)f.AcceptButton).PerformClick();
            });
            // Picks the first visible source whose label starts with "Veg".
            Svar<frmVelgSitKld>(f => f.Text == "Velg kilde", f => f.Controls.OfType<RadioButton>().First(r => r.Visible && r.Text.StartsWith("Veg")).Checked = true);
            // Takes the IO slot as the menu would; the import worker frees it when it is done.
            Assert.True(inMod.GetIOLock("test", "DatabaseTests"));
            SynchronizationContext sc = SynchronizationContext.Current;
            // OnImport runs under a plain SynchronizationContext; the caller's context is restored
            // in finally even if OnImport throws.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try { new clsImport(Sig, inMod.bygninger, inMod.konstruksjoner).OnImport(kilde, enFletting.NullstillErstatt, enDatabredde.Hybrid, cadna, "__SKIP__", -1, -1, true); }
            finally { SynchronizationContext.SetSynchronizationContext(sc); }
            // Waits for the worker, as Kjør does, for up to 30 s.
            for (int i = 0; i < 600 && inMod.CheckIOLock(); i++) Thread.Sleep(50);
            Assert.Empty(svar);
        }

        /// <summary>
        /// Oppdater from the database (Basis replaces Basis) on buildings from a CADNA import: 102 in
        /// memory takes the database's room situation in place of its own, 105 keeps its own.
        /// </summary>
        [Fact]
        public void OppdaterGivesTheUpdatedBuildingTheDatabasesRoomSituation()
        {
            Koble("oppdater.sqlite");
            // One identical CADNA row for each number, with only the ID changed.
            string Cadna(params int[] nr) => "ID;Adresse;Kommune;Gnr;Bnr;Type;Beskr;Beskr2;X;No;Floor;Lden;Leq;Lnight;Z_UK;X;Y;Z;Buk;Richtung\n" +
                string.Join("", nr.Select(n => n + ";Storgata 1;5001;207;45;111;Storgata;1;0;1;2;61.0;62.5;52.0;10.0;597010.5;6643020.5;13.6;0;O\n"));
            ImporterCadna(enImpSource.CadnaText_2, Cadna(101, 102, 104));
            // The first import (101, 102, 104) goes to the file, and memory is cleared.
            Kjør(enDbIO.StoreDB, null, Sig.InModKonfig.konfig.databredde, enFletting.Ingen, 0);
            inMod.bygninger.Clear();
            ImporterCadna(enImpSource.CadnaText_2, Cadna(102, 105));

            // An empty filter imports every building in the file, merged by Oppdater.
            Kjør(enDbIO.ImportDB, "", enDatabredde.Full, enFletting.Oppdater);

            Assert.True(Sig.ErrorQueue.IsEmpty, Feil());
            // Memory's 102 and 105 stay first and the database-only 101 and 104 are appended. Each
            // holds one facade point and one room situation, so 102's situation was replaced, not
            // doubled.
            Assert.Equal(new[] { "102 1 1", "105 1 1", "101 1 1", "104 1 1" }, inMod.bygninger.Select(b => b.bygningsnummer + " " + b.fasadepunkt.Count + " " +
                b.bruksenheter.SelectMany(e => e.rom).SelectMany(r => r.romsituasjoner).Count()));
        }

        /// <summary>"Lagre" right after a CADNA import, at the width the import leaves (Støy: no picture or place tables).</summary>
        [Fact]
        public void StoreRightAfterACadnaImportWritesTheBuildings()
        {
            string fil = Koble("cadna.sqlite");
            ImporterCadna(enImpSource.Cadna, "ID;Type;Adr;Nr;Bruk;No;Floor;Lden;Leq;Lnight;Z_UK;X;Y;Z;Buk;Richtung;Vol;Areal\n" +
                "7001;111;Storgata;1;B;1;1;58.5;60.1;50.2;10.0;597010.5;6643020.5;14.5;0;S;30;12\n" +
                "7002;111;Storgata;3;B;1;1;55.0;56.0;47.0;10.0;597030.5;6643020.5;14.5;0;S;30;12\n" +
                "7003;121;Lia;2;B;1;1;-INF;48.0;40.0;8.0;597100.0;6643100.0;9.5;0;NO;30;12\n");
            // The three rows include one whose Lden is -INF.
            Assert.Equal(3, inMod.bygninger.Count);
            Assert.Equal(enDatabredde.Støy, Sig.InModKonfig.konfig.databredde);

            Kjør(enDbIO.StoreDB, null, Sig.InModKonfig.konfig.databredde, enFletting.Ingen, 0);

            Assert.True(Sig.ErrorQueue.IsEmpty, Feil());
            // One Bygning row and one Fasadepunkt row for each of the three imported buildings.
            Assert.Equal(3, Tell(fil, "SELECT count(*) AS N FROM Bygning"));
            Assert.Equal(3, Tell(fil, "SELECT count(*) AS N FROM Fasadepunkt"));

            // A second Lagre of the same buildings ("Lagre likevel?" Ja): no path is inserted twice,
            // and none points at an element the file lacks.
            Svar<Form>(f => f.Text == "Ingen bygninger er endret. Lagre likevel?", f => f.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "Yes").PerformClick());
            Kjør(enDbIO.StoreDB, null, Sig.InModKonfig.konfig.databredde, enFletting.Ingen, 0);
            Assert.Empty(svar);
            Assert.True(Sig.ErrorQueue.IsEmpty, Feil());
            // Counts Lydveg rows whose bygningselement is missing from Bygningselement; there must
            // be none.
            Assert.Equal(0, Tell(fil, "SELECT count(*) AS N FROM Lydveg WHERE NOT EXISTS (SELECT NULL FROM Bygningselement WHERE Bygningselement.id = Lydveg.bygningselement)"));
        }

        /// <summary>
        /// Memory holds 101 (changed) and 103; the database holds 101 and 102. Each merge rule
        /// keeps a different set, and takes 101 from a different side. The facade points of memory
        /// (with a level in Basis, as from a CADNA import) stay where no database building replaces them.
        /// </summary>
        [Theory]
        [InlineData(enFletting.NullstillErstatt, new long[] { 101, 102 }, "db")]
        [InlineData(enFletting.Erstatt, new long[] { 101, 103, 102 }, "db")]
        [InlineData(enFletting.Tilføy, new long[] { 101, 103, 102 }, "minne")]
        [InlineData(enFletting.Oppdater, new long[] { 101, 103, 102 }, "minne\r\ndb")]
        [InlineData(enFletting.Vask, new long[] { 101, 103 }, "minne\r\ndb")]
        public void ImportMergesIntoMemoryByTheChosenRule(enFletting fletting, long[] numre, string kommentar101)
        {
            Koble("import.sqlite");
            // The database gets 101 with the comment "db", plus 102.
            Lagre(Lag(101, "Storgata 1", "db"), Lag(102, "Bakken 2"));
            foreach (Bygning b in new[] { Lag(101, "Storgata 1", "minne"), Lag(103, "Lia 3") })
            {
                // Gives memory's facade points a Basis level, as a CADNA import would.
                b.fasadepunkt[0].utesituasjoner.Add(new Utesituasjon(b.fasadepunkt[0], Guid.NewGuid().ToByteArray(), Sig.InModKonfig.konfig.situasjoner[0]));
                inMod.bygninger.Add(b);
            }

            Svar<frmVelgFlettingForm>(f => true, f =>
            {
                // Each radio button carries its merge rule in Tag; the one for this case is
                // checked.
                f.Controls.OfType<RadioButton>().Single(r => (enFletting)r.Tag == fletting).Checked = true;
                ((IButtonControl)f.AcceptButton).PerformClick();
            });

            // Only 101 and 102 are asked for, so 103 can come only from memory.
            Kjør(enDbIO.ImportDB, "101, 102", enDatabredde.Full, enFletting.Pre);   // Pre: the menu asks for the rule

            Assert.Empty(svar);
            Assert.True(Sig.ErrorQueue.IsEmpty, Feil());
            // The order is checked too: for Erstatt, memory's 101 and 103 come first and the
            // database's 102 is appended; for Vask, 102 is left out.
            Assert.Equal(numre, Numre());
            // 101 is first under every rule, so its comment shows which side won or whether both
            // were joined.
            Assert.Equal(kommentar101, inMod.bygninger[0].kommentarer);
            // No facade point is doubled where both sides held 101.
            Assert.All(inMod.bygninger, b => Assert.Single(b.fasadepunkt));
        }

        [Fact]
        public void QueryDialogFilterAndWidthSelectTheBuildingsToGet()
        {
            Koble("spørring.sqlite");
            Lagre(Lag(101, "Storgata 1"), Lag(102, "Bakken 2"), Lag(103, "Lille Storgata 3"));

            Tuple<string, enDatabredde, bool> valg;
            using (frmSpørring frm = new frmSpørring(Sig))
            {
                frm.SetData(enDatabredde.Full);
                ((ComboBox)frm.Controls.Find("cmbSeekCategory", true)[0]).SelectedIndex = 0;   // Adresse
                ((ComboBox)frm.Controls.Find("cmbSeekMethod", true)[0]).SelectedIndex = 1;     // Begynner med
                // "STORG" with "Begynner med" matches "Storgata 1" and not "Lille Storgata 3", so
                // only 101 is returned.
                frm.Controls.Find("txtSeekText", true)[0].Text = "STORG";
                ((RadioButton)frm.Controls.Find("radRapport", true)[0]).Checked = true;
                // GetData gives the filter, the width and a flag.
                valg = frm.GetData().Result;
            }
            Assert.Equal("101", valg.Item1);
            // The report choice turns into the Liste width.
            Assert.Equal(enDatabredde.Liste, valg.Item2);
            Assert.False(valg.Item3);

            Kjør(enDbIO.GetDB, valg.Item1, valg.Item2, enFletting.Ingen);

            Assert.True(Sig.ErrorQueue.IsEmpty, Feil());
            Assert.Equal(new long[] { 101 }, Numre());
            // The fetch leaves the configuration at the width it fetched.
            Assert.Equal(enDatabredde.Liste, Sig.InModKonfig.konfig.databredde);

            // Each summary attribute the advanced filter offers is a column of its table
            using (frmSpørring frm = new frmSpørring(Sig))
            {
                var datatype = (ComboBox)frm.Controls.Find("cmbDatatype", true)[0];
                var attributt = (ComboBox)frm.Controls.Find("cmbAttributt", true)[0];
                // Casting the first method group gives the tuple array its delegate type.
                foreach (var (tabell, felter) in new[] { ("Sammendrag", (dlgGetDBFields)Sammendrag.GetFields), ("SammendragK", SammendragK.GetFields) })
                {
                    // Choosing a table fills cmbAttributt with that table's attributes.
                    datatype.SelectedItem = tabell;
                    felter(enDatabredde.Full, out List<string> felt, out _, out _);
                    Assert.NotEmpty(attributt.Items);
                    // Every attribute offered must be among the Full-width fields, compared
                    // without case.
                    Assert.All(attributt.Items.Cast<string>(), a => Assert.Contains(a, felt, StringComparer.OrdinalIgnoreCase));
                }
            }
        }

        /// <summary>
        /// After "Hent fra database" (which replaces the configuration) the table, opened again as
        /// the main window's timer does, and its "Bygning..." window show the situation chosen before.
        /// </summary>
        [Fact]
        public void FetchedBuildingShowsItsSummaryForTheTablesSituation()
        {
            Koble("tabell.sqlite");
            Lagre(Lag(101, "Storgata 1"));
            // Basis and kilder[1] as current, before the fetch replaces the configuration.
            inMod.CurrSit = Sig.InModKonfig.konfig.situasjoner[0];   // Basis, as at the program's start
            inMod.CurrKld = Sig.InModKonfig.konfig.kilder[1];

            Kjør(enDbIO.GetDB, "101", enDatabredde.BredTabell, enFletting.Ingen);

            inMod.GUI = new clsGUI(Sig, inMod.bygninger, inMod.konstruksjoner);
            // Built as the main window's timer does, with the current situation and source.
            frmByggTabell tab = inMod.ByggTabell = inMod.GUI.InitByggTabell(inMod, inMod.CurrSit, inMod.CurrKld);
            try
            {
                // Pending messages are processed so the table fills its rows.
                Application.DoEvents();
                // Same object, not just the same name: the combo points into the reloaded
                // configuration.
                Assert.Same(Sig.InModKonfig.konfig.situasjoner[0], tab.toolStrip_situasjonComboBox.SelectedItem);
                Assert.Equal("1", Convert.ToString(tab.dataGridView.Rows[0].Cells["antallBruksenheter"].FormattedValue));
                // The private "Bygning..." click handler is invoked directly with a null sender.
                tab.GetType().GetMethod("bygningsdetaljer_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(tab, new object[] { null, EventArgs.Empty });
                Assert.Equal("Sammendrag for situasjon: Basis", inMod.ByggDetaljer.Controls.Find("gbxSammendrag", true)[0].Text);
                Assert.Equal("1", inMod.ByggDetaljer.Controls.Find("bygdata_antallBruksenheter", true)[0].Text);
            }
            finally { tab.Close(); }
        }

        /// <summary>An Access file or an Oracle server (no driver here), or a file in a missing folder: reported, nothing stored.</summary>
        [Fact]
        public void UnavailableProviderOrMissingFileIsReportedAndChangesNothing()
        {
            string fil = Koble("god.sqlite");
            // An Access file, and a SQLite file in a folder that does not exist.
            foreach (string navn in new[] { "gammel.mdb", Path.Combine("mangler", "ny.sqlite") })
            {
                string ny = Path.Combine(mappe, navn);

                Assert.False(clsDatabase.TestConnectToDB(Sig, ny));

                // The error message names the path that failed.
                Assert.Contains(Sig.ErrorQueue, e => e.ErrMsg.Contains(ny));
                Assert.False(File.Exists(ny));
                // Neither the current choice nor the saved settings move off the working file.
                Assert.Equal(fil, Sig.InModKonfig.oppsett.dbinfo.filename);
                Assert.Equal(enDBConntype.SQLite, Sig.InModKonfig.oppsett.dbinfo.connType);
                Assert.Equal(fil, Lagret().filename);
            }

            Svar<frmDBconnect>(f => true, f =>
            {
                // An Oracle server given by host and port; connecting fails and the error names
                // Oracle.
                f.SetData(new DBInf { connType = enDBConntype.OracleDB, IPAdresse = "db.example", portNo = 1521 }, "", 0);
                ((IButtonControl)f.AcceptButton).PerformClick();
            });
            Assert.False(clsDatabase.TestConnectToDB(Sig));
            Assert.Contains(Sig.ErrorQueue, e => e.ErrMsg.Contains("Oracle"));
            Assert.Equal(fil, Sig.InModKonfig.oppsett.dbinfo.filename);
            // Avslutt: the windows note their place (AddSetting), then the settings are saved
            Sig.InModKonfig.oppsett.AddSetting("main", "state", 1);
            Sig.InModKonfig.oppsett.SaveSettings(Sig);
            Assert.Equal(fil, Lagret().filename);
        }

        [Fact]
        public void CancelledGetLeavesMemoryAndFreesTheIOSlot()
        {
            Koble("avbryt.sqlite");
            Lagre(Lag(101, "Storgata 1"));
            // 555 is only in memory; the fetch must not touch it.
            inMod.bygninger.Add(Lag(555, "Minneveien 5"));

            // Abort is already set when the job starts.
            Kjør(enDbIO.GetDB, "101", enDatabredde.Full, enFletting.Ingen, avbryt: true);

            Assert.Equal(new long[] { 555 }, Numre());
            Assert.True(Sig.InModStatus.IOError);
            // The stop signal is reset to Ingen once the job ends.
            Assert.Equal(enuStoppSignal.Ingen, Sig.StoppIO.stoppSignal);
        }
    }
}
