namespace Innemodul {
    using System.Data.OleDb;
    using System.Xml.Serialization;


    /// <summary>
    /// dlgSettSituasjon gis oversikt til en ny situasjon og hvilket index fra Comboboksen som skal settes til den nye situasjonen
    /// </summary>
    public delegate void dlgSettSituasjon(Situasjon sit, int cmbidx);
    /// <summary>
    /// dlgTrigger uten noe innhold, brukes til å informere applikasjonen om nødvendig oppdatering
    /// </summary>
    public delegate void dlgTrigger();


    /// <summary>
    /// Definerer støykategoriene
    /// </summary>
    public enum enBrukskategori { Ukjent = 0, Bolig = 1, SkoleBarnehage = 2, SykehusEldreInst = 3, IkkeStøyfølsom = 98, AnnenStøyfølsom = 99, Ingen = Ukjent};
    /// <summary>
    /// The numeric values may be stored or compared, so existing members keep their numbers and new
    /// ones are added after PåVeggen.
    /// </summary>
    public enum enFasaderefleksjontype { Frittfelt = 0, Foran2m = 1, PåVeggen = 2 }
    /// <summary>
    /// Brukes i liste for å vise kvalitet på flettingen - god=grønn, mer middels = oransje, hvit = ikke fortolket, rød=feil i ord mangler
    /// </summary>
    public enum enKvalitet { Ukjent = 0, Lav = 1, Middels = 2, Høy = 3 }
}
