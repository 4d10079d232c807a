namespace Innemodul {


    /// <summary>
    /// Måletyper som er semantisk forskjellige
    /// </summary>
    public enum enSpektertype { Leq=0, LAmax=1, R=2, LAeq=Leq, TERTS=R }

}
