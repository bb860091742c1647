/*
 * Builds in code the typed DataSet that holds a DID. It has twelve tables with hidden integer id
 * columns, linked into a tree of nested relations: the root DataInterfaceDefinition sits over
 * DataSource and ValuesTable, and below them come Query, the Parameters and Results containers,
 * their single items, and the value tables at the leaves. InitClass adds the tables, then the
 * relations, then calls InitVars to cache typed references to them; SchemaChanged refreshes that
 * cache when something is removed. Every table derives from DidDataTable, and its Add…Row methods
 * fill a new row, attach it to its parent and add it. The typed row classes read and write columns
 * through the column fields of their own table.
 */
namespace Privifen.Library.Data.Did {
    using System;
    using System.Data;
    using System.IO;
    using System.Xml.Schema;

    /// <summary>
    /// The schema of the DID, built in code: the tables and nested relations that the DID logic and
    /// the row classes use, under the DataSet name NewDataSet.
    /// </summary>
    public partial class DataInterfaceDefinition : global::System.Data.DataSet {
        /// <summary>
        /// Computed once for the type: the common application data folder joined with didSubFolder.
        /// Backslashes in didSubFolder are first replaced with the platform's separator, so the
        /// same setting also works where the separator is '/'.
        /// </summary>
        private static readonly string didFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            didSubFolder.Replace('\\', Path.DirectorySeparatorChar));

        /// <summary>
        /// These properties return the fields that InitVars fills. They hold null before InitVars
        /// runs and again after their table is removed from the DataSet.
        /// </summary>
        public DataInterfaceDefinitionDataTable DataInterfaceDefinitionDataTableProp {
            get { return this.tableDataInterfaceDefinition; }
        }

        public DataSourceDataTable DataSource {
            get { return this.tableDataSource; }
        }

        public QueryDataTable Query {
            get { return this.tableQuery; }
        }

        public ParametersDataTable Parameters {
            get { return this.tableParameters; }
        }

        public ParameterDataTable Parameter {
            get { return this.tableParameter; }
        }

        public ResultsDataTable Results {
            get { return this.tableResults; }
        }

        public ResultDataTable Result {
            get { return this.tableResult; }
        }

        /// <summary>
        /// Describes the DataSet to an XML schema set. It returns a complex type whose only
        /// particle is an xs:any in the DataSet's namespace. It also adds the full DataSet schema
        /// to xs unless a schema with that target namespace is already there, so repeated calls add
        /// it only once.
        /// </summary>
        public static XmlSchemaComplexType GetTypedDataSetSchema(XmlSchemaSet xs) {
            DataInterfaceDefinition ds = new DataInterfaceDefinition();
            XmlSchemaComplexType type = new XmlSchemaComplexType();
            XmlSchemaSequence sequence = new XmlSchemaSequence();
            XmlSchemaAny any = new XmlSchemaAny();
            any.Namespace = ds.Namespace;
            sequence.Items.Add(any);
            type.Particle = sequence;
            // A fresh instance supplies the namespace and the schema, so the result never depends
            // on the rows of an existing DID.
            XmlSchema dsSchema = ds.GetSchemaSerializable();
            if (!xs.Contains(dsSchema.TargetNamespace)) {
                xs.Add(dsSchema);
            }
            return type;
        }

