/*
 * Holds a signal reference given at construction and a building list. Bygningsliste,
 * Bygningsgruppe and Bygningsdetaljer each store their argument in the same field.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using ZedGraph;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Innemodul
{
    public class clsRapport
    {

        public clsRapport(clsSignal RefSignal)
        {
            InModSignal = RefSignal;
        }

        private BindingList<Bygning> bygninger;

        private clsSignal InModSignal;

        /// <summary>
        /// Each of these three methods replaces the field, so the last call decides which list is
        /// kept.
        /// </summary>
        public void Bygningsliste(BindingList<Bygning> bygninger_)
        {
            this.bygninger = bygninger_;
        }

        public void Bygningsgruppe(BindingList<Bygning> bygninger_)
        {
            this.bygninger = bygninger_;
        }

        public void Bygningsdetaljer(BindingList<Bygning> bygninger_)
        {
            this.bygninger = bygninger_;
        }

    }
}
