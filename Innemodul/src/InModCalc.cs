/*
 * Turns precomputed road-noise data for a facade point into outdoor noise levels and spectra for
 * each of the point's outdoor situations. OutCalcRoadOld reads per-segment speed, surface and
 * traffic shares from a UtvGrunnlagBlob and records them as calculation parameters through
 * FinnLeggtilBerPar. It then accumulates day, evening and night energy spectra and a night
 * maximum-level distribution, and from these writes Lden, Leq, Lnight, L5A, Lmax,night and a Leq
 * spectrum. OutCalcRoadBug uses only the first segment of the same blob type, clears the stored
 * parameters and writes just a summed Leq spectrum. OutCalcRoadNVDB copies ready-made levels from
 * an NVDBGrunnlagBlob and applies a traffic correction. All three methods hold fp._IsUpdating true
 * while they run, report a failure in one situation in that situation's melding, and write a
 * failure outside the loop to every situation.
 */
using System;
using System.Collections.Generic;
using static CommonUtils.dataset1;

namespace Innemodul
{
    public static partial class InModCalc
    {
        /// <summary>
        /// For every outdoor situation of fp, rebuilds its calculation parameters and noise results
        /// from all segments in blob. Each segment's traffic is split into three vehicle classes
        /// and into day, evening and night. The sub-contributions are summed as energy into
        /// usit._AkkPPSpek, and the loudest night contribution per segment and class feeds the
        /// maximum-level distribution. Only blobs with 27 frequency bands are accepted.
        /// </summary>
        public static void OutCalcRoadOld(Fasadepunkt fp, UtvGrunnlagBlob blob)
        {
            int l, i, j, k, segment, numRoads, numAkserNedoverTekst, numVerdierPerDelbidrag, numAkkLevels, idxFrom, idxTo, idxSkip, idxVelo, idxSurf, vehClass;
            int[] RoadNormDistrSectionIdx;
            string strTmp;
            string dekke;
            string innId;
            double vel, velScale, cumSum, adtRaw, ADT;
            double dagRaw, kveldRaw, nattRaw, lettRaw, middelRaw, tungRaw, dag, kveld, natt, lett, middel, tung;
            double log10s, peakFactor, ngtScale, levelDistr, maxPeak, sumADTNatt, Laeq, LAFmax;
            double distrDag, distrKveld, distrNatt;
            double[] a86_d, a86_e, a86_n, l63hz, l125hz;
            Utesituasjon usit = null;
            Kildeutvalgparameter kup; 
            Parametertype kpRef, kpVel, kpFastDekke, kpADT, kpADTEnd, kpLettADTEnd, kpMiddelADTEnd, kpTungADTEnd, pt1, pt2, pt3, pt4, pt5;
            // These dictionaries are keyed by trimmed segment ID and are created once per call,
            // outside the situation loop. Entries made for one outdoor situation therefore remain
            // and are summed again into akkLevels for every later situation. akkNiv holds the
            // highest night level per class, normDistFrom holds the scaled distribution, and
            // normDistFromRef holds its start bin.
            Dictionary<string, double[]> akkNiv = new Dictionary<string, double[]>();
            Dictionary<string, double[,]> normDistFrom = new Dictionary<string, double[,]>();
            Dictionary<string, int[]> normDistFromRef = new Dictionary<string, int[]>();
            // Bins of the summed night maximum-level distribution; LAFmax reads bin i back as
            // level i/10. The bins are cleared before each situation is summed.
            double[] akkLevels = new double[InModCalc.numAkkLevNgt];

            try
            {
                // Set before any work and reset in the finally block, so it is false again after a
                // normal return, an inner failure or an outer failure.
                fp._IsUpdating = true;

                // The kilde lookups give the types under which speed, surface, ADT and the four
                // shares are stored for each segment.
                kpRef = fp.kilde.kildeutvalgsparametre.FinnParameter("Referanselenke");
                kpVel = fp.kilde.kildeparametre.FinnParameter("Hastighet");
                kpFastDekke = fp.kilde.kildeparametre.FinnParameter("Dekketype");
                kpADT = fp.kilde.kildeparametre.FinnParameter("ÅDT");
                kpADTEnd = fp.kilde.kildeparametre.FinnParameter("Kveldandel");
                kpLettADTEnd = fp.kilde.kildeparametre.FinnParameter("Nattandel");
                kpMiddelADTEnd = fp.kilde.kildeparametre.FinnParameter("Middelandel");
                kpTungADTEnd = fp.kilde.kildeparametre.FinnParameter("Tungandel");
                pt1 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Leq");
                pt2 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lnight");
                pt3 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lden");
                pt4 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("L5A");
                pt5 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lmax,night");
                // The names of the five noise units are passed to FjernGamleStøynivå so that old
                // values are removed before the new levels are added.
                var kortnavn = new List<string> { pt3.parameternavn, pt1.parameternavn, pt2.parameternavn, pt4.parameternavn, pt5.parameternavn };

                // With no situations, the outer catch has no situation to write the message to, so
                // the call only returns, with _IsUpdating reset.
                if (fp.utesituasjoner.Count == 0)
                {
                    throw new Exception("Fasadepunkt har ingen Utesituasjoner");
                }

                numRoads = blob.AntallSegment;
                numAkserNedoverTekst = blob.AntallMengdeklasser;
                numVerdierPerDelbidrag = blob.AntallFrekvensbånd;

                // The a86_* arrays hold one entry per quantity class. l63hz and l125hz hold one
                // entry per band and are reused as scratch arrays for several different sums
                // below.
                a86_d = new double[numAkserNedoverTekst];
                a86_e = new double[numAkserNedoverTekst];
                a86_n = new double[numAkserNedoverTekst];
                l63hz = new double[numVerdierPerDelbidrag];
                l125hz = new double[numVerdierPerDelbidrag];

                if (numVerdierPerDelbidrag != 27)
                    throw new System.Exception("Bare beregningsgrunnlag med 27 frekvensbånd er støttet");

                // Collects the non-empty trimmed segment IDs once; the list is used only to prune
                // calculation parameters in each situation.
                var allRoads = new List<string>();
                for (segment = 0; segment < numRoads; segment++)
                {
                    strTmp = blob.Segmentdata[segment].SegmentID.Trim();
                    if (strTmp.Length > 0) allRoads.Add(strTmp);
                }

                for (k = 0; k < fp.utesituasjoner.Count; k++) // For each outdoor situation
                {
                    try
                    {
                        usit = fp.utesituasjoner[k];

                        usit.melding = "";

                        // Walks backwards so that RemoveAt does not shift entries that have not
                        // yet been visited. An entry stays only if the trimmed, uppercased string
                        // in its first selection parameter equals an ID in allRoads exactly. The
                        // cast throws if that value is not a string, which ends this situation
                        // through its catch.
                        for (i = usit.beregningsgrunnlag.Count - 1; i >= 0; i--)
                        {
                            if (!allRoads.Contains(((string)usit.beregningsgrunnlag[i].kildeutvalgparametre[0].verdi).Trim().ToUpper()))
                                usit.beregningsgrunnlag.RemoveAt(i);
                        }

                        // Fresh buffers for each situation. Rows 0, 1 and 2 of _AkkPPSpek hold
                        // day, evening and night energy per band. The index arrays and _ÅDTNatt
                        // have one slot per segment, including segments that are skipped below
                        // because their ID is empty.
                        usit._AkkPPSpek = new double[3, numVerdierPerDelbidrag];
                        usit._idxVelo = new int[numRoads];
                        usit._idxSurf = new int[numRoads];
                        usit._idxVeloDistr = new int[numRoads];
                        usit._ÅDTNatt = new double[numRoads][];

                        // sumADTNatt decides later whether L5A is reported. maxPeak keeps the
                        // largest night peak energy over all segments and classes of this
                        // situation.
                        sumADTNatt = 0.0; maxPeak = 0.0;

                        for (segment = 0; segment < numRoads; segment++) // For each road
                        {
                            usit._ÅDTNatt[segment] = new double[numAkserNedoverTekst];

                            strTmp = blob.Segmentdata[segment].SegmentID.Trim();
                            // The night traffic row is allocated before this check, so a skipped
                            // segment keeps a row of zeros.
                            if (strTmp.Length == 0) continue;

                            // innId is used only in the speed warning text; an empty result is
                            // shown as "-".
                            innId = clsRefLink.HentKldident("Veg", strTmp, clsRefLink.EnumRefPriority.Vegsegment_kommune, fp.bygning.bygningsnummer.ToString());
                            if (innId.Length == 0) innId = "-";

                            // Only a non-empty first segment sets the link ID, with the fixed
                            // range 0.0 to 0.999999. If segment 0 has an empty ID, the value stays
                            // as it was.
                            if (segment == 0)
                                usit._koblingsIDFromTo = strTmp + " 0.0 0.999999";

                            if (!akkNiv.ContainsKey(strTmp))
                            {
                                akkNiv.Add(strTmp, new double[numAkserNedoverTekst]);
                                normDistFrom.Add(strTmp, new double[numAkserNedoverTekst, RoadNormDistrSize]);
                                normDistFromRef.Add(strTmp, new int[numAkserNedoverTekst]);
                            }

                            vel = Convert.ToDouble(blob.Segmentdata[segment].Parameter1[0]);
                            dekke = blob.Segmentdata[segment].Parameter2[0];

                            // Both indices are fixed at 0, so the Delbidrag lookups below always
                            // use the first speed slot and the first surface slot.
                            idxVelo = usit._idxVelo[segment] = 0;
                            idxSurf = usit._idxSurf[segment] = 0;

                            // The percent shares come from the blob. The *Raw copies keep the
                            // values as read, while the adjusted copies may be set back to 0 by
                            // the checks below.
                            blob.GetQDENTML(segment, numAkserNedoverTekst, out adtRaw, out kveldRaw, out nattRaw, out middelRaw, out tungRaw);

                            ADT = adtRaw;
                            kveld = kveldRaw;
                            natt = nattRaw;
                            middel = middelRaw;
                            tung = tungRaw;

                            // Day and light shares are the remainders to 100 %, floored at 0. For
                            // example, kveld 10 and natt 15 give dag 75, and middel 5 and tung 12
                            // give lett 83. Sums up to 100.01 are let through to allow for
                            // rounding; larger sums throw.
                            dagRaw = 100.0 - kveldRaw - nattRaw;
                            if (dagRaw < 0.0) dagRaw = 0.0;
                            lettRaw = 100.0 - middelRaw - tungRaw;
                            if (lettRaw < 0.0) lettRaw = 0.0;
                            dag = 100.0 - kveld - natt;
                            if (dag < 0.0) dag = 0.0;
                            lett = 100.0 - middel - tung;
                            if (lett < 0.0) lett = 0.0;
                            if (kveld + natt > 100.01) throw new System.Exception("Andel kveld og natt større enn 100%");
                            if (middel + tung > 100.01) throw new System.Exception("Andel middels og tung større enn 100%");

                            // A new selection parameter carrying the segment ID ties each stored
                            // value to this segment. FinnLeggtilBerPar either updates the matching
                            // parameter or adds a new one with a copy of this selection.
                            kup = new Kildeutvalgparameter(Guid.NewGuid().ToByteArray(), strTmp);
                            kup.type = kpRef;

                            FinnLeggtilBerPar(usit, kpVel, vel, kup);
                            FinnLeggtilBerPar(usit, kpFastDekke, dekke, kup);
                            FinnLeggtilBerPar(usit, kpADT, ADT, kup);
                            // Each warning replaces melding rather than appending to it, so only
                            // the last warning set in a situation is kept.
                            if (kveldRaw <= 0.0 && kveld > 0.0)
                            {
                                kveld = 0.0;
                                usit.melding = "Advarsel i OutCalcRoadOld: Kan ikke skalere trafikk fra mengde 0. Justert kveldandel satt tilbake til 0";
                            }
                            FinnLeggtilBerPar(usit, kpADTEnd, kveld, kup);
                            if (nattRaw <= 0.0 && natt > 0.0)
                            {
                                natt = 0.0;
                                usit.melding = "Advarsel i OutCalcRoadOld: Kan ikke skalere trafikk fra mengde 0. Justert nattandel satt tilbake til 0";
                            }
                            FinnLeggtilBerPar(usit, kpLettADTEnd, natt, kup);
                            if (middelRaw <= 0.0 && middel > 0.0)
                            {
                                middel = 0.0;
                                usit.melding = "Advarsel i OutCalcRoadOld: Kan ikke skalere trafikk fra mengde 0. Justert middelandel satt tilbake til 0";
                            }
                            FinnLeggtilBerPar(usit, kpMiddelADTEnd, middel, kup);
                            if (tungRaw <= 0.0 && tung > 0.0)
                            {
                                tung = 0.0;
                                usit.melding = "Advarsel i OutCalcRoadOld: Kan ikke skalere trafikk fra mengde 0. Justert tungandel satt tilbake til 0";
                            }
                            FinnLeggtilBerPar(usit, kpTungADTEnd, tung, kup);

                            // The shares become fractions, so that ADT × period share × class
                            // share gives a number of vehicles.
                            dagRaw /= 100.0;
                            kveldRaw /= 100.0;
                            nattRaw /= 100.0;
                            lettRaw /= 100.0;
                            middelRaw /= 100.0;
                            tungRaw /= 100.0;
                            dag /= 100.0;
                            kveld /= 100.0;
                            natt /= 100.0;
                            lett /= 100.0;
                            middel /= 100.0;
                            tung /= 100.0;

                            // Traffic per period and class, where index 0 is light, 1 is middle
                            // and 2 is heavy. For example, ADT 10000 with dag 0.75 and lett 0.83
                            // gives a86_d[0] = 6225, and natt 0.15 with tung 0.12 gives a86_n[2] =
                            // 180. Only indices 0 to 2 are filled, so the blob needs at least
                            // three quantity classes.
                            a86_d[0] = ADT * dag * lett;
                            a86_d[1] = ADT * dag * middel;
                            a86_d[2] = ADT * dag * tung;
                            a86_e[0] = ADT * kveld * lett;
                            a86_e[1] = ADT * kveld * middel;
                            a86_e[2] = ADT * kveld * tung;
                            a86_n[0] = ADT * natt * lett;
                            a86_n[1] = ADT * natt * middel;
                            a86_n[2] = ADT * natt * tung;

                            // Total night traffic over all segments and classes; a total of zero
                            // makes L5A -999.
                            sumADTNatt += a86_n[0] + a86_n[1] + a86_n[2];
                            usit._ÅDTNatt[segment][0] = a86_n[0];
                            usit._ÅDTNatt[segment][1] = a86_n[1];
                            usit._ÅDTNatt[segment][2] = a86_n[2];

                            // Picks the closest of the first nine speeds in RoadNormDistrVel. The
                            // strict comparison keeps the first candidate on a tie, so if the
                            // table held 60 and 70, a speed of 65 would keep 60. A gap above 5
                            // only sets a warning; the nearest column is still used.
                            usit._idxVeloDistr[segment] = -1;
                            velScale = Double.MaxValue;
                            for (i = 0; i < 9; i++)
                            {
                                if (Math.Abs(vel - RoadNormDistrVel[i]) < velScale)
                                {
                                    usit._idxVeloDistr[segment] = i;
                                    velScale = Math.Abs(vel - RoadNormDistrVel[i]);
                                }
                            }
                            if (velScale > 5.0) usit.melding = "Advarsel i OutCalcRoadOld: Justert hastighet for " + strTmp + " (" + innId + ") avviker signifikant fra tilgjengelige hastigheter i fordelingsmatrise";

                            for (j = 0; j < numAkserNedoverTekst; j++) // For each vehicle type
                            {
                                blob.GetDENDistr(segment, j, out distrDag, out distrKveld, out distrNatt);
                                // Exponent of the peak factor. Class 0 uses 5.5·e^(-0.70·v/50)
                                // from speed 30 up, and below 30 it uses the value at 30, which is
                                // 5.5·e^(-0.42) ≈ 3.61. Every other class uses 4.1 below 50 and
                                // 10·e^(-0.90·v/50) from 50 up.
                                if (j == 0)
                                {
                                    if (vel < 30.0)
                                        log10s = 5.5 * Math.Exp(-0.42);
                                    else
                                        log10s = 5.5 * Math.Exp(-0.70 * vel / 50.0);
                                }
                                else
                                {
                                    if (vel < 50.0)
                                        log10s = 4.1;
                                    else
                                        log10s = 10.0 * Math.Exp(-0.90 * vel / 50.0);
                                }
                                // peakFactor = 10^((1.64·s − 0.05·ln10·s²)/10). For example, class
                                // 0 at speed 80 gives s ≈ 1.795 and a factor of about 1.81, which
                                // scales the night peak spectrum below.
                                peakFactor = Math.Pow(10.0, (log10s * 1.64 - 0.05 * Math.Log(10.0) * log10s * log10s) / 10.0);

                                // A tenth of this class's night vehicles weights its maximum-level
                                // distribution.
                                ngtScale = a86_n[j] * 0.1;

                                // Classes with no traffic in any period add nothing to the spectra
                                // or the maximum-level distribution for this segment.
                                if (ngtScale <= 0.0 && a86_d[j] <= 0.0 && a86_e[j] <= 0.0) continue; // Ingen bidrag fra denne mengdeklassen

                                // Chooses the RoadNormDistr table: class 0 uses the first table
                                // and every other class uses the second.
                                vehClass = (j == 0) ? 0 : 1; // Lett kjøretøy eller tungt kjøretøy

                                // Delbidrag slot 0 is converted to energy as 10^(0.001·x) and
                                // added to the day, evening and night rows, weighted by the blob's
                                // period shares for this segment and class. Slot 1 fills l63hz
                                // with the peak factor applied and l125hz without it, for this
                                // class only.
                                for (i = 0; i < numVerdierPerDelbidrag; i++) // For each frequency band in a road noise spectrum
                                {
                                    usit._AkkPPSpek[0, i] += distrDag * Math.Pow(10.0, 0.001 * blob.Delbidrag[segment, j, 0, i, idxVelo, idxSurf]);
                                    usit._AkkPPSpek[1, i] += distrKveld * Math.Pow(10.0, 0.001 * blob.Delbidrag[segment, j, 0, i, idxVelo, idxSurf]);
                                    usit._AkkPPSpek[2, i] += distrNatt * Math.Pow(10.0, 0.001 * blob.Delbidrag[segment, j, 0, i, idxVelo, idxSurf]);
                                    l63hz[i] = peakFactor * Math.Pow(10.0, 0.001 * blob.Delbidrag[segment, j, 1, i, idxVelo, idxSurf]);
                                    l125hz[i] = Math.Pow(10.0, 0.001 * blob.Delbidrag[segment, j, 1, i, idxVelo, idxSurf]);
                                }

                                // Only classes with night traffic feed the peak and the
                                // distribution. Aweight returns an energy sum: Laeq stays linear
                                // for the maxPeak comparison, while levelDistr is converted to
                                // decibels.
                                if (a86_n[j] > 0.0)
                                {
                                    Laeq = Aweight(l63hz);
                                    levelDistr = 10.0 * Math.Log10(Aweight(l125hz));

                                    if (Laeq > maxPeak) maxPeak = Laeq;
                                    // For each segment ID and class, only the loudest contribution
                                    // is kept, and it replaces the earlier distribution instead of
                                    // adding to it. Because akkNiv starts at 0, a level at or
                                    // below 0 is never stored.
                                    if (levelDistr > akkNiv[strTmp][j])
                                    {
                                        akkNiv[strTmp][j] = levelDistr;

                                        // Start bin in tenths of a level. For example, 65.43
                                        // rounds to 654, and RoadNormDistrStartOffset is then
                                        // subtracted. The result can be negative, which the
                                        // summing below handles by skipping entries.
                                        normDistFromRef[strTmp][j] = (int)Math.Round(levelDistr * 10.0) - RoadNormDistrStartOffset;

                                        for (i = 0; i < RoadNormDistrSize; i++)
                                        {
                                            // Copies the column for the chosen speed from the
                                            // class's table, scaled by ngtScale.
                                            normDistFrom[strTmp][j, i] = ngtScale * RoadNormDistr[vehClass][i, usit._idxVeloDistr[segment]];
                                        }
                                    }
                                }
                            }
                        }

                        // Adds the blob's residual contribution to the three periods in the
                        // proportions 12/24, 4/24 and 8/24, whatever the traffic.
                        for (i = 0; i < numVerdierPerDelbidrag; i++)
                        {
                            usit._AkkPPSpek[0, i] += 0.5 * Math.Pow(10.0, 0.001 * blob.Restbidrag[i]);
                            usit._AkkPPSpek[1, i] += (1.0 / 6.0) * Math.Pow(10.0, 0.001 * blob.Restbidrag[i]);
                            usit._AkkPPSpek[2, i] += (1.0 / 3.0) * Math.Pow(10.0, 0.001 * blob.Restbidrag[i]);
                        }

                        usit.utestøy.FjernGamleStøynivå(kortnavn);

                        // Lden weighting: the evening energy × 3.16 (about 10^0.5, +5 dB) and the
                        // night energy × 10 (+10 dB) are added to the day energy. Aweight then
                        // A-weights and sums the bands, and the result is converted to dB. An
                        // all-zero sum gives negative infinity from Log10.
                        for (i = 0; i < numVerdierPerDelbidrag; i++)
                        {
                            l63hz[i] = usit._AkkPPSpek[0, i] + usit._AkkPPSpek[1, i] * 3.16 + usit._AkkPPSpek[2, i] * 10.0;
                        }
                        Laeq = 10.0 * Math.Log10(Aweight(l63hz));
                        usit.utestøy.FinnLeggtilStøynivå(pt3, true, Laeq);

                        // Leq is the unweighted sum of the three period rows.
                        for (i = 0; i < numVerdierPerDelbidrag; i++)
                        {
                            l63hz[i] = usit._AkkPPSpek[0, i] + usit._AkkPPSpek[1, i] + usit._AkkPPSpek[2, i];
                        }
                        Laeq = 10.0 * Math.Log10(Aweight(l63hz));
                        usit.utestøy.FinnLeggtilStøynivå(pt1, true, Laeq);

                        // Multiplying by 24/8 rescales the night row, which is a share of the
                        // whole day, to the eight night hours for Lnight.
                        for (i = 0; i < numVerdierPerDelbidrag; i++) // For each frequency band in a road noise spectrum
                        {
                            l63hz[i] = usit._AkkPPSpek[2, i] * 24.0 / 8.0;
                        }
                        Laeq = 10.0 * Math.Log10(Aweight(l63hz));
                        usit.utestøy.FinnLeggtilStøynivå(pt2, true, Laeq);

                        // L5A is the largest night peak in dB. The tiny fallback only keeps Log10
                        // finite, and without any night traffic -999 is written instead.
                        Laeq = (maxPeak > 0.0) ? maxPeak : 1.2E-100;
                        if (sumADTNatt > 0)
                            Laeq = 10.0 * Math.Log10(Laeq);
                        else
                            Laeq = -999.0;
                        usit.utestøy.FinnLeggtilStøynivå(pt4, true, Laeq);
                        // akkLevels is cleared for each situation, but normDistFrom keeps the
                        // entries from earlier situations in this call, so those entries are added
                        // again.
                        Array.Clear(akkLevels, 0, akkLevels.Length);

                        foreach (KeyValuePair<string, double[,]> akkKvp in normDistFrom)
                        {
                            RoadNormDistrSectionIdx = normDistFromRef[akkKvp.Key];
                            numAkkLevels = akkKvp.Value.GetLength(1);

                            for (j = 0; j < akkKvp.Value.GetLength(0); j++)
                            {
                                // A negative start bin means the first entries fall below bin 0,
                                // so they are skipped and the copy starts at bin 0. For example, a
                                // start of -3 with 200 entries copies entries 3 to 199 into bins 0
                                // to 196.
                                idxFrom = RoadNormDistrSectionIdx[j];
                                if (idxFrom < 0)
                                {
                                    idxSkip = -idxFrom;
                                    idxFrom = 0;
                                }
                                else
                                    idxSkip = 0;

                                l = idxSkip;
                                // Last target bin, clipped to the end of akkLevels so that entries
                                // beyond it are dropped. l tracks the source entry in step with i.
                                idxTo = idxFrom + (numAkkLevels - idxSkip) - 1;
                                if (idxTo >= akkLevels.Length) idxTo = akkLevels.Length - 1;
                                for (i = idxFrom; i <= idxTo; i++)
                                {
                                    akkLevels[i] += akkKvp.Value[j, l];
                                    l++;
                                }
                            }
                        }
                        // Scans from bin 1999 downwards, adding a tenth of each bin. The first bin
                        // where the running total reaches 1 gives LAFmax = i/10; for example, bin
                        // 723 gives 72.3. If the total never reaches 1, -999 is stored.
                        cumSum = 0.0;
                        LAFmax = -999.0;
                        for (i = 2000 - 1; i >= 0; i--)
                        {
                            cumSum += akkLevels[i] * 0.1;
                            if (cumSum >= 1.0)
                            {
                                LAFmax = (double)i / 10.0;
                                break;
                            }
                        }
                        usit.utestøy.FinnLeggtilStøynivå(pt5, true, LAFmax);

                        // The stored spectrum is the per-band energy sum of the three periods,
                        // without A-weighting.
                        for (i = 0; i < numVerdierPerDelbidrag; i++) // For each frequency band in a road noise spectrum
                        {
                            l63hz[i] = usit._AkkPPSpek[0, i] + usit._AkkPPSpek[1, i] + usit._AkkPPSpek[2, i];
                        }
                        usit.utestøy.FinnLeggtilSpekter(enSpektertype.Leq, l63hz, false);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        // A failure inside one situation is reported only in that situation's
                        // melding, replacing any warning there, and the loop continues with the
                        // next situation.
                        if (usit != null) usit.melding = "Feil i OutCalcRoadOld: " + ex.Message;
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // Reached for failures outside a single situation, such as the situation count
                // check or the band count check; every situation gets the same message.
                string msg = "Feil i OutCalcRoadOld: " + ex.Message;
                foreach (Utesituasjon tmp in fp.utesituasjoner)
                {
                    tmp.melding = msg;
                }
                return;
            }
            finally
            {
                fp._IsUpdating = false;
            }
        }

        /// <summary>
        /// Rebuilds each outdoor situation from only the first segment of blob. It clears the
        /// situation's stored calculation parameters and cached arrays, points fp.sted at that
        /// segment and writes a single Leq spectrum summed over the classes, without writing any
        /// levels. When the loop finishes, the extended calculation basis of fp is set to null.
        /// Only 27-band blobs are accepted.
        /// </summary>
        public static void OutCalcRoadBug(Fasadepunkt fp, UtvGrunnlagBlob blob)
        {
            int b, c, e, h, r, s;
            string str;
            double Ld, Le, Ln;
            double[] Leq;
            Utesituasjon usit = null;
            try
            {
                fp._IsUpdating = true;

                if (fp.utesituasjoner.Count == 0)
                {
                    throw new System.Exception("Fasadepunkt har ingen Utesituasjoner");
                }

                _ = blob.AntallSegment;
                e = blob.AntallMengdeklasser;
                r = blob.AntallFrekvensbånd;
                if (r != 27)
                    throw new System.Exception("Bare beregningsgrunnlag med 27 frekvensbånd er støttet");

                Leq = new double[r];

                for (b = 0; b < fp.utesituasjoner.Count; b++)
                {
                    try
                    {
                        usit = fp.utesituasjoner[b];

                        usit.melding = "";

                        // All calculation parameters and the cached per-segment arrays are
                        // dropped, so nothing that OutCalcRoadOld stored for this situation
                        // remains.
                        usit.beregningsgrunnlag.Clear();

                        usit._AkkPPSpek = null;
                        usit._idxVelo = null;
                        usit._idxSurf = null;
                        usit._idxVeloDistr = null;
                        usit._ÅDTNatt = null;

                        // If segment 0 has an empty ID, the situation is skipped after being
                        // cleared and no spectrum is written.
                        s = 0;
                        str = blob.Segmentdata[s].SegmentID.Trim();
                        if (str.Length == 0) continue;

                        usit._koblingsIDFromTo = str + " 0.0 0.999999";
                        // The facade point's reference is set to this segment at position 0.5; the
                        // same values are written again for each situation.
                        fp.sted.kldRef = str;
                        fp.sted.kldRefPos = 0.5;

                        // The Leq array is shared by all situations and is zeroed before each sum.
                        Array.Clear(Leq, 0, r);
                        for (c = 0; c < e; c++)
                        {
                            blob.GetDENDistr(s, c, out Ld, out Le, out Ln);

                            // The classes' energies are summed; a class with no traffic has no
                            // shares (0/0) and adds nothing.
                            if (double.IsNaN(Ld)) continue;
                            for (h = 0; h < r; h++)
                            {
                                // Each class adds its slot-0 energy 10^(0.001·x) per band. Because
                                // all three terms use the same value, this is weighted by Ld + Le
                                // + Ln, with no evening or night penalty and no A-weighting. The
                                // speed and surface slots are fixed at 0.
                                Leq[h] += Ld * Math.Pow(10.0, 0.001 * blob.Delbidrag[s, c, 0, h, 0, 0]) + Le * Math.Pow(10.0, 0.001 * blob.Delbidrag[s, c, 0, h, 0, 0]) + Ln * Math.Pow(10.0, 0.001 * blob.Delbidrag[s, c, 0, h, 0, 0]);
                            }
                        }

                        usit.utestøy.FinnLeggtilSpekter(enSpektertype.Leq, Leq, false);

                        continue;
                    }
                    catch (Exception ex)
                    {
                        if (usit != null) usit.melding = "Feil i OutCalcRoadBug: " + ex.Message;
                    }
                }

                // Runs once after all situations, even if some of them failed, but not when the
                // outer catch is reached.
                fp.setUtvidetBeregningsgrunnlag(null);

                return;
            }
            catch (Exception ex)
            {
                string msg = "Feil i OutCalcRoadBug: " + ex.Message;
                foreach (Utesituasjon tmp in fp.utesituasjoner)
                {
                    tmp.melding = msg;
                }
                return;
            }
            finally
            {
                fp._IsUpdating = false;
            }
        }

        /// <summary>
        /// Writes ready-made levels from blob into each outdoor situation of fp. Leq, Lden and
        /// Lnight are shifted by a traffic correction, L5A and Lmax,night are written as -999, and
        /// a Leq spectrum is built from blob.spek. Speed, heavy share and ADT are stored as
        /// calculation parameters under the blob ID.
        /// </summary>
        public static void OutCalcRoadNVDB(Fasadepunkt fp, NVDBGrunnlagBlob blob)
        {
            int b, c;
            double aVel, aÅDT, aTung, bÅDT, bTung;
            string id;
            string[] tokens;
            double[] l125hz;
            double roadDelbidragCorrection, resErr;
            Utesituasjon usit = null;

            try
            {
                fp._IsUpdating = true;
                Kildeutvalgparameter kup;
                Parametertype kpRef = fp.kilde.kildeutvalgsparametre.FinnParameter("Referanselenke");
                Parametertype kpVel = fp.kilde.kildeparametre.FinnParameter("Hastighet");
                Parametertype kpADT = fp.kilde.kildeparametre.FinnParameter("ÅDT");
                Parametertype kpTungADTEnd = fp.kilde.kildeparametre.FinnParameter("Tungandel");
                Parametertype pt3 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lden");
                Parametertype pt1 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Leq");
                Parametertype pt2 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lnight");
                Parametertype pt4 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("L5A");
                Parametertype pt5 = fp.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lmax,night");
                var kortnavn = new List<string> { pt3.parameternavn, pt1.parameternavn, pt2.parameternavn, pt4.parameternavn, pt5.parameternavn };

                if (fp.utesituasjoner.Count == 0)
                {
                    throw new System.Exception("Fasadepunkt har ingen Utesituasjoner");
                }

                for (b = 0; b < fp.utesituasjoner.Count; b++) // For each outdoor situation
                {
                    try
                    {
                        usit = fp.utesituasjoner[b];

                        usit.melding = "";

                        // The blob ID is split on spaces and semicolons. Three tokens are used
                        // unchanged as the link ID, a single token gets the range 0.0 to 0.999999
                        // appended, and any other count leaves the link ID empty.
                        id = blob.ID.Trim();
                        tokens = id.Split(new char[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);

                        if (tokens.Length == 3)
                            usit._koblingsIDFromTo = id;
                        else if (tokens.Length == 1)
                            usit._koblingsIDFromTo = id + " 0.0 0.999999";
                        else
                            usit._koblingsIDFromTo = "";

                        // The a* values are the ones stored, and the b* values are the references
                        // the correction is measured against; both start from the same blob
                        // fields.
                        aVel = blob.Vel;
                        aÅDT = bÅDT = blob.ÅDT;
                        aTung = bTung = blob.TungA;

                        // Keeps only parameters whose first selection value, trimmed and
                        // uppercased, equals the uppercased blob ID. Walking backwards keeps
                        // RemoveAt from skipping entries.
                        for (c = usit.beregningsgrunnlag.Count - 1; c >= 0; c--)
                        {
                            if (((string)usit.beregningsgrunnlag[c].kildeutvalgparametre[0].verdi).Trim().ToUpper() != id.ToUpper())
                                usit.beregningsgrunnlag.RemoveAt(c);
                        }

                        // Only an upper bound is checked; values up to 100.01 are accepted to
                        // allow for rounding.
                        if (aTung > 100.01) throw new System.Exception("Andel tung større enn 100%");

                        kup = new Kildeutvalgparameter(Guid.NewGuid().ToByteArray(), id);
                        kup.type = kpRef;
                        FinnLeggtilBerPar(usit, kpVel, aVel, kup);
                        if (bTung <= 0.0 && aTung > 0.0)
                        {
                            aTung = 0.0;
                            usit.melding = "Advarsel i OutCalcRoadNVDB: Kan ikke skalere trafikk fra mengde 0. Justert tungandel satt tilbake til 0";
                        }
                        FinnLeggtilBerPar(usit, kpTungADTEnd, aTung, kup);
                        // Correction in dB from the ratio of stored to reference ADT; for example,
                        // 20000 against 10000 gives 10·log10(2) ≈ 3.01. A stored ADT of zero or
                        // below with a positive reference gives -999. A positive stored ADT
                        // against a reference of zero or below is set back to 0 with a warning.
                        // With both values equal, as read here, a positive ADT gives 0 dB.
                        if (bÅDT > 0.0 && aÅDT > 0.0)
                        {
                            roadDelbidragCorrection = 10.0 * Math.Log10(aÅDT / bÅDT);
                        }
                        else if (bÅDT > 0.0 && aÅDT <= 0.0)
                        {
                            roadDelbidragCorrection = -999.0;
                        }
                        else if (bÅDT <= 0.0 && aÅDT > 0.0)
                        {
                            aÅDT = 0.0;
                            usit.melding = "Advarsel i OutCalcRoadNVDB: Kan ikke skalere trafikk fra mengde 0. Justert ÅDT satt tilbake til 0";
                            roadDelbidragCorrection = 0.0;
                        }
                        else
                        {
                            roadDelbidragCorrection = 0.0;
                        }
                        FinnLeggtilBerPar(usit, kpADT, aÅDT, kup);
                        // Set on fp itself, so it applies to the whole facade point, not only to
                        // this situation.
                        fp.fasaderefleksjon = enFasaderefleksjontype.Frittfelt;

                        // resErr subtracts 3 dB from Leq and from every spectrum band, but not
                        // from Lden or Lnight.
                        resErr = -3.0;
                        usit.utestøy.FjernGamleStøynivå(kortnavn);

                        // A blob level of 0 or below is treated as missing and written as -999
                        // without the correction.
                        usit.utestøy.FinnLeggtilStøynivå(pt1, true, (blob.Leu > 0.0) ? blob.Leu + roadDelbidragCorrection + resErr : -999.0);
                        usit.utestøy.FinnLeggtilStøynivå(pt3, true, (blob.Lden > 0.0) ? blob.Lden + roadDelbidragCorrection : -999.0);
                        usit.utestøy.FinnLeggtilStøynivå(pt2, true, (blob.Lnatt > 0.0) ? blob.Lnatt + roadDelbidragCorrection : -999.0);
                        usit.utestøy.FinnLeggtilStøynivå(pt4, true, -999.0);
                        usit.utestøy.FinnLeggtilStøynivå(pt5, true, -999.0);

                        // Each band is the corrected Leq plus the blob's per-band offset spek[c];
                        // for example, Leu 60, correction 0, resErr -3 and spek -12 give 45.
                        // Without a positive Leu, every band is -999.
                        l125hz = new double[27];
                        if (blob.Leu > 0)
                        {
                            for (c = 0; c < 27; c++)
                                l125hz[c] = (blob.Leu + roadDelbidragCorrection + resErr + blob.spek[c]);
                        }
                        else
                        {
                            for (c = 0; c < 27; c++)
                                l125hz[c] = -999.0;
                        }
                        usit.utestøy.FinnLeggtilSpekter(enSpektertype.Leq, l125hz, true);

                        continue;
                    }
                    catch (Exception ex)
                    {
                        if (usit != null) usit.melding = "Feil i OutCalcRoadNVDB: " + ex.Message;
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                string msg = "Feil i OutCalcRoadNVDB: " + ex.Message;
                foreach (Utesituasjon tmp in fp.utesituasjoner)
                {
                    tmp.melding = msg;
                }
                return;
            }
            finally
            {
                fp._IsUpdating = false;
            }
        }

        /// <summary>
        /// Stores val as the calculation parameter of type typ for the given selection in usit. If
        /// usit already has a parameter with that name and selection, only its value is replaced.
        /// Otherwise a new parameter with a fresh GUID, a clone of typ and a copy of the selection
        /// is appended to beregningsgrunnlag.
        /// </summary>
        private static void FinnLeggtilBerPar(Utesituasjon usit, Parametertype typ, object val, Kildeutvalgparameter kildeutvalg)
        {
            var p = usit.FinnBeregningsparameter(typ.parameternavn, kildeutvalg);

            if (p == null)
            {
                p = new Beregningsparameter(Guid.NewGuid().ToByteArray(), val);
                p.type = typ.Clone();
                p.kildeutvalgparametre.Add(kildeutvalg.CopyNew());
                usit.beregningsgrunnlag.Add(p);
            }
            else
            {
                p.verdi = val;
            }
        }
    }
}
