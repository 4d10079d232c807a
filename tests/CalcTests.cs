using System;
using System.Linq;
using CommonUtils;
using Innemodul;
using Xunit;

namespace Stoybygg.Tests
{
    /// <summary>
    /// The noise calculation as the program runs it: Bygning.DoCalc / clsImport.CalcBygninger →
    /// Fasadepunkt.DoOutCalc → InModCalc.OutCalc(Road*) → StøyInne.DoInCalc → InCalcRoad* →
    /// Romsituasjon.DoInSumCalc → Sammendrag.
    /// </summary>
    public class CalcTests
    {
        // Third-octave band indices (25 Hz = 0): 63 Hz = 4, 125 Hz = 7, 1 kHz = 16.
        const int B63 = 4, B125 = 7, B1k = 16;
        // Room and sound path used by every building below.
        const double Areal = 4, Etterklang = 0.6, Volum = 45, R = 35, R125 = 20;

        static readonly clsInMod InMod = new clsInMod();   // the built-in configuration, as without konfig.dat
        static Konfigurasjon Konfig => InMod.signal.InModKonfig.konfig;
        static Situasjon Basis => Konfig.situasjoner[0];
        static Kilde Veg => Konfig.FinnKilde("Veg");
        static byte[] G() => Guid.NewGuid().ToByteArray();

        /// <summary>NorCalc blob (version 3): one segment "S1", ÅDT 1000 of light vehicles only
        /// (75/15/10 % day/evening/night), level per vehicle given per band, other bands empty.</summary>
        static byte[] NorCalc(float fart, params (int bånd, float dB)[] nivå)
        {
            var b = new UtvGrNorCalcBlob(1, 3, 1, 2, 27);
            for (int f = 0; f < 27; f++) b.LeqResidue[f] = -99;
            var s = b.Segmentdata[0];
            s.SegmentID = "S1"; s.Q = 1000; s.Speed = fart; s.RoadSurface = "Ab"; s.DataYear = 2020; s.ProgYear = 2030;
            float[] andel = { 0.75f, 0.15f, 0.10f };
            for (int p = 0; p < 3; p++)
                for (int d = 0; d < 7; d++)
                    for (int m = 0; m < 12; m++) s.TFac[p, d, m][0] = andel[p] / 84f;
            foreach (int k in new[] { 0, 1, 2 })
                for (int e = 0; e < 2; e++)
                    for (int f = 0; f < 27; f++)
                        b.Contributions[0, k, 0, e, f] = nivå.Any(n => n.bånd == f && k == 0) ? nivå.First(n => n.bånd == f).dB : -99;
            return b.Save(false);
        }

        /// <summary>Older basis (UtvGrunnlagBlob, which has no Save): written field by field in the
        /// order UtvGrunnlagBlob.Load reads it. One segment "S1", 50 km/h, 60 dB at 1 kHz (class 2
        /// too when it has traffic, tung).</summary>
        static byte[] Grunnlag(int versjon, float natt = 100, float tung = 0)
        {
            var g = new UtvGrunnlagBlob(1, 3, 2, 27, 1, 1);
            var s = g.Segmentdata[0];
            s.SegmentID = "S1"; s.Parameter1[0] = "50"; s.Parameter2[0] = "Ab";
            s.MengdeDag[0] = 750; s.MengdeKveld[0] = 150; s.MengdeNatt[0] = natt; s.MengdeDag[1] = tung;
            byte[] buf = new byte[4000];
            int i = 0;
            CU.PutBytesInt(buf, ref i, versjon);
            CU.PutBytesString(buf, ref i, g.BlokkIdent, 20);
            foreach (int n in new[] { 1, 3, 2, 27, 1, 1 }) CU.PutBytesInt(buf, ref i, n);
            foreach (string t in new[] { g.SegmentIDNavn, g.MengdeNavn, "Lett", "Middels", "Tung", g.Param1Navn, g.Param2Navn, s.SegmentID })
                CU.PutBytesString(buf, ref i, t, 20);
            foreach (float[] q in new[] { s.MengdeDag, s.MengdeKveld, s.MengdeNatt })
                foreach (float v in q) CU.PutBytesSingle(buf, ref i, v);
            CU.PutBytesString(buf, ref i, s.Parameter1[0], 20);
            CU.PutBytesString(buf, ref i, s.Parameter2[0], 20);
            for (int k = 0; k < 3; k++)
                for (int e = 0; e < 2; e++)
                    for (int f = 0; f < 27; f++) CU.PutBytesShort(buf, ref i, (short)((k == 0 || k == 1 && tung > 0) && f == B1k ? 6000 : -20000));
            for (int f = 0; f < 27; f++) CU.PutBytesShort(buf, ref i, -20000);
            return buf.Take(i).ToArray();
        }

