/*
 * Defines element category values, numbered upward from zero by declaration order.
 */
using System.Windows.Forms;



namespace Innemodul {
    public enum enElementKategori {
        Vegg = 0,
        Vindu, 
        Dør, 
        Ventil,
        Tak,
        /// <summary>
        /// Explicitly 99, leaving a gap after Tak's implicit value 4.
        /// </summary>
        Annet = 99
    }

  

}
