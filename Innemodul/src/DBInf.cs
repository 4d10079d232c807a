using System;
using System.ComponentModel;

namespace Innemodul
{
#if false // enDBConntype bygges fra enDBConntype.cs
    public enum enDBConntype
    {
        NetPort,
        NetPipe
    };
#endif

    /// <summary>
    /// Signed-in user. Each setter raises PropertyChanged only when the value actually changes.
    /// </summary>
    [Serializable()]
    public class BrukerInf: INotifyPropertyChanged
    {
  
        public event PropertyChangedEventHandler PropertyChanged;
        private string Navn = "(Ukjent)";                 // Live
        /// <summary>
        /// NonSerialized keeps the password out of the serialized data. Field initializers do not
        /// run on deserialization, so afterwards this field is null, not empty, until the setter is
        /// used.
        /// </summary>
        [NonSerialized] private string Password = "";      // Live
        private string UserId = "";              // Live

        public string navn                      // Live
        {
            get { return Navn; }
            set
            {
                if (Navn != value)
                {
                    // Null or whitespace-only names throw. A valid name is stored untrimmed. The
                    // check runs only when the value differs, so reassigning the current name
                    // never throws.
                    if ((value == null) || (value.Trim().Length == 0))
                        throw new ArgumentNullException("navn", "Brukerens navn kan ikke være tomt");
                    Navn = value;
                    NotifyPropertyChanged("navn");
                }
            }
        }

        public string password                  // Live
        {
            get { return Password; }
            set
            {
                if (Password != value)
                {
                    // Null is stored as "", so the getter returns "" rather than null. If the
                    // field is already "", assigning null still raises a change event, because ""
                    // != null, even though the value stays "".
                    if (value == null)
                        Password = "";
                    else 
                        Password = value;
                    NotifyPropertyChanged("password");
                }
            }
        }


        public string userId                    // Live
        {
            get { return UserId; }
            set
            {
                if (UserId != value)
                {
                    if (value == null)
                        UserId = "";
                    else 
                        UserId = value;
                    NotifyPropertyChanged("userId");
                }
            }
        }



        public void ClearNotify()
        {
            // Drops every subscriber at once. Later changes raise no event until someone
            // subscribes again.
            PropertyChanged = null;
        }


        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

    }

    /// <summary>
    /// Database connection settings. Each setter raises PropertyChanged only when the value
    /// actually changes.
    /// </summary>
    [Serializable()]
    public class DBInf : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string Filename         = "";            // Config
        private string ConnString       = "";              // Live
        private string IPAdresse_        = "127.0.0.1";     // Live
        private int    PortNo           = 1521;          // Live
        private bool   PassRequired     = false;                 // Live
        private enDBConntype ConnType   = enDBConntype.NetPort; // Live
        private string UserId           = "";              // Live
        /// <summary>
        /// NonSerialized, as in BrukerInf: the password is kept out of settings.dat, so after
        /// loading this field is null until the setter is used.
        /// </summary>
        [NonSerialized] private string Password = "";      // Live
        private string Provider         = "";              // Live

        public string filename
        {
            get { return Filename; }
            set
            {
                if (Filename != value)
                {
                    if (value == null)
                        Filename = "";
                    else
                        Filename = value;
                    NotifyPropertyChanged("filename");
                }
            }
        }

        public string connString
        {
            get { return ConnString; }
            set
            {
                if (ConnString != value)
                {
                    if (value == null)
                        ConnString = "";
                    else
                        ConnString = value;
                    NotifyPropertyChanged("connString");
                }
            }
        }


        public string IPAdresse                  // Live
        {
            get { return IPAdresse_; }
            set
            {
                if (IPAdresse_ != value)
                {
                    if (value == null)
                        IPAdresse_ = "";
                    else
                        IPAdresse_ = value;
                    NotifyPropertyChanged("IPAdresse");
                }
            }
        }

        public int portNo                  // Live
        {
            get { return PortNo; }
            set
            {
                // Any int is accepted, including zero and negative values.
                if (PortNo != value)
                {
                    PortNo = value;
                    NotifyPropertyChanged("portNo");
                }
            }
        }

        public bool passRequired
        {
            get { return PassRequired; }
            set
            {
                if (PassRequired != value)
                {
                    PassRequired = value;
                    NotifyPropertyChanged("passRequired");
                }
            }
        }

        public enDBConntype connType           // Live
        {
            get { return ConnType; }
            set
            {
                if (ConnType != value)
                {
                    ConnType = value;
                    NotifyPropertyChanged("connType");
                }
            }
        }

        public string userId
        {
            get { return UserId; }
            set
            {
                if (UserId != value)
                {
                    if (value == null)
                        UserId = "";
                    else
                        UserId = value;
                    NotifyPropertyChanged("userId");
                }
            }
        }

        public string password
        {
            get { return Password; }
            set
            {
                if (Password != value)
                {
                    if (value == null)
                        Password = "";
                    else
                        Password = value;
                    NotifyPropertyChanged("password");
                }
            }
        }

        public string provider
        {
            get { return Provider; }
            set
            {
                if (Provider != value)
                {
                    if (value == null)
                        Provider = "";
                    else
                        Provider = value;
                    NotifyPropertyChanged("provider");
                }
            }
        }

        public void ClearNotify()
        {
            // Drops every subscriber at once. Later changes raise no event until someone
            // subscribes again.
            PropertyChanged = null;
        }


        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

    }
}
