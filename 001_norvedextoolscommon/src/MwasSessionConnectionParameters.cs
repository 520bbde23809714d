/*
 * Builds the positional object array that session token requests expect. Typed properties write
 * into fixed slots, so callers do not index the array themselves. Plain properties store strings
 * as given, while SessionMode and AccessMode turn enum values into short codes and back. The array
 * is handed to NorvedexWebAccess.get_SessionToken, where the HTTP proxy reads slots by these same
 * positions and the COM proxy passes the array on whole.
 */
namespace norvedex.tools.common
{
    /// <summary>
    /// Expose some setters/getters in order to propose type checking at compile time
    /// </summary>
    public class MwasSessionConnectionParameters
    {
        /// <summary>
        /// Stored in the array as "MS" or "SS", not as these numbers.
        /// </summary>
        public enum SessionModeType
        {
            MultiSession = 10,
            SingleSession = 20

        }

        /// <summary>
        /// Stored as "RO", "RW", "RWP" or "ROT". ReadOnlyTarot is 0, which makes it the default
        /// value of this enum, not ReadOnly.
        /// </summary>
        public enum AccessModeType
        {
            ReadOnly        = 10, // Read only
            ReadWriteMicroRealTime = 20, // Read and write (standard)
            ReadWritePrivate       = 30, // Read and write private transaction
            ReadOnlyTarot   = 0, // Read only Tarot
        };

        /// <summary>
        /// The constructor writes this into both language slots, so they start with this value
        /// rather than "".
        /// </summary>
        private const string IDABS_EMPTY  = "000000000000";

        /// <summary>
        /// Slot positions in connectionParametersArray. MwasHttpProxy.get_SessionToken reads the
        /// same numeric positions, so renumbering here changes what it sends.
        /// </summary>
        private const int TOKENINFOS_ENV      = 0;
        private const int TOKENINFOS_BASE     = 1;
        private const int TOKENINFOS_LANG     = 2;
        private const int TOKENINFOS_LANGIHM  = 3;
        private const int TOKENINFOS_ENVIDABS = 4;
        private const int TOKENINFOS_DESKTOP  = 5;
        private const int TOKENINFOS_PERSON   = 6;
        private const int TOKENINFOS_LOGIN    = 7;
        private const int TOKENINFOS_PROFIL   = 8;
        private const int TOKENINFOS_AUTHTOKEN = 9;
        private const int TOKENINFOS_SESSMODE = 10;
        private const int TOKENINFOS_ACCESSMODE = 11;
        private const int TOKENINFOS_APP      = 12;
        private const int TOKENINFOS_BASELINES = 13;
        private const int TOKENINFOS_WORKSPACE = 14;
        /// <summary>
        /// The ENVIDABS, GROUP and WET slots are kept in the array, but
        /// MwasHttpProxy.get_SessionToken does not send them.
        /// </summary>
        private const int TOKENINFOS_GROUP    = 15;
        private const int TOKENINFOS_WET      = 16;

        /// <summary>
        /// Seventeen slots, one for each index from 0 to 16, all starting as "", so the string
        /// getters return "" until a value is set.
        /// </summary>
        private object[] connectionParametersArray = new object[] { "", "", "", "", "", "", "", //env - desk -  person login
                                            "", "", "", "", "", // profil - authtoken - sessmode - accessmode 
                                            "", "", "", "","" }; // app - baselines - workspace - group - wet

        public MwasSessionConnectionParameters()
        {
            connectionParametersArray[TOKENINFOS_LANG] = IDABS_EMPTY;
            connectionParametersArray[TOKENINFOS_LANGIHM] = IDABS_EMPTY;
        }

        public object[] ConnectionParametersArray
        {
            // Returns the live array, so writes through it and through the properties change the
            // same values.
            get { return connectionParametersArray; }
        }

        public string Environment
        {
            get { return connectionParametersArray[TOKENINFOS_ENV] as string; }
            set { connectionParametersArray[TOKENINFOS_ENV] = value; }
        }

        public string Repository
        {
            get { return connectionParametersArray[TOKENINFOS_BASE] as string; }
            set { connectionParametersArray[TOKENINFOS_BASE] = value; }
        }

        public string DataLanguage
        {
            get { return connectionParametersArray[TOKENINFOS_LANG] as string; }
            set { connectionParametersArray[TOKENINFOS_LANG] = value; }
        }

        public string GuiLanguage
        {
            get { return connectionParametersArray[TOKENINFOS_LANGIHM] as string; }
            set { connectionParametersArray[TOKENINFOS_LANGIHM] = value; }
        }

