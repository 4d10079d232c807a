/*
 * Computes outdoor road noise indicators for a facade point from its stored extended calculation
 * basis, with A-weighting helpers that work on 27-band linear energy spectra. OutCalc loads the
 * basis, dispatches road sources by blob type and version, and writes any failure as a message on
 * every outdoor situation. In its finally block it runs CalcZKorr unless the NorCalc path or a
 * Grunnlag blob of version 2 or later was used. OutCalcRoad handles each outdoor situation in
 * turn: it prunes parameters for links no longer in the basis, accumulates day, evening and night
 * band energy from segment contributions weighted by RoadDistrFactor traffic plus a residual, and
 * writes Lden, Lnight, Leq, L5A and Lmax,night. Per-segment maximum fast levels and night level
 * distributions sit in dictionaries shared by all situations of one call.
 */
using CommonUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using static CommonUtils.dataset1;

namespace Innemodul {

    public static partial class InModCalc {
        /// <summary>
        /// Number of 0.1 dB bins in the accumulated night level distribution
        /// </summary>
        public const int numAkkLevNgt = 2000;

        /// <summary>
        /// Offset (in 0.1 dB) subtracted from the fast level when placing the level distribution
        /// </summary>
        public const int RoadNormDistrStartOffset = 200;

        /// <summary>
        /// Number of bins in each road level distribution
        /// </summary>
        public const int RoadNormDistrSize = 401;

        /// <summary>
        /// Number of velocities in the road level distribution matrix
        /// </summary>
        public const int RoadNormDistrNumVel = 9;

        /// <summary>
        /// A-weighting in dB for NFreq third-octave bands, starting at the band nearest First
        /// </summary>
        public static double[] GetAweighttable(double First, int NFreq) {
            double[] weights = new double[NFreq];
            // Snaps First to the nearest third-octave centre relative to 1 kHz. For First = 50,
            // 3·log2(0.05) ≈ -12.97 rounds to -13, and the next line sets First to 1000·2^(-13/3)
            // ≈ 49.6 Hz, so bands use exact base-2 centres rather than nominal values.
            int band = (int)Math.Round(3d * Math.Log10(First / 1000d) / Math.Log10(2d));
            First = 1000d * Math.Pow(2d, band / 3d);
            for (int i = 0; i < NFreq; i++) {
                // Each step of i raises the frequency by a third of an octave, a factor of 2^(1/3)
                // ≈ 1.26.
                double freq = First * Math.Pow(2d, i / 3d);
                double f2 = freq * freq;
                // This is the standard analytic A-weighting curve written in f² and squared to
                // give an energy factor. The leading scale brings the factor to about 1 at 1 kHz.
                weights[i] = 1.58489319246111 * Math.Pow(1.4884e+08 * f2 * f2 / ((f2 + 424.36) * (f2 + 1.4884e+08) * Math.Sqrt((f2 + 11599.29) * (f2 + 544496.41))), 2d);
                // Converts the energy factor to dB, so entries are strongly negative at low
                // frequencies and near 0 at 1 kHz.
                weights[i] = 10d * Math.Log10(weights[i]);
            }
            return weights;
        }

        /// <summary>
        /// A-weighted sum of a 27-band energy spectrum
        /// </summary>
        public static double Aweight(double[] spec) {
            int numFreq = 27;
            // The band frequencies are fixed by firstFreq below, so only a 27-band spectrum is
            // accepted; any other length throws ArgumentException.
            if (spec.Length != numFreq) {
                throw new ArgumentException("Antall frekvenser i spekteret må være 27");
            }
            // The lowest band is 16 third-octaves below 1 kHz, about 24.8 Hz, so the 27 bands run
            // up to 1000·2^(10/3) ≈ 10.1 kHz.
            double firstFreq = 1000d * Math.Pow(2d, -16d / 3d);
            double sum = 0d;
            for (int i = 0; i < numFreq; i++) {
                double freq = firstFreq * Math.Pow(2d, i / 3d);
                double f2 = freq * freq;
                // Same A-weighting energy factor as GetAweighttable, used in linear form. spec
                // must hold energies, not dB, and the result is a linear energy sum that callers
                // turn into dB with 10·log10.
                double weight = 1.58489319246111 * Math.Pow(1.4884e+08 * f2 * f2 / ((f2 + 424.36) * (f2 + 1.4884e+08) * Math.Sqrt((f2 + 11599.29) * (f2 + 544496.41))), 2d);
                sum += weight * spec[i];
            }
            return sum;
        }