        /// <summary>A building with one unit, one room, one facade point (road, the given basis)
        /// and one sound path through one element of sound reduction R (R125 at 125 Hz), put
        /// together silently as an import or a database fetch does; DoCalc computes it all.</summary>
        static Bygning Bygg(byte[] grunnlag, out Fasadepunkt fp, out StøyInne si)
        {
            var b = new Bygning(Konfig, null) { bygningsnummer = 4711, _isUpdating = true };
            var elem = new Bygningselement(G(), "03.01");
            double[] r = Enumerable.Repeat(R, 27).ToArray();
            r[B125] = R125;
            elem.lydisolering.FinnLeggtilSpekter(enSpektertype.R, r, true);
            b.bygningselement.Add(elem);
            fp = new Fasadepunkt(b, G(), Veg);
            fp.utesituasjoner.Add(new Utesituasjon(fp, G(), Basis));
            b.fasadepunkt.Add(fp);
            fp.setUtvidetBeregningsgrunnlag(grunnlag);
            var be = new Bruksenhet(b, G());
            b.bruksenheter.Add(be);
            var rom = new Rom(be, G(), "Stue") { etterklangstid = Etterklang, volum = Volum };
            be.rom.Add(rom);
            var rs = new Romsituasjon(rom, G(), Basis);
            rom.romsituasjoner.Add(rs);
            si = new StøyInne(rs, G(), Veg);
            rs.innestøy.Add(si);
            si.lydveger.Add(new Lydveg(si, G(), fp, elem) { areal = Areal });
            b._isUpdating = false;
            return b;
        }

        static double Nivå(Støy s, string navn) => s.FinnNivå(navn).verdi;

        // Room term of StøyInne.DoInCalc for an element taken per 10 m², plus its fixed +3 dB.
        static readonly double Romledd = 10 * Math.Log10(Areal / 10 * Etterklang / 0.5 * 31 / Volum) + 3;

        [Fact]
        public void DoCalcGivesIndoorLevelFromOutdoorSpectrumMinusElementReduction()
        {
            bool før = clsInMod.UseReducedSpectrum;
            try
            {
                clsInMod.UseReducedSpectrum = false;
                var b = Bygg(NorCalc(50, (B125, 60), (B1k, 60)), out var fp, out var si);
                b.DoCalc(clsInMod.UseReducedSpectrum);

                // Per band outdoors: 60 dB per vehicle + 10·log10(1000 vehicles) = 90 dB.
                // A-weighting (IEC 61672): 125 Hz −16.19 dB, 1 kHz 0 dB.
                double a125 = Math.Pow(10, -1.619);
                double ute = 10 * Math.Log10(1e9 * (1 + a125));
                double inne = 10 * Math.Log10(1e9 * (a125 * Math.Pow(10, -R125 / 10) + Math.Pow(10, -R / 10))) + Romledd;

                Utesituasjon u = fp.GetUtSit(Basis);
                Assert.Equal("", u.melding);
                Assert.Equal(ute, Nivå(u.utestøy, "Leq"), 2);
                Assert.Equal("", si.melding);
                Assert.Equal(inne, Nivå(si.innestøy, "Leq"), 2);
                Assert.Equal(inne, 10 * Math.Log10(si.lydveger[0]._BidragLEQ), 2);
                Assert.Equal(inne, Nivå(si.romsituasjon.sumStøy, "Leq"), 2);
                Assert.Equal(inne, b.FinnSammendrag(Basis).maxLeqInne, 2);
            }
            finally { clsInMod.UseReducedSpectrum = før; }
        }