        /// <summary>
        /// The order matters. All tables go in first because AddRelation looks them up by name, and
        /// InitVars runs last so that each of its lookups finds its entry; moving InitVars earlier
        /// would leave later fields null.
        /// </summary>
        private void InitClass() {
            // DataSetName becomes the root element name when the DataSet is written as XML, so
            // changing it changes the XML.
            this.DataSetName = "NewDataSet";
            this.Tables.Add(new DataInterfaceDefinitionDataTable());
            this.Tables.Add(new DataSourceDataTable());
            this.Tables.Add(new QueryDataTable());
            this.Tables.Add(new ParametersDataTable());
            this.Tables.Add(new ParameterDataTable());
            // ValueTable and ValueTable2 have the same columns and differ only in their hidden
            // parent column, Parameter_Id against Result_Id. That column ties each of them to a
            // different parent. The same holds for ValueQuery and ValueQuery2.
            this.Tables.Add(new ValueTableDataTable());
            this.Tables.Add(new ValueQueryDataTable());
            this.Tables.Add(new ResultsDataTable());
            this.Tables.Add(new ResultDataTable());
            this.Tables.Add(new ValueTable2DataTable());
            this.Tables.Add(new ValueQuery2DataTable());
            this.Tables.Add(new ValuesTableDataTable());
            // These calls form the tree: the root owns DataSource and ValuesTable, DataSource owns
            // Query, Query owns Parameters and Results, and each of those owns its single item.
            // Parameter then owns ValueTable and ValueQuery, and Result owns ValueTable2 and
            // ValueQuery2.
            this.AddRelation("DataInterfaceDefinition", "DataSource");
            this.AddRelation("DataSource", "Query");
            this.AddRelation("Query", "Parameters");
            this.AddRelation("Parameters", "Parameter");
            this.AddRelation("Parameter", "ValueTable");
            this.AddRelation("Parameter", "ValueQuery");
            this.AddRelation("Query", "Results");
            this.AddRelation("Results", "Result");
            this.AddRelation("Result", "ValueTable2");
            this.AddRelation("Result", "ValueQuery2");
            this.AddRelation("DataInterfaceDefinition", "ValuesTable");
            this.InitVars();
        }

        /// <summary>
        /// A nested relation Parent_Child on the parent's Parent_Id column.
        /// </summary>
        private void AddRelation(string parent, string child) {
            // For example, with parent "Query" and child "Parameters" the key is "Query_Id". The
            // relation is named "Query_Parameters" and joins Query.Query_Id to
            // Parameters.Query_Id.
            string key = parent + "_Id";
            // Both tables must have a column of that name. If either lacks it, the lookup gives a
            // null DataColumn and Relations.Add throws. This overload also creates a unique
            // constraint on the parent column and a foreign key on the child column, and Nested
            // writes child rows as elements inside their parent's element in XML.
            this.Relations.Add(parent + "_" + child, this.Tables[parent].Columns[key], this.Tables[child].Columns[key]).Nested = true;
        }

        /// <summary>
        /// Caches typed references to every table and relation under the names that InitClass used,
        /// so renaming anything there needs the same name here. The casts require each table to be
        /// its typed subclass.
        /// </summary>
        private void InitVars() {
            this.tableDataInterfaceDefinition = (DataInterfaceDefinitionDataTable)this.Tables["DataInterfaceDefinition"];
            this.tableDataSource = (DataSourceDataTable)this.Tables["DataSource"];
            this.tableQuery = (QueryDataTable)this.Tables["Query"];
            this.tableParameters = (ParametersDataTable)this.Tables["Parameters"];
            this.tableParameter = (ParameterDataTable)this.Tables["Parameter"];
            this.tableValueTable = (ValueTableDataTable)this.Tables["ValueTable"];
            this.tableValueQuery = (ValueQueryDataTable)this.Tables["ValueQuery"];
            this.tableResults = (ResultsDataTable)this.Tables["Results"];
            this.tableResult = (ResultDataTable)this.Tables["Result"];
            this.tableValueTable2 = (ValueTable2DataTable)this.Tables["ValueTable2"];
            this.tableValueQuery2 = (ValueQuery2DataTable)this.Tables["ValueQuery2"];
            this.tableValuesTable = (ValuesTableDataTable)this.Tables["ValuesTable"];
            this.relationDataInterfaceDefinition_DataSource = this.Relations["DataInterfaceDefinition_DataSource"];
            this.relationDataSource_Query = this.Relations["DataSource_Query"];
            this.relationQuery_Parameters = this.Relations["Query_Parameters"];
            this.relationParameters_Parameter = this.Relations["Parameters_Parameter"];
            this.relationParameter_ValueTable = this.Relations["Parameter_ValueTable"];
            this.relationParameter_ValueQuery = this.Relations["Parameter_ValueQuery"];
            this.relationQuery_Results = this.Relations["Query_Results"];
            this.relationResults_Result = this.Relations["Results_Result"];
            this.relationResult_ValueTable2 = this.Relations["Result_ValueTable2"];
            this.relationResult_ValueQuery2 = this.Relations["Result_ValueQuery2"];
            this.relationDataInterfaceDefinition_ValuesTable = this.Relations["DataInterfaceDefinition_ValuesTable"];
        }

