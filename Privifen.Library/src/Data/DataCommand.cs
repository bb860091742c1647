using System;
using System.IO;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Specialized;
using Privifen.Library.Data.Clients;
using Privifen.Library.Tools;

namespace Privifen.Library.Data
{

    /// <summary>
    /// Command class for obtaining data.
    /// </summary>
    public class DataCommand : ICloneable, IDisposable
    {

        #region Public Constants

        public const string QueryIdValueName = "QueryId";
        public const string PartialValueName = "Partial";
        public const string SymmetricKeyValueName = "SymmetricKey";
        public const string SymmetricIVValueName = "SymmetricIV";

        public const string DdsWebService		= "ddsws/queryservice.asmx";

        #endregion

        #region Private Member Variables

        private bool disposed;

        private string commandText;
        /// <summary>
        /// Default is 30 seconds.
        /// </summary>
        private int commandTimeout = 30; // seconds
        private DataCommandType commandType;
        /// <summary>
        /// A negative value means no interval, and QueryIntervalMilleseconds reports any negative
        /// value as -1.
        /// </summary>
        private float queryInterval = -1;
        private bool dynamic;
        private ParameterCollection parameters;
        private DataSource source;
        private NameValueCollection attributes;

        private ClientBase client;

        /// <summary>
        /// Starts at 0, is carried over by Copy, and is not serialized to XML because it is an
        /// internal field.
        /// </summary>
        internal long queryId;

        #endregion

        #region Constructors

        public DataCommand()
            : this(null, DataCommandType.Text)
        {
        }

        public DataCommand(string commandText)
            : this(commandText, DataCommandType.Text)
        {
        }

        public DataCommand(string commandText, DataCommandType commandType)
            : this(null, null, commandText, commandType)
        {
        }

        public DataCommand(string provider, string connectionString, string commandText)
            : this(provider, connectionString, commandText, DataCommandType.Text)
        {
        }

        public DataCommand(string provider, string connectionString, string commandText, DataCommandType commandType)
        {
            // The Source getter creates a DataSource on first use, so the constructor never
            // assigns through null.
            this.Source.Provider = provider;
            this.Source.ConnectionString = connectionString;
            this.CommandText = commandText;
            this.CommandType = commandType;

            this.queryId = 0;
        }

        #endregion

        #region Destructor

        ~DataCommand()
        {
            // Finalizer calls Dispose(false).
            Dispose(false);
        }

        #endregion

        #region Dispose()

        public void Dispose()
        {
            // Run the dispose for this instance (dispose all objects/data but this class will not be deconstructed).
            this.Dispose(true);

            // Prevent the garbage collector from dectructing this instance when it runs next.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stop and the DataSource are handled only when called from Dispose(), not from the
        /// finalizer. The flag is set on both paths, so a later Dispose() does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.Stop();

                    if (this.source != null)
                    {
                        this.source.Dispose();
                        this.source = null;
                    }
                }
            }
            this.disposed = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// CommandText value, generally a SQL string.
        /// </summary>
        public string CommandText
        {
            get { return this.commandText; }
            set { this.commandText = value; }
        }

        /// <summary>
        /// Timeout in seconds before command smartfails.
        /// </summary>
        public int CommandTimeout
        {
            get { return this.commandTimeout; }
            set { this.commandTimeout = value; }
        }

        /// <summary>
        /// Specifies how to execute the text.
        /// </summary>
        public DataCommandType CommandType
        {
            get { return this.commandType; }
            set { this.commandType = value; }
        }

        /// <summary>
        /// Command should be executed repedeatdly on a given interval specified in seconds.
        /// </summary>
        public bool Dynamic
        {
            get { return this.dynamic; }
            set { this.dynamic = value; }
        }
        
        /// <summary>
        /// The dynamic interval in seconds. Once started, the next query will be executed X amount of seconds after it completes.
        /// </summary>
		public float QueryInterval
        {
            get { return this.queryInterval; }
            set { this.queryInterval = value; }
        }

        /// <summary>
        /// The dynamic interval in milleseconds as integer type.
        /// </summary>
        public int QueryIntervalMilleseconds
        {
            get
            {
                if (this.queryInterval < 0)
                {
                    return -1;
                }
                else
                {
                    // Convert to milleseconds - 1000 Miliseconds to 1 second.
                    return (int) (this.queryInterval * 1000.0f);
                }
            }
        }

        /// <summary>
        /// Parameter collection for query parameters. Default is an empty collection. Null value not valid.
        /// </summary>
        public ParameterCollection Parameters
        {
            // Setting null is stored as given, but the next get replaces it with a new empty
            // collection.
            get
            {
                // Create data collection.
                if (this.parameters == null)
                {
                    this.parameters = new ParameterCollection();
                }
                return this.parameters;
            }
            set { this.parameters = value; }
        }

