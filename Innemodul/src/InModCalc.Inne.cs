/*
 * Adds the outdoor road-noise contribution of one road section into indoor accumulators owned by
 * the caller. Each method divides an outdoor per-band spectrum by Reduk, multiplies it by Korr and
 * adds the result into the three rows of AkkPPSpek, and in some cases into the night accumulator
 * AkkPPSpekNgt. Each method then overwrites LV._BidragLEQ with Aweight of the summed spectrum. The
 * accumulators and the max-level dictionaries are changed in place, so repeated calls for several
 * road sections add up in them. InCalcRoad also keeps, for each segment ID and vehicle class, the
 * loudest night pass-by level and a scaled level distribution. InCalcSpekt also raises the
 * caller's LmaxNnivå.
 */
using static CommonUtils.dataset1;
using System;
using System.Collections.Generic;

namespace Innemodul
{
    public static partial class InModCalc
    {
        //Summer opp lydvegsbidrag fra all trafikk på en vegstrekning
        public static void InCalcRoad(Lydveg LV, StøyInne SI, Utesituasjon US, Object BLOB, double[] Reduk, double Korr,
                                      double[][] AkkPPSpek, double[] AkkPPSpekNgt,
                                      Dictionary<string, double[]> MaxLevelsNgt, Dictionary<string, double[,]> DistrLevelsNgt, Dictionary<string, int[]> IdxAkkLevNgt)
        {
            int i, k, l, p, s, e, ve, su, ob, os;

            int numClasses, numFrequencyBands, numSegments;

            UtvGrNorCalcBlob blobNor = BLOB as UtvGrNorCalcBlob;
            UtvGrunnlagBlob blob = BLOB as UtvGrunnlagBlob;

            string cid;
            double levNatt, levMax;
            int[] IdxAkkLevNgt1;

            Dictionary<string, double[]> MaxLevelsNgt1 = null;
            Dictionary<string, double[,]> DistrLevelsNgt1 = null;
            Dictionary<string, int[]> IdxAkkLevNgt1a = null;

            if (blobNor != null)
            {
                numClasses = blobNor.NumClasses; numFrequencyBands = blobNor.NumFrequencies; numSegments = blobNor.NumSegments;
                // On this path, per-ID results go into local dictionaries first. Only the one
                // segment picked from them later is written into the caller's dictionaries. On the
                // other path, every segment is written to the caller's dictionaries directly.
                MaxLevelsNgt1 = new Dictionary<string, double[]>();
                DistrLevelsNgt1 = new Dictionary<string, double[,]>();
                IdxAkkLevNgt1a = new Dictionary<string, int[]>();
            }
            else
            {
                numClasses = blob.AntallMengdeklasser;
                numFrequencyBands = blob.AntallFrekvensbånd;
                numSegments = blob.AntallSegment;
            }


            double[] spek = new double[numFrequencyBands];
            double[] AkkLAF = new double[numFrequencyBands];

            for (s = 0; s < numFrequencyBands; s++)
            {
                AkkLAF[s] = US._AkkPPSpek[0, s] / Reduk[s] * Korr + US._AkkPPSpek[1, s] / Reduk[s] * Korr + US._AkkPPSpek[2, s] / Reduk[s] * Korr;
                AkkPPSpek[0][s] += US._AkkPPSpek[0, s] / Reduk[s] * Korr;
                AkkPPSpek[1][s] += US._AkkPPSpek[1, s] / Reduk[s] * Korr;
                AkkPPSpek[2][s] += US._AkkPPSpek[2, s] / Reduk[s] * Korr;
                AkkPPSpekNgt[s] += US._AkkPPSpek[2, s] * 3 / Reduk[s] * Korr;
            }
            // This value is overwritten, not summed. AkkPPSpek, by contrast, keeps adding up
            // across calls.
            LV._BidragLEQ = Aweight(AkkLAF);

            if (blobNor != null)
            {

                // With nidmax at -1 and maxlevmax at -999, no segment is chosen unless some
                // percentile level computed below goes strictly above -999.
                int nidmax = -1;
                double maxlevmax = -999D;

                for (s = 0; s < numSegments; s++)
                {
                    // Segments with a blank ID are skipped. Segments that share an ID share one
                    // entry, so the maximum for each class spans all of them.
                    cid = blobNor.Segmentdata[s].SegmentID.Trim();
                    if (cid.Length != 0)
                    {
                        // ve selects the column of RoadNormDistr used for the distribution of this
                        // segment.
                        ve = US._idxVeloDistr[s];

                        if (!MaxLevelsNgt1.ContainsKey(cid))
                        {
                            // New arrays start at zero. A class level is therefore only recorded
                            // if levMax is above 0.
                            MaxLevelsNgt1.Add(cid, new double[numClasses]);
                            DistrLevelsNgt1.Add(cid, new double[numClasses, RoadNormDistrSize]);
                            IdxAkkLevNgt1a.Add(cid, new int[numClasses]);
                        }

                        for (p = 0; p < numClasses; p++)
                        {
                            if (US._FastSpek[s, p] != null)
                            {
                                // A class with no night traffic (zero or negative) leaves its slot
                                // untouched.
                                levNatt = US._ÅDTNatt[s][p] * 0.1;
                                if (levNatt <= 0) continue;

                                // Class 0 takes table 0 of RoadNormDistr. Every other class takes
                                // table 1.
                                bool pLightSpeed = (p == 0) ? true : false;

                                for (i = 0; i < numFrequencyBands; i++)
                                {
                                    spek[i] = US._FastSpek[s, p][i] / Reduk[i] * Korr;
                                }

                                // If Aweight returns 0, Log10 yields negative infinity, which
                                // never beats the stored value.
                                levMax = 10 * Math.Log10(Aweight(spek));

                                if (levMax > MaxLevelsNgt1[cid][p])
                                {
                                    MaxLevelsNgt1[cid][p] = levMax;
                                    // The level becomes a bin index in tenths of a dB, shifted by
                                    // RoadNormDistrStartOffset. For example, 55.34 dB rounds to
                                    // 553 before the offset is subtracted. Math.Round rounds exact
                                    // halves to the even neighbour.
                                    IdxAkkLevNgt1a[cid][p] = (int)Math.Round(levMax * 10) - RoadNormDistrStartOffset;
                                    // The distribution is only replaced when a new maximum is
                                    // found. So for each ID and class, it belongs to the loudest
                                    // segment seen so far, scaled by that segment's night traffic.
                                    for (k = 0; k < RoadNormDistrSize; k++) DistrLevelsNgt1[cid][p, k] = levNatt * RoadNormDistr[pLightSpeed ? 0 : 1][k, ve];
                                }
                            }
                        }
                        //hent frem indeksen til det segmentet som kan gi største utbredelsen av L48
                        //vanligvis det segmentet med størst døgntrafikk
                        foreach (KeyValuePair<string, double[,]> sg in DistrLevelsNgt1)
                        {
                            // All classes of one ID are summed here into a single histogram with
                            // bins in tenths of a dB.
                            double[] AkkLevNgt = new double[numAkkLevNgt];
                            IdxAkkLevNgt1 = IdxAkkLevNgt1a[sg.Key];
                            int d = sg.Value.GetLength(1);
                            for (p = 0; p < sg.Value.GetLength(0); p++)
                            {

                                // IdxAkkLevNgt1[p] is where entry 0 of class p's distribution
                                // lands in the histogram.
                                int s1 = IdxAkkLevNgt1[p], s2;
                                int r1, r2;

                                // A negative start drops the first -s1 entries of the
                                // distribution. For example, a start of -5 places entries 5 to d-1
                                // into bins 0 to d-6.
                                if (s1 < 0)
                                {
                                    r1 = -s1;
                                    s1 = 0;
                                }
                                else r1 = 0;

                                r2 = r1;
                                s2 = s1 + (d - r1) - 1;
                                // The tail is clipped at the last bin. If s1 itself is past the
                                // end, s2 falls below s1 and nothing is added.
                                if (s2 >= AkkLevNgt.Length) s2 = AkkLevNgt.Length - 1;

                                for (k = s1; k <= s2; k++)
                                {
                                    AkkLevNgt[k] += sg.Value[p, r2];
                                    r2++;
                                }
                            }

                            double aktot = 0, akmax = -999;
                            // Bins are summed from 1999 downward. The first bin at which the
                            // running total reaches 10 gives akmax = k/10. For example, empty bins
                            // down to 1600, then 4 at bin 1599 and 7 at bin 1598, give 159.8. If
                            // the total never reaches 10, akmax stays at -999 and cannot win.
                            for (k = 1999; k >= 0; k--)
                            {
                                aktot += AkkLevNgt[k];
                                if (aktot >= 10)
                                {
                                    akmax = (double)k / 10.0;
                                    break;
                                }
                            }

                            if (akmax > maxlevmax)
                            {
                                maxlevmax = akmax;
                                // This stores the outer-loop segment index s, not the ID of the
                                // dictionary entry that raised the maximum.
                                nidmax = s;
                            }
                        }
                    }
                }

                //Finn stedet der L48 er størst (ikke nødvendigvis det segmentet med største trafikken)
                //for segmentet med størst L48 observert over 10 % av tiden
                if (nidmax >= 0)
                {
                    // The chosen segment's classes are recomputed into the caller's dictionaries.
                    // These persist across calls, so the maximum also competes with values left by
                    // earlier road sections under the same ID.
                    cid = blobNor.Segmentdata[nidmax].SegmentID.Trim();
                    ve = US._idxVeloDistr[nidmax];

                    if (!MaxLevelsNgt.ContainsKey(cid))
                    {
                        MaxLevelsNgt.Add(cid, new double[numClasses]);
                        DistrLevelsNgt.Add(cid, new double[numClasses, RoadNormDistrSize]);
                        IdxAkkLevNgt.Add(cid, new int[numClasses]);
                    }

                    for (p = 0; p < numClasses; p++)
                    {
                        if (US._FastSpek[nidmax, p] != null)
                        {
                            levNatt = US._ÅDTNatt[nidmax][p] * 0.1;
                            if (levNatt <= 0) continue;

                            bool pLightSpeed = (p == 0) ? true : false;

                            for (i = 0; i < numFrequencyBands; i++)
                            {
                                spek[i] = US._FastSpek[nidmax, p][i] / Reduk[i] * Korr;
                            }

                            levMax = 10 * Math.Log10(Aweight(spek));

                            if (levMax > MaxLevelsNgt[cid][p])
                            {
                                MaxLevelsNgt[cid][p] = levMax;
                                IdxAkkLevNgt[cid][p] = (int)Math.Round(levMax * 10) - RoadNormDistrStartOffset;
                                for (k = 0; k < RoadNormDistrSize; k++) DistrLevelsNgt[cid][p, k] = levNatt * RoadNormDistr[pLightSpeed ? 0 : 1][k, ve];
                            }
                        }
                    }
                }
            }
            else
            {
                for (s = 0; s < numSegments; s++)
                {
                    cid = blob.Segmentdata[s].SegmentID.Trim();
                    if (cid.Length != 0)
                    {
                        // On this path, ve and su index the speed and surface dimensions of
                        // blob.Delbidrag, while ob is the RoadNormDistr column.
                        ve = US._idxVelo[s];
                        su = US._idxSurf[s];
                        ob = US._idxVeloDistr[s];

                        if (!MaxLevelsNgt.ContainsKey(cid))
                        {
                            MaxLevelsNgt.Add(cid, new double[numClasses]);
                            DistrLevelsNgt.Add(cid, new double[numClasses, RoadNormDistrSize]);
                            IdxAkkLevNgt.Add(cid, new int[numClasses]);
                        }

                        for (p = 0; p < numClasses; p++)
                        {
                            levNatt = US._ÅDTNatt[s][p] * 0.1;
                            if (levNatt <= 0) continue;

                            bool pLightSpeed = (p == 0) ? true : false;

                            for (i = 0; i < numFrequencyBands; i++)
                            {
                                // Delbidrag holds levels in hundredths of a dB. For example, 6000
                                // gives 10^6, which is 60 dB in energy terms.
                                spek[i] = Math.Pow(10, 0.001 * blob.Delbidrag[s, p, 1, i, ve, su]) / Reduk[i] * Korr;
                            }

                            levMax = 10 * Math.Log10(Aweight(spek));

                            if (levMax > MaxLevelsNgt[cid][p])
                            {
                                MaxLevelsNgt[cid][p] = levMax;
                                IdxAkkLevNgt[cid][p] = (int)Math.Round(levMax * 10) - RoadNormDistrStartOffset;
                                for (k = 0; k < RoadNormDistrSize; k++) DistrLevelsNgt[cid][p, k] = levNatt * RoadNormDistr[pLightSpeed ? 0 : 1][k, ob];
                            }
                        }
                    }
                }
            }
        }