        /// <summary>
        /// Unweighted sum of a 27-band energy spectrum
        /// </summary>
        public static double Zweight(double[] spec) {
            int numFreq = 27;
            // Same length rule as Aweight; no frequency weighting is applied, so the result is the
            // plain linear energy sum.
            if (spec.Length != numFreq) {
                throw new ArgumentException("Antall frekvenser i spekteret må være 27");
            }
            double sum = 0d;
            for (int i = 0; i < numFreq; i++) {
                sum += spec[i];
            }
            return sum;
        }

        /// <summary>
        /// Total energy of a 27-band energy spectrum
        /// </summary>
        public static double Spek2Lev(double[] spec) {
            int numFreq = 27;
            // Performs the same 27-band check and plain energy sum as Zweight; the result is
            // linear energy, not a level in dB.
            if (spec.Length != numFreq) {
                throw new ArgumentException("Antall frekvenser i spekteret må være 27");
            }
            double sum = 0d;
            for (int i = 0; i < numFreq; i++) {
                sum += spec[i];
            }
            return sum;
        }

        /// <summary>
        /// Calculate outdoor noise for the facade from its extended calculation basis
        /// </summary>
        public static void OutCalc(Fasadepunkt fp) {
            // When loading succeeds, exactly one of the three blob references ends up non-null.
            // The two flags record which one, and the finally block relies on them.
            UtvGrNorCalcBlob norCalcBlob = null;
            UtvGrunnlagBlob grunnlagBlob = null;
            NVDBGrunnlagBlob nvdbBlob = null;
            bool isNorCalc = false;
            bool isGrunnlag = false;
            try {
                byte[] data = fp.getUtvidetBeregningsgrunnlag();
                // With no stored basis the method returns at once, but the finally block still
                // runs CalcZKorr on every situation because both flags are false.
                if (data == null) {
                    return;
                }

                // The runtime type of the loaded object decides the path. The casts are tried in
                // the order NorCalc, Grunnlag, NVDB, and an object of none of these types throws,
                // which the catch turns into a message.
                object loaded = UtvGrNorCalcBlob.Load(data);
                norCalcBlob = loaded as UtvGrNorCalcBlob;
                if (norCalcBlob != null) {
                    isNorCalc = true;
                } else {
                    grunnlagBlob = loaded as UtvGrunnlagBlob;
                    if (grunnlagBlob != null) {
                        isGrunnlag = true;
                    } else {
                        nvdbBlob = loaded as NVDBGrunnlagBlob;
                        if (nvdbBlob == null) {
                            throw new Exception("Kunne ikke lese utvidet beregningsgrunnlag");
                        }
                    }
                }

                // Only road sources are calculated; any other source goes straight to the finally
                // block.
                if (fp.kilde.ErLik("VEG")) {
                    if (isNorCalc) {
                        OutCalcRoad(fp, norCalcBlob);
                    } else if (isGrunnlag) {
                        // Grunnlag blobs of version 2 or later go to OutCalcRoadOld and older ones
                        // to OutCalcRoadBug. The same version threshold decides CalcZKorr below.
                        if (grunnlagBlob.Versjon >= 2) {
                            OutCalcRoadOld(fp, grunnlagBlob);
                        } else {
                            OutCalcRoadBug(fp, grunnlagBlob);
                        }
                    } else {
                        OutCalcRoadNVDB(fp, nvdbBlob);
                    }
                }
            } catch (Exception ex) {
                // Any failure, including a load error, is written as the same message to every
                // outdoor situation of the facade.
                string melding = "Feil i OutCalc: " + ex.Message;
                foreach (Utesituasjon u in fp.utesituasjoner) {
                    u.melding = melding;
                }
            } finally {
                if (!isNorCalc) {
                    // CalcZKorr runs for NVDB blobs, Grunnlag blobs below version 2, missing data,
                    // non-road sources and failed loads. The isGrunnlag test comes first, so
                    // Versjon is read only when grunnlagBlob is set.
                    if (!isGrunnlag || grunnlagBlob.Versjon < 2) {
                        foreach (Utesituasjon u in fp.utesituasjoner) {
                            u.CalcZKorr();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculate road noise levels for all outdoor situations of the facade
        /// </summary>
        public static void OutCalcRoad(Fasadepunkt fp, UtvGrNorCalcBlob blob) {
            // The three dictionaries, keyed by trimmed segment ID, are created once per call and
            // shared by all situations. The maximum fast level per vehicle class, its 0.1 dB
            // offset and its scaled night distribution therefore carry over from earlier
            // situations to later ones.
            Utesituasjon situasjon = null;
            var maxFastLevel = new Dictionary<string, double[]>();
            var fastLevelDistr = new Dictionary<string, double[,]>();
            var fastLevelOffset = new Dictionary<string, int[]>();
            try {
                // Marks the facade as updating for the whole calculation; the outer finally clears
                // the flag even when an exception escapes.
                fp._IsUpdating = true;

                // Parameter types and noise units are looked up by name. The five unit names
                // collected below are the levels removed and rewritten for every situation.
                Parametertype parReferanselenke = fp.kilde.kildeutvalgsparametre.FinnParameter("Referanselenke");
                Parametertype parHastighet = fp.kilde.kildeparametre.FinnParameter("Hastighet");
                Parametertype parDekketype = fp.kilde.kildeparametre.FinnParameter("Dekketype");
                Parametertype parÅDT = fp.kilde.kildeparametre.FinnParameter("ÅDT");
                Parametertype parKveldandel = fp.kilde.kildeparametre.FinnParameter("Kveldandel");
                Parametertype parNattandel = fp.kilde.kildeparametre.FinnParameter("Nattandel");
                Parametertype parMiddelandel = fp.kilde.kildeparametre.FinnParameter("Middelandel");
                Parametertype parTungandel = fp.kilde.kildeparametre.FinnParameter("Tungandel");
                Parametertype parGrunnlagår = fp.kilde.kildeparametre.FinnParameter("Grunnlagår");
                Parametertype parPrognoseår = fp.kilde.kildeparametre.FinnParameter("Prognoseår");
                Parametertype enhetLeq = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Leq");
                Parametertype enhetLnight = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lnight");
                Parametertype enhetLden = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lden");
                Parametertype enhetL5A = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("L5A");
                Parametertype enhetLmaxNight = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lmax,night");
                var enhetsnavn = new List<string>() { enhetLden.parameternavn, enhetLeq.parameternavn, enhetLnight.parameternavn, enhetL5A.parameternavn, enhetLmaxNight.parameternavn };

                if (fp.utesituasjoner.Count == 0) {
                    throw new Exception("Fasadepunkt har ingen Utesituasjoner");
                }

                int numSegments = blob.NumSegments;
                int numClasses = blob.NumClasses;
                int numSrcHeights = blob.NumSrcHeights;
                int numFreq = blob.NumFrequencies;
                // Aweight accepts only 27 bands, so any other band count is rejected before the
                // situation loop.
                if (numFreq != 27) {
                    throw new Exception("Bare beregningsgrunnlag med 27 frekvensbånd er støttet");
                }

                double[] spec = new double[numFreq];

                var segmentIDs = new List<string>();
                // Collects trimmed, non-empty segment IDs; empty IDs mark unused segment slots,
                // which the per-situation loop also skips.
                for (int seg = 0; seg < numSegments; seg++) {
                    string segmentID = blob.Segmentdata[seg].SegmentID.Trim();
                    if (segmentID.Length != 0) {
                        segmentIDs.Add(segmentID);
                    }
                }

                for (int i = 0; i < fp.utesituasjoner.Count; i++) {
                    // Errors inside one situation are caught here, so a failure sets only that
                    // situation's message and the loop continues with the next.
                    try {
                        situasjon = fp.utesituasjoner[i];
                        // Clears the previous message; any warning or error from this run
                        // overwrites it.
                        situasjon.melding = "";

                        // Remove calculation parameters for links that are no longer part of the basis
                        for (int b = situasjon.beregningsgrunnlag.Count - 1; b >= 0; b--) {
                            // Walks backwards so RemoveAt does not shift entries still to be
                            // visited. The first selection parameter of each entry holds the link,
                            // which is trimmed and upper-cased before it is compared with the
                            // segment IDs.
                            string lenke = ((string)situasjon.beregningsgrunnlag[b].kildeutvalgparametre[0].verdi).Trim().ToUpper();
                            if (!segmentIDs.Contains(lenke)) {
                                situasjon.beregningsgrunnlag.RemoveAt(b);
                            }
                        }

                        // Rows 0, 1 and 2 accumulate linear energy per band for the day, evening
                        // and night periods produced by RoadDistrFactor.
                        situasjon._AkkPPSpek = new double[3, numFreq];
                        // Holds one fast spectrum per segment and class, filled only when that
                        // class sets a new maximum fast level.
                        situasjon._FastSpek = new double[numSegments, numClasses][];
                        situasjon._idxVeloDistr = new int[numSegments];
                        situasjon._ÅDTNatt = new double[numSegments][];
                        bool hasNight = false;
                        double maxL5A = 0d;

                        for (int seg = 0; seg < numSegments; seg++) {
                            // Allocated before the empty-ID check, so every segment slot has an
                            // array.
                            situasjon._ÅDTNatt[seg] = new double[numClasses];
                            string segmentID = blob.Segmentdata[seg].SegmentID.Trim();
                            if (segmentID.Length == 0) {
                                continue;
                            }

                            // The source identifier is used only in warning text; an empty one is
                            // shown as "-".
                            string kildeident = clsRefLink.HentKldident("Veg", segmentID, clsRefLink.EnumRefPriority.medium_notice, fp.bygning.bygningsnummer.ToString());
                            if (kildeident.Length == 0) {
                                kildeident = "-";
                            }
                            // Only segment 0 sets the link ID, and only when its ID is non-empty.
                            if (seg == 0) {
                                situasjon._koblingsIDFromTo = segmentID;
                            }
                            // The first time a segment ID is seen, its per-class maximum,
                            // distribution and offset storage is created; later situations reuse
                            // it.
                            if (!maxFastLevel.ContainsKey(segmentID)) {
                                maxFastLevel.Add(segmentID, new double[numClasses]);
                                fastLevelDistr.Add(segmentID, new double[numClasses, RoadNormDistrSize]);
                                fastLevelOffset.Add(segmentID, new int[numClasses]);
                            }

                            var segment = blob.Segmentdata[seg];
                            float speed = segment.Speed;
                            float adjustedSpeed = speed;
                            string dekketype = segment.RoadSurface;
                            float adt = segment.Q;
                            var dataYear = segment.DataYear;
                            var progYear = segment.ProgYear;

                            // Derives the evening, night, medium and heavy shares from the time
                            // factors, mask and adt, and receives this segment's night ÅDT array.
                            UtvGrNorCalcBlob.GetQDENTML(segment.TFac, blob.TMask, numClasses, adt, situasjon._ÅDTNatt[seg],
                                out float kveldandel, out float nattandel, out float middelandel, out float tungandel);
                            // The shares are percentages with a 0.01 tolerance for rounding.
                            // Exceeding it aborts this situation through the inner catch.
                            if (kveldandel + nattandel > 100.01) {
                                throw new Exception("Andel kveld og natt større enn 100%");
                            }
                            if (middelandel + tungandel > 100.01) {
                                throw new Exception("Andel middels og tung større enn 100%");
                            }
                            // Reassigned for each segment, so the last segment with a non-empty ID
                            // decides whether L5A is reported.
                            hasNight = nattandel > 0f;

                            // Each value is recorded against a fresh link parameter carrying the
                            // segment ID and a new GUID.
                            var lenkePar = new Kildeutvalgparameter(Guid.NewGuid().ToByteArray(), segmentID);
                            lenkePar.type = parReferanselenke;
                            FinnLeggtilBerPar(situasjon, parHastighet, adjustedSpeed, lenkePar);
                            FinnLeggtilBerPar(situasjon, parDekketype, dekketype, lenkePar);
                            FinnLeggtilBerPar(situasjon, parÅDT, adt, lenkePar);
                            FinnLeggtilBerPar(situasjon, parKveldandel, kveldandel, lenkePar);
                            FinnLeggtilBerPar(situasjon, parNattandel, nattandel, lenkePar);
                            FinnLeggtilBerPar(situasjon, parMiddelandel, middelandel, lenkePar);
                            FinnLeggtilBerPar(situasjon, parTungandel, tungandel, lenkePar);
                            FinnLeggtilBerPar(situasjon, parGrunnlagår, dataYear, lenkePar);
                            FinnLeggtilBerPar(situasjon, parPrognoseår, progYear, lenkePar);

                            // Find the nearest velocity in the distribution matrix
                            situasjon._idxVeloDistr[seg] = -1;
                            // Finds the nearest velocity by absolute difference; the strict
                            // comparison keeps the first velocity on ties.
                            float minDiff = float.MaxValue;
                            for (int v = 0; v < RoadNormDistrNumVel; v++) {
                                if (Math.Abs(adjustedSpeed - RoadNormDistrVel[v]) < minDiff) {
                                    situasjon._idxVeloDistr[seg] = v;
                                    minDiff = Math.Abs(adjustedSpeed - RoadNormDistrVel[v]);
                                }
                            }
                            // A gap above 5 only warns, and the closest column is still used. A
                            // later warning in the same situation replaces this one.
                            if (minDiff > 5f) {
                                situasjon.melding = "Advarsel i OutCalcRoad: Justert hastighet for " + segmentID + " (" + kildeident + ") avviker signifikant fra tilgjengelige hastigheter i fordelingsmatrise";
                            }

                            // Gives the traffic per class for day, evening and night, computed by
                            // RoadDistrFactor from the masked time factors and adt.
                            double[,] distr = RoadDistrFactor(numClasses, blob.TMask, segment.TFac, adt);

                            for (int cls = 0; cls < numClasses; cls++) {
                                for (int h = 0; h < numSrcHeights; h++) {
                                    for (int f = 0; f < numFreq; f++) {
                                        // Contributions are stored in dB and converted to energy
                                        // here. Index 0 of the fourth dimension feeds the period
                                        // sums, and speed/adjustedSpeed is 1 because adjustedSpeed
                                        // is copied from speed. Each class's energy is then
                                        // weighted by its traffic in each period.
                                        double energy = Math.Pow(10d, 0.1 * blob.Contributions[seg, cls, h, 0, f]) * (speed / adjustedSpeed);
                                        situasjon._AkkPPSpek[0, f] += energy * distr[cls, 0];
                                        situasjon._AkkPPSpek[1, f] += energy * distr[cls, 1];
                                        situasjon._AkkPPSpek[2, f] += energy * distr[cls, 2];
                                    }
                                }

                                // Classes whose night traffic is zero or negative add nothing to
                                // L5A or Lmax,night.
                                if (!(distr[cls, 2] <= 0d)) {
                                    double sigma;
                                    // sigma depends on class and speed. For class 0 below 30 it is
                                    // fixed at 5.5·e^-0.42 ≈ 3.61, which equals the formula at 30,
                                    // so the curve has no step; at 80 the formula gives
                                    // 5.5·e^-1.12 ≈ 1.80. Other classes use 4.1 below 50, close to
                                    // 10·e^-0.9 ≈ 4.07 at 50.
                                    if (cls == 0) {
                                        if (adjustedSpeed < 30d) {
                                            sigma = 5.5 * Math.Exp(-0.42);
                                        } else {
                                            sigma = 5.5 * Math.Exp(-0.7 * adjustedSpeed / 50d);
                                        }
                                    } else if (adjustedSpeed < 50d) {
                                        sigma = 4.1;
                                    } else {
                                        sigma = 10d * Math.Exp(-0.9 * adjustedSpeed / 50d);
                                    }
                                    // This is an energy factor of 1.64·sigma − 0.05·ln10·sigma²
                                    // dB. For sigma = 4.1 that is 6.72 − 1.94 ≈ 4.79 dB, a factor
                                    // of about 3.01.
                                    double l5Factor = Math.Pow(10d, (sigma * 1.64 - 0.05 * Math.Log(10d) * sigma * sigma) / 10d);
                                    // The shared distribution shape is scaled by 0.1 times the
                                    // class's night traffic. Class 0 uses the first distribution
                                    // table and every other class uses the second.
                                    double nightScale = distr[cls, 2] * 0.1;
                                    int vehicleIdx = cls == 0 ? 0 : 1;

                                    // Fresh arrays are made per class. The index-1 contributions
                                    // are summed over source heights, once raised by l5Factor for
                                    // L5A and once unscaled for the fast level.
                                    spec = new double[numFreq];
                                    double[] fastSpec = new double[numFreq];
                                    for (int h = 0; h < numSrcHeights; h++) {
                                        for (int f = 0; f < numFreq; f++) {
                                            double energy = Math.Pow(10d, 0.1 * blob.Contributions[seg, cls, h, 1, f]);
                                            spec[f] += l5Factor * energy;
                                            fastSpec[f] += energy;
                                        }
                                    }

                                    double l5Energy = Aweight(spec);
                                    double fastLevel = 10d * Math.Log10(Aweight(fastSpec));
                                    // maxL5A keeps the largest single segment-and-class energy
                                    // rather than a sum, and stays linear until the L5A step.
                                    if (l5Energy > maxL5A) {
                                        maxL5A = l5Energy;
                                    }
                                    // The stored maximum starts at 0 dB, so only fast levels above
                                    // 0 dB set a spectrum, offset and distribution.
                                    if (fastLevel > maxFastLevel[segmentID][cls]) {
                                        situasjon._FastSpek[seg, cls] = fastSpec;
                                        maxFastLevel[segmentID][cls] = fastLevel;
                                        // Places the distribution in 0.1 dB bins around the fast
                                        // level. A level of 65.3 dB gives 653 − 200 = 453, so bin
                                        // 0 is 45.3 dB and bin 400 is 85.3 dB.
                                        fastLevelOffset[segmentID][cls] = (int)Math.Round(fastLevel * 10d) - RoadNormDistrStartOffset;
                                        for (int b = 0; b < RoadNormDistrSize; b++) {
                                            // Copies the column for the nearest velocity,
                                            // replacing any distribution stored for a lower
                                            // earlier maximum.
                                            fastLevelDistr[segmentID][cls, b] = nightScale * RoadNormDistr[vehicleIdx][b, situasjon._idxVeloDistr[seg]];
                                        }
                                    }
                                }
                            }
                        }

                        // Residual contribution split on day, evening and night
                        for (int f = 0; f < numFreq; f++) {
                            // The residual is given in dB per band. Its energy is split 1/2, 1/6
                            // and 1/3 over day, evening and night, which sum to 1.
                            double residue = Math.Pow(10d, 0.1 * blob.LeqResidue[f]);
                            situasjon._AkkPPSpek[0, f] += 0.5 * residue;
                            situasjon._AkkPPSpek[1, f] += 1d / 6d * residue;
                            situasjon._AkkPPSpek[2, f] += 1d / 3d * residue;
                        }

                        // Old values for all five units are removed before this situation's levels
                        // are written.
                        situasjon.utestøy.FjernGamleStøynivå(enhetsnavn);

                        // Lden
                        for (int f = 0; f < numFreq; f++) {
                            // Evening energy is weighted by 3.16 (about +5 dB) and night energy by
                            // 10 (+10 dB) before A-weighting. spec is overwritten in full, so its
                            // previous contents do not matter.
                            spec[f] = situasjon._AkkPPSpek[0, f] + situasjon._AkkPPSpek[1, f] * 3.16 + situasjon._AkkPPSpek[2, f] * 10d;
                        }
                        double level = 10d * Math.Log10(Aweight(spec));
                        situasjon.utestøy.FinnLeggtilStøynivå(enhetLden, true, level);

                        // Lnight
                        for (int f = 0; f < numFreq; f++) {
                            // Scales the night energy by 24/8 = 3, about +4.77 dB.
                            spec[f] = situasjon._AkkPPSpek[2, f] * 24d / 8d;
                        }
                        level = 10d * Math.Log10(Aweight(spec));
                        situasjon.utestøy.FinnLeggtilStøynivå(enhetLnight, true, level);

                        // Leq
                        for (int f = 0; f < numFreq; f++) {
                            // Plain sum of the three periods; the same spectrum is also stored as
                            // the Leq spectrum.
                            spec[f] = situasjon._AkkPPSpek[0, f] + situasjon._AkkPPSpek[1, f] + situasjon._AkkPPSpek[2, f];
                        }
                        level = 10d * Math.Log10(Aweight(spec));
                        situasjon.utestøy.FinnLeggtilStøynivå(enhetLeq, true, level);
                        situasjon.utestøy.FinnLeggtilSpekter(enSpektertype.Leq, spec, false);

                        // L5A
                        level = maxL5A > 0d ? maxL5A : 1.2e-100;
                        if (hasNight) {
                            level = 10d * Math.Log10(level);
                        } else {
                            level = -999d;
                        }
                        situasjon.utestøy.FinnLeggtilStøynivå(enhetL5A, true, level);

                        // Lmax,night: level exceeded by 10 night events
                        double lmaxNight = -999d;
                        // Every segment ID in the shared dictionaries is checked, including IDs
                        // first seen in earlier situations, and the highest result wins.
                        foreach (KeyValuePair<string, double[,]> kv in fastLevelDistr) {
                            // The 2000 bins of 0.1 dB cover 0 to 199.9 dB; each class's 401-bin
                            // distribution is added at its offset.
                            double[] akkLev = new double[numAkkLevNgt];
                            int[] offsets = fastLevelOffset[kv.Key];
                            int distrSize = kv.Value.GetLength(1);
                            for (int cls = 0; cls < kv.Value.GetLength(0); cls++) {
                                int start = offsets[cls];
                                int skip;
                                // A negative offset drops the bins that would fall below 0 dB. An
                                // offset of −30 skips 30 source bins and copies bins 30 to 400
                                // into 0 to 370.
                                if (start < 0) {
                                    skip = -start;
                                    start = 0;
                                } else {
                                    skip = 0;
                                }
                                int src = skip;
                                int end = start + (distrSize - skip) - 1;
                                // Clipped so no bin lands past 199.9 dB; with offset 453 the copy
                                // covers bins 453 to 853.
                                if (end >= akkLev.Length) {
                                    end = akkLev.Length - 1;
                                }
                                for (int b = start; b <= end; b++) {
                                    akkLev[b] += kv.Value[cls, src];
                                    src++;
                                }
                            }

                            double sum = 0d;
                            double levelAt10 = -999d;
                            // Accumulates events from the loudest bin downwards. The first bin
                            // where the total reaches 10 gives the level in dB as bin/10; if the
                            // total never reaches 10, the segment yields −999.
                            for (int b = numAkkLevNgt - 1; b >= 0; b--) {
                                sum += akkLev[b];
                                if (sum >= 10d) {
                                    levelAt10 = b / 10d;
                                    break;
                                }
                            }
                            if (levelAt10 > lmaxNight) {
                                lmaxNight = levelAt10;
                            }
                        }
                        situasjon.utestøy.FinnLeggtilStøynivå(enhetLmaxNight, true, lmaxNight);
                    } catch (Exception ex) {
                        if (situasjon != null) {
                            situasjon.melding = "Feil i OutCalcRoad: " + ex.Message;
                        }
                    }
                }
            } catch (Exception ex) {
                // Failures before the situation loop, such as a band count other than 27, are
                // written to every situation.
                string melding = "Feil i OutCalcRoad: " + ex.Message;
                foreach (Utesituasjon u in fp.utesituasjoner) {
                    u.melding = melding;
                }
            } finally {
                fp._IsUpdating = false;
            }
        }

        /// <summary>
        /// Traffic per vehicle class and period (day, evening, night) from the masked time factors
        /// </summary>
        private static double[,] RoadDistrFactor(int ntc, bool[,,] TMask, float[,,][] TFac, double Q) {
            // Sums each class's time factors over the slots enabled in TMask for each period, then
            // multiplies by Q. For example, two enabled slots with factors 0.01 and 0.02 and Q =
            // 1000 give 30.
            double[,] factors = new double[ntc, 3];
            for (int cls = 0; cls < ntc; cls++) {
                for (int period = 0; period < 3; period++) {
                    // Each period spans 7 days by 12 slots in both the mask and the factor arrays,
                    // with the period as the first index.
                    for (int day = 0; day < 7; day++) {
                        for (int hour = 0; hour < 12; hour++) {
                            if (TMask[period, day, hour]) {
                                factors[cls, period] += TFac[period, day, hour][cls];
                            }
                        }
                    }
                    factors[cls, period] *= Q;
                }
            }
            return factors;
        }
    }
}
