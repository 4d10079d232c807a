/*
 * Checks that SBindingList searches and sorts through IBindingList and property descriptors, as a
 * data grid does, and that clsCSys maps between coordinate-system descriptions and codes. Each
 * list test starts from a fresh list built by Liste. The CSys test clears the shared registry
 * before it adds entries.
 */
using System.ComponentModel;
using CommonUtils;
using Xunit;

namespace Stoybygg.Tests
{
    public class CommonUtilsTests
    {
        public class Rad
        {
            public string Navn { get; set; }
            public int Etasjer { get; set; }
        }

        /// <summary>
        /// Rows go in with Etasjer 3, 12, 1, so an ascending sort has to move every row.
        /// </summary>
        private static SBindingList<Rad> Liste()
        {
            var l = new SBindingList<Rad>();
            l.Add(new Rad { Navn = "Storgata 5", Etasjer = 3 });
            l.Add(new Rad { Navn = "Bakken 2", Etasjer = 12 });
            l.Add(new Rad { Navn = "Åsveien 1", Etasjer = 1 });
            return l;
        }

        [Fact]
        public void SBindingListFindByColumnText()
        {
            IBindingList l = Liste();
            PropertyDescriptor etasjer = TypeDescriptor.GetProperties(typeof(Rad))["Etasjer"];
            Assert.True(l.SupportsSearching);
            // The key is text while the column is int: "12" finds row 1 (Bakken 2), and a value
            // that no row has gives −1.
            Assert.Equal(1, l.Find(etasjer, "12"));
            Assert.Equal(-1, l.Find(etasjer, "7"));
        }

        [Fact]
        public void SBindingListSortsAsGridColumnHeaderDoes()
        {
            var liste = Liste();
            IBindingList l = liste;
            PropertyDescriptor etasjer = TypeDescriptor.GetProperties(typeof(Rad))["Etasjer"];
            l.ApplySort(etasjer, ListSortDirection.Ascending);
            Assert.Equal(new[] { 1, 3, 12 }, new[] { liste[0].Etasjer, liste[1].Etasjer, liste[2].Etasjer });
            Assert.True(l.IsSorted);
            l.ApplySort(etasjer, ListSortDirection.Descending);
            Assert.Equal("Bakken 2", liste[0].Navn);
            Assert.Equal(ListSortDirection.Descending, l.SortDirection);

            // Empty cells sort first, and a column with several of them sorts without error.
            var medTomme = new SBindingList<Rad>();
            // Every third row (i = 0, 3, …, 39, fourteen rows) gets a null name. The others cycle
            // through "Vei 0" to "Vei 6", so several rows share each name.
            for (int i = 0; i < 40; i++) medTomme.Add(new Rad { Navn = i % 3 == 0 ? null : "Vei " + i % 7 });
            ((IBindingList)medTomme).ApplySort(TypeDescriptor.GetProperties(typeof(Rad))["Navn"], ListSortDirection.Ascending);
            Assert.Null(medTomme[0].Navn);
            // The last row is a "Vei 6", which comes from i = 13 or i = 34.
            Assert.Equal("Vei 6", medTomme[39].Navn);
            // Equal neighbours (empty or not) keep it sorted, both ways; without a sort it is not.
            Assert.True(((IBindingList)medTomme).IsSorted);
            ((IBindingList)medTomme).ApplySort(TypeDescriptor.GetProperties(typeof(Rad))["Navn"], ListSortDirection.Descending);
            Assert.True(((IBindingList)medTomme).IsSorted);
            ((IBindingList)medTomme).RemoveSort();
            Assert.False(((IBindingList)medTomme).IsSorted);
        }

        [Fact]
        public void CSysLookupByDescription()
        {
            // The registry is static and shared, so it is cleared first to keep earlier entries
            // from matching these descriptions.
            clsCSys.Clear();
            clsCSys.AddCSystem(new clsCSys("Euref89 UTM Sone 32", 25832, 2, "UTM32"));
            clsCSys.AddCSystem(new clsCSys("Euref89 UTM Sone 33", 25833, 2, "UTM33"));
            Assert.Equal(25833, clsCSys.GetCSystemFromDescription("Euref89 UTM Sone 33"));
            Assert.Equal("Euref89 UTM Sone 32", clsCSys.GetDescription(CU.enCSys.UTM32_Euref89));
            // An unknown description gives 0, not an exception.
            Assert.Equal(0, clsCSys.GetCSystemFromDescription("ukjent"));
        }
    }
}