        //Summer opp lydvegsbidrag fra all trafikk på en vegstrekning for NVDB-grunnlaget.
        public static void InCalcRoadNVDB(Lydveg LV, StøyInne SI, Utesituasjon US, NVDBGrunnlagBlob blob, double[] Reduk, double Korr,
                                                               double[][] AkkPPSpek, double[] AkkPPSpekNgt)
        {
            int i;
            // The band count is fixed at 27 here, regardless of the length of Reduk or LspekNorm.
            int numFrequencyBands = 27;
            double scale, ZKorr;
            double[] LspekNorm;
            double[] AkkLAF = new double[numFrequencyBands];
            string cid;

            LspekNorm = US._LeqSpekNorm;
            ZKorr = US._LeqZKorr;
            // Both the normalised outdoor spectrum and the outdoor LEQ must already exist,
            // otherwise an exception stops the calculation.
            if (LspekNorm == null) throw new Exception("Har ikke beregnet normalisert utendørs spekter");

            Støynivå Leq = US.utestøy.FinnNivå("LEQ");
            if (Leq == null) throw new Exception("Utendørs Leq-nivå er ikke gitt");
            // This converts dB to energy. For example, a Leq of 60 with ZKorr 0 gives a scale of
            // 1,000,000.
            scale = Math.Pow(10, 0.1 * (Leq.verdi + ZKorr));

            for (i = 0; i < numFrequencyBands; i++)
            {
                AkkLAF[i] = scale * LspekNorm[i] / Reduk[i] * Korr;
                // The energy is split over the three rows in fractions that sum to 1: one half,
                // one sixth and one third. The night accumulator and the max-level dictionaries
                // are not touched on this path.
                AkkPPSpek[0][i] += 0.5 * scale * LspekNorm[i] / Reduk[i] * Korr;
                AkkPPSpek[1][i] += 0.16666666666666666 * scale * LspekNorm[i] / Reduk[i] * Korr;
                AkkPPSpek[2][i] += 0.3333333333333333 * scale * LspekNorm[i] / Reduk[i] * Korr;
            }
            LV._BidragLEQ = Aweight(AkkLAF);
        }

