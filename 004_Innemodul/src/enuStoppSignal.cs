namespace Innemodul {
    /// <summary>
    /// Stop/go state; Ledig is the default for an unset typStoppSignal.
    /// </summary>
    public enum enuStoppSignal {
        Ledig,
        GrøntLys,
        RødtLys
    }
}
