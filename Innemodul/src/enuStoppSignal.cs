namespace Innemodul {
    /// <summary>
    /// Stop/go state; Ledig is the default for an unset typStoppSignal.
    /// </summary>
    public enum enuStoppSignal {
        Ledig,
        GrøntLys,
        RødtLys,

        // Andre skrivemåter brukt av kallerne (aliaser, samme verdier)
        // Ledig: ingen jobb holder IO
        Continue = Ledig,
        Ingen = Ledig,
        KjørFritt = Ledig,
        Avbryt = Ledig,
        // GrøntLys: en jobb holder IO
        Stop = GrøntLys,
        stoppIO = GrøntLys,
        // RødtLys: stopp er bedt om
        Abort = RødtLys,
        ABORT = RødtLys,
        Cancel = RødtLys,
        FORCESTOP = RødtLys,
        Fullstopp = RødtLys,
        HardAbort = RødtLys,
        Hard = RødtLys,
        avbryt = RødtLys,
        Innemodul = RødtLys,
        stopp = RødtLys,
        PåStoppesAvBruker = RødtLys,
        StoppKommando = RødtLys,
        Stopp = RødtLys
    }
}
