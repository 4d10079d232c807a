namespace Innemodul {
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using CommonUtils;

    /// <summary>
    /// Signalgrensesnittet mellom trådene: oppsett, status, stoppsignaler og meldingskøene.
    /// Alle tilganger skjer under lock (clsInMod.SignalLock).
    /// </summary>
    /// <remarks>
    /// Offentlige felt, ikke egenskaper: strukturene endres på stedet
    /// (f.eks. Signal.StoppIO.stoppSignal = ...), noe en egenskap ikke tillater.
    /// </remarks>
    public class clsSignal {
        /// <summary>
        /// Konfigurasjon og oppsett for Innemodulen (konfig, oppsett, mdiParent)
        /// </summary>
        public typInModKonfigurasjon InModKonfig;

        /// <summary>
        /// Status for bygningene (endret, IO-feil)
        /// </summary>
        public typInModStatus InModStatus;

        /// <summary>
        /// Stoppsignal for lesing/skriving (database, import, eksport)
        /// </summary>
        public typStoppSignal StoppIO;

        /// <summary>
        /// Stoppsignal for satsvise jobber
        /// </summary>
        public typStoppSignal StoppBatchIO;

        /// <summary>
        /// Feilmeldinger fra metodekallene
        /// </summary>
        public ConcurrentQueue<typError> ErrorQueue = new ConcurrentQueue<typError>();

        /// <summary>
        /// Fremdriftsmeldinger fra metodekallene
        /// </summary>
        public Queue<typProgress> MsgQueue = new Queue<typProgress>();
    }
}  //  End namespace