        [Fact]
        public void ReducedFrequencyRangeLeavesOutBandsBelow100Hz()
        {
            bool før = clsInMod.UseReducedSpectrum;
            try
            {
                var b = Bygg(NorCalc(50, (B63, 90), (B1k, 60)), out _, out var si);
                var liste = new SBindingList<Bygning> { b };
                double Kjør(bool red)
                {
                    clsInMod.UseReducedSpectrum = red;   // as the main window's Verktøy menu does
                    Assert.True(clsImport.CalcBygninger(liste, "Reberegning", enDatabredde.Hybrid, clsInMod.UseReducedSpectrum, InMod.signal));
                    Assert.Equal(Nivå(si.innestøy, "Leq"), b.FinnSammendrag(Basis).maxLeqInne, 6);
                    return Nivå(si.innestøy, "Leq");
                }
                double full = Kjør(false), redusert = Kjør(true);
                // Reduced: only 1 kHz counts (90 dB − R); full adds 63 Hz (120 dB − 26.2 dB A − R).
                Assert.Equal(90 - R + Romledd, redusert, 2);
                Assert.True(full > redusert + 3, $"full {full}, redusert {redusert}");
            }
            finally { clsInMod.UseReducedSpectrum = før; }
        }

        [Fact]
        public void AweightOfKnownSpectrum()
        {
            // 1 at 100 Hz (−19.1 dB), 1 kHz (0 dB) and 10 kHz (−2.5 dB), IEC 61672 table values.
            double[] spek = new double[27];
            spek[6] = spek[16] = spek[26] = 1;
            double forventet = 1 + Math.Pow(10, -1.91) + Math.Pow(10, -0.25);
            Assert.Equal(10 * Math.Log10(forventet), 10 * Math.Log10(InModCalc.Aweight(spek)), 1);
        }

        [Fact]
        public void MaxLevelDistributionTakesNearestTabulatedSpeedTiesToLower()
        {
            // 100 night passages of 60 dB(A) (1 kHz) each: Lmax,night is the level 10 of them
            // exceed, 60 dB + 1.2816·σ of the speed column used (light: σ = 5.5·exp(−0.7·v/50)).
            foreach (var (fart, tabell) in new[] { (55f, 50.0), (56f, 60.0), (84f, 80.0) })
            {
                var b = Bygg(NorCalc(fart, (B1k, 60)), out var fp, out _);
                b.DoCalc(clsInMod.UseReducedSpectrum);
                double lmax = Nivå(fp.GetUtSit(Basis).utestøy, "Lmax,night");
                Assert.InRange(lmax - (60 + 1.2816 * 5.5 * Math.Exp(-0.7 * tabell / 50)), -0.1, 0.1);
            }
        }

        [Fact]
        public void OlderBasisCountsDayAndEveningWithoutNightAndEachSituationOnItsOwn()
        {
            // No night traffic: the day and evening traffic still give the 60 dB.
            var b = Bygg(Grunnlag(2, natt: 0), out var fp, out _);
            b.DoCalc(clsInMod.UseReducedSpectrum);
            Assert.Equal(60, Nivå(fp.GetUtSit(Basis).utestøy, "Leq"), 2);

            // Two outdoor situations on the same basis get the same maximum level.
            b = Bygg(Grunnlag(2, natt: 1000), out fp, out _);
            b._isUpdating = true;
            fp.utesituasjoner.Add(new Utesituasjon(fp, G(), Konfig.situasjoner[1]));
            b._isUpdating = false;
            b.DoCalc(clsInMod.UseReducedSpectrum);
            double lmax = Nivå(fp.utesituasjoner[0].utestøy, "Lmax,night");
            Assert.NotEqual(-999, lmax);
            Assert.Equal(lmax, Nivå(fp.utesituasjoner[1].utestøy, "Lmax,night"), 6);
        }