        /// <summary>
        /// Only a Remove action re-runs InitVars, so the cached fields stop pointing at objects
        /// that have left the DataSet. The name lookups then give null for whatever was removed.
        /// </summary>
        private void SchemaChanged(object sender, global::System.ComponentModel.CollectionChangeEventArgs e) {
            if ((e.Action == global::System.ComponentModel.CollectionChangeAction.Remove)) {
                this.InitVars();
            }
        }

        /// <summary>
        /// A table of the DID: typed rows, enumerable, with hidden Id columns that the nested
        /// relations join on.
        /// </summary>
        public abstract class DidDataTable<TRow> : TypedTableBase<TRow> where TRow : global::System.Data.DataRow {
            /// <summary>
            /// Sets the name that InitClass, AddRelation and InitVars look up; each subclass passes
            /// the name used there.
            /// </summary>
            protected DidDataTable(string tableName) {
                this.TableName = tableName;
            }

            /// <summary>
            /// Columns.Add keeps the default Element mapping, so the column is written as a child
            /// element in XML.
            /// </summary>
            protected global::System.Data.DataColumn AddColumn(string name, Type type) {
                return this.Columns.Add(name, type);
            }

            /// <summary>
            /// Same as above, but with a chosen mapping: Attribute writes the value as an XML
            /// attribute of the row's element, and Hidden leaves it out of the XML entirely.
            /// </summary>
            protected global::System.Data.DataColumn AddColumn(string name, Type type, global::System.Data.MappingType mapping) {
                global::System.Data.DataColumn column = this.Columns.Add(name, type);
                column.ColumnMapping = mapping;
                return column;
            }

            /// <summary>
            /// The table's own key counts up from 0; a parent's key is filled in by the relation.
            /// </summary>
            protected global::System.Data.DataColumn AddIdColumn(string name, bool key) {
                // Ids are Hidden, so they never appear in the written XML; the nesting of elements
                // carries the parent link instead.
                global::System.Data.DataColumn column = this.AddColumn(name, typeof(int), global::System.Data.MappingType.Hidden);
                if (key) {
                    // A key column numbers rows by itself from the default seed 0 with step 1, so
                    // the first row gets 0 and the next gets 1. It is non-null and unique, as a
                    // relation's parent column must be.
                    column.AutoIncrement = true;
                    column.AllowDBNull = false;
                    column.Unique = true;
                }
                return column;
            }

            /// <summary>
            /// Tells the DataTable the row type. Arrays that the table creates, such as those from
            /// GetChildRows, then have this element type, which lets the casts to typed arrays in
            /// the row classes succeed.
            /// </summary>
            protected override Type GetRowType() {
                return typeof(TRow);
            }
        }

