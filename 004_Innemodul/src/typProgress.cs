using System;

namespace Innemodul {
    #region typProgress
    /// <summary>
    /// Report of a long-running job's state. The constructor stamps MeldingsTid with local time, so
    /// a default instance keeps DateTime.MinValue.
    /// </summary>
    public struct typProgress {
        public DateTime MeldingsTid;
        public string Prosess;
        /// <summary>
        /// Private with no accessor, so it is set only through the constructor and never readable
        /// outside.
        /// </summary>
        private bool Pågår;
        public TimeSpan TidIgjen;
        public float ProsentFerdig;
        public string Beskrivelse;


        public typProgress(string pro, string besk, float pct, TimeSpan tidigjen, bool pågår) {
            this.MeldingsTid   = DateTime.Now;
            this.Prosess       = pro;
            this.Beskrivelse   = besk;
            this.ProsentFerdig = pct;
            this.TidIgjen      = tidigjen;
            this.Pågår         = pågår;
        }

    }
    #endregion

    #region typStoppSignal
    public struct typStoppSignal {
        private enuStoppSignal StoppSignal;
        private DateTime SignalTid;
        private string Navn;

        /// <summary>
        /// Every assignment, even of an unchanged value, restamps SignalTid with local time.
        /// </summary>
        public enuStoppSignal stoppSignal {
            get {
                return this.StoppSignal;
            } set {
                this.SignalTid  = DateTime.Now;
                this.StoppSignal = value;
            }
        }

        /// <summary>
        /// Read-only; stays DateTime.MinValue until stoppSignal is first assigned.
        /// </summary>
        public DateTime signalTid {
            get {
                return this.SignalTid;
            }
        }

        public string navn {
            get {
                return this.Navn;
            } set {
                this.Navn = value;
            }
        }
    }
    #endregion

}
