/*
 * Holds a named source with an ID, a shortcut text and two parameter-type lists, and raises
 * PropertyChanged when any of these changes, including changes passed on from the two lists. Save
 * packs the version numbers, the ID, the name and the lists into a byte array. The static Load
 * rebuilds a Kilde from such an array, swaps in the loaded lists and moves the forwarding handlers
 * onto them. The lookup helpers search a SBindingList by ID or by name, comparing names trimmed
 * and upper-cased.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using CommonUtils;

namespace Innemodul
{
    public class Kilde : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Written at the start of every Save output; Load reads both values only to move past
        /// them.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 2;

        private int ID = -1;
        private string Navn;
        private string Snarvei;
        /// <summary>
        /// Each list carries its own ID, 1 here and 0 for the selection list, and
        /// Parametertypeliste.Save writes that ID into its bytes.
        /// </summary>
        private Parametertypeliste Kildeparametre = new Parametertypeliste(1) { navn = "Kildeparametre", beskrivelse = "Lovlige parametre for beskrivelse av kilde" };
        private Parametertypeliste Kildeutvalgsparametre = new Parametertypeliste(0) { navn = "Kildeutvalgsparametre", beskrivelse = "Lovlige parametre for å angi et utvalg kilder" };

        /// <summary>
        /// Only nvn is checked for null; a null snarvei is stored as given, although the snarvei
        /// setter would reject it.
        /// </summary>
        public Kilde(int IDnr, string nvn, string snarvei="")
        {
            if (nvn == null) { throw new ArgumentNullException("nvn", "Navn kan ikke være tomt"); }
            ID = IDnr;
            Navn = nvn;
            Snarvei = snarvei;
            // These subscriptions make any change inside either list show up as a PropertyChanged
            // on this Kilde, named after the list property.
            Kildeparametre.PropertyChanged += Kildeparametre_PropertyChanged;
            Kildeutvalgsparametre.PropertyChanged += Kildeutvalgsparametre_PropertyChanged;
        }

        public int id
        {
            get
            {
                return ID;
            }
            set
            {
                if (value != ID)
                {
                    ID = value;
                    NotifyPropertyChanged("id");
                }
            }
        }

        public string navn
        {
            get { return Navn; }
            set
            {
                if (Navn != value)
                {
                    // Null is rejected before the field changes, so Navn stays non-null, as Save
                    // and the name comparisons need.
                    if (value == null) { throw new ArgumentNullException("navn", "Navn på kilde kan ikke være tomt"); }
                    Navn = value;
                    NotifyPropertyChanged("navn");
                }
            }
        }

        public string snarvei
        {
            get { return Snarvei; }
            set
            {
                if (Snarvei != value)
                {
                    if (value == null) { throw new ArgumentNullException("snarvei", "Snarvei for kilde kan ikke være tom"); }
                    Snarvei = value;
                    NotifyPropertyChanged("snarvei");
                }
            }
        }

        public Parametertypeliste kildeparametre
        {
            get { return Kildeparametre; }
        }

        void Kildeparametre_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("kildeparametre");
        }

        public Parametertypeliste kildeutvalgsparametre
        {
            get { return Kildeutvalgsparametre; }
        }

        void Kildeutvalgsparametre_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("kildeutvalgsparametre");
        }

        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public byte[] Save()
        {
            // A new empty list with ID 0 is saved as the first list entry, so the stored list
            // holds three entries in the order Load expects: this empty one, then kildeparametre,
            // then kildeutvalgsparametre.
            Parametertypeliste help = new Parametertypeliste(0);
            byte[] bHelp = help.Save(), b1 = Kildeparametre.Save(), b2 = Kildeutvalgsparametre.Save();

            // The size is 12 for the three ints, 4 plus Navn.Length for the name, then 4 for the
            // list header and 4 plus the length of each of the three blobs. Snarvei is not part of
            // the layout. For example, the name "Ute" with blobs of 30, 40 and 50 bytes gives 12 +
            // 7 + 4 + 34 + 44 + 54 = 155.
            int length = 12 + (4 + Navn.Length) + (4 + 4 + bHelp.Length + 4 + b1.Length + 4 + b2.Length); // fast lengde + egne + liste
            int pos = 0;
            byte[] buffer = new byte[length];

            CU.PutBytesInt(buffer, ref pos, VERSIONMAIN);
            CU.PutBytesInt(buffer, ref pos, VERSIONSUB);
            CU.PutBytesInt(buffer, ref pos, ID);
            CU.PutBytesString(buffer, ref pos, Navn);
            CU.PutBytesLstBytes(buffer, ref pos, new List<byte[]>() { bHelp, b1, b2 });

            return buffer;
        }

        public static Kilde Load(byte[] bytes)
        {
            int i = 0;
            CU.GetBytesInt(bytes, ref i);
            CU.GetBytesInt(bytes, ref i);
            int iD = CU.GetBytesInt(bytes, ref i);
            List<byte[]> help;
            String Navn = CU.GetBytesString(bytes, ref i);
            String Snarvei = "";
            // Snarvei is not stored, so a loaded Kilde always gets an empty shortcut.
            Kilde kilde = new Kilde(iD, Navn, Snarvei);
            // help holds the three blobs in Save's order, and index 0 is the empty list written
            // first.
            CU.GetBytesLstBytes(bytes, ref i, out help);
            Parametertypeliste.Load(help[0]);
            // The handler moves from the list the constructor built to the loaded one, so the
            // replaced list no longer forwards to this Kilde and the new one does. The field is
            // set directly, so the swap itself raises nothing.
            kilde.Kildeparametre.PropertyChanged -= kilde.Kildeparametre_PropertyChanged;
            kilde.Kildeparametre = Parametertypeliste.Load(help[1]);
            kilde.Kildeparametre.PropertyChanged += kilde.Kildeparametre_PropertyChanged;
            kilde.Kildeutvalgsparametre.PropertyChanged -= kilde.Kildeutvalgsparametre_PropertyChanged;
            kilde.Kildeutvalgsparametre = Parametertypeliste.Load(help[2]);
            kilde.Kildeutvalgsparametre.PropertyChanged += kilde.Kildeutvalgsparametre_PropertyChanged;

            return kilde;
        }

        /// <summary>
        /// Scans the list in order and returns the first Kilde with a matching ID, or null if none
        /// matches.
        /// </summary>
        public static Kilde FinnKilde(SBindingList<Kilde> liste, int IDnr)
        {
            foreach (Kilde kil in liste)
            {
                if (kil.id == IDnr)
                { return kil; }
            }
            return null;
        }

        public static Kilde FinnKilde(SBindingList<Kilde> liste, String navn)
        {
            foreach (Kilde kil in liste)
            {
                // Case and surrounding spaces are ignored, so " ute" matches "UTE". A null navn
                // argument throws NullReferenceException.
                if (kil.Navn.Trim().ToUpper() == navn.Trim().ToUpper())
                { return kil; }
            }
            return null;
        }

        public bool ErLik(Kilde other)
        {
            // Equality here depends on the trimmed, upper-cased name alone; ID, snarvei and the
            // parameter lists are not compared.
            return Navn.Trim().ToUpper() == other.navn.Trim().ToUpper();
        }

        public bool ErLik(String othernavn)
        {
            return Navn.Trim().ToUpper() == othernavn.Trim().ToUpper();
        }
    }
}