        public string Desktop
        {
            get { return connectionParametersArray[TOKENINFOS_DESKTOP] as string; }
            set { connectionParametersArray[TOKENINFOS_DESKTOP] = value; }
        }

        public string Person
        {
            get { return connectionParametersArray[TOKENINFOS_PERSON] as string; }
            set { connectionParametersArray[TOKENINFOS_PERSON] = value; }
        }

        public string Login
        {
            // Uses ToString rather than "as string", so it returns the text form of whatever the
            // slot holds.
            get { return connectionParametersArray[TOKENINFOS_LOGIN].ToString(); }
            set { connectionParametersArray[TOKENINFOS_LOGIN] = value; }
        }

        public string Profile
        {
            get { return connectionParametersArray[TOKENINFOS_PROFIL] as string; }
            set { connectionParametersArray[TOKENINFOS_PROFIL] = value; }
        }

        public string AuthenticationToken
        {
            get { return connectionParametersArray[TOKENINFOS_AUTHTOKEN] as string; }
            set { connectionParametersArray[TOKENINFOS_AUTHTOKEN] = value; }
        }

        public SessionModeType SessionMode
        {
            get
            {
                // An empty slot, which is the state before any set, reads as SingleSession, and so
                // does any code other than "MS". The setter writes "SS" for every value except
                // MultiSession.
                if(string.IsNullOrEmpty(connectionParametersArray[TOKENINFOS_SESSMODE].ToString()))
                {
                    return SessionModeType.SingleSession;
                }
                if (connectionParametersArray[TOKENINFOS_SESSMODE].ToString().CompareTo("MS") == 0)
                {
                    return SessionModeType.MultiSession;
                }
                return SessionModeType.SingleSession;
            }
            set { connectionParametersArray[TOKENINFOS_SESSMODE] = value == SessionModeType.MultiSession ? "MS" : "SS"; }
        }

        public AccessModeType AccessMode
        {
            get
            {
                // Checks "", then "ROT", "RW" and "RWP" with ordinal comparison; "RO" and any
                // unknown code fall through to ReadOnly.
                if (string.IsNullOrEmpty(connectionParametersArray[TOKENINFOS_ACCESSMODE].ToString()))
                {
                    return AccessModeType.ReadOnly;
                }
                // "as string" turns a non-string slot into null, which matches none of the codes.
                if (string.Compare(connectionParametersArray[TOKENINFOS_ACCESSMODE] as string, "ROT", System.StringComparison.Ordinal) == 0)
                {
                    return AccessModeType.ReadOnlyTarot;
                }
                if (string.Compare(connectionParametersArray[TOKENINFOS_ACCESSMODE] as string, "RW", System.StringComparison.Ordinal) == 0)
                {
                    return AccessModeType.ReadWriteMicroRealTime;
                }
                if (string.Compare(connectionParametersArray[TOKENINFOS_ACCESSMODE] as string, "RWP", System.StringComparison.Ordinal) == 0)
                {
                    return AccessModeType.ReadWritePrivate;
                }
                return AccessModeType.ReadOnly;
            }
            set
            {
                // ReadOnly and any undefined enum value are both written as "RO".
                switch (value)
                {
                    case AccessModeType.ReadOnlyTarot:
                        connectionParametersArray[TOKENINFOS_ACCESSMODE] = "ROT";
                        break;
                    case AccessModeType.ReadWriteMicroRealTime:
                        connectionParametersArray[TOKENINFOS_ACCESSMODE] = "RW";
                        break;
                    case AccessModeType.ReadWritePrivate:
                        connectionParametersArray[TOKENINFOS_ACCESSMODE] = "RWP";
                        break;
                    default:
                        connectionParametersArray[TOKENINFOS_ACCESSMODE] = "RO";
                        break;
                }
            }
        }

        public string Application
        {
            get { return connectionParametersArray[TOKENINFOS_APP] as string; }
            set { connectionParametersArray[TOKENINFOS_APP] = value; }
        }

        public string Baselines
        {
            get { return connectionParametersArray[TOKENINFOS_BASELINES] as string; }
            set { connectionParametersArray[TOKENINFOS_BASELINES] = value; }
        }

        public string Workspace
        {
            get { return connectionParametersArray[TOKENINFOS_WORKSPACE] as string; }
            set { connectionParametersArray[TOKENINFOS_WORKSPACE] = value; }
        }

        public string Group
        {
            get { return connectionParametersArray[TOKENINFOS_GROUP] as string; }
            set { connectionParametersArray[TOKENINFOS_GROUP] = value; }
        }

        public string WET
        {
            get { return connectionParametersArray[TOKENINFOS_WET] as string; }
            set { connectionParametersArray[TOKENINFOS_WET] = value; }
        }
    }
}
