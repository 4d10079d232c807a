using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonUtils;
using Innemodul;
using Xunit;
using S = Innemodul.enuStoppSignal;
using Timer = System.Windows.Forms.Timer;

namespace Stoybygg.Tests
{
    /// <summary>
    /// Innemodul core: settings kept from one start to the next, and the stop signal as
    /// the I/O slot and the workers read it.
    /// </summary>
    public class CoreTests
    {
        [Fact]
        public void SettingsSavedByOneStartAreLoadedByTheNext()
        {
            string fil = Path.Combine(CU.GetUserDataPath(Application.ProductName), "settings.dat");
            File.Delete(fil);                                    // nothing left from an earlier save
            // The program's own set-up without windows: built-in configuration, default settings.
            clsInMod inMod = new clsInMod();
            Oppsett oppsett = inMod.signal.InModKonfig.oppsett;
            Konfigurasjon konfig = inMod.signal.InModKonfig.konfig;
            oppsett.bruker.navn = "Kari Nordmann";              // as frmUserInfo.GetData
            oppsett.bruker.userId = "kno";
            oppsett.dbinfo.filename = "/data/bygg.db3";
            oppsett.paths["Matrikkel"] = "/data/matrikkel";    // as frmOppsett.GetData
            inMod.CurrSit = konfig.situasjoner[1];               // AddSetting("main", "sitnavn")
            inMod.CurrKld = konfig.kilder[2];
            inMod.CurrKld = null;                                // ClearSetting("main", "kldnavn")
            oppsett.AddSetting("grafikk", "zoom", 3);
            oppsett.AddSetting("grafikk", "visKart", true);
            Assert.True(oppsett.OppsettEndret);

            Assert.True(oppsett.SaveSettings(inMod.signal));     // as the main window on closing
            Assert.False(oppsett.OppsettEndret);
            Assert.True(File.Exists(fil));                      // else LoadSettings would stop at its warning

            Oppsett neste = Oppsett.LoadSettings(new clsSignal());   // as the next start
            Assert.Equal("Kari Nordmann", neste.bruker.navn);
            Assert.Equal("kno", neste.bruker.userId);
            Assert.Equal("/data/bygg.db3", neste.dbinfo.filename);
            Assert.Equal("/data/matrikkel", neste.GetPath("Matrikkel"));
            Assert.Equal(oppsett.GetPath("Konstruk"), neste.GetPath("Konstruk"));
            Assert.Equal("Tiltak 1", neste.GetSettingS("main", "sitnavn", ""));
            Assert.Equal("ingen", neste.GetSettingS("main", "kldnavn", "ingen"));
            Assert.Equal(3, neste.GetSettingI("grafikk", "zoom", 1));
            Assert.True(neste.GetSettingB("grafikk", "visKart", false));
            Assert.False(neste.OppsettEndret);
        }

        /// <summary>
        /// The first start (no settings.dat) asks for the user in frmUserInfo and saves it on OK,
        /// so the next start knows the user. A timer answers the warning and the dialog.
        /// </summary>
        [Fact]
        public void UserGivenAtFirstStartIsSavedForTheNext()
        {
            string fil = Path.Combine(CU.GetUserDataPath(Application.ProductName), "settings.dat");
            File.Delete(fil);
            List<clsCSys> cSys = new List<clsCSys>(clsCSys.GetCSystems());
            Timer svarer = new Timer { Interval = 100 };
            svarer.Tick += (o, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible).ToList())
                {
                    if (f is frmUserInfo) f.Controls.OfType<TextBox>().First().Text = "Kari Nordmann";   // txtNavn
                    Button ok = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "OK");
                    if (ok != null) ok.PerformClick(); else f.DialogResult = DialogResult.OK;
                }
            };
            svarer.Start();
            try
            {
                new clsInMod(new typInModKonfigurasjon(), new string[0], (feil, meld) => { }, null);
            }
            finally
            {
                svarer.Stop();
                // Each start registers the coordinate systems again
                clsCSys.Clear();
                cSys.ForEach(clsCSys.AddCSystem);
            }
            Assert.True(File.Exists(fil));
            Assert.Equal("Kari Nordmann", Oppsett.LoadSettings(new clsSignal()).bruker.navn);
        }

        /// <summary>
        /// Every file spells the states of StoppIO its own way. A stop request in any spelling
        /// holds the I/O slot and stops a running calculation between buildings; the idle
        /// spellings leave the slot free to take, and the calculation runs while it is held.
        /// </summary>
        [Theory]
        [InlineData(true, new[] {
            nameof(S.Abort), nameof(S.ABORT), nameof(S.Cancel), nameof(S.FORCESTOP), nameof(S.Fullstopp),
            nameof(S.HardAbort), nameof(S.Hard), nameof(S.avbryt), nameof(S.Innemodul), nameof(S.stopp),
            nameof(S.PåStoppesAvBruker), nameof(S.StoppKommando), nameof(S.Stopp) })]
        [InlineData(false, new[] {
            nameof(S.Continue), nameof(S.Ingen), nameof(S.KjørFritt), nameof(S.Avbryt), nameof(S.Ledig) })]
        public void StopRequestIsSeenByThePollersAndIdleLeavesTheSlotFree(bool stoppBedt, string[] skrivemåter)
        {
            clsInMod inMod = new clsInMod();
            clsSignal signal = inMod.signal;
            foreach (string navn in skrivemåter)
            {
                S s = (S)Enum.Parse(typeof(S), navn);
                lock (clsInMod.SignalLock) signal.StoppIO.stoppSignal = s;
                SBindingList<Bygning> liste = new SBindingList<Bygning>();
                liste.Add(new Bygning(signal.InModKonfig.konfig, signal.InModKonfig.oppsett.bruker));
                if (stoppBedt)
                {
                    Assert.True(inMod.CheckIOLock(), navn);
                    Assert.False(inMod.GetIOLock("Test", "Test", false), navn);
                    // The worker sees the stop before the first building and drops the list.
                    Assert.False(clsImport.CalcBygninger(liste, "Test", enDatabredde.Sammendrag, true, signal), navn);
                    Assert.Empty(liste);
                }
                else
                {
                    Assert.False(inMod.CheckIOLock(), navn);
                    Assert.True(inMod.GetIOLock("Test", "Test", false), navn);
                    Assert.True(inMod.CheckIOLock(), navn);
                    Assert.True(clsImport.CalcBygninger(liste, "Test", enDatabredde.Sammendrag, true, signal), navn);
                    Assert.Single(liste);
                }
            }
            lock (clsInMod.SignalLock) signal.StoppIO.stoppSignal = S.Ledig;
        }
    }
}
