namespace Innemodul {

    /// <summary>
    /// The identifier is exposed as raw bytes rather than a Guid. Comparisons must therefore be
    /// done on the byte contents, not on the array reference.
    /// </summary>
    public interface IHarGUID {
        byte[] guid { get; }
    }

    /// <summary>
    /// Brukeropp info for lagringsstrukturen
    /// </summary>
    public struct typInModStatus {
        /// <summary>
        /// This is set when buildings have been changed and the storage is not yet up to date.
        /// </summary>
        public bool BygningerErEndret;
        /// <summary>
        /// This is kept separate from the change flag, so a failed write does not clear the record
        /// of unsaved changes.
        /// </summary>
        public bool IOError;
        }

    /// <summary>
    /// Ressurser utenfra av ulike slag
    /// </summary>
    public struct typInModKonfigurasjon {
 
        /// <summary>
        /// Hovedvinduet fra applikasjonen som Innemodulens vinduer legges inn i
        /// </summary>
        public System.Windows.Forms.Form mdiParent;

        /// <summary>
        /// Referanse til applikasjonens standard konfigurasjonsstruktur
        /// </summary>
        public Konfigurasjon konfig;


        /// <summary>
        /// Referanse til hele applikasjonens Oppsett (inkl. COMPOSITE_Resurser)
        /// </summary>
        public Oppsett oppsett;
        }
}  //  End namespace
