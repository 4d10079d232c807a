/*
 * Keeps the last Size values in a queue and returns their weighted mean, with weights aligned so
 * the newest value always takes the last weight. Add and Get share one lock, and Get caches its
 * result until the next Add.
 */
using System;
using System.Collections.Generic;

namespace CommonUtils
{
    public class WindowMean
    {
        private int Size;
        private double[] Wghts;
        private Queue<double> Q = new Queue<double>();
        private object Qlock = new object();
        /// <summary>
        /// True while Res holds the mean of the current queue; Add clears it.
        /// </summary>
        private bool Quick = false;
        private double SumWght = 0;
        private double Res = 0;

        /// <summary>
        /// double.MinValue means no initial value, so that exact value cannot be used as a seed. A
        /// weight array passed in is kept rather than copied, and it must have size entries.
        /// </summary>
        public WindowMean(int size = 5, double[] wghts = null, double initvalue = Double.MinValue)
        {
            this.Q = new Queue<double>(size + 1);
            if (wghts != null)
            {
                if (wghts.Length != size) throw new Exception("wghts length does not match size");
                this.Wghts = wghts;
                for (int i = 0; i < size; i++) this.SumWght += this.Wghts[i];
            }
            else
            {
                this.Wghts = new double[size];
                for (int i = 0; i < size; i++) this.Wghts[i] = 1;
                this.SumWght = size;
            }
            this.Size = size;
            if (initvalue != double.MinValue) Add(initvalue);
        }

        public void Add(double D)
        {
            lock (this.Qlock)
            {
                this.Quick = false;
                this.Q.Enqueue(D);
                // Drops the oldest value once the queue holds more than Size.
                if (this.Q.Count > this.Size) this.Q.Dequeue();
            }
        }

        public double Get()
        {
            lock (this.Qlock)
            {
                if (this.Quick) return this.Res;
                double S = 0;
                double W = 0;
                int i = 0;
                // With fewer than Size values, the values use the last weights: size 5 with 2
                // values uses Wghts[3] and Wghts[4].
                int offset = this.Size - this.Q.Count;

                foreach (double item in this.Q)
                {
                    S += item * this.Wghts[offset + i];
                    W += this.Wghts[offset + i];
                    i++;
                }
                this.Quick = true;
                // An empty window gives 0.
                if (i == 0) return this.Res = 0;
                // Divides by the sum of the weights used, not SumWght. With the default weights of 1, the
                // values 2, 4 and 6 give 4.
                return this.Res = S / W;
            }
        }
    }
}
