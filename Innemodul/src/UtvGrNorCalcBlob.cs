/*
 * Holds the extended NorCalc calculation basis: data for each road segment, a mask over control
 * mode, weekday and month, one residue level per frequency, and an array of contributions per
 * segment, class, source height, unit and frequency. Save writes a header, the mask, the residues,
 * the segment blobs and the contributions, packing floats into 16-bit integers. Load reads the
 * header text first and hands data with other tags or lower versions to NVDBGrunnlagBlob or
 * UtvGrunnlagBlob; otherwise it checks the stated dimensions against the remaining bytes and
 * rebuilds the object. GetQDENTML is a static helper that sums time factors under a mask.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using Microsoft.VisualBasic;
using CommonUtils;
using System.Runtime.ConstrainedExecution;
using Microsoft.VisualBasic.Logging;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace Innemodul
{
    /// <summary>
    /// Lagring av utvidet beregningsgrunnlag for bruk med nordisk veistøy
    /// Segmentene må ligge i riktig rekkefølge i tabellen
    /// </summary>
    public class UtvGrNorCalcBlob
    {
        #region "variable deklarasjoner"

        /// <summary>
        /// Written as Version by Save; in Load, NorCalc data with a lower version goes to
        /// UtvGrunnlagBlob.
        /// </summary>
        private const int VERSIONMAIN = 3; 

        #endregion

        #region "constructors and properties"

        /// <summary>
        /// Sets the length of Segmentdata and the first dimension of Contributions.
        /// </summary>
        public int NumSegments;

        public int Version = VERSIONMAIN;
        public string Ident = "NorCalc";
        public int NumClasses = 3; // Nordisk metode har 3 kjøretøyskategorier: 1: Lett (personbil), 2: Medium (varebil og bus,), 3: Tungt (lastebil og hengere)
        public int NumSrcHeights = 2; // 50 cm og 150 cm
        /// <summary>
        /// Not a constructor parameter, so every segment built here gets 9 speeds in its
        /// Modifications; Save writes it and Load passes the stored count on to the segments.
        /// </summary>
        public const int NumSpeeds = 9;
        public int NumUnits = 2; // 1: Strømmning, 2: Bremsing/aksellerasjon
        public int NumFrequencies = 27;

        /// <summary>
        /// Indexed [control mode, weekday, month]. Its 3 × 7 × 12 = 252 entries are fixed and do
        /// not depend on the counts; the constructor sets every one of them to true.
        /// </summary>
        public bool[,,] TMask = new bool[3, 7, 12];

        /// <summary>
        /// One value per frequency, length NumFrequencies.
        /// </summary>
        public float[] LeqResidue;

        public UtvGrNorCalcSegData[] Segmentdata;

        /// <summary>
        /// Indexed [segment, class, source height, unit, frequency].
        /// </summary>
        public float[,,,,] Contributions;

        /// <summary>
        /// The parameters replace the field defaults; NumSpeeds stays 9 and every segment starts
        /// with the defaults from UtvGrNorCalcSegData.
        /// </summary>
        public UtvGrNorCalcBlob(int numseg, int numclasses, int numsrchgt, int numunits, int numfreq)
        {
            NumSegments = numseg;
            NumClasses = numclasses;
            NumSrcHeights = numsrchgt;
            NumUnits = numunits;
            NumFrequencies = numfreq;

            Segmentdata = new UtvGrNorCalcSegData[NumSegments];
            for (int i = 0; i < NumSegments; i++)
            {
                Segmentdata[i] = new UtvGrNorCalcSegData(NumClasses, NumSrcHeights, NumSpeeds, NumFrequencies);
            }

            Contributions = new float[NumSegments, NumClasses, NumSrcHeights, NumUnits, NumFrequencies];

            LeqResidue = new float[NumFrequencies];

            for (int n = 0; n <= 11; n++) // Måned 0-11
            {
                for (int d = 0; d <= 6; d++) // Ukedag 0-6
                {
                    for (int t = 0; t <= 2; t++) // Styringsmåte 0-2
                    {
                        TMask[t, d, n] = true;
                    }
                }
            }
        }

        #endregion

        #region "functions"

        /// <summary>
        /// Akveld and Anatt sum, for classes below ntc, the mode 1 and mode 2 factors of every
        /// masked weekday and month, and Q times each mode 2 factor is added to ÅDTNatt[c] on top
        /// of what the caller passed. Amiddels and Atung sum class 1 and class 2 over all three
        /// modes. All four are then multiplied by 100.
        /// </summary>
        public static void GetQDENTML(float[,,][] TFac, bool[,,] TMask, int ntc, double Q, double[] ÅDTNatt, out float Akveld, out float Anatt, out float Amiddels, out float Atung)
        {
            Akveld = Anatt = Amiddels = Atung = 0;
            int c, d, m;
            for (c = 0; c < ntc; c++)
            {
                for (d = 0; d <= 6; d++) // Ukedag 0-6
                {
                    for (m = 0; m <= 11; m++) // Måned 0-11
                    {
                        if (TMask[1, d, m])
                        {
                            Akveld = Akveld + (TFac[1, d, m][c]);
                        }
                        if (TMask[2, d, m])
                        {
                            Anatt = Anatt + (TFac[2, d, m][c]);
                            ÅDTNatt[c] = ÅDTNatt[c] + Q * (TFac[2, d, m][c]);
                        }
                    }
                }
            }
            // Example: only TMask[2,0,0] true, TFac[2,0,0] = {0.01, 0.02, 0.03}, ntc = 3, Q = 1000
            // gives Akveld 0, Anatt 6, Amiddels 2, Atung 3 and adds {10, 20, 30} to ÅDTNatt.
            Akveld = Akveld * 100;
            Anatt = Anatt * 100;
            // This pass ignores ntc and always reads classes 1 and 2, so every TFac entry needs at
            // least 3 classes.
            for (c = 0; c <= 2; c++) // Styringsmåte 0-2
            {
                for (d = 0; d <= 6; d++) // Ukedag 0-6
                {
                    for (m = 0; m <= 11; m++) // Måned 0-11
                    {
                        if (TMask[c, d, m])
                        {
                            Amiddels = Amiddels + (TFac[c, d, m][1]);
                        }
                        if (TMask[c, d, m])
                        {
                            Atung = Atung + (TFac[c, d, m][2]);
                        }
                    }
                }
            }
            Amiddels = Amiddels * 100;
            Atung = Atung * 100;
        }

        public byte[] Save(bool BidragIkkeDB)
        {
            int n, m, o, p, len, pos;

            // The sizing counts 4 bytes for the version, 4 plus one per character for Ident, 24
            // for six ints, one per mask entry and two per residue and contribution. Ident
            // "NorCalc" with 1 segment, 3 classes, 2 heights, 2 units and 27 frequencies gives 4 +
            // 11 + 24 + 252 + 54 + 648 = 993.
            len = 4 + (4 + Ident.Length) + 24 + (3 * 12 * 7) + 2 * NumFrequencies + 2 * (NumSegments * NumClasses * NumSrcHeights * NumUnits * NumFrequencies);
            
            pos = 0;
            // 4 more bytes for the segment list count, then each segment blob adds its 4-byte
            // length plus its bytes.
            len = len + 4;
            List<byte[]> dataseg = new List<byte[]>();
            for (n = 0; n < NumSegments; n++)
            {
                byte[] dat = Segmentdata[n].Save(NumClasses, NumFrequencies);
                dataseg.Add(dat);
                len = len + 4 + dat.Length;
            }
            
            byte[] ret = new byte[len];
            CU.PutBytesInt(ret, ref pos, Version);
            CU.PutBytesString(ret, ref pos, Ident);
            CU.PutBytesInt(ret, ref pos, NumSegments);
            CU.PutBytesInt(ret, ref pos, NumClasses);
            CU.PutBytesInt(ret, ref pos, NumSrcHeights);
            CU.PutBytesInt(ret, ref pos, NumUnits);
            CU.PutBytesInt(ret, ref pos, NumFrequencies);
            CU.PutBytesInt(ret, ref pos, NumSpeeds);
            // The mask is written month first, then weekday, then mode; Load reads it in the same
            // order.
            for (n = 0; n < 12; n++)
            {
                for (m = 0; m < 7; m++)
                {
                    for (o = 0; o < 3; o++)
                    {
                        CU.PutBytesBool(ret, ref pos, TMask[o, m, n]);
                    }
                }
            }
            for (p = 0; p < NumFrequencies; p++)

            {
                // With BidragIkkeDB the value is stored as round(1000·log10(x)), e.g. 0.5 → -301;
                // otherwise as round(100·x), e.g. 42.37 → 4237. Values at or below 1e-5, or at or
                // below -50, become -20000. Convert.ToInt16 throws on results outside the short
                // range, such as 100·x above 327.67.
                if (BidragIkkeDB)
                {
                    if (LeqResidue[p] <= 0.00001)
                    {
                        CU.PutBytesShort(ret, ref pos, -20000);
                    }
                    else

                    {
                        CU.PutBytesShort(ret, ref pos, Convert.ToInt16(Math.Round((1000 * Math.Log10(LeqResidue[p])))));
                    }
                }
                else
                {
                    if (LeqResidue[p] <= -50)
                    {
                        CU.PutBytesShort(ret, ref pos, -20000);
                    }
                    else

                    {
                        CU.PutBytesShort(ret, ref pos, Convert.ToInt16(Math.Round((100 * LeqResidue[p]))));
                    }
                }
            }

            // The segment blobs go in one length-prefixed list before the contributions.
            CU.PutBytesLstBytes(ret, ref pos, dataseg);
            // Same nesting and encoding as the residues; Load reads in this order.
            for (n = 0; n < NumSegments; n++)
            {
                for (m = 0; m < NumClasses; m++)
                {
                    for (o = 0; o < NumSrcHeights; o++)
                    {
                        for (p = 0; p < NumUnits; p++)
                        {
                            for (int q = 0; q < NumFrequencies; q++)
                            {
                                if (BidragIkkeDB)
                                {
                                    if ((Contributions[n, m, o, p, q] <= 0.00001))
                                    {
                                        CU.PutBytesShort(ret, ref pos, -20000);
                                    }
                                    else
                                    {
                                        CU.PutBytesShort(ret, ref pos, Convert.ToInt16(Math.Round((1000 * Math.Log10(Contributions[n, m, o, p, q])))));
                                    }
                                }
                                else
                                {
                                    if ((Contributions[n, m, o, p, q] <= -50))
                                    {
                                        CU.PutBytesShort(ret, ref pos, -20000);
                                    }
                                    else
                                    {
                                        CU.PutBytesShort(ret, ref pos, Convert.ToInt16(Math.Round((100 * Contributions[n, m, o, p, q]))));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The return type is object because the result can be this class, an NVDBGrunnlagBlob
        /// result or an UtvGrunnlagBlob result. A null array gives null.
        /// </summary>
        public static object Load(byte[] bytes)
        {
            int pos;
            pos = 0;
            if (bytes == null)

            {
                return null;
            }
            int Version = CU.GetBytesInt(bytes, ref pos);
            int l, n, o, l2;
            string Indent;
            // Looks at the length prefix without moving pos: a length from 1 to 20 is read as a
            // prefixed string, anything else as 20 fixed bytes.
            l = BitConverter.ToInt32(bytes, pos);
            if (l > 0 && l <= 20)
            {
                pos = pos + 4;
                Indent = System.Text.Encoding.GetEncoding(1252).GetString(bytes, pos, l);
                pos = pos + l;
            }
            else
            {
                // Read in the single-byte set the CU.PutBytes* writers use (Windows-1252); the
                // system default is UTF-8 under Mono and would not match "VSTØY".
                Indent = System.Text.Encoding.GetEncoding(1252).GetString(bytes, pos, 20);
                pos = pos + 20;
            }

            // Data tagged VSTØY goes in full to NVDBGrunnlagBlob, and any tag starting with
            // neither VSTØY nor NorCalc throws.
            if (Indent.StartsWith("VSTØY"))
            {
                return NVDBGrunnlagBlob.Load(bytes);
            }
            else
            {
                if (!Indent.StartsWith("NorCalc"))
                {
                    throw new Exception("Ukjent Ident i utvidet beregningsgrunnlag");
                }
                else
                {
                    // NorCalc data below version 3 goes to UtvGrunnlagBlob; only the current
                    // layout is parsed below.
                    if (Version < VERSIONMAIN)
                    {
                        return UtvGrunnlagBlob.Load(bytes);
                    }
                }
            }


            int NumSegments = CU.GetBytesInt(bytes, ref pos);
            int NumClasses = CU.GetBytesInt(bytes, ref pos);
            int NumSrcHeights = CU.GetBytesInt(bytes, ref pos);
            int NumUnits = CU.GetBytesInt(bytes, ref pos);
            int NumFrequencies = CU.GetBytesInt(bytes, ref pos);
            int NumSpeeds = CU.GetBytesInt(bytes, ref pos);
            // Negative dimensions are rejected before any array is allocated.
            if (NumSegments < 0 || NumClasses < 0 || NumSrcHeights < 0 || NumUnits < 0 || NumFrequencies < 0 || NumSpeeds < 0)
            {
                throw new Exception("Ugyldige dimensjoner i utvidet beregningsgrunnlag");
            }
            // Minimum bytes still needed, computed in double so large counts cannot overflow int:
            // 252 mask bytes, 2 per residue, 4 for the list count, 4 + 12 per class for each
            // segment, and 2 per contribution. For 1 segment, 3 classes, 2 heights, 2 units and 27
            // frequencies that is 252 + 54 + 4 + 40 + 648 = 998.
            double behov = 3.0 * 12 * 7 + 2.0 * NumFrequencies + 4
                + (4.0 + 12.0 * NumClasses) * NumSegments
                + 2.0 * NumSegments * NumClasses * NumSrcHeights * NumUnits * NumFrequencies;
            if (behov > (double)(bytes.Length - pos))
            {
                throw new Exception("Ugyldige dimensjoner i utvidet beregningsgrunnlag");
            }
            UtvGrNorCalcBlob com = new UtvGrNorCalcBlob(NumSegments, NumClasses, NumSrcHeights, NumUnits, NumFrequencies);

            for (n = 0; n < 12; n++)
            {
                for (l = 0; l < 7; l++)
                {
                    for (o = 0; o < 3; o++)
                    {
                        com.TMask[o, l, n] = CU.GetBytesBool(bytes, ref pos);
                    }
                }
            }
            for (l = 0; l < NumFrequencies; l++)

            {
                // Each short is divided by 100 whichever encoding Save used: 4237 becomes 42.37
                // and -20000 becomes -200.
                com.LeqResidue[l] = (float)CU.GetBytesShort(bytes, ref pos) / 100f;
            }

            List<byte[]> datseg;
            int snum;
            CU.GetBytesLstBytes(bytes, ref pos, out datseg);
            snum = datseg.Count;
            // Fewer segment blobs than NumSegments is allowed; the remaining segments keep their
            // constructor defaults.
            if (snum > NumSegments)
            {
                throw new Exception("Ugyldige dimensjoner i utvidet beregningsgrunnlag");
            }

            for (n = 0; n < snum; n++)
            {
                {
                    com.Segmentdata[n] = UtvGrNorCalcSegData.Load(datseg[n], Version, NumClasses, NumSrcHeights, NumSpeeds, NumFrequencies);
                }
            }

            // Contributions are read in the same nesting order Save used.
            for (n = 0; n < NumSegments; n++)
            {
                for (l = 0; l < NumClasses; l++)
                {
                    for (o = 0; o < NumSrcHeights; o++)
                    {
                        for (l2 = 0; l2 < NumUnits; l2++)
                        {
                            for (int m = 0; m < NumFrequencies; m++)
                            {
                                com.Contributions[n, l, o, l2, m] = (float)CU.GetBytesShort(bytes, ref pos) / 100f;
                            }
                        }
                    }
                }
            }
            return com;
        }

        #endregion

    }
}
