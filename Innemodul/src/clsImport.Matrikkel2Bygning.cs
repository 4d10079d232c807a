/*
 * Merges building records into the shared Bygninger list, which ByggIndex keys by building number
 * to list position. Matrikkel2Bygning takes one record of at least 18 fields, finds or creates the
 * building, and fills its address, cadastral numbers, type, floors, date, status and position. It
 * then reconciles the building's bruksenheter, either by unit number from the per-building
 * dictionaries or by a dwelling count, and appends warning comments. MatrikkelEier2Bygning copies
 * owner data onto existing units that match, and MatrikkelKoord2Bygning updates coordinates only.
 * Each sets _isUpdating on the building while editing, then clears it and raises "endretDen".
 */
using CommonUtils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace Innemodul
{
    public partial class clsImport
    {
        #region Matrikkel - bygninger

        /// <summary>
        /// The four dictionaries are keyed by building number, then by a per-unit key shared across
        /// them, so BrENummer's inner key finds the same unit's name, address and type. MatrUpdate
        /// is a bit mask, and InkluderEierInfo turns on copying owner data.
        /// </summary>
        private static void Matrikkel2Bygning(string[] Deler,
                                                Dictionary<int, Dictionary<int, string>> BrENavn,
                                                Dictionary<int, Dictionary<int, string>> BrEAdresse,
                                                Dictionary<int, Dictionary<int, string>> BrENummer,
                                                Dictionary<int, Dictionary<int, string>> BrEType,
                                                bool VaskEksisterende,
                                                SBindingList<Bygning> Bygninger,
                                                Dictionary<int, int> ByggIndex,
                                                clsSignal Signal,
                                                int MatrUpdate,
                                                bool InkluderEierInfo)
        {
            // At least 18 fields are required; a shorter record throws with the expected field
            // layout. A field 0 that isn't an integer skips the record silently.
            if (Deler.Length < 18)
            {
                throw new Exception("Feil i syntaks. Følgende felt må finnes:\n(0)ByggNr, (1)Gatenavn, (2)Gatenavnkode, (3)Husnummer, (4)Bokstav, (5)Undernummer, (6)Postnr, (7)Poststed,\n(8)Kommunenummer, (9)Gnr, (10)Bnr, (11)ByggTypeNr, (12)Antall etasjer, (13)Byggstatuskode-dato,\n(14)KoordNord, (15)KoordØst, (16)Antall boliger, (17)Byggstatuskode");
            }
            int ByggNr;
            if (!int.TryParse(Deler[0], out ByggNr)) return;

            Bygning b;
            // A known building is edited in place. _isUpdating stays set until the end of the
            // method, where it is cleared and "endretDen" is raised.
            if (ByggIndex.ContainsKey(ByggNr))
            {
                b = Bygninger[ByggIndex[ByggNr]];
                b._isUpdating = true;
            }
            else if (!VaskEksisterende)
            {
                // New buildings are created only in import mode. The index entry is
                // Bygninger.Count taken before Add, so it points at the slot the new building
                // takes.
                b = new Bygning(Signal.InModKonfig.konfig, Signal.InModKonfig.oppsett.bruker);
                b._isUpdating = true;
                ByggIndex.Add(ByggNr, Bygninger.Count);
                Bygninger.Add(b);
                b.bygningsnummer = ByggNr;
            }
            else
            {
                // In wash mode a building not already in the index is ignored. This return comes
                // before _isUpdating is set, so nothing needs resetting.
                return;
            }

            // Bit 0x0002 forces category and person counts to be refreshed even on classified
            // units, and bit 0x0001 selects reconciliation by unit number. For example, MatrUpdate
            // = 3 sets both.
            bool OppdaterSjekkListe = (MatrUpdate & 0x0002) == 0x0002;
            bool OppdaterAreal = (MatrUpdate & 0x0001) == 0x0001;
            bool LagtTilNyeBruksenheter = false;
            // These defaults mean only the unit-number path can trigger the two warnings at the
            // end.
            bool AlleEksisterendeOppdatert = true;

            // (0)ByggNr, (1)Gatenavn, (2)Gatenavnkode, (3)Husnummer, (4)Bokstav, (5)Undernummer, (6)Postnr, (7)Poststed,
            // (8)Kommunenummer, (9)Gnr, (10)Bnr, (11)ByggTypeNr, (12)Antall etasjer, (13)Byggstatuskode-dato, (14)KoordNord,
            // (15)KoordØst, (16)Antall boliger, (17)Byggstatuskode

            string adr = Deler[1].Trim();
            string gk = Deler[2].Trim();
            // The marker in field 2 means field 1 already holds a complete street address, so it
            // is only joined with postcode and place as "adr, postnr poststed".
            if (gk == "***ADRESSE OK***")
            {
                b.adresse = adr + ", " + Deler[6].Trim() + " " + Deler[7].Trim();
            }
            else
            {
                // If both street name and street code are blank, the existing address is left
                // unchanged.
                if (adr.Length > 0 || gk.Length > 0)
                {
                    StringBuilder sb;
                    if (adr.Length > 0)
                    {
                        // The street name is preferred. Without it, the street code is shown in
                        // square brackets before the house number.
                        sb = new StringBuilder(adr + " " + Deler[3].Trim());
                    }
                    else if (gk.Length > 0)
                    {
                        sb = new StringBuilder("[" + gk + "] " + Deler[3].Trim());
                    }
                    else
                        return;

                    // The letter field is appended after a space. A numeric value of 0 is dropped,
                    // while other numbers and letters are kept.
                    string tmp = Deler[4].Trim();
                    if (tmp.Length > 0)
                    {
                        int iTmp;
                        if (int.TryParse(tmp, out iTmp))
                        {
                            if (iTmp != 0) sb.Append(" " + tmp);
                        }
                        else
                        {
                            sb.Append(" " + tmp);
                        }
                    }
                    int undernr;
                    // Any non-zero sub-number is appended in square brackets before the postcode
                    // part.
                    if ((undernr = CU.Str2Int(Deler[5])) != 0)
                    {
                        sb.Append(" [" + undernr.ToString() + "]");
                    }

                    sb.Append(", " + Deler[6].Trim() + " " + Deler[7].Trim());

                    b.adresse = sb.ToString();
                }
            }

            int tmpi;
            // Only positive values overwrite, so blank or zero fields keep the building's existing
            // municipality, farm number and holding number.
            if ((tmpi = CU.Str2Int(Deler[8])) > 0) b.kommune = tmpi;
            if ((tmpi = CU.Str2Int(Deler[9])) > 0) b.gårdsnummer = tmpi;
            if ((tmpi = CU.Str2Int(Deler[10])) > 0) b.bruksnummer = tmpi;

            // A freshly constructed ByggtypeStruct is used when the type is not in byggtypeindex.
            // The lookup uses b.bygningstype, which keeps its earlier value when field 11 is not
            // positive.
            if ((tmpi = CU.Str2Int(Deler[11])) > 0) b.bygningstype = tmpi;
            ByggtypeStruct bt = new ByggtypeStruct();
            if (Bygning.byggtypeindex.ContainsKey(b.bygningstype))
            {
                int i = Bygning.byggtypeindex[b.bygningstype];
                bt = Bygning.byggtypeliste[i];
            }
            double beboereIBygg;
            // Residents per unit depend on both the building type and the municipality. Without a
            // municipality, a per-municipality table or an entry for it, the value is 0.
            if (b.kommune > 0 && bt.BosattePerEnhet != null && bt.BosattePerEnhet.ContainsKey(b.kommune))
            {
                beboereIBygg = bt.BosattePerEnhet[b.kommune];
            }
            else
            {
                beboereIBygg = 0;
            }

            if ((tmpi = CU.Str2Int(Deler[12])) > 0) b.antallEtasjer = tmpi;

            // Values above 10101 are read as yyyyMMdd: four year digits, then two month digits and
            // two day digits. This needs at least eight characters. Anything else resets the date
            // to DateTime.MinValue.
            if ((tmpi = CU.Str2Int(Deler[13])) > 10101)
            {
                int aar = Convert.ToInt32(Deler[13].Substring(0, 4));
                int mnd = Convert.ToInt32(Deler[13].Substring(4, 2));
                int dag = Convert.ToInt32(Deler[13].Substring(6, 2));
                b.datoForBygning = new DateTime(aar, mnd, dag);
            }
            else
            {
                b.datoForBygning = DateTime.MinValue;
            }

            // The status code is stored exactly as given, untrimmed, and overwrites any earlier
            // value even when blank.
            b.kodeForHistorikk = Deler[17];
            
            string KoordNord = Deler[14].Trim();
            string KoordEast = Deler[15].Trim();
            if (KoordNord.Length > 0 && KoordEast.Length > 0)
            {
                double n = Convert.ToDouble(CU.ConvertDecimalToCurrentCulture(KoordNord));
                double o = Convert.ToDouble(CU.ConvertDecimalToCurrentCulture(KoordEast));
                if (n != 0 || o != 0)
                {
                    b.posisjonN = n;
                    b.posisjonE = o;
                }
            }

            // Per-unit reconciliation runs only when the area bit is set and unit numbers exist
            // for this building. Otherwise the dwelling-count path below is used.
            if(OppdaterAreal && BrENummer.ContainsKey(ByggNr))
            {
                // BrNrIndex maps existing non-blank unit numbers to their list positions, and
                // BrNrPresentAtMatrikkel records which of them the source mentions. NyeBrNrIndex
                // lets duplicate incoming numbers reuse the unit created in this call. Keys are
                // compared untrimmed and case-sensitively.
                Dictionary<string, int> BrNrIndex = new Dictionary<string, int>();
                Dictionary<string, bool> BrNrPresentAtMatrikkel = new Dictionary<string, bool>();
                Dictionary<string, int> NyeBrNrIndex = new Dictionary<string, int>();
                
                for (int i = 0; i < b.bruksenheter.Count; i++)
                {
                    if (b.bruksenheter[i].bruksenhetsnummer.Trim().Length > 0)
                    {
                        BrNrIndex[b.bruksenheter[i].bruksenhetsnummer] = i;
                        BrNrPresentAtMatrikkel[b.bruksenheter[i].bruksenhetsnummer] = false;
                    }
                }
                Bruksenhet br;
                bool OppdaterAreal2;
                // Entries are processed in order of unit-number string, so new units are appended
                // to bruksenheter in that order.
                foreach (var element in BrENummer[ByggNr].OrderBy(pair => pair.Value))
                {
                    // OppdaterAreal2 is true for units created or reused from this call and false
                    // for units that already existed. It controls whether category and persons are
                    // recomputed.
                    OppdaterAreal2 = true;
                    if (BrNrIndex.ContainsKey(element.Value))
                    {
                        br = b.bruksenheter[BrNrIndex[element.Value]];
                        BrNrPresentAtMatrikkel[element.Value] = true;
                        OppdaterAreal2 = false;
                    }
                    else
                    {
                        if (!NyeBrNrIndex.ContainsKey(element.Value))
                        {
                            tmpi = b.bruksenheter.Count;
                            NyeBrNrIndex.Add(element.Value, tmpi);
                            br = new Bruksenhet(b, Guid.NewGuid().ToByteArray());
                            br.brukskategori = enBrukskategori.Ukjent;
                            br.beskrivelse = "REAL";
                            br.bruksenhetsnummer = element.Value;
                            // The floor is read from the two characters after the last "H". For
                            // example, "H0201" gives floor 2. tmpi is reused here and overwritten.
                            int tmpio = element.Value.LastIndexOf("H");
                            if (tmpio >= 0 && int.TryParse(element.Value.Substring(tmpio + 1, 2), out tmpi))
                            {
                                br.etasje = tmpi;
                            }
                            b.bruksenheter.Add(br);
                        }
                        else
                        {
                            br = b.bruksenheter[NyeBrNrIndex[element.Value]];
                        }
                    }
                    // Every matched or created unit is reset to stand for itself only.
                    br.representererAnt = 0;
                    br.representerer = false;
                    bool VarUkjent = br.brukskategori == enBrukskategori.Ukjent;
                    if (VarUkjent || OppdaterAreal2 || OppdaterSjekkListe)
                    { 
                        if (BrEType.ContainsKey(ByggNr) && BrEType[ByggNr].ContainsKey(element.Key))
                        {
                            switch (BrEType[ByggNr][element.Key])
                            {
                                case "B":
                                case "F":
                                case "I":
                                    br.brukskategori = enBrukskategori.Bolig;
                                    break;
                                case "U":
                                case "A":
                                default:
                                    br.brukskategori = enBrukskategori.Ukjent;
                                    break;
                            }
                        }
                    }
                    // Dwellings get the per-municipality resident figure under the same conditions
                    // that allow reclassification.
                    if (br.brukskategori == enBrukskategori.Bolig && (OppdaterSjekkListe || OppdaterAreal2 || VarUkjent)) br.antallPersoner = beboereIBygg;
                    // Owner name and address are copied only when non-blank, so a blank source
                    // value never erases existing owner data.
                    if (InkluderEierInfo)
                    {
                        if (BrENavn.ContainsKey(ByggNr) &&
                            BrENavn[ByggNr].ContainsKey(element.Key) &&
                            BrENavn[ByggNr][element.Key].Trim().Length > 0)
                        {
                            br.eierNavn = BrENavn[ByggNr][element.Key].Trim();
                        }
                        if (BrEAdresse.ContainsKey(ByggNr) &&
                            BrEAdresse[ByggNr].ContainsKey(element.Key) &&
                            BrEAdresse[ByggNr][element.Key].Trim().Length > 0)
                        {
                            br.eierAdresse = BrEAdresse[ByggNr][element.Key].Trim();
                        }
                    }
                }
                // The new-units warning fires only if the building already had numbered units. A
                // building with no numbered units gets its units without a warning.
                LagtTilNyeBruksenheter = NyeBrNrIndex.Count > 0 && BrNrIndex.Count > 0;
                
                AlleEksisterendeOppdatert = true;
                // This becomes false if any existing numbered unit was missing from the source.
                // With no existing numbered units it stays true.
                foreach (var element in BrNrPresentAtMatrikkel)
                {
                    AlleEksisterendeOppdatert &= element.Value;
                }
            }
            else
            {
                // The dwelling count is the number of distinct unit numbers after trimming and
                // upper-casing. For example, "h0101" and "H0101 " count once. Without unit
                // numbers, field 16 is used.
                Dictionary<string, bool> alleBrukEnrBeh = new Dictionary<string, bool>();
                int AntBoligerFraMatr;
                if (BrENummer.ContainsKey(ByggNr))
                {
                    foreach (KeyValuePair<int, string> kvp in BrENummer[ByggNr])
                    {
                        alleBrukEnrBeh[kvp.Value.Trim().ToUpper()] = true;
                    }
                    AntBoligerFraMatr = alleBrukEnrBeh.Count;
                }
                else
                {
                    AntBoligerFraMatr = CU.Str2Int(Deler[16]);
                }

                if (AntBoligerFraMatr > 0)
                {
                    Bruksenhet br;
                    // The building is given at least one unit, a placeholder marked "DUMMY" with
                    // number "9999", so the steps below always have a first unit.
                    if (b.bruksenheter.Count == 0)
                    {
                        br = new Bruksenhet(b, Guid.NewGuid().ToByteArray());
                        br.brukskategori = enBrukskategori.Ukjent;
                        br.beskrivelse = "DUMMY";
                        br.bruksenhetsnummer = "9999";
                        b.bruksenheter.Add(br);
                    }
                    else
                    {
                        br = b.bruksenheter[0];
                    }

                    // A building with a single unit is classified from the type flags in the
                    // priority order dwelling, school, health, noise-sensitive. If no flag is set,
                    // the category stays as it was.
                    if (b.bruksenheter.Count == 1 && (br.brukskategori == enBrukskategori.Ukjent || OppdaterSjekkListe))
                    {
                        if (bt.ErBolig)
                            br.brukskategori = enBrukskategori.Bolig;
                        else if (bt.ErSkole)
                            br.brukskategori = enBrukskategori.SkoleBarnehage;
                        else if (bt.ErHelse)
                            br.brukskategori = enBrukskategori.SykehusEldreInst;
                        else if (bt.Støyfølsom)
                            br.brukskategori = enBrukskategori.AnnenStøyfølsom;
                    }

                    // Distributing the dwelling count runs only in wash mode. In import mode the
                    // method stops after the placeholder and classification steps.
                    if (VaskEksisterende)
                    {
                        // A dwelling must exist before distribution. The first dwelling found is
                        // used, or else the first unknown DUMMY/9999 placeholder is converted; if
                        // neither exists, a new DUMMY dwelling is added.
                        bool FantBolig = false;
                        foreach (Bruksenhet bhet in b.bruksenheter)
                        {
                            if (bhet.brukskategori == enBrukskategori.Bolig)
                            {
                                FantBolig = true;
                                break;
                            }
                            else if (bhet.brukskategori == enBrukskategori.Ukjent && bhet.beskrivelse == "DUMMY" && bhet.bruksenhetsnummer == "9999")
                            {
                                bhet.brukskategori = enBrukskategori.Bolig;
                                FantBolig = true;
                                break;
                            }
                        }
                        if (!FantBolig)
                        {
                            br = new Bruksenhet(b, Guid.NewGuid().ToByteArray());
                            br.brukskategori = enBrukskategori.Bolig;
                            br.beskrivelse = "DUMMY";
                            br.bruksenhetsnummer = "9999";
                            b.bruksenheter.Add(br);
                        }

                        // First pass: each dwelling that represents no others uses up one from the
                        // count and gets residents if it has none or the checklist bit is set.
                        // Once the count runs out, further such dwellings get zero persons under
                        // the checklist bit.
                        foreach (Bruksenhet bhet in b.bruksenheter)
                        {
                            if (bhet.brukskategori == enBrukskategori.Bolig && !bhet.representerer)
                            {
                                if (AntBoligerFraMatr > 0)
                                {
                                    if (bhet.antallPersoner <= 0 || OppdaterSjekkListe) bhet.antallPersoner = beboereIBygg;
                                    --AntBoligerFraMatr;
                                }
                                else
                                {
                                    bhet.representererAnt = 0;
                                    bhet.representerer = bhet.representererAnt > 0;
                                    if (OppdaterSjekkListe) bhet.antallPersoner = 0;
                                }
                            }
                        }

                        // Second pass: a representing dwelling with representererAnt n stands for
                        // 1 + n units. If too few remain, it shrinks to the remainder. For
                        // example, with 3 left and n = 5, n becomes 2 so it covers 3, and the
                        // count drops to 0.
                        foreach (Bruksenhet bhet in b.bruksenheter)
                        {
                            if (bhet.brukskategori == enBrukskategori.Bolig && bhet.representerer && bhet.representererAnt != 0)
                            {
                                int antLeiligheter = 1 + bhet.representererAnt;
                                if (AntBoligerFraMatr >= antLeiligheter)
                                {
                                    if (bhet.antallPersoner <= 0 || OppdaterSjekkListe) bhet.antallPersoner = beboereIBygg;
                                    AntBoligerFraMatr -= antLeiligheter;
                                }
                                else
                                {
                                    bhet.representererAnt = Math.Max(0, AntBoligerFraMatr - 1);
                                    bhet.representerer = bhet.representererAnt > 0;
                                    if (bhet.antallPersoner <= 0 || OppdaterSjekkListe) bhet.antallPersoner = beboereIBygg;
                                    if (AntBoligerFraMatr <= 0 && OppdaterSjekkListe) bhet.antallPersoner = 0;
                                    AntBoligerFraMatr = 0;
                                }
                            }
                        }

                        // Any leftover count is folded into the first dwelling, which is certain
                        // to exist from the step above. For example, a non-representing dwelling
                        // with 4 left gets representererAnt = 1 + 4 − 1 = 4, standing for 5 units.
                        if(AntBoligerFraMatr > 0)
                        {
                            br = null;
                            foreach (Bruksenhet bhet in b.bruksenheter)
                            {
                                if (bhet.brukskategori == enBrukskategori.Bolig)
                                {
                                    br = bhet;
                                    break;
                                }
                            }
                            int antLeiligheter;
                            if (br.representerer)
                                antLeiligheter = 1 + br.representererAnt;
                            else
                                antLeiligheter = 1;
                            br.representererAnt = antLeiligheter + AntBoligerFraMatr - 1;
                            br.representerer = true;
                            if (br.antallPersoner <= 0 || OppdaterSjekkListe) br.antallPersoner = beboereIBygg;
                            AntBoligerFraMatr = 0;
                        }
                    }
                }
            }

            // Legg til autogenrereringstekst, kun i dummybruksenhetene og de nye bruksenhetene
            foreach (Bruksenhet bhet in b.bruksenheter)
            {
                // The "DUMMY" and "REAL" markers set above are replaced by readable descriptions,
                // and the units are flagged autogenerert.
                if (bhet.beskrivelse == "DUMMY")
                {
                    bhet.beskrivelse = "Dummy bruksenhet autoopprettet ved import/vask mot matrikkel";
                    bhet.autogenerert = true;
                }
                else if (bhet.beskrivelse == "REAL")
                {
                    bhet.beskrivelse = "Bruksenhet autoopprettet ved import/vask mot matrikkel";
                    bhet.autogenerert = true;
                }

            }
            // Kommentarer
            string kc_endret_utilstrekkelig_bruksenhetsinfo_i_matrikkelen = "Advarsel: Ved vasking mot matrikkel ble ikke alle eksisterende bruksenheter oppdatert. ";
            // Each warning is appended only if its exact text is not already in kommentarer, so
            // repeated washes do not duplicate it. Entries are separated by CRLF.
            string kc_ny = "Advarsel: Ved vasking mot matrikkel ble det lagt til bruksenheter med andre nummer enn eksisterende. ";

            bool LagtTilKommentar = false;
            if (LagtTilNyeBruksenheter && !b.kommentarer.Contains(kc_ny))
            {
                if (b.kommentarer.Length > 0) b.kommentarer += "\r\n";
                b.kommentarer += kc_ny;
                LagtTilKommentar = true;
            }
            if (!AlleEksisterendeOppdatert && 
                !b.kommentarer.Contains(kc_endret_utilstrekkelig_bruksenhetsinfo_i_matrikkelen))
            {
                if (b.kommentarer.Length > 0) b.kommentarer += "\r\n";
                b.kommentarer += kc_endret_utilstrekkelig_bruksenhetsinfo_i_matrikkelen;
                LagtTilKommentar = true;
            }

            if (LagtTilKommentar)
            {
                // This follow-up sentence is not checked for presence, so it is appended again
                // every time a new warning is added.
                b.kommentarer += "\r\nManuell opprydding kan være nødvendig. ";
            }

            // The flag is cleared before the notification so that "endretDen" is raised for the
            // finished building.
            b._isUpdating = false;
            b.CallNotifyPropChanged("endretDen");
        }

        /// <summary>
        /// Acts only in wash mode and only on buildings already in ByggIndex. It never creates
        /// buildings or units.
        /// </summary>
        private static void MatrikkelEier2Bygning(string BnrS,
                                                    Dictionary<int, Dictionary<int, string>> BrENavn,
                                                    Dictionary<int, Dictionary<int, string>> BrEAdresse,
                                                    Dictionary<int, Dictionary<int, string>> BrENummer,
                                                    bool VaskEksisterende,
                                                    SBindingList<Bygning> Bygninger,
                                                    Dictionary<int, int> ByggIndex,
                                                    clsSignal Signal)
        {
            int nBnr;
            bool AlleEksisterendeOppdatert = true;
            bool FantNyeBruksenheter = false;
            // A building number that is not an integer skips the call.
            if (!int.TryParse(BnrS, out nBnr)) return;

            Bygning b;
            if (VaskEksisterende && ByggIndex.ContainsKey(nBnr))
            {
                b = Bygninger[ByggIndex[nBnr]];
                b._isUpdating = true;
            }
            else
                return;

            // Without unit numbers for the building, both flags keep their defaults, so no warning
            // is added and only the notification is raised.
            if (BrENummer.ContainsKey(nBnr))
            {
                // The same index of existing non-blank unit numbers as in Matrikkel2Bygning,
                // matched untrimmed and case-sensitively. NyeBrNr collects incoming numbers that
                // match no existing unit.
                Dictionary<string, int> BrNrIndex = new Dictionary<string, int>();
                Dictionary<string, bool> BrNrPresentAtMatrikkel = new Dictionary<string, bool>();
                Dictionary<string, bool> NyeBrNr = new Dictionary<string, bool>();

                for (int i = 0; i < b.bruksenheter.Count; i++)
                {
                    if (b.bruksenheter[i].bruksenhetsnummer.Trim().Length > 0)
                    {
                        BrNrIndex[b.bruksenheter[i].bruksenhetsnummer] = i;
                        BrNrPresentAtMatrikkel[b.bruksenheter[i].bruksenhetsnummer] = false;
                    }
                }
                Bruksenhet br;
                foreach (var element in BrENummer[nBnr].OrderBy(pair => pair.Value))
                {
                    // Matched units take the owner name and address when non-blank and are marked
                    // as seen. Unmatched numbers are only recorded.
                    if (BrNrIndex.ContainsKey(element.Value))
                    {
                        br = b.bruksenheter[BrNrIndex[element.Value]];
                        if (BrENavn.ContainsKey(nBnr) &&
                            BrENavn[nBnr].ContainsKey(element.Key) &&
                            BrENavn[nBnr][element.Key].Trim().Length > 0)
                        {
                            br.eierNavn = BrENavn[nBnr][element.Key].Trim();
                        }
                        if (BrEAdresse.ContainsKey(nBnr) &&
                            BrEAdresse[nBnr].ContainsKey(element.Key) &&
                            BrEAdresse[nBnr][element.Key].Trim().Length > 0)
                        {
                            br.eierAdresse = BrEAdresse[nBnr][element.Key].Trim();
                        }
                        BrNrPresentAtMatrikkel[element.Value] = true;
                    }
                    else
                    {
                        NyeBrNr[element.Value] = true;
                    }
                }
                
                AlleEksisterendeOppdatert = true;
                // This becomes false if any existing numbered unit did not appear in the source.
                // With none it stays true.
                foreach (var element in BrNrPresentAtMatrikkel)
                {
                    AlleEksisterendeOppdatert &= element.Value;
                }

                FantNyeBruksenheter = NyeBrNr.Count > 0;
            }

            // Kommentarer
            string kc_endret_utilstrekkelig_bruksenhetsinfo_i_matrikkelen = "Advarsel: Ved vasking mot matrikkel ble det oppdaget bruksenheter i matrikkel som ikke samsvarer med noen eksisterende bruksenheter. Disse er IKKE lagt til. ";
            string kc_ny_boligbygg = "Advarsel: Ved vasking mot matrikkel ble ikke alle eksisterende bruksenheter oppdatert. ";

            bool LagtTilKommentar = false;
            if (FantNyeBruksenheter && !b.kommentarer.Contains(kc_endret_utilstrekkelig_bruksenhetsinfo_i_matrikkelen))
            {
                if (b.kommentarer.Length > 0) b.kommentarer += "\r\n";
                b.kommentarer += kc_endret_utilstrekkelig_bruksenhetsinfo_i_matrikkelen;
                LagtTilKommentar = true;
            }
            if (!AlleEksisterendeOppdatert &&
                !b.kommentarer.Contains(kc_ny_boligbygg))
            {
                if (b.kommentarer.Length > 0) b.kommentarer += "\r\n";
                b.kommentarer += kc_ny_boligbygg;
                LagtTilKommentar = true;
            }

            if (LagtTilKommentar)
            {
                // Appended whenever at least one warning was added in this call, without checking
                // for an earlier copy.
                b.kommentarer += "\r\nManuell opprydding kan være nødvendig. ";
            }

            b._isUpdating = false;
            b.CallNotifyPropChanged("endretDen");
        }

        /// <summary>
        /// Updates only the coordinates of a building already in ByggIndex, using the same 18-field
        /// layout as Matrikkel2Bygning.
        /// </summary>
        private static void MatrikkelKoord2Bygning(string[] Deler,
                                                    SBindingList<Bygning> Bygninger,
                                                    Dictionary<int, int> ByggIndex,
                                                    clsSignal Signal)
        {
            if (Deler.Length < 18)
            {
                throw new Exception("Feil i syntaks. Følgende felt må finnes:\n(0)ByggNr, (1)Gatenavn, (2)Gatenavnkode, (3)Husnummer, (4)Bokstav, (5)Undernummer, (6)Postnr, (7)Poststed,\n(8)Kommunenummer, (9)Gnr, (10)Bnr, (11)ByggTypeNr, (12)Antall etasjer, (13)Byggstatuskode-dato,\n(14)KoordNord, (15)KoordØst, (16)Antall boliger, (17)Byggstatuskode");
            }
            int ByggNr;
            // Records with a non-integer building number, or buildings not in the index, are
            // skipped before _isUpdating is touched.
            if (!int.TryParse(Deler[0], out ByggNr)) return;

            Bygning b;
            if (ByggIndex.ContainsKey(ByggNr))
            {
                b = Bygninger[ByggIndex[ByggNr]];
                b._isUpdating = true;
            }
            else
                return;

            string KoordNord = Deler[14].Trim();
            string KoordEast = Deler[15].Trim();
            if (KoordNord.Length > 0 && KoordEast.Length > 0)
            {
                // Parsed as in Matrikkel2Bygning. A blank field or a pair that is both zero keeps
                // the stored position.
                double n = Convert.ToDouble(CU.ConvertDecimalToCurrentCulture(KoordNord));
                double o = Convert.ToDouble(CU.ConvertDecimalToCurrentCulture(KoordEast));
                if (n != 0 || o != 0)
                {
                    b.posisjonN = n;
                    b.posisjonE = o;
                }
            }
            b._isUpdating = false;
            b.CallNotifyPropChanged("endretDen");
        }

        #endregion

    }
}
