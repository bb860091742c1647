namespace Privifen.Library.Data.Did
{
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using Privifen.V7000.ITF;
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [Serializable()]
    [GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
    [ToolboxItem(true)]
    [DesignerCategoryAttribute("code")]
    [HelpKeywordAttribute("vs.data.DataSet")]
    [XmlSchemaProvider("GetTypedDataSetSchema")]
    [XmlRoot("DataInterfaceDefinition")]
    public partial class DataInterfaceDefinition : DataSet
    {
        #region data properties
        public const string DataSourceTable = "DataSource";
        public const string QueriesTable = "Query";
        public const string QueriesSection = "Queries";
        public const string PropertySection = "Property";
        public const string ValueSection = "Value";
        public const string QueryNameSection = "QueryName";
        public const string CategorySection = "Category";
        public const string DescriptionSection = "Description";
        public const string QueryTextSection = "QueryText";
        public const string QueryTypeSection = "QueryType";
        public const string QueryIntervalSection = "QueryInterval";
        public const string DynamicSection = "Dynamic";
        public const string ValuesQuerySection = "ValuesQuery";
        public const string ShowSection = "Show";
        public const string ColumnNameSection = "ColumnName";
        public const string FriendlyNameSection = "FriendlyName";
        public const string TypeSection = "Type";
        public const string OffsetSection = "Offset";
        public const string LengthSection = "Length";
        public const string ParameterNameSection = "ParameterName";
        public const string OptionalSection = "Optional";
        public const string QueryParamsTable = "QueryParams";
        public const string QueryResultsTable = "QueryResults";
        public const string DidFileExtension = "did";
        public const string DidWildcard = "*.did";
        private const string didSubFolder = @"Privifen\DDS\DID";
        #endregion data properties

        #region private class attributes
        private System.Xml.XmlDataDocument doc;
        private DataInterfaceDefinition.DataInterfaceDefinitionDataTable tableDataInterfaceDefinition;
        
        private DataInterfaceDefinition.DataSourceDataTable tableDataSource;
        
        private DataInterfaceDefinition.QueryDataTable tableQuery;
        
        private DataInterfaceDefinition.ParametersDataTable tableParameters;
        
        private DataInterfaceDefinition.ParameterDataTable tableParameter;
        
        private DataInterfaceDefinition.ValueTableDataTable tableValueTable;
        
        private DataInterfaceDefinition.ValueQueryDataTable tableValueQuery;
        
        private DataInterfaceDefinition.ResultsDataTable tableResults;
        
        private DataInterfaceDefinition.ResultDataTable tableResult;
        
        private DataInterfaceDefinition.ValueTable2DataTable tableValueTable2;
        
        private DataInterfaceDefinition.ValueQuery2DataTable tableValueQuery2;
        
        private DataInterfaceDefinition.ValuesTableDataTable tableValuesTable;
        
        private global::System.Data.DataRelation relationDataInterfaceDefinition_DataSource;
        
        private global::System.Data.DataRelation relationDataSource_Query;
        
        private global::System.Data.DataRelation relationQuery_Parameters;
        
        private global::System.Data.DataRelation relationParameters_Parameter;
        
        private global::System.Data.DataRelation relationParameter_ValueTable;
        
        private global::System.Data.DataRelation relationParameter_ValueQuery;
        
        private global::System.Data.DataRelation relationQuery_Results;
        
        private global::System.Data.DataRelation relationResults_Result;
        
        private global::System.Data.DataRelation relationResult_ValueTable2;
        
        private global::System.Data.DataRelation relationResult_ValueQuery2;
        
        private global::System.Data.DataRelation relationDataInterfaceDefinition_ValuesTable;
        
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;
        #endregion private class attributes

        #region properties
        /// <summary>
        /// Returns the folder of DIDs.
        /// </summary>
        public static string DidFolder
        {
            get
            {
                Directory.CreateDirectory( didFolder );
                return didFolder;
            }
        }
        #endregion properties

        #region constructors
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public DataInterfaceDefinition()
        {
            this.BeginInit();
            this.InitClass();
            System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler1 = new System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            this.Tables.CollectionChanged += schemaChangedHandler1;
            this.Relations.CollectionChanged += schemaChangedHandler1;
            this.EndInit();
        }
        #endregion constructors

        #region public utility methods
        /// <summary>
        /// Attempts to load the definition file into the data set. If the file is
        /// actually a Version 1 .did, then it is converted properly.
        /// </summary>
        /// <param name="path">The path to the did to load.</param>
        public void Load( string path )
        {
            try
            {
                if( DataInterfaceDefinition.IsDidVersionOne( path ) )
                {
                    this.LoadDid1( path );
                }
                else
                {
                    ReadXml( path, XmlReadMode.InferSchema );
                }
            }
            catch( Exception )
            {
                throw new InvalidDataException( "Invalid format for the did file." );
            }
        }

        /// <summary>
        /// Checks the version of the did by inspecting the document tag
        /// </summary>
        /// <param name="path">The path to check.</param>
        /// <returns>True if it is a Version 1 DID.</returns>
        public static bool IsDidVersionOne( string path )
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load( path );

                XmlNode documentElement = doc.DocumentElement;
                doc = null;

                return null == documentElement.Attributes.GetNamedItem( "version" );
            }
            catch( Exception )
            {
                return false;
            }
        }

        private void LoadDid1( string path )
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load( path );

            XmlNode root = doc.DocumentElement;

            // Load the Data Interface Definition table
            DataInterfaceDefinitionRow didRow = this.DataInterfaceDefinitionDataTableProp.AddDataInterfaceDefinitionRow( DateTime.Now );

            // Load the Data Source table
            DataSourceRow dataSourceRow = null;

            dataSourceRow = LoadDataSourceFromDid1( doc, didRow );

            // Load the queries
            LoadQueriesFromDid1( doc, dataSourceRow );

            // Query results table
            LoadQueryResultsFromDid1( doc );

            // Query params
            LoadQueryParamsFromDid1( doc );
        }

        private void LoadQueryParamsFromDid1( XmlDocument doc )
        {
            // set the default namespace
            XmlNamespaceManager namespaceMgr = new XmlNamespaceManager( doc.NameTable ); 
            string nameSpace = "temp";
            namespaceMgr.AddNamespace( nameSpace, "http://tempuri.org/DidTables.xsd" );
            nameSpace += ":";

            XmlNodeList queryParams = doc.SelectNodes( "/" + nameSpace +
                doc.DocumentElement.Name + "/" + nameSpace + QueryParamsTable, namespaceMgr );

            foreach( XmlNode queryParam in queryParams )
            {
                bool optional = false;
                string queryName = string.Empty;
                string paramName = string.Empty;
                string type = string.Empty;
                string valuesQuery = string.Empty;
                foreach( XmlNode node in queryParam )
                {
                    switch( node.Name )
                    {
                        case QueryNameSection:
                            queryName = node.InnerText;
                            break;

                        case DataInterfaceDefinition.ParameterNameSection:
                            paramName = node.InnerText;
                            break;

                        case DataInterfaceDefinition.TypeSection:
                            type = node.InnerText;
                            break;

                        case OptionalSection:
                            optional = bool.Parse(node.InnerText);
                            break;

                        case ValuesQuerySection:
                            valuesQuery = node.InnerText;
                            break;
                    }
                }

                // add the parameter
                DataInterfaceDefinition.QueryRow queryRow = GetQueryRowByName( queryName );
                if( queryRow != null )
                {
                    DataInterfaceDefinition.ParametersRow[] parameterRows = queryRow.GetParametersRows();
                    if( parameterRows.Length >= 1 )
                    {
                        this.Parameter.AddParameterRow( paramName, optional, type, string.Empty, parameterRows[ 0 ] );
                    }
                }
            }
        }

        private void LoadQueryResultsFromDid1( XmlDocument doc )
        {
            // set the default namespace
            XmlNamespaceManager namespaceMgr = new XmlNamespaceManager( doc.NameTable ); 
            string nameSpace = "temp";
            namespaceMgr.AddNamespace( nameSpace, "http://tempuri.org/DidTables.xsd" );
            nameSpace += ":";

            XmlNodeList queryResults = doc.SelectNodes( 
                "/" + nameSpace + doc.DocumentElement.Name + 
                "/" + nameSpace + QueryResultsTable, namespaceMgr );

            foreach( XmlNode queryResult in queryResults )
            {
                bool show = false;
                uint offset = 0, length = 0;
                string queryName = string.Empty, valuesQuery = string.Empty, 
                    columnName = string.Empty, friendlyName = string.Empty, valuesTable = string.Empty, valuesFilter = string.Empty, valuesFormat = string.Empty,
                    type = string.Empty;

                foreach( XmlNode node in queryResult )
                {
                    switch( node.Name )
                    {
                        case QueryNameSection:
                            queryName = node.InnerText;
                            break;

                        case ColumnNameSection:
                            columnName = node.InnerText;
                            break;

                        case FriendlyNameSection:
                            friendlyName = node.InnerText;
                            break;

                        case TypeSection:
                            type = node.InnerText;
                            break;

                        case OffsetSection:
                            int val = Math.Abs( int.Parse( node.InnerText ) );
                            offset = uint.Parse( val.ToString() );
                            break;

                        case LengthSection:
                            length = uint.Parse( Math.Abs( int.Parse( node.InnerText ) ).ToString() );
                            break;

                        case ShowSection:
                            show = bool.Parse(node.InnerText);
                            break;

                        case ValuesQuerySection:
                            valuesQuery = node.InnerText;
                            break;
                    }
                }

                // add the result
                DataInterfaceDefinition.QueryRow queryRow = GetQueryRowByName( queryName );
                if( queryRow != null )
                {
                    DataInterfaceDefinition.ResultsRow[] resultRows = queryRow.GetResultsRows();
                    if( resultRows.Length >= 1 )
                    {
                        this.Result.AddResultRow( columnName, friendlyName, type, string.Empty, offset, length, show, string.Empty, 
                            string.Empty, string.Empty, string.Empty, resultRows[ 0 ] );
                    }
                }
            }
        }

        private void LoadQueriesFromDid1( XmlDocument doc, DataInterfaceDefinition.DataSourceRow dataSourceRow )
        {
            if( dataSourceRow == null )
            {
                return;
            }

            // set the default namespace
            XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(doc.NameTable); 
            string nameSpace = "temp";
            namespaceMgr.AddNamespace( nameSpace, "http://tempuri.org/DidTables.xsd" );
            nameSpace += ":";

            XmlNodeList queries = doc.SelectNodes( 
                "/" + nameSpace + doc.DocumentElement.Name + "/" + nameSpace + QueriesSection,
                namespaceMgr );


            foreach (XmlNode query in queries)
            {
                bool dynamic = false, show = false;
                uint interval = 0;
                string name = string.Empty, valuesQuery = string.Empty, 
                    category = string.Empty, description = string.Empty, text = string.Empty, type = string.Empty;

                foreach( XmlNode node in query )
                {
                    switch( node.Name )
                    {
                        case QueryNameSection:
                            name = node.InnerText;
                            break;
                        case CategorySection:
                            category = node.InnerText;
                            break;
                        case DescriptionSection:
                            description = node.InnerText;
                            break;
                        case QueryTextSection:
                            text = node.InnerText;
                            break;
                        case QueryTypeSection:
                            type = node.InnerText;
                            break;
                        case QueryIntervalSection:
                            interval = uint.Parse(Math.Abs(int.Parse(node.InnerText)).ToString());
                            break;
                        case DynamicSection:
                            dynamic = bool.Parse(node.InnerText);
                            break;
                        case ValuesQuerySection:
                            valuesQuery = node.InnerText;
                            break;
                        case ShowSection:
                            show = bool.Parse(node.InnerText);
                            break;
                    }
                }


                DataInterfaceDefinition.QueryRow queryRow = Query.AddQueryRow( name, category, description, text, type, interval, 
                    dynamic, valuesQuery, show, 0, dataSourceRow );
                Results.AddResultsRow( queryRow );
                Parameters.AddParametersRow( queryRow );

            }
        }

        private DataSourceRow LoadDataSourceFromDid1( XmlDocument doc, DataInterfaceDefinitionRow didRow )
        {
            if( didRow == null )
            {
                return null;
            }

            // set the default namespace
            XmlNamespaceManager namespaceMgr = new XmlNamespaceManager( doc.NameTable ); 
            string nameSpace = "temp";
            namespaceMgr.AddNamespace( nameSpace, "http://tempuri.org/DidTables.xsd" );
            nameSpace += ":";

            XmlNodeList sources = doc.SelectNodes( 
                "/" + nameSpace + doc.DocumentElement.Name + 
                "/" + nameSpace + DataSourceTable, namespaceMgr );

            string prov = string.Empty;
            string desc = string.Empty;
            foreach( XmlNode source in sources )
            {
                if( prov == string.Empty )
                {
                    prov = source.ChildNodes[ 1 ].InnerText;
                }
                else
                {
                    desc = source.ChildNodes[ 1 ].InnerText;
                }
            }

            if( prov != string.Empty && desc != string.Empty )
            {
                return DataSource.AddDataSourceRow( prov, desc, didRow );
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// returns a blanked did
        /// </summary>
        /// <returns></returns>
        public static DataInterfaceDefinition LoadNewDid()
        {
            DataInterfaceDefinition retVal = new DataInterfaceDefinition();
            // Data Interface Definition
            DataInterfaceDefinition.DataInterfaceDefinitionRow didDeff = retVal.DataInterfaceDefinitionDataTableProp.AddDataInterfaceDefinitionRow( DateTime.Now );
            
            // Data Source
            DataInterfaceDefinition.DataSourceRow dataSourceDefaults = retVal.DataSource.AddDataSourceRow( "Provider1", "Description1", didDeff );
            
            // Queries
            DataInterfaceDefinition.QueryRow queryRow = retVal.Query.AddQueryRow( "Query1", string.Empty, string.Empty, string.Empty,
                string.Format( "{0}", 1 ), 0, true, string.Empty, true, 0, dataSourceDefaults );

            // Query Results
            DataInterfaceDefinition.ResultsRow resultsRow = retVal.Results.AddResultsRow( queryRow );
            retVal.Result.AddResultRow( "Result1", string.Empty, "string", string.Empty, 0, 0, true, string.Empty, string.Empty, string.Empty, string.Empty, resultsRow );

            // Query Parameters
            DataInterfaceDefinition.ParametersRow parametersRow = retVal.Parameters.AddParametersRow( queryRow );
            retVal.Parameter.AddParameterRow( "Parameter1", true, "string", string.Empty, parametersRow );

            return retVal;
        }

        /// <summary>
        /// saves the data to the given file path. 
        /// 
        /// Warning: this is a major hack becauset there is a bug the the framework which causes
        /// the xml output to differ from that read in using ReadXml even if the options match. The
        /// following code compensates for that bug.
        /// 
        /// see http://support.microsoft.com/kb/307025/en-us
        /// </summary>
        /// <param name="path"></param>
        public void Save( string path )
        {
            try
            {
                // mark date
                if( this.DataInterfaceDefinitionDataTableProp.Rows.Count > 0 )
                {
                    DataInterfaceDefinition.DataInterfaceDefinitionRow row = ( DataInterfaceDefinition.DataInterfaceDefinitionRow )this.DataInterfaceDefinitionDataTableProp.Rows[ 0 ];
                    row.version = DateTime.Now;
                }

                if( doc == null )
                {
                    doc = new XmlDataDocument( this );
                }

                // load a transform that will remove the root node that was introduced
                System.Xml.Xsl.XslCompiledTransform XslT = new System.Xml.Xsl.XslCompiledTransform();
                const string removeRootXsl = @"<xsl:stylesheet version=""1.0"" xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">" +
                    @"<xsl:template match=""NewDataSet"">" +
                    @"<xsl:copy-of select=""*""/></xsl:template></xsl:stylesheet>";
                
                ASCIIEncoding encoding = new ASCIIEncoding();
                MemoryStream ms = new MemoryStream( encoding.GetBytes( removeRootXsl ) );
                TextReader tr = new StreamReader( ms );

                XmlReader reader = new XmlTextReader( tr );
                XslT.Load( reader );

                // transform
                XmlTextWriter writer = new XmlTextWriter( path, System.Text.Encoding.Default );
                writer.Formatting = Formatting.Indented;
                XslT.Transform( doc, null, writer );
                writer.Close();
            }
            catch
            {
                throw new System.InvalidOperationException( "Unable to Save. Make sure the file is not read-only" );
            }
        }

        /// <summary>
        /// Gets the path to the did, in the factory local did directory.
        /// </summary>
        /// <param name="didName"></param>
        /// <returns></returns>
        public static string GetDidPath(string didName)
        {
            return Path.Combine(DidFolder, didName) + '.' + DidFileExtension;
        }

        /// <summary>
        /// Creates a DID from an ITF file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static DataInterfaceDefinition CreateFromItf( string fileName )
        {
            // create an ITF object
            V7K_ITF_READER inFile = new V7K_ITF_READER( fileName );

            // categorys and descriptions
            const string PROVIDER = "Privifen.Rtd";
            const string QUERY = "RtdData";

            // create a DID
            DataInterfaceDefinition retVal = new DataInterfaceDefinition();

            // Data Interface Definition
            DataInterfaceDefinition.DataInterfaceDefinitionRow didDeff = retVal.DataInterfaceDefinitionDataTableProp.AddDataInterfaceDefinitionRow( DateTime.Now );

            // Data Source
            string description = Path.GetFileNameWithoutExtension( fileName ) + " Rtd";
            DataInterfaceDefinition.DataSourceRow dataSourceDefaults = retVal.DataSource.AddDataSourceRow( PROVIDER,
                description, didDeff );

            // Queries
            string validName = description.Replace( ' ', '_' );
            validName = System.Text.RegularExpressions.Regex.Replace( validName, @"([^a-zA-Z0-9_])", "");

            DataInterfaceDefinition.QueryRow queryRow = retVal.Query.AddQueryRow( QUERY, string.Empty, description, validName,
                string.Format( "{0}", 1 ), 0, true, string.Empty, true, 0, dataSourceDefaults );

            // Query Results
            DataInterfaceDefinition.ResultsRow resultsRow = retVal.Results.AddResultsRow( queryRow );

            string newColumnName = string.Empty;
            foreach( V7K_ITF_Item item in inFile.ItfItems )
            {
                newColumnName = retVal.CorrectQueryResultsName( QUERY, item.Name );

                retVal.Result.AddResultRow(newColumnName, item.Name, 
                    "string", item.SampleText, (uint)item.Offset, (uint)item.Length, true, 
                    string.Empty, string.Empty, string.Empty, item.Justify, resultsRow );
            }
            
            // find any field with "ZZCOLOR" or "RTD_ATTRIBUTES" in it and turn that into effect, font and color columns
            for( int i = 0; i < retVal.Result.Rows.Count; i++ )
            {
                DataInterfaceDefinition.ResultRow resultRow1 = ( DataInterfaceDefinition.ResultRow )retVal.Result.Rows[ i ];

                if( ( resultRow1.name.ToUpper().Contains( "ZZCOLOR" )) || (resultRow1.name.ToUpper().Contains( "RTD_ATTRIBUTES")) )
                {
                    // hide this guy for origin sake
                    retVal.Result.Rows[ i ][ "show" ] = false;
                    uint offset = resultRow1.offset;

                    if ( i + 1 < retVal.Result.Rows.Count )
                    {
                        DataInterfaceDefinition.ResultRow resultRow2 = ( DataInterfaceDefinition.ResultRow )retVal.Result.Rows[ i + 1 ];

                        if ( resultRow1.length == 4 )
                        {
                            // create effect column and take the first character
                            DataInterfaceDefinition.ResultRow effectRow = ( DataInterfaceDefinition.ResultRow )retVal.Result.Rows[ i ];

                            // create font column and take  the second character
                            DataInterfaceDefinition.ResultRow fontRow = retVal.Result.NewResultRow();

                            // create color column and take the last two characters
                            DataInterfaceDefinition.ResultRow colorRow = retVal.Result.NewResultRow();

                            // fill in columns
                            effectRow.name = retVal.CorrectQueryResultsName( QUERY, resultRow2.name + "_EFFECT" );
                            effectRow.description = resultRow2.description + " Effect";
                            effectRow.length = 1;
                            effectRow.offset = offset;
                            effectRow.show = false;
                            effectRow.type = "string";
                            resultRow2.rtdEffectField = effectRow.name;

                            fontRow.name = retVal.CorrectQueryResultsName( QUERY, resultRow2.name + "_FONT" );
                            fontRow.description = resultRow2.description + " Font";
                            fontRow.length = 1;
                            fontRow.offset = offset + 1;
                            fontRow.show = false;
                            fontRow.type = "string";
                            resultRow2.rtdFontField = fontRow.name;
                            fontRow.ResultsRow = resultRow2.ResultsRow;

                            colorRow.name = retVal.CorrectQueryResultsName( QUERY, resultRow2.name + "_COLOR" );
                            colorRow.description = resultRow2.description + " Color";
                            colorRow.length = 2;
                            colorRow.offset = offset + 2;
                            colorRow.show = false;
                            colorRow.type = "string";
                            resultRow2.rtdColorField = colorRow.name;
                            colorRow.ResultsRow = resultRow2.ResultsRow;

                            // mush them in
                            retVal.Result.Rows.InsertAt( colorRow, i + 1 );
                            retVal.Result.Rows.InsertAt( fontRow, i + 1 );
                        }
                        else if( resultRow1.length == 2 )
                        {
                            // the first column is probably a color column, so modify that guy
                            DataInterfaceDefinition.ResultRow colorCol = ( DataInterfaceDefinition.ResultRow )retVal.Result.Rows[ i ];
                            colorCol.name = retVal.CorrectQueryResultsName( QUERY, resultRow2.name + "_COLOR" );
                            colorCol.description = resultRow2.description + " Color";
                            colorCol.length = 2;
                            colorCol.offset = offset;
                            colorCol.show = false;
                            colorCol.type = "string";
                            resultRow2.rtdColorField = colorCol.name;
                        }
                    }
                }
            }

            retVal.AcceptChanges();

            return retVal;
        }

        /// <summary>
        /// if a name exists, must update to unique one
        /// </summary>
        /// <param name="queryName"></param>
        /// <param name="columnName"></param>
        public string CorrectQueryResultsName( string queryName, string columnName )
        {
            string tempName = System.Text.RegularExpressions.Regex.Replace( columnName, @"([^a-zA-Z0-9])", "_");

            // does it exist?
            DataInterfaceDefinition.ResultRow selectedRow = this.FindResultByName( queryName, tempName );
            if( null == selectedRow )
            {
                // all is well
                return tempName;
            }
            else
            {
                string newName = string.Empty;
                int suffix = 2;

                // make sur ethe name doesnt already exist
                while( true )
                {
                    newName = tempName + suffix.ToString();

                    selectedRow = this.FindResultByName( queryName, newName );

                    if( null == selectedRow )
                    {
                        return newName;
                    }
                    else
                    {
                        // increment again
                        suffix++;
                    }
                }
            }
        }

        /// <summary>
        /// finds a Result row based on its QueryName and ColumnName
        /// </summary>
        /// <param name="queryName"></param>
        /// <param name="newColumnName"></param>
        /// <returns></returns>
        private DataInterfaceDefinition.ResultRow FindResultByName( string queryName,  string newColumnName )
        {
            foreach( DataInterfaceDefinition.ResultRow item in this.Result )
            {
                DataInterfaceDefinition.QueryRow queryRow = GetQueryRowByName( queryName );
                if( null != queryRow )
                {
                    if( item.name == newColumnName )
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        public void FillQueriesDataTableFromDataset( DataSet dataSetQueries )
        {
        }

        /// <summary>
        /// saves the DID to the given path
        /// </summary>
        /// <param name="path"></param>
        public void SaveAsDid1( string path )
        {
            using( XmlTextWriter writer =  new XmlTextWriter( path, System.Text.Encoding.Default ) )
            {
                writer.Formatting = Formatting.Indented;

                writer.WriteStartElement( Path.GetFileNameWithoutExtension( path ), "http://tempuri.org/DidTables.xsd" );

                // data source table
                foreach( DataInterfaceDefinition.DataSourceRow row in this.DataSource.Rows )
                {
                    WriteDataSourceForDid1( writer, row, path );
                }

                // query params table
                foreach( DataInterfaceDefinition.ParameterRow row in this.Parameter.Rows )
                {
                    WriteQueryParamsForDid1( writer, row );
                }

                // query results
                foreach( DataInterfaceDefinition.ResultRow row in this.Result.Rows )
                {
                    WriteQueryResultsForDid1( writer, row );
                }

                // queries table
                foreach( DataInterfaceDefinition.QueryRow row in this.Query.Rows )
                {
                    WriteQueriesForDid1( writer, row );
                }

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
        }

        #endregion public utility methods

        #region private utility methods
        private static void WriteQueriesForDid1( XmlTextWriter writer, DataInterfaceDefinition.QueryRow row )
        {
            writer.WriteStartElement( QueriesSection );
            writer.WriteStartElement( QueryNameSection );
            writer.WriteString( row.name );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.CategorySection );
            writer.WriteString( string.Empty );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.DescriptionSection );
            writer.WriteString( row.description );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.QueryTextSection );
            writer.WriteString( row.text );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.QueryTypeSection );
            writer.WriteString( row.type );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.QueryIntervalSection );
            writer.WriteString( row.interval.ToString() );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.DynamicSection );
            writer.WriteString( row.dynamic.ToString().ToLower() );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.ValuesQuerySection );
            writer.WriteString( "" );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.ShowSection );
            writer.WriteString( row.show.ToString().ToLower() );
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        private static void WriteQueryResultsForDid1( XmlTextWriter writer, DataInterfaceDefinition.ResultRow row )
        {
            writer.WriteStartElement( DataInterfaceDefinition.QueryResultsTable );
            DataInterfaceDefinition.ResultsRow resultsRow = row.ResultsRow;
            DataInterfaceDefinition.QueryRow queryRow = resultsRow.QueryRow;

            writer.WriteStartElement( QueryNameSection );
            writer.WriteString( queryRow.name );
            writer.WriteEndElement();

            writer.WriteStartElement( ColumnNameSection );
            string columnName = System.Text.RegularExpressions.Regex.Replace( row.name, @"([^a-zA-Z0-9])", "" );
            writer.WriteString( columnName );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.FriendlyNameSection );
            writer.WriteString( row.description );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.TypeSection );
            Type type = typeof( string );
            writer.WriteString( type.ToString() );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.OffsetSection );
            writer.WriteString( row.offset.ToString() );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.LengthSection );
            writer.WriteString( row.length.ToString() );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.ShowSection );
            writer.WriteString( row.show.ToString().ToLower() );
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        private static void WriteQueryParamsForDid1( XmlTextWriter writer, DataInterfaceDefinition.ParameterRow row )
        {
            writer.WriteStartElement( DataInterfaceDefinition.QueryParamsTable );
            DataInterfaceDefinition.ParametersRow parametersRow = row.ParametersRow;
            DataInterfaceDefinition.QueryRow queryRow = parametersRow.QueryRow;

            writer.WriteStartElement( QueryNameSection );
            writer.WriteString( queryRow.name );
            writer.WriteEndElement();

            writer.WriteStartElement( ParameterNameSection );
            writer.WriteString( row.name );
            writer.WriteEndElement();

            writer.WriteStartElement( "ValuesTable" );
            writer.WriteString( "" );
            writer.WriteEndElement();

            writer.WriteStartElement( "ValuesFilter" );
            writer.WriteString( string.Empty );
            writer.WriteEndElement();

            writer.WriteStartElement( ValuesQuerySection );
            writer.WriteString( "" );
            writer.WriteEndElement();

            writer.WriteStartElement( "ValuesFormat" );
            writer.WriteString( string.Empty );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.ShowSection );
            writer.WriteString( "true" );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.OptionalSection );
            writer.WriteString( row.optional.ToString().ToLower() );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.TypeSection );
            writer.WriteString( row.type );
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        private static void WriteDataSourceForDid1( XmlTextWriter writer, DataInterfaceDefinition.DataSourceRow row, string path )
        {
            writer.WriteStartElement( DataInterfaceDefinition.DataSourceTable );
            writer.WriteStartElement (DataInterfaceDefinition.PropertySection );
            writer.WriteString( "Provider" );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.ValueSection );
            writer.WriteString( row.Provider );
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.DataSourceTable );
            writer.WriteStartElement (DataInterfaceDefinition.PropertySection );
            writer.WriteString( DataInterfaceDefinition.DescriptionSection );
            writer.WriteEndElement();

            writer.WriteStartElement( DataInterfaceDefinition.ValueSection );
            writer.WriteString( Path.GetFileNameWithoutExtension( path ) + " Rtd" );
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// finds the querty row which corresponds to the given query name
        /// </summary>
        /// <param name="queryName"></param>
        /// <returns></returns>
        private DataInterfaceDefinition.QueryRow GetQueryRowByName( string queryName )
        {
            DataInterfaceDefinition.QueryRow retVal = null;

            // loop through queries and find the given guy
            foreach( DataInterfaceDefinition.QueryRow item in this.Query.Rows )
            {
                if( item.name == queryName )
                {
                    retVal = item;
                    break;
                }
            }

            return retVal;
        }
        #endregion private utility methods
    }
}
