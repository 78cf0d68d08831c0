using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace GarbeNo.Merge.Preferences
{
    /// <summary>
    /// Describes the users preferences
    /// </summary>
    public class UserPreferences
    {
        /// <summary>
        /// Gets the preferences of the user
        /// </summary>
        public static UserPreferences Preferences
        {
            get { return instance; }
        }

        /// <summary>
        /// Loads the user preferences and setups up the callbacks required to save the users
        /// preferences
        /// </summary>
        public static void Initialize()
        {
            // Load must run before the handlers are attached so that they save the instance read
            // from disk rather than the default one.
            Load();
            System.Windows.Forms.Application.ApplicationExit += new EventHandler(SavePreferences);
            // Idle fires often, but Save writes only when a setter has marked the instance dirty,
            // so repeated idle calls cost nothing until something changes.
            System.Windows.Forms.Application.Idle += new EventHandler(SavePreferences);
        }

        private Size appWindowSize = new Size(700, 620);
        private Point appWindowLocation = new Point(0, 0);
        private string targetDirectory = Path.GetTempPath();
        private bool dirty;
        private string[] pagesConfig;
        /// <summary>
        /// Declared after the instance fields so that the default instance is built with their
        /// initial values.
        /// </summary>
        private static UserPreferences instance = new UserPreferences();

        /// <summary>
        /// Creates a new instance of the UserPreferences
        /// </summary>
        public UserPreferences()
        {
            
        }

        /// <summary>
        /// Gets or sets the bounds of the user interface
        /// </summary>
        public Size ApplicationWindowSize
        {
            get { return appWindowSize; }
            // Every setter marks the instance dirty so the next Idle or exit writes it out.
            set { appWindowSize = value; SetDirty(); }
        }

        /// <summary>
        /// Gets or sets the location of the user interface
        /// </summary>
        public Point ApplicationWindowLocation
        {
            get { return appWindowLocation; }
            set { appWindowLocation = value; SetDirty(); }
        }
        
        /// <summary>
        /// Gets or sets the configuration for all enabled wizrad pages
        /// </summary>
        public string[] PagesConfiguration
        {
            get
            {
                if (pagesConfig != null)
                {
                    return pagesConfig;
                }

                // Callers never see null; an unset value reads as an empty array, while the field
                // itself stays null until assigned.
                return new string[0];
            }

            set { pagesConfig = value; SetDirty(); }
        }
        
        private void SetDirty()
        {
            dirty = true;
        }

        /// <summary>
        /// Saves the users preferences
        /// </summary>
        private void Save()
        {
            if (dirty)
            {
                string path = GetPath();
                string directory = Path.GetDirectoryName(path);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                
                // FileMode.Create truncates an existing file, so the whole document is rewritten
                // each time.
                using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    XmlSerializer serializer = Serializer;
                    serializer.Serialize(file, this);
                }

                // Cleared only after Serialize returns; if writing throws, the flag stays set and
                // the next Idle or exit tries again.
                dirty = false;
            }
        }

        /// <summary>
        /// Loads the previous user preferences
        /// </summary>
        private static void Load()
        {
            string path = GetPath();
            
            if(File.Exists(path))
            {
                try
                {
                    using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        XmlSerializer serializer = Serializer;
                        // Replaces the default instance only after a full successful read; a
                        // missing, unreadable or malformed file leaves the field defaults in
                        // place, and the exception is swallowed.
                        instance = (UserPreferences)serializer.Deserialize(file);
                    }
                }
                catch(Exception)
                {
                }
                
            }
        }

        /// <summary>
        /// Gets the Preferences serializer
        /// </summary>
        private static XmlSerializer Serializer
        {
            get { return new XmlSerializer(typeof(UserPreferences)); }
        }

        /// <summary>
        /// Gets the path to the file to use for the user preferences
        /// </summary>
        /// <returns>The full path and filename of the preferences file</returns>
        private static string GetPath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string fileName = string.Format("{0}.xml", typeof(UserPreferences).Assembly.GetName().Name);

            // For example, an assembly named VisualMerge.Preferences gives
            // LocalApplicationData\GarbeNo\VisualMerge.Preferences.xml.
            return Path.Combine(Path.Combine(path, "GarbeNo"), fileName);
        }
        
        /// <summary>
        /// Save the preferences
        /// </summary>
        /// <param name="sender">The object that was the source of the event</param>
        /// <param name="e">The args for this call</param>
        private static void SavePreferences(object sender, EventArgs e)
        {
            instance.Save();
        }
    }
}
