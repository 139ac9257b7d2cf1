using System;
using System.Linq;

namespace VelnoBex
{
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using VelnoBex.Properties;

    /// <summary>
    /// HAndles DesktopTM settings.
    /// </summary>
    public sealed class AddinSetup
    {
        #region Constants
        /// <summary>
        /// Name of DesktopTM setup file.
        /// </summary>
        private const string ConfigFileName = "DesktopTMConfig.xfg";
        #endregion

        #region Members
        private static volatile AddinSetup _Instance = null;
        private static readonly object _Lock = new object();

        /// <summary>
        /// Built in the constructor with its defaults, so GetTermMinimumMatch returns a value even
        /// if Load never runs or fails.
        /// </summary>
        private TerminologySettings _terminologySettings;
        #endregion

        #region Constructors
        private AddinSetup()
        {
            _terminologySettings = new TerminologySettings();
        }
        #endregion

        #region Singleton
        /// <summary>
        /// Implements the singleton pattern.
        /// </summary>
        public static AddinSetup Singleton
        {
            get
            {
                // The lock is taken on every read, not only when creating, so concurrent callers
                // always get the one instance.
                lock (_Lock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new AddinSetup();
                    }
                    return _Instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// filePath is the data folder; the config file name is appended here. Any failure,
        /// including a failed copy of the default file or a bad number, is swallowed and leaves the
        /// current settings in place.
        /// </summary>
        public void Load(string filePath)
        {
            XmlTextReader reader = null;
            try
            {
                // construct config file path
                filePath = Path.Combine(filePath, ConfigFileName);

                // read from default (XML) configuration file
                if (!File.Exists(filePath))
                {
                    // in case the file is missing, copy it from add-in dir to data folder
                    File.Copy(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Default.xfg"), filePath);
                }
                // Settings read before a parse error are kept; only the values after the failing
                // point fall back to defaults.
                reader = new XmlTextReader(filePath);
                // Setting XmlResolver to null stops the reader from resolving external resources
                // referenced by the file.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element &&
                        reader.Name == "MinimumMatch")
                    {
                        // int.Parse throws on empty or non-numeric text; the general catch below
                        // handles that, so MinimumMatch keeps its earlier value.
                        _terminologySettings.MinimumMatch = int.Parse(reader.ReadString());
                    }

                }
            }
            catch (XmlException)
            {
                // error parsing, use default settings
            }
            catch (Exception)
            {
                // error opening file, use default settings
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Returns current value for minimum match MT percentage.
        /// </summary>
        public int GetTermMinimumMatch()
        {
            return _terminologySettings.MinimumMatch;
        }
    }

    /// <summary>
    /// Terminology Settings.
    /// </summary>
    public class TerminologySettings
    {
        /// <summary>
        /// Nimium match for fuzzy
        /// </summary>
        public int MinimumMatch { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TerminologySettings()
        {
            // Default minimum match of 80 percent, used when the config file has no MinimumMatch
            // element or cannot be read.
            MinimumMatch = 80;
        }
    }
}
