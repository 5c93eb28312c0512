using System;
using System.Globalization;
using NLog;

namespace JallaNix.Workspace.Configuration
{
    /**
     * Base of every configuration object: its identity, the folder it is saved in
     * and the setting names and file names all of them share.
     */
    public abstract class BaseConfigObject
    {
        protected static Logger Log = LogManager.GetLogger("*");

        public const string CFG_ID = "id";
        public const string CFG_NAME = "name";
        public const string CFG_DESCRIPTION = "description";
        public const string CFG_CREATION_DATE = "creationDate";
        public const string CFG_ORDINAL_POSITION = "ordinalPosition";
        public const string CFG_MODEL = "model";
        public const string CFG_SENSOR = "sensors";

        public const string WKSPC_CONFIG_FILE = ".wkspc";
        public const string PROJ_CONFIG_FILE = ".proj";
        public const string DATA_LOGGER_CONFIG_FILE = ".logger";
        public const string SENSOR_CONFIG_FILE = ".sensor";
        public const string HOLE_CONFIG_FILE = ".hole";
        public const string PROBE_CONFIG_FILE = ".probe";
        public const string PROBE_LIB_CONFIG_FILE = ".prblib";
        public const string ADDR_STRING_CONFIG_FILE = ".addr";

        protected string _id;
        private ConfigurationType _configType;

        protected BaseConfigObject(string id, ConfigurationType type)
        {
            _id = id;
            _configType = type;
            DateCreated = "";
        }

        public string Id
        {
            get { return _id; }
            protected set { _id = value; }
        }

        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// creation date as "MM/dd/yyyy HH:mm:ss"
        /// </summary>
        public string DateCreated { get; set; }
        /// <summary>
        /// the object's own folder
        /// </summary>
        public string FullPath { get; set; }
        public int OrdinalPosition { get; protected set; }

        public ConfigurationType ConfigType
        {
            get { return _configType; }
        }

        /**
         * The current date and time in the form the creation date is stored in.
         */
        protected string getCurrentDate()
        {
            return DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public abstract void save();
        public abstract bool delete(BaseConfigObject childObject);
        public abstract string GetLabel();
    }
}