        /// <summary>
        /// The root table: a version attribute and the key column that DataSource and ValuesTable
        /// rows point to.
        /// </summary>
        public class DataInterfaceDefinitionDataTable : DidDataTable<DataInterfaceDefinitionRow> {
            internal global::System.Data.DataColumn versionColumn;
            internal global::System.Data.DataColumn DataInterfaceDefinition_IdColumn;
            public DataInterfaceDefinitionDataTable() : base("DataInterfaceDefinition") {
                // Mapped as an attribute, so the version appears on the root row's element rather
                // than as a child element.
                this.versionColumn = this.AddColumn("version", typeof(global::System.DateTime), global::System.Data.MappingType.Attribute);
                this.DataInterfaceDefinition_IdColumn = this.AddIdColumn("DataInterfaceDefinition_Id", true);
            }
            /// <summary>
            /// The id is left to AutoIncrement, and the row is added at once because it has no
            /// parent to set.
            /// </summary>
            public DataInterfaceDefinitionRow AddDataInterfaceDefinitionRow(global::System.DateTime version) {
                DataInterfaceDefinitionRow row = ((DataInterfaceDefinitionRow)(this.NewRow()));
                row[this.versionColumn] = version;
                this.Rows.Add(row);
                return row;
            }
            /// <summary>
            /// NewRow goes through this override, so every row of this table is a
            /// DataInterfaceDefinitionRow. The row's constructor in turn casts Table back to this
            /// class, so the row works only inside this table.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new DataInterfaceDefinitionRow(builder);
            }
        }
        /// <summary>
        /// The level below the root: provider and description per source, keyed by DataSource_Id
        /// and linked upward by DataInterfaceDefinition_Id.
        /// </summary>
        public class DataSourceDataTable : DidDataTable<DataSourceRow> {
            internal global::System.Data.DataColumn ProviderColumn;
            internal global::System.Data.DataColumn DescriptionColumn;
            internal global::System.Data.DataColumn DataSource_IdColumn;
            internal global::System.Data.DataColumn DataInterfaceDefinition_IdColumn;
            public DataSourceDataTable() : base("DataSource") {
                this.ProviderColumn = this.AddColumn("Provider", typeof(string));
                this.DescriptionColumn = this.AddColumn("Description", typeof(string));
                this.DataSource_IdColumn = this.AddIdColumn("DataSource_Id", true);
                // Not a key: a plain hidden int that SetParentRow copies from the parent's
                // DataInterfaceDefinition_Id. It stays DBNull for a row added without a parent.
                this.DataInterfaceDefinition_IdColumn = this.AddIdColumn("DataInterfaceDefinition_Id", false);
            }
            /// <summary>
            /// A null parent is allowed. The row is then added unattached with its
            /// DataInterfaceDefinition_Id left null, which the foreign key constraint accepts.
            /// </summary>
            public DataSourceRow AddDataSourceRow(string Provider, string Description, DataInterfaceDefinitionRow parentDataInterfaceDefinitionRow) {
                DataSourceRow row = ((DataSourceRow)(this.NewRow()));
                row[this.ProviderColumn] = Provider;
                row[this.DescriptionColumn] = Description;
                // The parent is set before Rows.Add, so the foreign key column already holds the
                // parent's key when the constraint checks the new row.
                if ((parentDataInterfaceDefinitionRow != null)) {
                    row.SetParentRow(parentDataInterfaceDefinitionRow, this.ParentRelations["DataInterfaceDefinition_DataSource"]);
                }
                this.Rows.Add(row);
                return row;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new DataSourceRow(builder);
            }
        }
        /// <summary>
        /// One query of a source, with its text, type, timing and display settings; it is the
        /// parent of Parameters and Results.
        /// </summary>
        public class QueryDataTable : DidDataTable<QueryRow> {
            internal global::System.Data.DataColumn nameColumn;
            internal global::System.Data.DataColumn categoryColumn;
            internal global::System.Data.DataColumn descriptionColumn;
            internal global::System.Data.DataColumn textColumn;
            internal global::System.Data.DataColumn typeColumn;
            internal global::System.Data.DataColumn intervalColumn;
            internal global::System.Data.DataColumn dynamicColumn;
            internal global::System.Data.DataColumn valuesQueryColumn;
            internal global::System.Data.DataColumn showColumn;
            internal global::System.Data.DataColumn timeoutColumn;
            internal global::System.Data.DataColumn Query_IdColumn;
            internal global::System.Data.DataColumn DataSource_IdColumn;
            public QueryDataTable() : base("Query") {
                this.nameColumn = this.AddColumn("name", typeof(string));
                this.categoryColumn = this.AddColumn("category", typeof(string));
                this.descriptionColumn = this.AddColumn("description", typeof(string));
                this.textColumn = this.AddColumn("text", typeof(string));
                this.typeColumn = this.AddColumn("type", typeof(string));
                // interval is unsigned and timeout is signed. AddQueryRow takes them as uint and
                // int to match, and QueryRow.interval casts back to uint.
                this.intervalColumn = this.AddColumn("interval", typeof(uint));
                this.dynamicColumn = this.AddColumn("dynamic", typeof(bool));
                this.valuesQueryColumn = this.AddColumn("valuesQuery", typeof(string));
                this.showColumn = this.AddColumn("show", typeof(bool));
                this.timeoutColumn = this.AddColumn("timeout", typeof(int));
                this.Query_IdColumn = this.AddIdColumn("Query_Id", true);
                this.DataSource_IdColumn = this.AddIdColumn("DataSource_Id", false);
            }
            /// <summary>
            /// All ten value columns come from the arguments, Query_Id comes from AutoIncrement,
            /// and DataSource_Id comes from the parent when one is given.
            /// </summary>
            public QueryRow AddQueryRow(string name, string category, string description, string text, string type, uint interval, bool dynamic, string valuesQuery, bool show, int timeout, DataSourceRow parentDataSourceRow) {
                QueryRow row = ((QueryRow)(this.NewRow()));
                row[this.nameColumn] = name;
                row[this.categoryColumn] = category;
                row[this.descriptionColumn] = description;
                row[this.textColumn] = text;
                row[this.typeColumn] = type;
                row[this.intervalColumn] = interval;
                row[this.dynamicColumn] = dynamic;
                row[this.valuesQueryColumn] = valuesQuery;
                row[this.showColumn] = show;
                row[this.timeoutColumn] = timeout;
                if ((parentDataSourceRow != null)) {
                    row.SetParentRow(parentDataSourceRow, this.ParentRelations["DataSource_Query"]);
                }
                this.Rows.Add(row);
                return row;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new QueryRow(builder);
            }
        }
        /// <summary>
        /// Holds no data of its own. It is a container row between a Query and its Parameter rows,
        /// written in XML as the element that groups them.
        /// </summary>
        public class ParametersDataTable : DidDataTable<ParametersRow> {
            internal global::System.Data.DataColumn Parameters_IdColumn;
            internal global::System.Data.DataColumn Query_IdColumn;
            public ParametersDataTable() : base("Parameters") {
                this.Parameters_IdColumn = this.AddIdColumn("Parameters_Id", true);
                this.Query_IdColumn = this.AddIdColumn("Query_Id", false);
            }
            /// <summary>
            /// Creates the grouping row for one query; Parameter rows then take this row as their
            /// parent through AddParameterRow.
            /// </summary>
            public ParametersRow AddParametersRow(QueryRow parentQueryRow) {
                ParametersRow row = ((ParametersRow)(this.NewRow()));
                if ((parentQueryRow != null)) {
                    row.SetParentRow(parentQueryRow, this.ParentRelations["Query_Parameters"]);
                }
                this.Rows.Add(row);
                return row;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ParametersRow(builder);
            }
        }
        /// <summary>
        /// One parameter of a query: its name, whether it is optional, its type and a description.
        /// It is the parent of ValueTable and ValueQuery.
        /// </summary>
        public class ParameterDataTable : DidDataTable<ParameterRow> {
            internal global::System.Data.DataColumn nameColumn;
            internal global::System.Data.DataColumn optionalColumn;
            internal global::System.Data.DataColumn typeColumn;
            internal global::System.Data.DataColumn descriptionColumn;
            internal global::System.Data.DataColumn Parameter_IdColumn;
            internal global::System.Data.DataColumn Parameters_IdColumn;
            public ParameterDataTable() : base("Parameter") {
                this.nameColumn = this.AddColumn("name", typeof(string));
                this.optionalColumn = this.AddColumn("optional", typeof(bool));
                this.typeColumn = this.AddColumn("type", typeof(string));
                this.descriptionColumn = this.AddColumn("description", typeof(string));
                this.Parameter_IdColumn = this.AddIdColumn("Parameter_Id", true);
                this.Parameters_IdColumn = this.AddIdColumn("Parameters_Id", false);
            }
            /// <summary>
            /// Pass the ParametersRow here, not the QueryRow, because Parameter joins on
            /// Parameters_Id.
            /// </summary>
            public ParameterRow AddParameterRow(string name, bool optional, string type, string description, ParametersRow parentParametersRow) {
                ParameterRow row = ((ParameterRow)(this.NewRow()));
                row[this.nameColumn] = name;
                row[this.optionalColumn] = optional;
                row[this.typeColumn] = type;
                row[this.descriptionColumn] = description;
                if ((parentParametersRow != null)) {
                    row.SetParentRow(parentParametersRow, this.ParentRelations["Parameters_Parameter"]);
                }
                this.Rows.Add(row);
                return row;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ParameterRow(builder);
            }
        }
        /// <summary>
        /// A leaf under Parameter. It has no typed Add method, so new rows go through NewRow and
        /// Rows.Add.
        /// </summary>
        public class ValueTableDataTable : DidDataTable<ValueTableRow> {
            internal global::System.Data.DataColumn nameColumn;
            internal global::System.Data.DataColumn Parameter_IdColumn;
            public ValueTableDataTable() : base("ValueTable") {
                this.nameColumn = this.AddColumn("name", typeof(string));
                // Only a parent link and no key of its own, so no relation can hang below this
                // table.
                this.Parameter_IdColumn = this.AddIdColumn("Parameter_Id", false);
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ValueTableRow(builder);
            }
        }
        /// <summary>
        /// A leaf under Parameter with filter, name and format columns; like ValueTable, it has no
        /// key of its own.
        /// </summary>
        public class ValueQueryDataTable : DidDataTable<ValueQueryRow> {
            internal global::System.Data.DataColumn filterColumn;
            internal global::System.Data.DataColumn nameColumn;
            internal global::System.Data.DataColumn formatColumn;
            internal global::System.Data.DataColumn Parameter_IdColumn;
            public ValueQueryDataTable() : base("ValueQuery") {
                this.filterColumn = this.AddColumn("filter", typeof(string));
                this.nameColumn = this.AddColumn("name", typeof(string));
                this.formatColumn = this.AddColumn("format", typeof(string));
                this.Parameter_IdColumn = this.AddIdColumn("Parameter_Id", false);
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ValueQueryRow(builder);
            }
        }
        /// <summary>
        /// The container between a Query and its Result rows, the counterpart of
        /// ParametersDataTable.
        /// </summary>
        public class ResultsDataTable : DidDataTable<ResultsRow> {
            internal global::System.Data.DataColumn Results_IdColumn;
            internal global::System.Data.DataColumn Query_IdColumn;
            public ResultsDataTable() : base("Results") {
                this.Results_IdColumn = this.AddIdColumn("Results_Id", true);
                this.Query_IdColumn = this.AddIdColumn("Query_Id", false);
            }
            public ResultsRow AddResultsRow(QueryRow parentQueryRow) {
                ResultsRow row = ((ResultsRow)(this.NewRow()));
                if ((parentQueryRow != null)) {
                    row.SetParentRow(parentQueryRow, this.ParentRelations["Query_Results"]);
                }
                this.Rows.Add(row);
                return row;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ResultsRow(builder);
            }
        }
        /// <summary>
        /// One result field of a query: type, sample data, offset and length, visibility and the
        /// rtd display fields. It is the parent of ValueTable2 and ValueQuery2.
        /// </summary>
        public class ResultDataTable : DidDataTable<ResultRow> {
            internal global::System.Data.DataColumn nameColumn;
            internal global::System.Data.DataColumn descriptionColumn;
            internal global::System.Data.DataColumn typeColumn;
            internal global::System.Data.DataColumn sampleDataColumn;
            internal global::System.Data.DataColumn offsetColumn;
            internal global::System.Data.DataColumn lengthColumn;
            internal global::System.Data.DataColumn showColumn;
            internal global::System.Data.DataColumn rtdColorFieldColumn;
            internal global::System.Data.DataColumn rtdFontFieldColumn;
            internal global::System.Data.DataColumn rtdEffectFieldColumn;
            internal global::System.Data.DataColumn rtdJustificationColumn;
            internal global::System.Data.DataColumn Result_IdColumn;
            internal global::System.Data.DataColumn Results_IdColumn;
            public ResultDataTable() : base("Result") {
                this.nameColumn = this.AddColumn("name", typeof(string));
                this.descriptionColumn = this.AddColumn("description", typeof(string));
                this.typeColumn = this.AddColumn("type", typeof(string));
                this.sampleDataColumn = this.AddColumn("sampleData", typeof(string));
                // offset and length are uint columns, so AddResultRow takes uint and negative
                // values cannot be stored.
                this.offsetColumn = this.AddColumn("offset", typeof(uint));
                this.lengthColumn = this.AddColumn("length", typeof(uint));
                this.showColumn = this.AddColumn("show", typeof(bool));
                this.rtdColorFieldColumn = this.AddColumn("rtdColorField", typeof(string));
                this.rtdFontFieldColumn = this.AddColumn("rtdFontField", typeof(string));
                this.rtdEffectFieldColumn = this.AddColumn("rtdEffectField", typeof(string));
                this.rtdJustificationColumn = this.AddColumn("rtdJustification", typeof(string));
                this.Result_IdColumn = this.AddIdColumn("Result_Id", true);
                this.Results_IdColumn = this.AddIdColumn("Results_Id", false);
            }
            /// <summary>
            /// Sets the eleven value columns in argument order and links the row under the given
            /// ResultsRow when one is passed.
            /// </summary>
            public ResultRow AddResultRow(string name, string description, string type, string sampleData, uint offset, uint length, bool show, string rtdColorField, string rtdFontField, string rtdEffectField, string rtdJustification, ResultsRow parentResultsRow) {
                ResultRow row = ((ResultRow)(this.NewRow()));
                row[this.nameColumn] = name;
                row[this.descriptionColumn] = description;
                row[this.typeColumn] = type;
                row[this.sampleDataColumn] = sampleData;
                row[this.offsetColumn] = offset;
                row[this.lengthColumn] = length;
                row[this.showColumn] = show;
                row[this.rtdColorFieldColumn] = rtdColorField;
                row[this.rtdFontFieldColumn] = rtdFontField;
                row[this.rtdEffectFieldColumn] = rtdEffectField;
                row[this.rtdJustificationColumn] = rtdJustification;
                if ((parentResultsRow != null)) {
                    row.SetParentRow(parentResultsRow, this.ParentRelations["Results_Result"]);
                }
                this.Rows.Add(row);
                return row;
            }
            /// <summary>
            /// Returns a detached row that is in no Rows collection. The caller must fill it and
            /// call Rows.Add before it is part of the table.
            /// </summary>
            public ResultRow NewResultRow() {
                return ((ResultRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ResultRow(builder);
            }
        }
        /// <summary>
        /// A leaf under Result, shaped like ValueTable but joined on Result_Id.
        /// </summary>
        public class ValueTable2DataTable : DidDataTable<ValueTable2Row> {
            internal global::System.Data.DataColumn nameColumn;
            internal global::System.Data.DataColumn Result_IdColumn;
            public ValueTable2DataTable() : base("ValueTable2") {
                this.nameColumn = this.AddColumn("name", typeof(string));
                this.Result_IdColumn = this.AddIdColumn("Result_Id", false);
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ValueTable2Row(builder);
            }
        }
        /// <summary>
        /// A leaf under Result, shaped like ValueQuery but joined on Result_Id.
        /// </summary>
        public class ValueQuery2DataTable : DidDataTable<ValueQuery2Row> {
            internal global::System.Data.DataColumn filterColumn;
            internal global::System.Data.DataColumn nameColumn;
            internal global::System.Data.DataColumn formatColumn;
            internal global::System.Data.DataColumn Result_IdColumn;
            public ValueQuery2DataTable() : base("ValueQuery2") {
                this.filterColumn = this.AddColumn("filter", typeof(string));
                this.nameColumn = this.AddColumn("name", typeof(string));
                this.formatColumn = this.AddColumn("format", typeof(string));
                this.Result_IdColumn = this.AddIdColumn("Result_Id", false);
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ValueQuery2Row(builder);
            }
        }
        /// <summary>
        /// Name and value pairs directly under the root, outside the DataSource tree.
        /// </summary>
        public class ValuesTableDataTable : DidDataTable<ValuesTableRow> {
            internal global::System.Data.DataColumn valueColumn;
            internal global::System.Data.DataColumn nameColumn;
            internal global::System.Data.DataColumn DataInterfaceDefinition_IdColumn;
            public ValuesTableDataTable() : base("ValuesTable") {
                this.valueColumn = this.AddColumn("value", typeof(string));
                this.nameColumn = this.AddColumn("name", typeof(string));
                this.DataInterfaceDefinition_IdColumn = this.AddIdColumn("DataInterfaceDefinition_Id", false);
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ValuesTableRow(builder);
            }
        }

        /// <summary>
        /// Typed row of the root table. The table reference is taken once in the constructor and
        /// used by every accessor.
        /// </summary>
        public class DataInterfaceDefinitionRow : global::System.Data.DataRow {
            private DataInterfaceDefinitionDataTable tableDataInterfaceDefinition;
            internal DataInterfaceDefinitionRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableDataInterfaceDefinition = ((DataInterfaceDefinitionDataTable)(this.Table));
            }
            public global::System.DateTime version {
                // Casts straight to DateTime, so reading a row whose version holds DBNull throws
                // InvalidCastException.
                get { return ((global::System.DateTime)(this[this.tableDataInterfaceDefinition.versionColumn])); }
                set { this[this.tableDataInterfaceDefinition.versionColumn] = value; }
            }
        }

        /// <summary>
        /// Typed row of DataSource. Only Provider has an accessor; other columns go through the row
        /// indexer.
        /// </summary>
        public class DataSourceRow : global::System.Data.DataRow {
            private DataSourceDataTable tableDataSource;
            internal DataSourceRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableDataSource = ((DataSourceDataTable)(this.Table));
            }
            public string Provider {
                // Throws InvalidCastException when the column holds DBNull.
                get { return ((string)(this[this.tableDataSource.ProviderColumn])); }
                set { this[this.tableDataSource.ProviderColumn] = value; }
            }
        }

        /// <summary>
        /// Typed row of Query, with accessors for some of its columns and lookups of its Parameters
        /// and Results children.
        /// </summary>
        public class QueryRow : global::System.Data.DataRow {
            private QueryDataTable tableQuery;
            internal QueryRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableQuery = ((QueryDataTable)(this.Table));
            }
            public string name {
                get { return ((string)(this[this.tableQuery.nameColumn])); }
                set { this[this.tableQuery.nameColumn] = value; }
            }
            public string description {
                get { return ((string)(this[this.tableQuery.descriptionColumn])); }
                set { this[this.tableQuery.descriptionColumn] = value; }
            }
            public string text {
                get { return ((string)(this[this.tableQuery.textColumn])); }
                set { this[this.tableQuery.textColumn] = value; }
            }
            public string type {
                get { return ((string)(this[this.tableQuery.typeColumn])); }
                set { this[this.tableQuery.typeColumn] = value; }
            }
            public uint interval {
                // Unboxes to uint, the column's type. The bool accessors below unbox the same way,
                // and each throws when its column holds DBNull.
                get { return ((uint)(this[this.tableQuery.intervalColumn])); }
                set { this[this.tableQuery.intervalColumn] = value; }
            }
            public bool dynamic {
                get { return ((bool)(this[this.tableQuery.dynamicColumn])); }
                set { this[this.tableQuery.dynamicColumn] = value; }
            }
            public bool show {
                get { return ((bool)(this[this.tableQuery.showColumn])); }
                set { this[this.tableQuery.showColumn] = value; }
            }
            /// <summary>
            /// Returns the children found through the Query_Parameters relation, or an empty array
            /// when there are none. The cast holds because the child table's GetRowType makes the
            /// array a ParametersRow[].
            /// </summary>
            public ParametersRow[] GetParametersRows() {
                return ((ParametersRow[])(base.GetChildRows(this.Table.ChildRelations["Query_Parameters"])));
            }
            public ResultsRow[] GetResultsRows() {
                return ((ResultsRow[])(base.GetChildRows(this.Table.ChildRelations["Query_Results"])));
            }
        }

        /// <summary>
        /// A container row with no columns beyond its hidden ids, so only its parent link is
        /// exposed.
        /// </summary>
        public class ParametersRow : global::System.Data.DataRow {
            internal ParametersRow(global::System.Data.DataRowBuilder rb) : base(rb) {
            }
            /// <summary>
            /// Looks up the relation by name on every access; GetParentRow gives null for a row
            /// that has no parent.
            /// </summary>
            public QueryRow QueryRow {
                get { return ((QueryRow)(this.GetParentRow(this.Table.ParentRelations["Query_Parameters"]))); }
                // Setting it links the row under another Query by copying that row's Query_Id into
                // this row.
                set { this.SetParentRow(value, this.Table.ParentRelations["Query_Parameters"]); }
            }
        }

        public partial class ParameterRow : global::System.Data.DataRow {
            /// <summary>
            /// Typed row of Parameter; this part of the partial class exposes only name.
            /// </summary>
            private ParameterDataTable tableParameter;
            internal ParameterRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableParameter = ((ParameterDataTable)(this.Table));
            }
            public string name {
                // Throws InvalidCastException when name holds DBNull.
                get { return ((string)(this[this.tableParameter.nameColumn])); }
                set { this[this.tableParameter.nameColumn] = value; }
            }
        }
    }
}
