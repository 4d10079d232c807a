/*
 * Runs each reference-link scenario on its own background thread, with or without the
 * road-information stub running as a child process, and reads the scenario's answer back through
 * the AppDomain data slot "svar". KjørMedTjeneste finds the service address in the test assembly's
 * config. It waits up to 30 s for the stub's port to accept connections, then runs the body with a
 * 120 s limit, rethrows what the body caught, and kills the stub at the end. Each body drives
 * WinForms objects and spins their message loop with Pump until its condition holds or 30 s pass.
 * Each body calls clsRefLink.Terminate and then stores its strings in "svar", which is
 * process-wide and cleared before each run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonUtils;
using Innemodul;
using Xunit;

namespace Stoybygg.Tests
{
    /// <summary>
    /// clsRefLink against the stand-in road-information service (stubs/RoadInfoStub, data in roads.txt),
    /// started on the address in the program's app.config (the test assembly's config).
    /// </summary>
    public class RefLinkTests
    {
        [Fact]
        public void RoadReferenceOnFacadePointGetsIdentAndTableIsTold()
        {
            // The body answers with the ids the table was told of, joined by commas, followed by
            // the facade point's kldIdent.
            string[] svar = KjørMedTjeneste(true, IdentTilFasadepunkt);
            // 41424 at 0.7 lies on EV6 S2 (0.4-1.0 of the link, metre 0-520): metre 260
            Assert.Equal(new[] { "4711", "EV6 S2 m260" }, svar);
        }

        [Fact]
        public void QueryRoadFilterKeepsBuildingsOnAskedSectionInAskedMunicipalities()
        {
            // Only buildings 1 and 7 lie on EV6 S2 and in the checked municipality 5001, so only
            // they should come back.
            string[] svar = KjørMedTjeneste(true, Vegfilter);
            // The first answer is a ", "-separated id list. Sorting it makes the check independent
            // of the order in which the query lists the buildings.
            Assert.Equal(new[] { "1", "7" }, svar[0].Split(new[] { ", " }, StringSplitOptions.None).OrderBy(s => s).ToArray());
        }

        [Fact]
        public void ServiceDownGivesErrorNotHang()
        {
            // No stub is started, so nothing listens on the configured address.
            string[] svar = KjørMedTjeneste(false, TjenestenNede);
            // "True" means the lookup task finished within its 30 s wait instead of hanging.
            Assert.Equal("True", svar[0]);
            // An empty dictionary is expected, and the error text is taken from the signal's error
            // queue.
            Assert.Equal("0", svar[1]);
            Assert.Contains("Fikk ikke svar fra veginformasjonstjenesten", svar[2]);
        }

        private static void IdentTilFasadepunkt()
        {
            // A directory unique to this run. It serves as the module's Kilderef path below and is
            // deleted at the end.
            string katalog = Path.Combine(Path.GetTempPath(), "reflink-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(katalog);
            // Saved settings and a task file argument let the module start without dialogs
            if (!File.Exists(Path.Combine(CU.GetUserDataPath(Application.ProductName), "settings.dat")))
            {
                // This runs only when no settings file exists yet: a default setup is flagged as
                // changed and then saved.
                Oppsett oppsett = new Oppsett();
                oppsett.OppsettEndret = true;
                oppsett.SaveSettings(new clsSignal());
            }
            // The module configuration takes an MDI parent, so a shown MDI container is created
            // for the module's forms.
            Form hoved = new Form { IsMdiContainer = true };
            hoved.Show();
            // The task file named here is never created inside the new directory.
            clsInMod inMod = new clsInMod(new typInModKonfigurasjon { mdiParent = hoved }, new[] { Path.Combine(katalog, "ingen-oppgave.xml") }, null, null);
            // Kilderef is pointed at the temp directory after the module is constructed.
            inMod.signal.InModKonfig.oppsett.paths["Kilderef"] = katalog;
            Konfigurasjon konfig = inMod.signal.InModKonfig.konfig;
            Kilde veg = konfig.FinnKilde("Veg");
            Bygning bygg = new Bygning(konfig, inMod.signal.InModKonfig.oppsett.bruker);
            bygg.bygningsnummer = 4711;
            // The facade point gets a random GUID as its id and belongs to the "Veg" source.
            Fasadepunkt fp = new Fasadepunkt(bygg, Guid.NewGuid().ToByteArray(), veg);
            bygg.fasadepunkt.Add(fp);
            inMod.bygninger.Add(bygg);

            // The building table starts the reference link (clsRefLink.Initiate)
            frmByggTabell tabell = inMod.GUI.InitByggTabell(inMod, konfig.situasjoner[0], veg);
            // The table's EndretRefLink delegate is wrapped, so the test records the list it
            // receives and still passes it to the table's own handler.
            long[] meldt = null;
            EndretRefLink_delegat tabellens = tabell.EndretRefLink;
            tabell.EndretRefLink = liste => { meldt = liste; tabellens(liste); };

            // The position is set before the reference. The wait below ends once the table has
            // been told of a change and the point has a non-empty kldIdent, or after 30 s.
            fp.sted.kldRefPos = 0.7;
            fp.sted.kldRef = "41424";
            // The forms were created on this thread, so work posted back to them runs only while
            // this loop calls DoEvents.
            Pump(() => meldt != null && !string.IsNullOrEmpty(fp.sted.kldIdent));
            clsRefLink.Terminate();
            hoved.Dispose();
            Directory.Delete(katalog, true);
            // When no list was reported, the first answer is "" rather than null, so the equality
            // check fails with a readable value.
            AppDomain.CurrentDomain.SetData("svar", new[] { meldt == null ? "" : string.Join(",", meldt), fp.sted.kldIdent });
        }

        private static void Vegfilter()
        {
            // A fresh SQLite file per run, deleted once the query has answered.
            string db = Path.Combine(Path.GetTempPath(), "reflink-" + Guid.NewGuid().ToString("N") + ".sqlite");
            clsSignal signal = new clsSignal();
            signal.InModKonfig.oppsett = new Oppsett();
            signal.InModKonfig.oppsett.dbinfo.connType = enDBConntype.SQLite;
            signal.InModKonfig.oppsett.dbinfo.filename = db;
            // The tables are created in the new database before the inserts below use them.
            clsDatabase.OpprettDBTabeller(signal, "", 1);
            // building, municipality, reference link, from, to: 1 and 7 lie on EV6 S2 in 5001; 2 on S1,
            // 3 on FV704, 5 on the S1 part of 41424, 6 by 60001 (EV6 S2, but in 5035), 4 is in 5035
            var bygg = new[] { "1,5001,'41424',0.5,0.9", "2,5001,'41423',0,0.999999", "3,5001,'52001',0,0.999999",
                "4,5035,'60001',0,0.999999", "5,5001,'41424',0,0.3", "6,5001,'60001',0,0.999999", "7,5001,'41510',0,0.999999" };
            Assert.True(clsDatabase.ConnectToDB(out clsDataIO dbconn, out _, signal, "", -1));
            foreach (string b in bygg)
            {
                string[] d = b.Split(',');
                // Building n gets summary row 100+n in situation 0 and per-source row 200+n for
                // source 0, carrying the link and its from/to positions. For example,
                // "1,5001,'41424',0.5,0.9" gives Bygning 1, Sammendrag 101 and SammendragK 201 on
                // '41424' from 0.5 to 0.9.
                Assert.True(dbconn.Execute("INSERT INTO Bygning (id, kommune) VALUES (" + d[0] + ", " + d[1] + ")"));
                Assert.True(dbconn.Execute("INSERT INTO Sammendrag (id, bygning, situasjon) VALUES (" + (100 + int.Parse(d[0])) + ", " + d[0] + ", 0)"));
                Assert.True(dbconn.Execute("INSERT INTO SammendragK (id, sammendrag, kilde, koblingsID, koblingsIDFrom, koblingsIDTo) VALUES ("
                    + (200 + int.Parse(d[0])) + ", " + (100 + int.Parse(d[0])) + ", 0, " + d[2] + ", " + d[3] + ", " + d[4] + ")"));
            }
            // The connection is closed before the query dialog works on the same file.
            dbconn.CloseConnection();
            // County 50 and the two municipality names are needed for the dialog's tree to hold
            // node "50" with child "5001", which is checked below.
            Bygning.fylkeliste.Add(new FylkeStruct(50, "Trøndelag"));
            Bygning.kommunenr2navn[5001] = "Trondheim";
            Bygning.kommunenr2navn[5035] = "Stjørdal";
            clsRefLink.Initiate(signal, null);

            frmSpørring dlg = new frmSpørring(signal);
            dlg.Show();
            // Felt reaches the dialog's private controls by reflection. Europe road 6, section 2
            // together with municipality 5001 is the EV6 S2 case the expected answer describes.
            Felt<CheckBox>(dlg, "chkAutoHits").Checked = false;
            Felt<CheckBox>(dlg, "chkEuropa").Checked = true;
            Felt<TextBox>(dlg, "txtVegnummer").Text = "6";
            Felt<TextBox>(dlg, "txtStrekning").Text = "2";
            Felt<TreeView>(dlg, "treeViewKommune").Nodes["50"].Nodes["5001"].Checked = true;
            Task<Tuple<string, enDatabredde, bool>> svar = dlg.GetData();
            // GetData's task only completes while the message loop is pumped.
            Pump(() => svar.IsCompleted);
            clsRefLink.Terminate();
            dlg.Close();
            File.Delete(db);
            // Item1 of the result is the building list the test compares.
            AppDomain.CurrentDomain.SetData("svar", new[] { svar.Result.Item1 });
        }

        private static void TjenestenNede()
        {
            clsSignal signal = new clsSignal();
            clsRefLink.Initiate(signal, null);
            // EV6S2 in municipality 5001 is asked for while nothing listens on the configured
            // address.
            Task<Dictionary<string, double[]>> svar = clsRefLink.Direct_GetRefLinks_At_IdentSection("EV6S2", new List<int> { 5001 });
            // The wait is bounded, so a hang shows up as "False" instead of blocking the thread.
            bool ferdig = svar.Wait(TimeSpan.FromSeconds(30));
            clsRefLink.Terminate();
            // Only the first queued error is read; the text is "" if the queue is empty.
            string feil = signal.ErrorQueue.TryDequeue(out typError e) ? e.ErrMsg : "";
            // The result count is read only when the task finished; otherwise that slot is "".
            AppDomain.CurrentDomain.SetData("svar", new[] { ferdig.ToString(), ferdig ? svar.Result.Count.ToString() : "", feil });
        }

        /// <summary>
        /// Runs the body with the stand-in service started as its own process, as the README
        /// starts it, on the address of the program's app.config (or with nothing listening there).
        /// A body stuck in a dialog fails the test instead of holding up the run.
        /// </summary>
        private static string[] KjørMedTjeneste(bool medTjeneste, Action kropp)
        {
            // The config file is read from the folder that holds the test assembly.
            string bin = Path.GetDirectoryName(typeof(RefLinkTests).Assembly.Location);
            Uri adresse = new Uri(Regex.Match(File.ReadAllText(Path.Combine(bin, "Stoybygg.Tests.dll.config")),
                @"http://127\.0\.0\.1:\d+/RoadInfoService").Value);
            Process tjeneste = null;
            if (medTjeneste)
            {
                // The stub runs under mono and is given the address as its only argument; its
                // standard output is redirected.
                tjeneste = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "RoadInfoStub.exe") + "\" " + adresse)
                    { UseShellExecute = false, RedirectStandardOutput = true });
                // The port is polled every 100 ms for up to 30 s. If it never answers, the body
                // still runs and fails on its own.
                Stopwatch klokke = Stopwatch.StartNew();
                while (klokke.Elapsed.TotalSeconds < 30 && !Svarer(adresse)) Thread.Sleep(100);
            }
            // The slot is cleared so that a body which fails before storing its answer leaves
            // null, not the previous test's answer.
            AppDomain.CurrentDomain.SetData("svar", null);
            Exception feil = null;
            // A background thread does not keep the process alive if the body stays stuck. Its
            // exception is kept and thrown again on the test thread.
            Thread tråd = new Thread(() => { try { kropp(); } catch (Exception e) { feil = e; } }) { IsBackground = true };
            try
            {
                tråd.Start();
                // A body stuck for 120 s, for example in a modal dialog, fails here instead of
                // blocking the run.
                Assert.True(tråd.Join(TimeSpan.FromSeconds(120)), "no answer within 120 s");
                if (feil != null) throw feil;
                return (string[])AppDomain.CurrentDomain.GetData("svar");
            }
            finally
            {
                // The stub is killed and awaited only if it is still running, whatever the outcome
                // of the body.
                if (tjeneste != null && !tjeneste.HasExited) { tjeneste.Kill(); tjeneste.WaitForExit(); }
            }
        }

        private static bool Svarer(Uri adresse)
        {
            // A successful TCP connect means the stub is listening; the client is disposed at
            // once.
            try { using (new TcpClient(adresse.Host, adresse.Port)) return true; }
            catch (SocketException) { return false; }
        }

        private static void Pump(Func<bool> ferdig)
        {
            Stopwatch klokke = Stopwatch.StartNew();
            // The loop steps every 20 ms up to 30 s and returns silently on timeout, leaving the
            // verdict to the caller's assertions.
            while (!ferdig() && klokke.Elapsed.TotalSeconds < 30)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static T Felt<T>(object o, string navn)
        {
            // This looks up a non-public instance field by name. An unknown name gives a null
            // FieldInfo and a NullReferenceException, and T must match the field's type.
            return (T)o.GetType().GetField(navn, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }
    }
}
