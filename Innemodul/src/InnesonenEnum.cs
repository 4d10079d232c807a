/*
 * Defines six small bindable holders, each keeping one selected value and raising PropertyChanged
 * only when that value actually changes. Five classes also carry a static list pairing each option
 * with its display text, and ElementKategori instead keeps empty string-keyed tables.
 * Himmelretning, Kvalitet and Refleksjon have a static Parse that turns text into an enum value,
 * which callers can then assign to the instance property. The setter stores the value and then
 * notifies subscribers under the property's own name.
 */
using GeoUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace Innemodul
{
    public class Himmelretning : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Matching ignores case because the input is upper-cased with the current culture before
        /// the switch, e.g. "nordøst" becomes "NORDØST" and returns Nordøst. Text must match a
        /// whole label exactly, so "Nord øst" or a trailing space reaches the default branch and
        /// throws. A null S throws NullReferenceException from ToUpper.
        /// </summary>
        public static enHimmelretning Parse(string S)
        {
            switch (S.ToUpper())
            {
                case "NORD":
                    return enHimmelretning.Nord;
                case "NORDØST":
                    return enHimmelretning.Nordøst;
                case "ØST":
                    return enHimmelretning.Øst;
                case "SØRØST":
                    return enHimmelretning.Sørøst;
                case "SØR":
                    return enHimmelretning.Sør;
                case "SØRVEST":
                    return enHimmelretning.Sørvest;
                case "VEST":
                    return enHimmelretning.Vest;
                case "NORDVEST":
                    return enHimmelretning.Nordvest;
                case "UKJENT":
                    return enHimmelretning.Ukjent;
                default:
                    throw new Exception("Streng '" + S + "' passer ikke med noen enHimmelretning");
            }

        }
        /// <summary>
        /// Entry order is the display order of the options; each display text, upper-cased, is one
        /// of the strings Parse accepts, so a shown label parses back to the same enum value.
        /// </summary>
        public static List<HimmelretningStruct> himmelretninger = new List<HimmelretningStruct>() {
            new HimmelretningStruct(enHimmelretning.Nord, "Nord"),
            new HimmelretningStruct(enHimmelretning.Nordøst, "Nordøst"),
            new HimmelretningStruct(enHimmelretning.Øst, "Øst"),
            new HimmelretningStruct(enHimmelretning.Sørøst, "Sørøst"),
            new HimmelretningStruct(enHimmelretning.Sør, "Sør"),
            new HimmelretningStruct(enHimmelretning.Sørvest, "Sørvest"),
            new HimmelretningStruct(enHimmelretning.Vest, "Vest"),
            new HimmelretningStruct(enHimmelretning.Nordvest, "Nordvest"),
            new HimmelretningStruct(enHimmelretning.Ukjent, "Ukjent")
        };
        /// <summary>
        /// Has no initializer, so it starts at the enum's default (underlying value zero) until the
        /// property is first set.
        /// </summary>
        private enHimmelretning Himmelretningen;


        public enHimmelretning himmelretningen
        {
            get
            {
                return Himmelretningen;
            }
            set
            {
                // The equality check means assigning the current value again raises no event, so
                // bound views are not refreshed for no change.
                if (Himmelretningen != value)
                {
                    Himmelretningen = value;
                    // The string must equal the public property name exactly, including its
                    // lower-case first letter; bindings look the property up by this name.
                    NotifyPropertyChanged("himmelretningen");
                }
            }
        }
        /// <summary>
        /// PropertyChanged is null while nothing has subscribed, so the check stops the invocation
        /// from throwing when no listener is attached.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }


    public class Kvalitet : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Accepts four labels after upper-casing, e.g. "middels" gives Middels. Any other text
        /// throws, and null fails at ToUpper.
        /// </summary>
        public static enKvalitet Parse(string S)
        {
            switch (S.ToUpper())
            {
                case "HØY":
                    return enKvalitet.Høy;
                case "MIDDELS":
                    return enKvalitet.Middels;
                case "LAV":
                    return enKvalitet.Lav;
                case "UKJENT":
                    return enKvalitet.Ukjent;
                default:
                    throw new Exception("Streng '" + S + "' passer ikke med noen enKvalitet");
            }

        }
        /// <summary>
        /// Labels here also parse back through Parse, e.g. "Høy" upper-cases to "HØY".
        /// </summary>
        public static List<KvalitetStruct> kvalitetliste = new List<KvalitetStruct>() {
            new KvalitetStruct(enKvalitet.Høy, "Høy"),
            new KvalitetStruct(enKvalitet.Middels, "Middels"),
            new KvalitetStruct(enKvalitet.Lav, "Lav"),
            new KvalitetStruct(enKvalitet.Ukjent, "Ukjent")
        };
        private enKvalitet Kvaliteten;


        public enKvalitet kvaliteten
        {
            get
            {
                return Kvaliteten;
            }
            set
            {
                if (Kvaliteten != value)
                {
                    Kvaliteten = value;
                    NotifyPropertyChanged("kvaliteten");
                }
            }
        }
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }


    public class Refleksjon : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Two labels contain a space, so "Foran 2m" and "på veggen" match but "Foran2m" or
        /// "PåVeggen" throw. Unlike the other two Parse methods, there is no "UKJENT" case.
        /// </summary>
        public static enFasaderefleksjontype Parse(string S)
        {
            switch (S.ToUpper())
            {
                case "FORAN 2M":
                    return enFasaderefleksjontype.Foran2m;
                case "FRITTFELT":
                    return enFasaderefleksjontype.Frittfelt;
                case "PÅ VEGGEN":
                    return enFasaderefleksjontype.PåVeggen;
                default:
                    throw new Exception("Streng '" + S + "' passer ikke med noen enFasaderefleksjontype");
            }

        }
        /// <summary>
        /// Each label matches a Parse case once upper-cased, so a label chosen from this list
        /// parses back to the same value.
        /// </summary>
        public static List<RefleksjonStruct> refleksjonliste = new List<RefleksjonStruct>() {
            new RefleksjonStruct(enFasaderefleksjontype.Foran2m, "Foran 2m"),
            new RefleksjonStruct(enFasaderefleksjontype.Frittfelt, "Frittfelt"),
            new RefleksjonStruct(enFasaderefleksjontype.PåVeggen, "På veggen")
        };
        private enFasaderefleksjontype Refleksjonen;


        public enFasaderefleksjontype refleksjonen
        {
            get
            {
                return Refleksjonen;
            }
            set
            {
                if (Refleksjonen != value)
                {
                    Refleksjonen = value;
                    // The notification name is the lower-case public property, not the backing
                    // field Refleksjonen.
                    NotifyPropertyChanged("refleksjonen");
                }
            }
        }
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }
    /// <summary>
    /// Has no Parse method, so text cannot be turned into an enSpektertype here.
    /// </summary>
    public class Stoyspektertype : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds a single option, Leq, so any list built from it offers only that choice.
        /// </summary>
        public static List<StoyspektertypeStruct> stoyspektertypeliste = new List<StoyspektertypeStruct>() {
            new StoyspektertypeStruct(enSpektertype.Leq, "Leq"),
        };
        private enSpektertype Stoyspektertypen;


        public enSpektertype stoyspektertypen
        {
            get
            {
                return Stoyspektertypen;
            }
            set
            {
                if (Stoyspektertypen != value)
                {
                    Stoyspektertypen = value;
                    NotifyPropertyChanged("stoyspektertypen");
                }
            }
        }
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }


    /// <summary>
    /// Unlike the other classes, the selected value is a plain string rather than an enum, and the
    /// three static tables start empty.
    /// </summary>
    public class ElementKategori : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing in this class adds entries, so the list stays empty until other code fills it.
        /// </summary>
        public static List<ElementKategoriStruct> elementkategoriliste = new List<ElementKategoriStruct>();
        public static Dictionary<string, string> elementkategoriindex = new Dictionary<string, string>();  // For å finne bokstavene som er alternativet til komboboksen hvis kjent
        /// <summary>
        /// Keyed by category text; nothing in this class adds keys or raises counts.
        /// </summary>
        public static Dictionary<string, int> elementkategoricount = new Dictionary<string, int>();        // For å telle opp ulike elementkategorier
        /// <summary>
        /// A string, so it starts as null, and the setter accepts null like any other value.
        /// </summary>
        private string ElementKategorien;


        public string elementkategorien
        {
            get
            {
                return ElementKategorien;
            }
            set
            {
                // The string != operator compares text by value, so assigning an equal string that
                // is a different instance raises no event.
                if (ElementKategorien != value)
                {
                    ElementKategorien = value;
                    NotifyPropertyChanged("elementkategorien");
                }
            }
        }
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    public class BruksKategori : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Display texts come from clsInMod.enBrukskat2Str rather than literals, so changing that
        /// method changes these labels. The list is filled once, when the class's static fields are
        /// initialised. No Parse method exists here.
        /// </summary>
        public static List<BruksKategoriStruct> brukskategoriliste = new List<BruksKategoriStruct>() {
            new BruksKategoriStruct(enBrukskategori.Bolig, clsInMod.enBrukskat2Str(enBrukskategori.Bolig)),
            new BruksKategoriStruct(enBrukskategori.SkoleBarnehage, clsInMod.enBrukskat2Str(enBrukskategori.SkoleBarnehage)),
            new BruksKategoriStruct(enBrukskategori.SykehusEldreInst, clsInMod.enBrukskat2Str(enBrukskategori.SykehusEldreInst)),
            new BruksKategoriStruct(enBrukskategori.AnnenStøyfølsom, clsInMod.enBrukskat2Str(enBrukskategori.AnnenStøyfølsom)),
            new BruksKategoriStruct(enBrukskategori.IkkeStøyfølsom, clsInMod.enBrukskat2Str(enBrukskategori.IkkeStøyfølsom)),
            new BruksKategoriStruct(enBrukskategori.Ukjent, clsInMod.enBrukskat2Str(enBrukskategori.Ukjent))
        };
        private enBrukskategori BruksKategorien;


        public enBrukskategori brukskategorien
        {
            get
            {
                return BruksKategorien;
            }
            set
            {
                if (BruksKategorien != value)
                {
                    BruksKategorien = value;
                    // The notification name matches the public property brukskategorien, not its
                    // backing field.
                    NotifyPropertyChanged("brukskategorien");
                }
            }
        }
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
