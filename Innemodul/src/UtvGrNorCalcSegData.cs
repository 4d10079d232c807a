/*
 * Holds the data for one road segment: traffic amount Q, speed, gradient, surface, tunnel flag,
 * two years, time factors per control mode, weekday, month and class, modification factors per
 * class, source height, speed and frequency, and for tunnels one geometry factor per frequency.
 * Save writes one time factor per mode and class, and chooses between a sparse list of
 * modifications that differ from 1 and a full dump of all of them. Load reverses this, copying
 * each time factor into every month and weekday. Both take the dimensions from UtvGrNorCalcBlob,
 * which must pass the same counts to both.
 */
using System;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Utvidet beregningsgrunnlag for bruk med NorCalc
    /// </summary>
    public class UtvGrNorCalcSegData
    {

        #region "variable deklarasjoner"

        public float Q;

        public string SegmentID = "";

        public float Speed;

        public float Gradient;

        public string RoadSurface = "";

        public bool IsTunnel;

        public Int16 DataYear;

        public Int16 ProgYear;

        /// <summary>
        /// Indexed [control mode, weekday, month][class].
        /// </summary>
        public float[,,][] TFac;

        /// <summary>
        /// Indexed [class, source height, speed, frequency]; 1 is the default and is the value the
        /// sparse format leaves out.
        /// </summary>
        public float[,,,] Modifications;

        /// <summary>
        /// Set only by Load for tunnel segments, with length at least 27.
        /// </summary>
        public float[] TunnelGeoFac;

        #endregion

        #region "constructor and properties"

        /// <summary>
        /// Every modification starts at 1, so an unchanged segment saves an empty sparse list; each
        /// of the 252 time slots gets a zero-filled class array.
        /// </summary>
        public UtvGrNorCalcSegData(int NumClasses, int NumSrcHgts, int NumSpeeds, int NumFreq)
        {
            Modifications = new float[NumClasses, NumSrcHgts, NumSpeeds, NumFreq];
            for (int i = 0; i < NumClasses; i++)
            {
                for (int j = 0; j < NumSrcHgts; j++)
                {
                    for (int k = 0; k < NumSpeeds; k++)
                    {
                        for (int n = 0; n < NumFreq; n++)
                        {
                            Modifications[i, j, k, n] = 1;
                        }
                    }
                }
            }
            TFac = new float[3, 7, 12][];
            for (int mnd = 0; mnd < 12; mnd++)
            {
                for (int dag = 0; dag < 7; dag++)
                {
                    for (int styr = 0; styr < 3; styr++)
                    {
                        TFac[styr, dag, mnd] = new float[NumClasses];
                    }
                }
            }
        }

        #endregion

        #region "functions"


        /// <summary>
        /// Frigjør et byte-array med data som beskriver objektet
        /// </summary>
        /// <param name="nclass">Antall kjøretøyskategorier</param>
        /// <param name="nfreq">Antall frekvensbånd</param>
        /// <returns></returns>
        public byte[] Save(int nclass, int nfreq)
        {           

            int ret = 0;
            int nrpos = 0;
            int nspeed = 0;
            int nbytes = 0;
            byte[] res;
            bool skriv = false;
            int numsrch = 0;
            int numspeeds = 0;
            // Source height and speed counts come from the array itself, while class and frequency
            // counts come from the arguments.
            if ((Modifications != null))
            {
                numsrch = Modifications.GetLength(1);
                numspeeds = Modifications.GetLength(2);
                nbytes = nclass * numsrch * numspeeds * nfreq;
            }

            // Fixed part: both strings with their 4-byte prefixes, three floats, the tunnel flag,
            // two shorts, 3 × nclass time factors and two flag bytes.
            int len = 4 + SegmentID.Length + 12 + (4 + RoadSurface.Length) + 1 + (4) +
                3 * nclass * 4 + 1 + 1 ;

            if (Modifications != null)
            {
                for (int i = 0; i < nclass; i++)
                {
                    for (int j = 0; j < numsrch; j++)
                    {
                        for (int k = 0; k < numspeeds; k++)
                        {
                            for (int n = 0; n < nfreq; n++)
                            {
                                if ((Modifications[i, j, k, n] == 1))
                                {
                                    nspeed = nspeed + 1;
                                }
                            }
                        }
                    }
                }
                // The sparse form is chosen when more than half the entries are 1, since each
                // other entry costs 8 bytes instead of 4 for every entry. With 3 × 2 × 9 × 27 =
                // 1458 entries of which 1400 are 1, sparse needs 4 + 58 × 8 = 468 bytes against
                // 5832.
                skriv = nspeed > (nbytes / 2);
                if ((skriv))
                {
                    len = len + (4 + (nbytes - nspeed) * 8);
                }
                else
                {
                    len = len + (nbytes * 4);
                }

            }

            if ((IsTunnel))
            {
                len = len + Math.Max(27, nfreq) * 4;
            }
            res = new byte[len];
            CU.PutBytesString(res, ref ret, SegmentID);
            CU.PutBytesSingle(res, ref ret, Q);
            CU.PutBytesSingle(res, ref ret, Speed);
            CU.PutBytesSingle(res, ref ret, Gradient);
            CU.PutBytesString(res, ref ret, RoadSurface);
            CU.PutBytesBool(res, ref ret, IsTunnel);
            CU.PutBytesShort(res, ref ret, DataYear);
            CU.PutBytesShort(res, ref ret, ProgYear);
            nrpos = 0;
            int nmnd = 0;
            // Only TFac[i, 0, 0], the first weekday and month, is written for each mode and class;
            // Load copies it into all 84 weekday-month slots.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < nclass; j++)
                {
                    CU.PutBytesSingle(res, ref ret, TFac[i, nrpos, nmnd][j]);
                }
            }

            // Two flags come first so Load knows whether modifications follow and in which layout.
            CU.PutBytesBool(res, ref ret, (Modifications != null));
            CU.PutBytesBool(res, ref ret, skriv);
            if (Modifications is object)
            {
                if ((skriv))
                {
                    CU.PutBytesInt(res, ref ret, nbytes - nspeed);
                    for (int i = 0; i < nclass; i++)
                    {
                        for (int j = 0; j < numsrch; j++)
                        {
                            for (int k = 0; k < numspeeds; k++)
                            {
                                for (int n = 0; n < nfreq; n++)
                                {
                                    if (Modifications[i, j, k, n] != 1)
                                    {
                                        // Each index takes one byte, so Convert.ToByte throws if a
                                        // dimension goes past 255.
                                        res[ret] = Convert.ToByte(i);
                                        ret = ret + 1;
                                        res[ret] = Convert.ToByte(j);
                                        ret = ret + 1;
                                        res[ret] = Convert.ToByte(k);
                                        ret = ret + 1;
                                        res[ret] = Convert.ToByte(n);
                                        ret = ret + 1;
                                        CU.PutBytesSingle(res, ref ret, Modifications[i, j, k, n]);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < nclass; i++)
                    {
                        for (int j = 0; j < numsrch; j++)
                        {
                            for (int k = 0; k < numspeeds; k++)
                            {
                                for (int n = 0; n < nfreq; n++)
                                {
                                    CU.PutBytesSingle(res, ref ret, Modifications[i, j, k, n]);
                                }
                            }
                        }
                    }

                }

            }

            // The existing comment's at-least-27 reservation matches Load, which always allocates
            // Math.Max(27, nfreq) factors.
            if ((IsTunnel))
            {
                // Tunnel factors take nfreq floats; the length above reserves at least 27.
                for (int n = 0; n < nfreq; n++)

                {
                    CU.PutBytesSingle(res, ref ret, TunnelGeoFac[n]);
                }
            }
            return res;
        }

        /// <summary>
        /// The dimensions come from the blob header, not from these bytes, and must equal those in
        /// force when Save ran or the reads drift.
        /// </summary>
        public static UtvGrNorCalcSegData Load(byte[] bytes, int version, int nclass, int nsrch, int nspeed, int nfreq)
        {

            if (bytes == null)

            {
                return null;
            }
            // The constructor has already filled the modifications with 1, so the sparse branch
            // only overwrites the listed entries.
            UtvGrNorCalcSegData res = new UtvGrNorCalcSegData(nclass, nsrch, nspeed, nfreq);
            int ret = 0;
            res.SegmentID = CU.GetBytesString(bytes, ref ret);
            res.Q = CU.GetBytesSingle(bytes, ref ret);
            res.Speed = CU.GetBytesSingle(bytes, ref ret);
            res.Gradient = CU.GetBytesSingle(bytes, ref ret);
            res.RoadSurface = CU.GetBytesString(bytes, ref ret);
            res.IsTunnel = CU.GetBytesBool(bytes, ref ret);
            res.DataYear = CU.GetBytesShort(bytes, ref ret);
            res.ProgYear = CU.GetBytesShort(bytes, ref ret);
            int n, m;
            float tmp;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < nclass; j++)
                {
                    tmp = CU.GetBytesSingle(bytes, ref ret);
                    // One stored factor per mode and class is spread over all 12 months and 7
                    // weekdays.
                    for (n = 0; n < 12; n++)
                    {
                        for (m = 0; m < 7; m++)
                        {
                            res.TFac[i, m, n][j] = tmp;
                        }
                    }
                }
            }

            bool huskoll = CU.GetBytesBool(bytes, ref ret);
            bool spskriv = CU.GetBytesBool(bytes, ref ret);
            int nbut;
            if ((huskoll))
            {
                if ((spskriv))
                {
                    nbut = CU.GetBytesInt(bytes, ref ret);
                    for (n = 0; n < nbut; n++)

                    {
                        int a = Convert.ToInt32(bytes[ret]);
                        ret = ret + 1;
                        int b = Convert.ToInt32(bytes[ret]);
                        ret = ret + 1;
                        int c = Convert.ToInt32(bytes[ret]);
                        ret = ret + 1;
                        int d = Convert.ToInt32(bytes[ret]);
                        ret = ret + 1;
                        // Indices come from single bytes, so they can't be negative; only the
                        // upper bounds are checked before the write.
                        if (a >= nclass || b >= nsrch || c >= nspeed || d >= nfreq)
                        {
                            throw new Exception("Ugyldig indeks i utvidet beregningsgrunnlag");
                        }
                        tmp = CU.GetBytesSingle(bytes, ref ret);
                        res.Modifications[a, b, c, d] = tmp;
                    }
                }
                else
                {
                    for (int i = 0; i < nclass; i++)
                    {
                        for (int j = 0; j < nsrch; j++)
                        {
                            for (int k = 0; k < nspeed; k++)
                            {
                                for (int p = 0; p < nfreq; p++)
                                {
                                    res.Modifications[i, j, k, p] = CU.GetBytesSingle(bytes, ref ret);
                                }
                            }
                        }
                    }
                }


            }
            if ((res.IsTunnel))
            {

                // At least 27 long even when nfreq is smaller; only nfreq factors are read, and
                // the rest stay 0.
                res.TunnelGeoFac = new float[Math.Max(27, nfreq)];

                for (int p = 0; p < nfreq; p++)

                {
                    res.TunnelGeoFac[p] = CU.GetBytesSingle(bytes, ref ret);
                }
            }

            return res;
        }

        #endregion

    }
}
