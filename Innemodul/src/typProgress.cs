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
        /// Set only through the constructor; readable, so a window's timer can show or hide its
        /// progress bar by it.
        /// </summary>
        public bool Pågår { get; private set; }
        public TimeSpan TidIgjen;
        public float ProsentFerdig;
        public string Beskrivelse;


        /// <summary>
        /// pct below zero (default -999) means no known percentage; Avbrytbar gives Pågår.
        /// </summary>
        public typProgress(string pro, string besk, float pct = -999f, TimeSpan tidigjen = default, bool Avbrytbar = false) {
            this.MeldingsTid   = DateTime.Now;
            this.Prosess       = pro;
            this.Beskrivelse   = besk;
            this.ProsentFerdig = pct;
            this.TidIgjen      = tidigjen;
            this.Pågår         = Avbrytbar;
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