        /// <summary>
        /// The data source for the request.
        /// </summary>
        [XmlElement("DataSource")]
        public DataSource Source
        {
            get
            {
                // Create new data source if current instance doesn't exist.
                if (this.source == null)
                {
                    this.source = new DataSource();
                }
                return this.source;
            }
            set { this.source = value; }
        }

        /// <summary>
        /// Attributes (meta-data) for the DataCommand. 
        /// </summary>
        [XmlIgnore]
        public NameValueCollection Attributes
        {
            get
            {
                if (this.attributes == null)
                {
                    this.attributes = new NameValueCollection();
                }
                return this.attributes;
            }
        }

        #endregion

        #region Management Methods

        /// <summary>
        /// Start, ExecuteQuery and IsDds all reuse one client per command until Stop disposes it.
        /// Changes to Source after that point have no effect until Stop is called.
        /// </summary>
        private void CreateClient()
        {
            if (this.client != null)
            {
                return;
            }

            // Differentiate between a known provider (which is normally required) and a URL (which is public webservices)
            if( this.Source.ConnectionString != null && this.Source.ConnectionString.Length > 1 )
            {
                string lower = this.Source.ConnectionString.ToLower();
                if( UrlTools.IsUrl(lower) && this.Source.ConnectionString.ToLower().EndsWith(DdsWebService) )
                {
                    this.client = new DdsClient(this);
                    return;
                }
            }

            // The provider is lowered and every KnownProvider constant is lower case, so matching
            // ignores case. The DakStats and DTN providers all share the SQL Server client.
            switch (this.source.Provider.ToLower())
            {
                case KnownProvider.DakStatsFootball:
                case KnownProvider.DakStatsBasketball:
                case KnownProvider.DakStatsVolleyball:
                case KnownProvider.DakStatsBaseball:
                case KnownProvider.DtnFinancial:
                case KnownProvider.DtnSports:
                case KnownProvider.SqlServer:
                    this.client = new SqlServerClient(this);
                    break;
                case KnownProvider.OledbDatabase:
                    this.client = new OledbClient(this);
                    break;
                case KnownProvider.OdbcDatabase:
                    this.client = new OdbcClient(this);
                    break;
                case KnownProvider.OracleDatabase:
                    this.client = new OracleClient(this);
                    break;
                case KnownProvider.SqlXmlDatabase:
                    this.client = new SqlXmlClient(this);
                    break;
                case KnownProvider.XmlFile:
                    this.client = new XmlFileClient(this);
                    break;
                case KnownProvider.PrivifenRtd:
                    this.client = new DrtdClient(this);
                    break;
                case KnownProvider.SystemDateTime:
                    this.client = new DateTimeClient(this);
                    break;
                // Any other provider is taken as a type name in its original case, because type
                // names are case sensitive. The type needs a public parameterless constructor,
                // unlike the built-in clients, which take the command. A type that does not derive
                // from ClientBase makes the cast throw.
                default:
                    Type clientType = Type.GetType(this.source.Provider);
                    this.client = clientType == null ? null : (ClientBase) Activator.CreateInstance(clientType);
                    if (this.client == null)
                    {
                        throw new InvalidOperationException("Unknown provider. Data client could not be created.");
                    }
                    break;
            }
        }

        /// <summary>
        /// Start the command and/or watch the command (dynamic).
        /// </summary>
        public void Start()
        {
            this.CreateClient();
            this.client.Start();
        }

        /// <summary>
        /// Stop the command and close any connections.
        /// </summary>
        public void Stop()
        {
            // Clearing the client makes the next Start or ExecuteQuery build a new one from the
            // current settings.
            if (this.client != null)
            {
                this.client.Dispose();
                this.client = null;
            }
        }

        /// <summary>
        /// This creates the client as a side effect, and the client stays until Stop.
        /// </summary>
        public bool IsDds()
        {
            CreateClient();
            return ( this.client is DdsClient );
        }


        public Parameter AddParameter(string parameterName, object parameterValue)
        {
            return this.Parameters.Add(new Parameter(parameterName, parameterValue));
        }

        /// <summary>
        /// Execute the query and return the data DataSet.
        /// </summary>
        /// <returns></returns>
        public DataSet ExecuteQuery()
        {
            this.CreateClient();
            return this.client.ExecuteQuery();
        }