        [Fact]
        public void SummaryGivesFacadeAttenuationForEverySource()
        {
            // Road as built below, then rail on the same room at a lower outdoor level (or a
            // higher one, if rail comes first in the configuration).
            var b = Bygg(Grunnlag(2), out _, out var si);
            b.DoCalc(clsInMod.UseReducedSpectrum);
            Kilde bane = Konfig.FinnKilde("Jernbane");
            var leq = Konfig.lovligeEnheterStøy.FinnParameter("Leq");
            b._isUpdating = true;
            var fpB = new Fasadepunkt(b, G(), bane);
            var uB = new Utesituasjon(fpB, G(), Basis);
            fpB.utesituasjoner.Add(uB);
            b.fasadepunkt.Add(fpB);
            uB.utestøy.FinnLeggtilStøynivå(leq, true, Konfig.kilder.IndexOf(bane) > Konfig.kilder.IndexOf(Veg) ? 40 : 200);
            var siB = new StøyInne(si.romsituasjon, G(), bane);
            si.romsituasjon.innestøy.Add(siB);
            siB.lydveger.Add(new Lydveg(siB, G(), fpB, b.bygningselement[0]) { areal = Areal });
            siB.innestøy.FinnLeggtilStøynivå(leq, true, 10);
            b._isUpdating = false;
            Sammendrag s = b.FinnSammendrag(Basis);
            s.LagSammendrag();
            var kilder = s.sammendragK.Where(k => k.kilde == Veg || k.kilde == bane).ToList();
            Assert.Equal(2, kilder.Count);
            Assert.All(kilder, k => Assert.NotEqual(999, k.fasadedemping));
        }

        [Theory]
        [InlineData("NorCalc")]
        [InlineData("Versjon2")]
        [InlineData("Versjon1")]
        [InlineData("NVDB")]
        public void EachBasisVersionReachesItsOwnRoadCalculation(string versjon)
        {
            // The NVDB basis takes its spectrum shape from the road spectra the program loads from
            // spekter.txt (one per speed class: < 45, 45-65, >= 65 km/h); three flat ones here.
            var spektre = clsImport.VegSpektA;
            clsImport.VegSpektA = Enumerable.Range(0, 3).Select(_ => new double[27]).ToList();
            try
            {
                byte[] blob = versjon == "NorCalc" ? NorCalc(50, (B1k, 60))
                            : versjon == "Versjon2" ? Grunnlag(2)
                            : versjon == "Versjon1" ? Grunnlag(1, tung: 50)
                            : new NVDBGrunnlagBlob("N1", 10000, 50, 10, 65, 60, 55, 0).Save();
                var b = Bygg(blob, out var fp, out _);
                b.DoCalc(clsInMod.UseReducedSpectrum);
                Utesituasjon u = fp.GetUtSit(Basis);
                Assert.Equal("", u.melding);
                Støynivå leq = u.utestøy.FinnNivå("Leq");
                switch (versjon)
                {
                    case "NorCalc":   // OutCalcRoad: link without range, traffic years recorded
                        Assert.Equal("S1", u._koblingsIDFromTo);
                        Assert.NotNull(u.FinnBeregningsparameter("Prognoseår", null));
                        Assert.Equal(90, leq.verdi, 2);
                        break;
                    case "Versjon2":  // OutCalcRoadOld: 60 dB at 1 kHz with the traffic in it
                        Assert.Equal("S1 0.0 0.999999", u._koblingsIDFromTo);
                        Assert.Null(u.FinnBeregningsparameter("Prognoseår", null));
                        Assert.Equal(60, leq.verdi, 2);
                        break;
                    case "Versjon1":  // OutCalcRoadBug: only a spectrum, the basis is dropped
                        Assert.Null(leq);
                        Assert.Null(fp.getUtvidetBeregningsgrunnlag());
                        Assert.Equal("S1", fp.sted.kldRef);
                        // Both classes with traffic count (60 dB each at 1 kHz); the empty one adds nothing.
                        Assert.Equal(63.01, u.utestøy.FinnSpekter(enSpektertype.Leq).getSpekterverdier(true)[B1k], 2);
                        break;
                    default:          // OutCalcRoadNVDB: stored Leu − 3 dB, ÅDT unchanged
                        Assert.Equal("N1 0.0 0.999999", u._koblingsIDFromTo);
                        Assert.Equal(57, leq.verdi, 6);
                        Assert.Equal(55, Nivå(u.utestøy, "Lnight"), 6);
                        break;
                }
            }
            finally { clsImport.VegSpektA = spektre; }
        }
    }
}