        //Summer opp lydvegsbidrag fra all trafikk på vegstrekningen for SPEK-Statistikk-grunnlaget.
        public static void InCalcSpekt(Lydveg LV, StøyInne SI, Utesituasjon US, Støynivå Leq, Støynivå Lnight, Støynivå LmaxN,
                                       double[] Reduk, double Korr, double[][] AkkPPSpek, double[] AkkPPSpekNgt, ref double LmaxNnivå)
        {
            int i;
            int numFrequencyBands = 27;
            double scale, scale2, ZKorr, ZKorr2;
            double[] LspekNorm;
            double[] AkkLAF = new double[numFrequencyBands];
            string cid;

            LspekNorm = US._LeqSpekNorm;
            ZKorr = US._LeqZKorr;
            if (LspekNorm == null) throw new Exception("Har ikke beregnet normalisert utendørs spekter");

            // Leq is read without a null check, so callers must always supply it.
            scale = Math.Pow(10, 0.1 * (Leq.verdi + ZKorr));

            for (i = 0; i < numFrequencyBands; i++)
            {
                AkkLAF[i] = scale * LspekNorm[i] / Reduk[i] * Korr;
                AkkPPSpek[0][i] += 0.5 * scale * LspekNorm[i] / Reduk[i] * Korr;
                AkkPPSpek[1][i] += 0.16666666666666666 * scale * LspekNorm[i] / Reduk[i] * Korr;
                AkkPPSpek[2][i] += 0.3333333333333333 * scale * LspekNorm[i] / Reduk[i] * Korr;
            }
            LV._BidragLEQ = Aweight(AkkLAF);

            if (Lnight != null)
            {
                // The full night energy goes into the night accumulator, with the same ZKorr as
                // Leq and no split into rows.
                scale2 = Math.Pow(10, 0.1 * (Lnight.verdi + ZKorr));

                for (i = 0; i < numFrequencyBands; i++)
                {
                    AkkPPSpekNgt[i] += scale2 * LspekNorm[i] / Reduk[i] * Korr;
                }
            }

            if (LmaxN != null)
            {
                double[] LmaxSpekNorm = new double[numFrequencyBands];
                // If a normalised Lmax spectrum exists, it replaces the Leq spectrum from here on.
                // Otherwise the Leq shape is reused.
                if (US._LmaxSpekNorm != null) LspekNorm = US._LmaxSpekNorm;

                double LmaxNlevel;

                ZKorr2 = US._LmaxZKorr;

                scale = Math.Pow(10, 0.1 * (LmaxN.verdi + ZKorr2));

                for (i = 0; i < numFrequencyBands; i++)
                {
                    LmaxSpekNorm[i] = scale * LspekNorm[i] / Reduk[i] * Korr;
                }
                // Unlike InCalcRoad, no 10·log10 is applied. LmaxNnivå is therefore kept in the
                // units Aweight returns, and it only ever grows across calls.
                LmaxNlevel = Aweight(LmaxSpekNorm);
                if (LmaxNlevel > LmaxNnivå) LmaxNnivå = LmaxNlevel;
            }
        }

    }
}