        /// <summary>
        /// Copy command from another.
        /// </summary>
        /// <param name="command">Another DataCommand object.</param>
        public void Copy(DataCommand command)
        {
            this.CommandText = command.CommandText;
            this.CommandTimeout = command.CommandTimeout;
            this.CommandType = command.CommandType;
            this.Dynamic = command.Dynamic;
            this.QueryInterval = command.QueryInterval;
            this.Parameters.Copy(command.Parameters);
            this.queryId = command.queryId;

            // Attributes are merged: keys that exist only on this command are kept. A key with
            // several values is copied as one comma-joined value, because the NameValueCollection
            // indexer joins them.
            if (command.attributes != null)
            {
                // This reads the field rather than the property, so an empty collection is not
                // created on the source command.
                foreach (string k in command.attributes)
                {
                    this.Attributes[k] = command.attributes[k];
                }
            }

            this.Source.Copy(command.Source);
        }

        public DataCommand Clone()
        {
            // The clone gets no client, so it starts unconnected even when this command is
            // running.
            DataCommand command = new DataCommand();
            command.Copy(this);
            return command;
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region Equality & Comparison

        /// <summary>
        /// Object.Equals returns true when both are null and false when only one is null. Otherwise
        /// it calls Equals below.
        /// </summary>
        public static bool operator == (DataCommand commandA, DataCommand commandB)
        {
            return Object.Equals(commandA, commandB);
        }

        public static bool operator != (DataCommand commandA, DataCommand commandB)
        {
            return !Object.Equals(commandA, commandB);
        }

        public override bool Equals(object compare)
        {
            // Equality compares the ToString text with case. Dynamic, Attributes and queryId are
            // not in that text, so commands that differ only in those are equal.
            if (compare != null && String.Compare(this.ToString(), compare.ToString(), false, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Lowercasing still gives equal hashes for equal strings, so the hash stays consistent
            // with the case-sensitive Equals.
            return this.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture).GetHashCode();
        }

        #endregion

        #region ToString()

        /// <summary>
        /// Return string representation of the DataCommand.
        /// </summary>
        /// <returns>String representation of the DataCommand.</returns>
        public override string ToString()
        {
            // Fields are joined by ", " in this fixed order. For example a text command "SELECT 1"
            // with defaults begins "SELECT 1, 30, Text, -1, ". A null CommandText appends nothing.
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(this.CommandText);
            stringBuilder.Append(", ");
            stringBuilder.Append(this.CommandTimeout.ToString());
            stringBuilder.Append(", ");
            stringBuilder.Append(this.CommandType.ToString());
            stringBuilder.Append(", ");
            stringBuilder.Append(this.QueryInterval.ToString());
            stringBuilder.Append(", ");
            stringBuilder.Append(this.Parameters.ToString());
            stringBuilder.Append(", ");
            stringBuilder.Append(this.Source.ToString());

            return stringBuilder.ToString();
        }

        #endregion

        #region ToXml()

        /// <summary>
        /// Return an XML string.
        /// </summary>
        /// <returns>An XML string represenstation of the DataCommand.</returns>
        public string ToXmlString()
        {
            // Only public read/write members are written. Attributes is excluded by XmlIgnore, and
            // QueryIntervalMilleseconds has no setter, so neither appears.
            XmlSerializer serializer = new XmlSerializer(typeof(DataCommand));
            StringWriter stringWriter = new StringWriter();

            serializer.Serialize(stringWriter, this);

            return stringWriter.ToString();
        }

        /// <summary>
        /// Return an XML string.
        /// </summary>
        /// <param name="formatted">Specifies where the XML should be formatted.</param>
        /// <returns>An XML string represenstation of the DataCommand.</returns>
        public string ToXmlString(bool formatted)
        {
            string xml = this.ToXmlString();

            if (!formatted)
            {
                return xml;
            }

            // Formatting parses the serialized text again and rewrites it indented. The content is
            // unchanged.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            writer.Formatting = System.Xml.Formatting.Indented;
            doc.WriteTo(writer);
            return stringWriter.ToString();
        }

        /// <summary>
        /// Serialize into XmlDocument.
        /// </summary>
        /// <returns>Representation of the object in XML.</returns>
        public XmlDocument ToXml()
        {
            string xml = this.ToXmlString();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>
        /// Return an instance of DataCommand from an XML string.
        /// </summary>
        /// <param name="commandXml">Serialized DataCommand object.</param>
        /// <returns>Returns an instance of DataCommand.</returns>
        public static DataCommand FromXmlString(string commandXml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(DataCommand));
            // The serializer builds the command with the parameterless constructor and then
            // applies the property setters.
            return (DataCommand)serializer.Deserialize(new StringReader(commandXml));
        }

        /// <summary>
        /// Return an instance of DataCommand from an XmlNode.
        /// </summary>
        /// <param name="commandNode">Node containing serialize XML for a DataCommand.</param>
        /// <returns>Returns an instance of DataCommand.</returns>
        public static DataCommand FromXmlNode(XmlNode commandNode)
        {
            // Read as text: through an XmlNodeReader, Mono's XmlSerializer ignores xsi:type.
            return FromXmlString(commandNode.OuterXml);
        }

        #endregion

    }

}
