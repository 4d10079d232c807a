using System;

namespace CommonUtils
{
    /// <summary>
    /// Distribution of the maximum level of a vehicle pass-by, used by the road calculation
    /// (InModCalc) for the night maximum-level statistics.
    ///
    /// The measured tables are not part of this project. This is their plainest working form:
    /// each column is a normal distribution over 401 bins of 0.1 dB, bin 200 being the mean
    /// level, with the standard deviation (dB) that InModCalc.cs computes for the vehicle class
    /// and speed (light: 5.5*exp(-0.70*v/50), frozen below 30 km/h; heavy: 4.1 below 50 km/h,
    /// else 10*exp(-0.90*v/50)). Each column is a density per dB, like the normal curve itself:
    /// it sums to 10 over the 0.1 dB bins, so that the callers' factor 0.1 (the bin width) times
    /// the number of night passages gives passages per bin.
    /// </summary>
    public static class dataset1
    {
        /// <summary>The nine tabulated speeds, km/h.</summary>
        public static readonly float[] RoadNormDistrVel = { 30f, 40f, 50f, 60f, 70f, 80f, 90f, 100f, 110f };

        /// <summary>[vehicle class 0 light / 1 heavy][level bin 0..400, speed index 0..8].</summary>
        public static readonly double[][,] RoadNormDistr = { MakeDistr(0), MakeDistr(1) };

        private static double[,] MakeDistr(int vehClass)
        {
            const int size = 401, offset = 200;
            double[,] distr = new double[size, RoadNormDistrVel.Length];
            for (int v = 0; v < RoadNormDistrVel.Length; v++)
            {
                double vel = RoadNormDistrVel[v];
                double s = vehClass == 0 ? 5.5 * Math.Exp(-0.70 * Math.Max(vel, 30.0) / 50.0)
                                         : (vel < 50.0 ? 4.1 : 10.0 * Math.Exp(-0.90 * vel / 50.0));
                double sum = 0.0;
                for (int b = 0; b < size; b++)
                {
                    double x = (b - offset) * 0.1 / s;
                    distr[b, v] = Math.Exp(-0.5 * x * x);
                    sum += distr[b, v];
                }
                for (int b = 0; b < size; b++) distr[b, v] /= sum * 0.1;
            }
            return distr;
        }
    }
}
