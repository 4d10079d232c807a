/*
 * Tests of the building model that build one sample building, flatten whole buildings into
 * comparable text lines, and check that saving, merging, cloning and copying or deleting
 * situations keep or change exactly the expected data. LagBygning fills a building while
 * _isUpdating is set, then calculates it. Beskriv turns any building into one line per object, so
 * two models compare as plain string lists, and Under splits those lines by situation. Every test
 * uses the one configuration made in the constructor, so the situation properties are the same
 * objects the buildings point at. The last test loads the static lookup tables on Bygning from
 * temporary files.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CommonUtils;
using Innemodul;
using Xunit;

namespace Stoybygg.Tests
{
    /// <summary>
    /// The building model, used as clsImport and clsDatabase use it: file records,
    /// merge of an imported copy, working copies, situations and the lookup tables.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own built-in
        /// configuration and situation objects.
        /// </summary>
        private readonly Konfigurasjon konfig;
        private readonly BrukerInf bruker = new BrukerInf { navn = "Ola Tester" };
        /// <summary>
        /// The test code needs at least three situations here. The load test shows that index 0 is
        /// named "Basis" and index 1 "Tiltak 1".
        /// </summary>
        private Situasjon Basis { get { return konfig.situasjoner[0]; } }
        private Situasjon Tiltak1 { get { return konfig.situasjoner[1]; } }
        private Situasjon Tiltak2 { get { return konfig.situasjoner[2]; } }

        public ModelTests()
        {
            // The built-in configuration, as the program makes it when it has no konfig.dat.
            konfig = new clsInMod().signal.InModKonfig.konfig;
        }

        #region Builder and description

        /// <summary>
        /// Gives every object its own 16-byte GUID, so no two objects in a building or its copies
        /// share an id by chance.
        /// </summary>
        private static byte[] G() { return Guid.NewGuid().ToByteArray(); }

        /// <summary>
        /// Starts from the empty spectrum and fills indices 6 to 21 with a line rising 1.5 per
        /// band. A start of 40 gives 40 at index 6 and 40 + 1.5 × 15 = 62.5 at index 21. Other
        /// bands keep the empty spectrum's values. The array must have at least 22 entries.
        /// </summary>
        private static double[] Spekter(double start)
        {
            double[] v = Innemodul.Spekter.HentTomtSpekter();
            for (int i = 6; i < 22; i++) v[i] = start + 1.5 * (i - 6);
            return v;
        }

        /// <summary>
        /// Builds an element with an R spectrum starting 15 below the given Rw, plus an Rw level.
        /// For rw 55 the spectrum runs from 40 to 62.5.
        /// </summary>
        private Bygningselement Element(string id, string kategori, double rw)
        {
            Bygningselement e = new Bygningselement(G(), kategori);
            e.konstruksjonsId = id;
            // Drops the first three characters, so "VS_Tung vegg" gives "Tung vegg". An id shorter
            // than three characters throws.
            e.kortnavn = id.Substring(3);
            e.opprinnelse = "Byggforsk";
            e.dato = new DateTime(2010, 1, 1);
            Spekter s = new Spekter(G(), enSpektertype.R);
            s.setSpekterverdier(Spekter(rw - 15), true);
            e.lydisolering.spekter.Add(s);
            e.lydisolering.nivå.Add(new Støynivå(G(), rw, konfig.lovligeEnheterStøy.FinnParameter("Rw")));
            return e;
        }

        /// <summary>
        /// Adds one outdoor situation to the point, with Leq, Lnight = Leq − 8 and a spectrum
        /// starting at Leq − 20. For leq 64.5 that gives Lnight 56.5, a spectrum from 44.5 and a
        /// calculation basis of 12064.5 on the source's first parameter type.
        /// </summary>
        private Utesituasjon Ute(Fasadepunkt fp, Situasjon sit, double leq)
        {
            Utesituasjon us = new Utesituasjon(fp, G(), sit);
            fp.utesituasjoner.Add(us);
            us.utestøy.nivå.Add(new Støynivå(G(), leq, konfig.lovligeEnheterStøy.FinnParameter("Leq")));
            us.utestøy.nivå.Add(new Støynivå(G(), leq - 8, konfig.lovligeEnheterStøy.FinnParameter("Lnight")));
            Spekter s = new Spekter(G(), enSpektertype.Leq);
            s.setSpekterverdier(Spekter(leq - 20), true);
            us.utestøy.spekter.Add(s);
            us.beregningsgrunnlag.Add(new Beregningsparameter(G(), 12000 + leq, fp.kilde.kildeparametre.parametertyper[0]));
            return us;
        }

        /// <summary>
        /// Builds a room situation with one indoor noise for the source and two sound paths through
        /// the same facade point: the wall (12.5 m²) and the window (2.4 m²). Each object gets its
        /// parent in the constructor and must also be added to the parent's list, because Beskriv
        /// and the calculation walk the lists.
        /// </summary>
        private Romsituasjon RomSit(Rom r, Situasjon sit, Kilde kld, Fasadepunkt fp, Bygningselement vegg, Bygningselement vindu)
        {
            Romsituasjon rs = new Romsituasjon(r, G(), sit);
            r.romsituasjoner.Add(rs);
            rs.beskrivelse = "Målt " + sit.navn;
            rs.opprinnelse = "MANUELL";
            StøyInne si = new StøyInne(rs, G(), kld);
            rs.innestøy.Add(si);
            Lydveg lv = new Lydveg(si, G(), fp, vegg);
            si.lydveger.Add(lv);
            lv.areal = 12.5;
            lv.beskrivelse = "Yttervegg";
            lv = new Lydveg(si, G(), fp, vindu);
            si.lydveger.Add(lv);
            lv.areal = 2.4;
            lv.beskrivelse = "Vindu";
            return rs;
        }

        /// <summary>
        /// A dwelling by a road and a railway: two elements, two facade points, one unit with two
        /// rooms, data for Basis and Tiltak 1, a measure with costs and a picture. Filled under
        /// _isUpdating as the importers fill a building, then calculated as CalcBygninger does.
        /// </summary>
        private Bygning LagBygning()
        {
            Kilde veg = konfig.FinnKilde("Veg");
            Kilde bane = konfig.FinnKilde("Jernbane");
            Bygning b = new Bygning(konfig, bruker);
            // Fields are set while _isUpdating is true. The flag is cleared before the explicit
            // DoCalc at the end.
            b._isUpdating = true;
            b.bygningsnummer = 182734561;
            b.adresse = "Storgata 5";
            b.kommune = 301;
            b.gårdsnummer = 208;
            b.bruksnummer = 12;
            b.bygningstype = 111;
            b.antallEtasjer = 3;
            b.datoForBygning = new DateTime(1962, 5, 1);
            b.kodeForHistorikk = "A";
            b.detaljeringsnivå = 2;
            b.posisjonE = 597123.5;
            b.posisjonN = 6643210.25;
            b.beskrivelse = "Bolig mot Ring 2";
            b.kommentarer = "Befaring 2019";

            Bygningselement vegg = Element("VS_Tung vegg", "04.08", 55);
            Bygningselement vindu = Element("VS_Dobbeltvindu", "03.10", 33);
            b.bygningselement.Add(vegg);
            b.bygningselement.Add(vindu);

            Fasadepunkt fpVeg = new Fasadepunkt(b, G(), veg);
            b.fasadepunkt.Add(fpVeg);
            fpVeg.fasaderetning = GeoUtils.enHimmelretning.S;
            fpVeg.fasaderefleksjon = enFasaderefleksjontype.PåVeggen;
            fpVeg.kvalitet = enKvalitet.Høy;
            fpVeg.opprinnelse = "CADNA";
            fpVeg.sted.posisjonE = 597120;
            fpVeg.sted.posisjonN = 6643200;
            fpVeg.sted.h = 4.5;
            fpVeg.sted.etasje = "1";
            fpVeg.sted.beskrivelse = "Sørfasade";
            // The road point has data for Basis and Tiltak 1. The railway point below has only
            // Basis, so Tiltak 1 exists only on the road side.
            Ute(fpVeg, Basis, 64.5);
            Ute(fpVeg, Tiltak1, 58);
            Fasadepunkt fpBane = new Fasadepunkt(b, G(), bane);
            b.fasadepunkt.Add(fpBane);
            fpBane.fasaderetning = GeoUtils.enHimmelretning.N;
            fpBane.opprinnelse = "NORTIM";
            fpBane.sted.posisjonE = 597125;
            fpBane.sted.posisjonN = 6643220;
            fpBane.sted.beskrivelse = "Nordfasade";
            Ute(fpBane, Basis, 55);

            Bruksenhet be = new Bruksenhet(b, G());
            b.bruksenheter.Add(be);
            be.bruksenhetsnummer = "H0101";
            be.eierNavn = "Per Hansen";
            be.etasje = 1;
            be.brukskategori = enBrukskategori.Bolig;
            Rom stue = new Rom(be, G(), "Stue");
            be.rom.Add(stue);
            stue.volum = 62;
            stue.etterklangstid = 0.5;
            // The living room gets both situations and the bedroom only Basis. This is why Basis
            // and Tiltak 1 are the situations the load test expects.
            RomSit(stue, Basis, veg, fpVeg, vegg, vindu);
            RomSit(stue, Tiltak1, veg, fpVeg, vegg, vindu);
            Rom sov = new Rom(be, G(), "Soverom");
            be.rom.Add(sov);
            sov.volum = 30;
            sov.etterklangstid = 0.4;
            RomSit(sov, Basis, bane, fpBane, vegg, vindu);

            // The measure belongs to the Tiltak 1 situation, so copying or deleting other
            // situations leaves it in place.
            Tiltak t = new Tiltak(b, G(), Tiltak1);
            b.tiltak.Add(t);
            t.beskrivelse = "Nye vinduer mot veg";
            t.tiltakdato = new DateTime(2021, 3, 1);
            t.origBeregningsdato = new DateTime(2020, 11, 15);
            t.prognoseÅr = 2030;
            t.tiltaksliste.Add(new Tiltakstype(t, G(), konfig.lovligeTiltak.FinnParameter("Vindu").Clone()));
            t.kostnader.Add(new Situasjonskostnad(t, G(), 24000, "Vindu stue"));
            t.kostnader.Add(new Situasjonskostnad(t, G(), 3500, "Ventil"));

            // The picture refers to its unit by number as a string, not by object.
            b.bilder.Add(new Bilde(G(), enBildeType.PNG, new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 1, 2, 3 }, "Fasade mot veg")
                { bildeKlasse = enBildeKlasse.Foto, bruksenhet = "H0101" });
            b._isUpdating = false;
            // Calculates the results and summaries, as CalcBygninger does, so that Beskriv has
            // indoor sums to compare.
            b.DoCalc(true);
            return b;
        }

        /// <summary>
        /// Formats levels as "name=value" with two decimals and spectra as "type:v;v;…" with one
        /// decimal. Values that differ only beyond those decimals therefore describe the same.
        /// </summary>
        private static string N(Støy s)
        {
            return string.Join(",", s.nivå.Select(n => n.type.parameternavn + "=" + n.verdi.ToString("F2")))
                + " " + string.Join(",", s.spekter.Select(p => p.spektertype + ":" + string.Join(";", p.getSpekterverdier(true).Select(v => v.ToString("F1")))));
        }

        /// <summary>
        /// One line per object with its meaningful fields, "situation|text" for the objects under
        /// a situation (situation "" for the rest). With medGuid false the GUIDs are left out.
        /// </summary>
        private static List<string> Beskriv(Bygning b, bool medGuid = true)
        {
            List<string> l = new List<string>();
            // With medGuid false, g returns "", so objects that differ only in GUID give equal
            // lines.
            Func<byte[], string> g = x => medGuid ? CU.Bytes2Hash(x) : "";
            Action<Situasjon, string> add = (s, t) => l.Add((s == null ? "" : s.navn) + "|" + t);
            add(null, $"bygg {b.bygningsnummer} {b.adresse} {b.kommune} {b.gårdsnummer}/{b.bruksnummer} {b.bygningstype} {b.antallEtasjer} "
                + $"{b.datoForBygning.Ticks} {b.kodeForHistorikk} {b.detaljeringsnivå} {b.posisjonE} {b.posisjonN} {b.beskrivelse} {b.kommentarer} {b.endretAv} {b.endretDen.Ticks}");
            foreach (Bygningselement e in b.bygningselement)
                add(null, $"element {g(e.guid)} {e.konstruksjonsId} {e.kortnavn} {e.kategori} {e.opprinnelse} {e.dato.Ticks} {N(e.lydisolering)}");
            // Points are named by index (fp0, fp1), so that sound paths further down can name
            // their point by its place in this building's list.
            for (int i = 0; i < b.fasadepunkt.Count; i++)
            {
                Fasadepunkt fp = b.fasadepunkt[i];
                Sted s = fp.sted;
                add(null, $"fp{i} {g(fp.guid)} {fp.kilde.navn} {fp.fasaderetning} {fp.fasaderefleksjon} {fp.kvalitet} {fp.opprinnelse} "
                    + $"sted {s.posisjonE} {s.posisjonN} {s.h} {s.etasje} {s.beskrivelse}");
                foreach (Utesituasjon us in fp.utesituasjoner)
                    add(us.situasjon, $"fp{i} ute {g(us.guid)} {us.korreksjon} {N(us.utestøy)} grunnlag "
                        + string.Join(",", us.beregningsgrunnlag.Select(p => g(p.guid) + p.type.parameternavn + "=" + p.verdi)));
            }
            foreach (Bruksenhet be in b.bruksenheter)
            {
                add(null, $"enhet {g(be.guid)} {be.bruksenhetsnummer} {be.eierNavn} {be.etasje} {be.brukskategori} {be.autogenerert}");
                foreach (Rom r in be.rom)
                {
                    // Unit number plus room name identifies the room in each line, since the GUID
                    // part may be empty.
                    string rn = be.bruksenhetsnummer + "/" + r.navn;
                    add(null, $"rom {rn} {g(r.guid)} {r.volum} {r.etterklangstid} {r.beskrivelse}");
                    foreach (Romsituasjon rs in r.romsituasjoner)
                    {
                        add(rs.situasjon, $"romsit {rn} {g(rs.guid)} {rs.beskrivelse} {rs.opprinnelse} {rs.hovedkilde?.navn} sum {N(rs.sumStøy)}");
                        foreach (StøyInne si in rs.innestøy)
                        {
                            add(rs.situasjon, $"inne {rn} {g(si.guid)} {si.kilde.navn} {si.korreksjon} {N(si.innestøy)}");
                            foreach (Lydveg lv in si.lydveger)
                                add(rs.situasjon, $"lydveg {rn} {g(lv.guid)} fp{b.fasadepunkt.IndexOf(lv.fasadepunkt)} "
                                    + $"el{b.bygningselement.IndexOf(lv.bygningselement)} {lv.areal} {lv.beskrivelse} {lv.tilleggsdemping}");
                        }
                    }
                }
            }
            foreach (Tiltak t in b.tiltak)
                add(t.situasjon, $"tiltak {g(t.guid)} {t.beskrivelse} {t.tiltakdato.Ticks} {t.origBeregningsdato.Ticks} {t.prognoseÅr} "
                    + string.Join(",", t.tiltaksliste.Select(tt => g(tt.guid) + tt.type.parameternavn)) + " "
                    + string.Join(",", t.kostnader.Select(k => g(k.guid) + k.kostnadspost + "=" + k.beløp)) + " sum " + t.HentSumKostnader());
            foreach (Situasjon sit in b.konfigurasjon.situasjoner)      // one summary per situation, any order
            {
                Sammendrag s = b.FinnSammendrag(sit);
                // Situations with no summary add no line, so a deleted situation also loses its
                // summary line.
                if (s != null) add(sit, $"sammendrag {s.maxLeqInne:F2} {s.maxLnightInne:F2} {s.maxLmaxInne:F2}");
            }
            foreach (Bilde bi in b.bilder)
                add(null, $"bilde {g(bi.guid)} {bi.bildeType} {bi.bildeKlasse} {bi.beskrivelse} {bi.bruksenhet} {Convert.ToBase64String(bi.getBildeData())}");
            return l;
        }

        /// <summary>
        /// With medSit true it keeps the lines of situation s. With false it keeps everything else,
        /// including lines of other situations and lines with no situation. For Tiltak2,
        /// "Basis|romsit …" falls in the false group.
        /// </summary>
        private static List<string> Under(List<string> l, Situasjon s, bool medSit)
        {
            return l.Where(x => x.StartsWith(s.navn + "|") == medSit).ToList();
        }

        /// <summary>
        /// Passes full data width, empty maps and the test user, so nothing is renamed or left out
        /// by those options.
        /// </summary>
        private void Flett(Bygning mål, Bygning importert, enFletting fletting)
        {
            // As clsImport.FlettBygninger calls it for a building already in the list.
            mål.Merge(importert, fletting, enDatabredde.Full, new Dictionary<string, string>(), new Dictionary<string, bool>(),
                      new Dictionary<Situasjon, bool>(), bruker);
        }

        #endregion

        [Fact]
        public void SavedBuildingLoadsBackEqual()
        {
            Bygning b = LagBygning();
            // The saved bytes drive the whole test: the id, the situations and the full building
            // are all read back from them.
            byte[] bytes = b.Save(true);                        // as clsImport writes each building

            Assert.Equal(b.bygningsnummer, Bygning.LoadID(bytes));
            // Sorted because the order in which the situations come back is not relied on.
            Assert.Equal(new[] { "Basis", "Tiltak 1" }, Bygning.LoadSits(bytes, false, konfig, bruker).Select(s => s.navn).OrderBy(x => x));
            // The load puts its problems in this queue. An empty queue means a load without
            // errors.
            ConcurrentQueue<typError> feil = new ConcurrentQueue<typError>();
            Bygning lest = Bygning.Load(bytes, false, konfig, bruker, feil);
            // SetFILInfo is called before the calculation, as after a file load. The assert
            // further down expects originalFILDato to equal the saved building's endretDen.
            lest.SetFILInfo();
            lest.DoCalc(true);                                  // the indoor levels are results, made again
            Assert.Empty(feil);
            // The compare includes GUIDs, so this also shows that loading keeps every object's id.
            Assert.Equal(Beskriv(b), Beskriv(lest));
            Assert.Equal(b.endretDen, lest.originalFILDato);
            Assert.Contains(lest.sammendrag, s => s.situasjon == Basis && s.maxLeqInne > 0);
        }

        /// <summary>
        /// The imported copy changes the address, a room's volume, an outdoor level and the
        /// comments, leaves the municipality out (0), and brings a new unit, measure and picture.
        /// </summary>
        private Bygning EndretKopi(Bygning b)
        {
            // Loading b's saved bytes gives a copy with the same GUIDs, so the merge can meet its
            // objects again as existing data rather than new data.
            Bygning k = Bygning.Load(b.Save(true), false, konfig, bruker, new ConcurrentQueue<typError>());
            k._isUpdating = true;
            k.adresse = "Storgata 7";
            // Zero stands for no municipality. The Oppdater test expects the target's 301 to
            // remain.
            k.kommune = 0;
            k.kommentarer = "Ny befaring";
            k.bruksenheter[0].rom[0].volum = 75;
            k.fasadepunkt[0].utesituasjoner[0].utestøy.nivå[0].verdi = 66;
            Bruksenhet ny = new Bruksenhet(k, G());
            k.bruksenheter.Add(ny);
            ny.bruksenhetsnummer = "H0201";
            Rom r = new Rom(ny, G(), "Kjøkken");
            ny.rom.Add(r);
            r.volum = 25;
            // The new room's paths point at the copy's own point and elements. After the merge
            // they are expected to point at the target's.
            RomSit(r, Basis, k.fasadepunkt[0].kilde, k.fasadepunkt[0], k.bygningselement[0], k.bygningselement[1]);
            Tiltak t = new Tiltak(k, G(), Tiltak2);
            k.tiltak.Add(t);
            t.kostnader.Add(new Situasjonskostnad(t, G(), 180000, "Skjerm"));
            k.bilder.Add(new Bilde(G(), enBildeType.JPEG, new byte[] { 0xFF, 0xD8, 0xFF, 7 }, "Kart"));
            k._isUpdating = false;
            return k;
        }

        [Fact]
        public void MergeOppdaterUpdatesAndAddsNewData()
        {
            Bygning b = LagBygning();
            Flett(b, EndretKopi(b), enFletting.Oppdater);

            Assert.Equal("Storgata 7", b.adresse);
            // The imported zero does not overwrite the existing municipality.
            Assert.Equal(301, b.kommune);
            // Comments are not replaced: the imported text is added after the old one, with a CRLF
            // between them.
            Assert.Equal("Befaring 2019\r\nNy befaring", b.kommentarer);
            Assert.Equal(75, b.bruksenheter[0].rom[0].volum);
            Assert.Equal(66, b.fasadepunkt[0].GetUtSit(Basis).utestøy.FinnNivå("Leq").verdi);
            // New units, measures and pictures come after the existing ones, in the copy's order.
            Assert.Equal(new[] { "H0101", "H0201" }, b.bruksenheter.Select(e => e.bruksenhetsnummer));
            Assert.Equal(new[] { "Tiltak 1", "Tiltak 2" }, b.tiltak.Select(t => t.situasjon.navn));
            Assert.Equal(new[] { "Fasade mot veg", "Kart" }, b.bilder.Select(x => x.beskrivelse));
            Assert.Equal(2, b.fasadepunkt.Count);
            Assert.Equal(2, b.bygningselement.Count);
            // The moved unit's sound paths now use this building's point and element.
            Lydveg lv = b.bruksenheter[1].rom[0].romsituasjoner[0].innestøy[0].lydveger[0];
            Assert.Same(b.fasadepunkt[0], lv.fasadepunkt);
            Assert.Same(b.bygningselement[0], lv.bygningselement);
            Assert.Empty(b.Validate("", false));
            // The merge records the user passed to Flett as the one who last changed the building.
            Assert.Equal("Ola Tester", b.endretAv);
        }

        [Fact]
        public void MergeVaskUpdatesOnlyWhatExists()
        {
            Bygning b = LagBygning();
            // Vask changes the values of objects both buildings share but adds none of the copy's
            // new unit, measure or picture.
            Flett(b, EndretKopi(b), enFletting.Vask);

            Assert.Equal("Storgata 7", b.adresse);
            Assert.Equal(75, b.bruksenheter[0].rom[0].volum);
            Assert.Equal(66, b.fasadepunkt[0].GetUtSit(Basis).utestøy.FinnNivå("Leq").verdi);
            Assert.Equal(new[] { "H0101" }, b.bruksenheter.Select(e => e.bruksenhetsnummer));
            Assert.Equal(new[] { "Tiltak 1" }, b.tiltak.Select(t => t.situasjon.navn));
            Assert.Equal(new[] { "Fasade mot veg" }, b.bilder.Select(x => x.beskrivelse));
            Assert.Empty(b.Validate("", false));
        }

        [Fact]
        public void CloneIsAnIndependentCopy()
        {
            Bygning b = LagBygning();
            List<string> før = Beskriv(b);
            // The description with GUIDs must match, so the clone keeps every id.
            Bygning c = b.Clone(null);                          // as clsDatabase before writing
            Assert.Equal(før, Beskriv(c));

            c.adresse = "Annen gate 1";
            c.bygningselement[0].kortnavn = "Lett vegg";
            c.fasadepunkt[0].sted.posisjonE += 10;
            c.fasadepunkt[0].GetUtSit(Basis).utestøy.FinnNivå("Leq").verdi = 70;
            c.bruksenheter[0].rom[0].volum = 99;
            c.bruksenheter[0].rom[0].romsituasjoner[0].innestøy[0].lydveger[0].areal = 20;
            c.tiltak[0].kostnader[0].beløp = 1;
            c.bilder[0].beskrivelse = "Endret";
            // Changes at every level of the clone, plus removing the railway point, must leave b's
            // description unchanged. That shows no object is shared between b and the clone.
            c.fasadepunkt.RemoveAt(1);
            Assert.Equal(før, Beskriv(b));
            // The clone's paths point into the clone's own lists, not at b's objects.
            Assert.Same(c.fasadepunkt[0], c.bruksenheter[0].rom[0].romsituasjoner[0].innestøy[0].lydveger[0].fasadepunkt);
            Assert.Same(c.bygningselement[1], c.bruksenheter[0].rom[0].romsituasjoner[0].innestøy[0].lydveger[1].bygningselement);
        }

        [Fact]
        public void CopyingAndDeletingASituationChangesOnlyItsData()
        {
            Bygning b = LagBygning();
            // GUIDs are left out so that lines of copied objects compare equal to the lines of
            // their source.
            List<string> før = Beskriv(b, false);

            // Tiltak 2 had no data before, so the copy adds only Tiltak 2 lines.
            b.KopierSituasjon(Basis, Tiltak2);
            b.DoCalc(true);                                     // as CalcBygninger after the import
            List<string> etter = Beskriv(b, false);
            // Nothing outside Tiltak 2 changes.
            Assert.Equal(Under(før, Tiltak2, false), Under(etter, Tiltak2, false));
            // Stripping each situation's name leaves "|…", so every Basis line, including the
            // summary, must equal a Tiltak 2 line in the same order.
            Assert.Equal(Under(før, Basis, true).Select(x => x.Substring(Basis.navn.Length)),
                         Under(etter, Tiltak2, true).Select(x => x.Substring(Tiltak2.navn.Length)));
            // The copy's sound paths use the building's own point and element.
            Lydveg lv = b.bruksenheter[0].rom[0].GetRomSit(Tiltak2).innestøy[0].lydveger[0];
            Assert.Same(b.fasadepunkt[0], lv.fasadepunkt);
            Assert.Same(b.bygningselement[0], lv.bygningselement);

            // Deleting the copy and calculating again must give back exactly the first
            // description.
            b.SlettSituasjon(Tiltak2, false);
            b.DoCalc(true);
            Assert.Equal(før, Beskriv(b, false));

            // No DoCalc here: deleting Basis must leave every other line as it was. This includes
            // Tiltak 1's data and its summary, and the measure tied to Tiltak 1.
            b.SlettSituasjon(Basis, false);
            Assert.Equal(Under(før, Basis, false), Beskriv(b, false));
        }

        [Fact]
        public void LookupTablesResolveKommuneAndByggtypeByNumberAndName()
        {
            // A unique folder, so parallel or repeated runs do not read each other's files. It is
            // removed in finally.
            string dir = Path.Combine(Path.GetTempPath(), "oppslag" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // In the assertions below, the two-digit entries act as counties and 1103 is
                // placed under number 11, Rogaland. The blank line is expected not to add any
                // entry.
                File.WriteAllText(Path.Combine(dir, "kommuner.txt"),
                    "3;Oslo\n11;Rogaland\n\n301;Oslo\n1103;Stavanger\n1108;Sandnes\n", Encoding.Default);
                // The last two columns give residents per unit for municipalities 301 and 1103, so
                // type 111 gets 2.1 and 2.4.
                File.WriteAllText(Path.Combine(dir, "byggtyper.txt"),
                    "Nr;Navn;Bolig;Helse;Skole;Annet;Enheter;301;1103\n111;Enebolig;1;0;0;0;1;2.1;2.4\n613;Skole;0;0;1;0;12;0;0\n", Encoding.Default);
                clsInMod inMod = new clsInMod();
                inMod.signal.InModKonfig.oppsett.paths["Kommune"] = dir;
                inMod.signal.InModKonfig.oppsett.paths["Byggtype"] = dir;
                // As clsInMod fills them at start.
                Assert.True(inMod.HentKommuner(Bygning.fylkeliste, Bygning.kommuneliste, Bygning.kommunenavn2nr, Bygning.kommunenr2navn, Bygning.kommuneindex));
                Assert.True(inMod.HentByggtyper(Bygning.byggtypeliste, Bygning.byggtypenavn2nr, Bygning.byggtypenr2navn, Bygning.byggtypeindex));

                Assert.Equal("Stavanger", Bygning.kommunenr2navn[1103]);
                // Name lookups use upper-case keys.
                Assert.Equal(1108, Bygning.kommunenavn2nr["SANDNES"]);
                KommuneStruct k = Bygning.kommuneliste[Bygning.kommuneindex[1103]];
                Assert.Equal("Rogaland", k.fylke);
                Assert.Equal(11, k.fylkeNr);
                // Number 0 maps to "Ukjent", and "Ukjent" is also the first entry in the county
                // list.
                Assert.Equal("Ukjent", Bygning.kommunenr2navn[0]);
                Assert.Equal(new[] { "Ukjent", "Oslo", "Rogaland" }, Bygning.fylkeliste.Select(f => f.desc));

                Bygning b = new Bygning(konfig, bruker);
                b.bygningstype = 111;
                Assert.Equal("Enebolig", b.bygningstypeNavn);
                Assert.Equal(613, Bygning.byggtypenavn2nr["SKOLE"]);
                ByggtypeStruct bt = Bygning.byggtypeliste[Bygning.byggtypeindex[111]];
                Assert.Equal("111 - Enebolig", bt.desc);
                Assert.Equal(2.4, bt.BosattePerEnhet[1103]);
                // The 1 in the first flag column gives ErBolig, and the test expects such a type
                // to count as noise-sensitive too.
                Assert.True(bt.ErBolig && bt.Støyfølsom);
                b.bygningstype = 999;
                // A type number not in the table gives an empty name rather than an exception.
                Assert.Equal("", b.bygningstypeNavn);
            }
            finally
            {
                // The recursive delete removes both text files with the folder, even when an
                // assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
