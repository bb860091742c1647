/*
 * Typed row classes for the DataInterfaceDefinition data set, each wrapping a DataRow so that
 * columns are read and written as C# properties instead of through object indexers. Each row class
 * reaches its column objects through a field holding its typed table, and pairs IsXNull and
 * SetXNull methods for columns that may hold DBNull. Named data relations join the rows into
 * trees: Parameters to Parameter to ValueTable and ValueQuery, Query to Results to Result to
 * ValueTable2 and ValueQuery2, and DataInterfaceDefinition to ValuesTable. Parent properties walk
 * up those relations by name, and GetXRows methods walk down, returning an empty array when the
 * table lacks the relation.
 */
namespace Privifen.Library.Data.Did {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class DataInterfaceDefinition : global::System.Data.DataSet {
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class ParameterRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Reads the optional flag by turning the stored value into text and parsing it, so a
            /// stored true becomes "True" and parses back to true. The attribute makes the debugger
            /// step over this accessor. Call IsoptionalNull first when the column may hold DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool optional {
                get {
                    try {
                        // bool.Parse accepts "True" and "False" in any letter case, with
                        // surrounding whitespace, so a column holding the string "true" also reads
                        // as true.
                        return bool.Parse(this[this.tableParameter.optionalColumn].ToString());
                    }
                    catch (global::System.InvalidCastException e) {
                        // Rethrows the cast failure as StrongTypingException naming the column and
                        // table, with the original exception kept as the inner exception.
                        throw new global::System.Data.StrongTypingException("The value for column \'optional\' in table \'Parameter\' is DBNull.", e);
                    }
                }
                set {
                    // The DataRow indexer converts the value to the column's data type and runs
                    // the table's constraint and relation checks before storing it.
                    this[this.tableParameter.optionalColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads type with a direct cast and no try block, so a DBNull value surfaces as a
            /// plain InvalidCastException rather than a StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string type {
                get {
                    return ((string)(this[this.tableParameter.typeColumn]));
                }
                set {
                    this[this.tableParameter.typeColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string description {
                get {
                    // A string cast on DBNull throws InvalidCastException, so this getter only
                    // succeeds while the column holds text.
                    return ((string)(this[this.tableParameter.descriptionColumn]));
                }
                set {
                    this[this.tableParameter.descriptionColumn] = value;
                }
            }
            
            /// <summary>
            /// Unboxes the stored int directly; by name it pairs with the Parameter_Id column that
            /// ValueTableRow and ValueQueryRow expose.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Parameter_Id {
                get {
                    return ((int)(this[this.tableParameter.Parameter_IdColumn]));
                }
                set {
                    this[this.tableParameter.Parameter_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Holds the value that ties this parameter to a Parameters row; a DBNull here makes
            /// the unboxing cast fail, which the catch turns into StrongTypingException. Check
            /// IsParameters_IdNull first for rows that may have no parent.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Parameters_Id {
                get {
                    try {
                        return ((int)(this[this.tableParameter.Parameters_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Parameters_Id\' in table \'Parameter\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableParameter.Parameters_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Looks up the Parameters_Parameter relation by name on every access and follows it to
            /// the parent row; GetParentRow returns null when no parent row matches this row's key
            /// values.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ParametersRow ParametersRow {
                get {
                    return ((ParametersRow)(this.GetParentRow(this.Table.ParentRelations["Parameters_Parameter"])));
                }
                set {
                    // SetParentRow copies the parent's key values into this row's child columns of
                    // the relation, so the assignment changes column data rather than storing an
                    // object reference.
                    this.SetParentRow(value, this.Table.ParentRelations["Parameters_Parameter"]);
                }
            }

            /// <summary>
            /// True when optional holds DBNull; reading the optional property is only reliable
            /// after this returns false.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsoptionalNull() {
                return this.IsNull(this.tableParameter.optionalColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetoptionalNull() {
                // Convert.DBNull is the same value as DBNull.Value, so IsoptionalNull returns true
                // after this call.
                this[this.tableParameter.optionalColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsParameters_IdNull() {
                // True when this parameter has no Parameters_Id value; the Parameters_Id getter
                // throws StrongTypingException in that state.
                return this.IsNull(this.tableParameter.Parameters_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetParameters_IdNull() {
                // Clears the link value by storing DBNull; the row stays in its table.
                this[this.tableParameter.Parameters_IdColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Returns the ValueTable rows under this parameter through the Parameter_ValueTable
            /// relation, typed as ValueTableRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ValueTableRow[] GetValueTableRows() {
                // The relation collection's string indexer returns null for an unknown name, and
                // this check turns that into a zero-length result instead of a failure.
                if ((this.Table.ChildRelations["Parameter_ValueTable"] == null)) {
                    return new ValueTableRow[0];
                }
                else {
                    // GetChildRows returns an empty array, not null, when no child matches; the
                    // cast to ValueTableRow[] relies on the child table building arrays of its own
                    // row type.
                    return ((ValueTableRow[])(base.GetChildRows(this.Table.ChildRelations["Parameter_ValueTable"])));
                }
            }
            
            /// <summary>
            /// Returns the ValueQuery rows under this parameter through the Parameter_ValueQuery
            /// relation, with the same empty-array result when the relation is absent.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ValueQueryRow[] GetValueQueryRows() {
                if ((this.Table.ChildRelations["Parameter_ValueQuery"] == null)) {
                    return new ValueQueryRow[0];
                }
                else {
                    // With no matching ValueQuery children this yields a zero-length array, so
                    // callers can loop over the result without a null check.
                    return ((ValueQueryRow[])(base.GetChildRows(this.Table.ChildRelations["Parameter_ValueQuery"])));
                }
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ValueTableRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Typed table this row belongs to, set once in the constructor so each property can
            /// reach its column objects without recasting Table.
            /// </summary>
            private ValueTableDataTable tableValueTable;
            
            /// <summary>
            /// Rows are created by their table, which supplies the DataRowBuilder; the constructor
            /// is internal, so code outside the assembly cannot build a row directly.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ValueTableRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The cast throws InvalidCastException if the builder belongs to a table of
                // another type; the field is only assigned here, so it stays fixed for the row's
                // lifetime.
                this.tableValueTable = ((ValueTableDataTable)(this.Table));
            }
            
            /// <summary>
            /// Reads name, turning the InvalidCastException that a string cast raises on DBNull
            /// into StrongTypingException; test IsnameNull first to avoid it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string name {
                get {
                    try {
                        return ((string)(this[this.tableValueTable.nameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'name\' in table \'ValueTable\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueTable.nameColumn] = value;
                }
            }
            
            /// <summary>
            /// Value linking this row to its parameter; for example a row holding 7 is reported
            /// with a parent only when a Parameter row matches 7 through the relation's key
            /// columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Parameter_Id {
                get {
                    try {
                        // Unboxing DBNull to int throws InvalidCastException, which is the case
                        // the catch below handles.
                        return ((int)(this[this.tableValueTable.Parameter_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Parameter_Id\' in table \'ValueTable\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueTable.Parameter_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Follows Parameter_ValueTable up to the owning parameter, looked up by name on each
            /// access; the result is null when no Parameter row matches.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ParameterRow ParameterRow {
                get {
                    return ((ParameterRow)(this.GetParentRow(this.Table.ParentRelations["Parameter_ValueTable"])));
                }
                set {
                    // Assigning a parent copies its key values into this row, so Parameter_Id may
                    // change as a side effect.
                    this.SetParentRow(value, this.Table.ParentRelations["Parameter_ValueTable"]);
                }
            }

            /// <summary>
            /// True when name holds DBNull; the name getter throws in that state.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsnameNull() {
                return this.IsNull(this.tableValueTable.nameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetnameNull() {
                // Stores DBNull so IsnameNull reports true afterwards.
                this[this.tableValueTable.nameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsParameter_IdNull() {
                // True when the row carries no Parameter_Id, in which case the Parameter_Id getter
                // throws StrongTypingException.
                return this.IsNull(this.tableValueTable.Parameter_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetParameter_IdNull() {
                // Clears the link value by storing DBNull, which a later IsParameter_IdNull call
                // reports as true.
                this[this.tableValueTable.Parameter_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ValueQueryRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Typed ValueQuery table owning this row, cached by the constructor for the column
            /// lookups below.
            /// </summary>
            private ValueQueryDataTable tableValueQuery;
            
            /// <summary>
            /// Rows come from the ValueQuery table, which passes the DataRowBuilder; the internal
            /// constructor keeps outside code from calling it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ValueQueryRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Fails with InvalidCastException when the owning table is not a
                // ValueQueryDataTable.
                this.tableValueQuery = ((ValueQueryDataTable)(this.Table));
            }
            
            /// <summary>
            /// Reads filter as text; DBNull makes the cast fail and the catch reports it as
            /// StrongTypingException, so check IsfilterNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string filter {
                get {
                    try {
                        return ((string)(this[this.tableValueQuery.filterColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'filter\' in table \'ValueQuery\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueQuery.filterColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads name as text with the same DBNull handling as filter.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string name {
                get {
                    try {
                        return ((string)(this[this.tableValueQuery.nameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'name\' in table \'ValueQuery\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueQuery.nameColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads format as text; the three string columns of this row can each be DBNull
            /// independently.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string format {
                get {
                    try {
                        return ((string)(this[this.tableValueQuery.formatColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'format\' in table \'ValueQuery\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueQuery.formatColumn] = value;
                }
            }
            
            /// <summary>
            /// Link value to the owning parameter; unboxing fails on DBNull and is rethrown as
            /// StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Parameter_Id {
                get {
                    try {
                        return ((int)(this[this.tableValueQuery.Parameter_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Parameter_Id\' in table \'ValueQuery\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueQuery.Parameter_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Walks Parameter_ValueQuery up to the owning parameter by relation name; null when no
            /// Parameter row matches this row's key values.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ParameterRow ParameterRow {
                get {
                    return ((ParameterRow)(this.GetParentRow(this.Table.ParentRelations["Parameter_ValueQuery"])));
                }
                set {
                    // SetParentRow writes the parent's key values into this row's child columns of
                    // the relation.
                    this.SetParentRow(value, this.Table.ParentRelations["Parameter_ValueQuery"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsfilterNull() {
                // True when filter holds DBNull.
                return this.IsNull(this.tableValueQuery.filterColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetfilterNull() {
                // Stores DBNull so that IsfilterNull returns true and the filter getter throws
                // until a new value is set.
                this[this.tableValueQuery.filterColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsnameNull() {
                // True when name holds DBNull.
                return this.IsNull(this.tableValueQuery.nameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetnameNull() {
                // Clears name by storing DBNull.
                this[this.tableValueQuery.nameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsformatNull() {
                // True when format holds DBNull.
                return this.IsNull(this.tableValueQuery.formatColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetformatNull() {
                // Clears format by storing DBNull.
                this[this.tableValueQuery.formatColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsParameter_IdNull() {
                // True when the row has no Parameter_Id link value.
                return this.IsNull(this.tableValueQuery.Parameter_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetParameter_IdNull() {
                // Clears the link value by storing DBNull.
                this[this.tableValueQuery.Parameter_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ResultsRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Typed Results table owning this row, cached once by the constructor.
            /// </summary>
            private ResultsDataTable tableResults;
            
            /// <summary>
            /// Rows come from the Results table, which passes the DataRowBuilder; the constructor
            /// is internal.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ResultsRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The cast fails with InvalidCastException if the owning table is not a
                // ResultsDataTable.
                this.tableResults = ((ResultsDataTable)(this.Table));
            }
            
            /// <summary>
            /// Reads Results_Id with no try block, so a DBNull value surfaces as a plain
            /// InvalidCastException; by name it pairs with the Results_Id column that ResultRow
            /// exposes.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Results_Id {
                get {
                    return ((int)(this[this.tableResults.Results_IdColumn]));
                }
                set {
                    this[this.tableResults.Results_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Link value to the owning query; unboxing DBNull fails and is rethrown as
            /// StrongTypingException, so check IsQuery_IdNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Query_Id {
                get {
                    try {
                        return ((int)(this[this.tableResults.Query_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Query_Id\' in table \'Results\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableResults.Query_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Follows the Query_Results relation up to the query row, looked up by name on each
            /// access; null when no Query row matches.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public QueryRow QueryRow {
                get {
                    return ((QueryRow)(this.GetParentRow(this.Table.ParentRelations["Query_Results"])));
                }
                set {
                    // Assigning a query copies its key values into this row's child columns of the
                    // relation.
                    this.SetParentRow(value, this.Table.ParentRelations["Query_Results"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsQuery_IdNull() {
                // True when this Results row carries no Query_Id.
                return this.IsNull(this.tableResults.Query_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetQuery_IdNull() {
                // Clears the link value by storing DBNull.
                this[this.tableResults.Query_IdColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Returns the Result rows under this Results row through Results_Result, typed as
            /// ResultRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ResultRow[] GetResultRows() {
                // An unknown relation name yields null from the collection, and this branch
                // returns a zero-length array instead.
                if ((this.Table.ChildRelations["Results_Result"] == null)) {
                    return new ResultRow[0];
                }
                else {
                    // GetChildRows returns an empty array when no Result row matches, never null.
                    return ((ResultRow[])(base.GetChildRows(this.Table.ChildRelations["Results_Result"])));
                }
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ResultRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Typed Result table owning this row; cached by the constructor and used by every
            /// column property below.
            /// </summary>
            private ResultDataTable tableResult;
            
            /// <summary>
            /// Rows come from the Result table, which passes the DataRowBuilder; the constructor is
            /// internal.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ResultRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Fails with InvalidCastException if the row belongs to a table that is not a
                // ResultDataTable.
                this.tableResult = ((ResultDataTable)(this.Table));
            }
            
            /// <summary>
            /// Reads name with a direct string cast and no try block, so DBNull surfaces as a plain
            /// InvalidCastException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string name {
                get {
                    return ((string)(this[this.tableResult.nameColumn]));
                }
                set {
                    this[this.tableResult.nameColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads description with a direct cast; DBNull is not wrapped.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string description {
                get {
                    return ((string)(this[this.tableResult.descriptionColumn]));
                }
                set {
                    this[this.tableResult.descriptionColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads type with a direct cast; DBNull is not wrapped.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string type {
                get {
                    return ((string)(this[this.tableResult.typeColumn]));
                }
                set {
                    this[this.tableResult.typeColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads sampleData with a direct cast and no try block, so check IssampleDataNull
            /// first when the column may hold DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string sampleData {
                get {
                    return ((string)(this[this.tableResult.sampleDataColumn]));
                }
                set {
                    this[this.tableResult.sampleDataColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads offset by turning the stored value into text and parsing it as uint: a stored
            /// 16 becomes "16" and parses to 16. Text outside 0 to 4294967295, such as "-1", makes
            /// uint.Parse throw OverflowException. Check IsoffsetNull first when the column may
            /// hold DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint offset {
                get {
                    try {
                        // Parsing the text form accepts any stored type whose ToString gives
                        // digits, for example a string "32" or a number 32.
                        return uint.Parse(this[this.tableResult.offsetColumn].ToString());
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'offset\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    // The DataRow indexer converts the uint to the column's data type before
                    // storing it.
                    this[this.tableResult.offsetColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads length the same way as offset: a stored 8 becomes "8" and parses to 8. Check
            /// IslengthNull first when the column may hold DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint length {
                get {
                    try {
                        return uint.Parse(this[this.tableResult.lengthColumn].ToString());
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'length\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableResult.lengthColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads show by parsing the stored value's text, so a stored false becomes "False" and
            /// parses back to false; bool.Parse ignores letter case. Check IsshowNull first when
            /// the column may hold DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool show {
                get {
                    try {
                        return bool.Parse(this[this.tableResult.showColumn].ToString());
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'show\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableResult.showColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads rtdColorField as text; DBNull makes the cast fail and the catch reports it as
            /// StrongTypingException, so check IsRTDColorFieldNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string rtdColorField {
                get {
                    try {
                        return ((string)(this[this.tableResult.rtdColorFieldColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'rtdColorField\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableResult.rtdColorFieldColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads rtdFontField as text with the same DBNull handling; its null test is
            /// IsRTDFontFieldNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string rtdFontField {
                get {
                    try {
                        return ((string)(this[this.tableResult.rtdFontFieldColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'rtdFontField\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableResult.rtdFontFieldColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads rtdEffectField as text; its null test is IsRTDEffectFieldNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string rtdEffectField {
                get {
                    try {
                        return ((string)(this[this.tableResult.rtdEffectFieldColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'rtdEffectField\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableResult.rtdEffectFieldColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads rtdJustification as text; its null test is IsRTDJustificationNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string rtdJustification {
                get {
                    try {
                        return ((string)(this[this.tableResult.rtdJustificationColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'rtdJustification\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableResult.rtdJustificationColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads Result_Id with no try block, so DBNull surfaces as InvalidCastException; by
            /// name it pairs with the Result_Id column of ValueTable2Row and ValueQuery2Row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Result_Id {
                get {
                    return ((int)(this[this.tableResult.Result_IdColumn]));
                }
                set {
                    this[this.tableResult.Result_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Link value to the owning Results row; unboxing DBNull fails and is rethrown as
            /// StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Results_Id {
                get {
                    try {
                        return ((int)(this[this.tableResult.Results_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Results_Id\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableResult.Results_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Follows Results_Result up to the owning Results row, looked up by name on each
            /// access; null when no Results row matches.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ResultsRow ResultsRow {
                get {
                    return ((ResultsRow)(this.GetParentRow(this.Table.ParentRelations["Results_Result"])));
                }
                set {
                    // Assigning a parent copies its key values into this row's child columns of
                    // the relation.
                    this.SetParentRow(value, this.Table.ParentRelations["Results_Result"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IssampleDataNull() {
                // True when sampleData holds DBNull, the one case where the sampleData getter
                // fails.
                return this.IsNull(this.tableResult.sampleDataColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetsampleDataNull() {
                // Clears sampleData by storing DBNull.
                this[this.tableResult.sampleDataColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsoffsetNull() {
                // True when offset holds DBNull; reading offset is only reliable after this
                // returns false.
                return this.IsNull(this.tableResult.offsetColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetoffsetNull() {
                // Clears offset by storing DBNull.
                this[this.tableResult.offsetColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IslengthNull() {
                // True when length holds DBNull; reading length is only reliable after this
                // returns false.
                return this.IsNull(this.tableResult.lengthColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetlengthNull() {
                // Clears length by storing DBNull.
                this[this.tableResult.lengthColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsshowNull() {
                // True when show holds DBNull; reading show is only reliable after this returns
                // false.
                return this.IsNull(this.tableResult.showColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetshowNull() {
                // Clears show by storing DBNull.
                this[this.tableResult.showColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsRTDColorFieldNull() {
                // True when rtdColorField holds DBNull; these null helpers spell RTD in capitals
                // while the property spells it rtd.
                return this.IsNull(this.tableResult.rtdColorFieldColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetRTDColorFieldNull() {
                // Clears rtdColorField by storing DBNull.
                this[this.tableResult.rtdColorFieldColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsRTDFontFieldNull() {
                // True when rtdFontField holds DBNull.
                return this.IsNull(this.tableResult.rtdFontFieldColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetRTDFontFieldNull() {
                // Clears rtdFontField by storing DBNull.
                this[this.tableResult.rtdFontFieldColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsRTDEffectFieldNull() {
                // True when rtdEffectField holds DBNull.
                return this.IsNull(this.tableResult.rtdEffectFieldColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetRTDEffectFieldNull() {
                // Clears rtdEffectField by storing DBNull.
                this[this.tableResult.rtdEffectFieldColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsRTDJustificationNull() {
                // True when rtdJustification holds DBNull.
                return this.IsNull(this.tableResult.rtdJustificationColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetRTDJustificationNull() {
                // Clears rtdJustification by storing DBNull.
                this[this.tableResult.rtdJustificationColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsResults_IdNull() {
                // True when this Result row has no Results_Id link value.
                return this.IsNull(this.tableResult.Results_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetResults_IdNull() {
                // Clears the link value by storing DBNull.
                this[this.tableResult.Results_IdColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Returns the ValueTable2 rows under this result through Result_ValueTable2, or an
            /// empty array when the table has no relation of that name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ValueTable2Row[] GetValueTable2Rows() {
                if ((this.Table.ChildRelations["Result_ValueTable2"] == null)) {
                    return new ValueTable2Row[0];
                }
                else {
                    // GetChildRows returns an empty array when no child matches; the cast relies
                    // on the child table building ValueTable2Row arrays.
                    return ((ValueTable2Row[])(base.GetChildRows(this.Table.ChildRelations["Result_ValueTable2"])));
                }
            }
            
            /// <summary>
            /// Returns the ValueQuery2 rows under this result through Result_ValueQuery2, with the
            /// same empty-array fallback.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ValueQuery2Row[] GetValueQuery2Rows() {
                if ((this.Table.ChildRelations["Result_ValueQuery2"] == null)) {
                    return new ValueQuery2Row[0];
                }
                else {
                    // An empty array comes back when this result has no ValueQuery2 children.
                    return ((ValueQuery2Row[])(base.GetChildRows(this.Table.ChildRelations["Result_ValueQuery2"])));
                }
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ValueTable2Row : global::System.Data.DataRow {
            
            /// <summary>
            /// Typed ValueTable2 table owning this row, cached once by the constructor.
            /// </summary>
            private ValueTable2DataTable tableValueTable2;
            
            /// <summary>
            /// Rows come from the ValueTable2 table, which passes the DataRowBuilder; the
            /// constructor is internal.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ValueTable2Row(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The cast fails with InvalidCastException if the owning table is not a
                // ValueTable2DataTable.
                this.tableValueTable2 = ((ValueTable2DataTable)(this.Table));
            }
            
            /// <summary>
            /// Reads name as text; DBNull is rethrown as StrongTypingException, so check IsnameNull
            /// first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string name {
                get {
                    try {
                        return ((string)(this[this.tableValueTable2.nameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'name\' in table \'ValueTable2\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueTable2.nameColumn] = value;
                }
            }
            
            /// <summary>
            /// Link value to the owning result; a row holding 5 has a parent only when a Result row
            /// matches 5 through the relation's key columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Result_Id {
                get {
                    try {
                        return ((int)(this[this.tableValueTable2.Result_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Result_Id\' in table \'ValueTable2\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueTable2.Result_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Follows Result_ValueTable2 up to the owning result by relation name; null when no
            /// Result row matches.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ResultRow ResultRow {
                get {
                    return ((ResultRow)(this.GetParentRow(this.Table.ParentRelations["Result_ValueTable2"])));
                }
                set {
                    // Assigning a parent copies its key values into this row's child columns of
                    // the relation.
                    this.SetParentRow(value, this.Table.ParentRelations["Result_ValueTable2"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsnameNull() {
                // True when name holds DBNull.
                return this.IsNull(this.tableValueTable2.nameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetnameNull() {
                // Clears name by storing DBNull.
                this[this.tableValueTable2.nameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsResult_IdNull() {
                // True when this row carries no Result_Id link value.
                return this.IsNull(this.tableValueTable2.Result_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetResult_IdNull() {
                // Clears the link value by storing DBNull.
                this[this.tableValueTable2.Result_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ValueQuery2Row : global::System.Data.DataRow {
            
            /// <summary>
            /// Typed ValueQuery2 table owning this row, cached once by the constructor.
            /// </summary>
            private ValueQuery2DataTable tableValueQuery2;
            
            /// <summary>
            /// Rows come from the ValueQuery2 table, which passes the DataRowBuilder; the
            /// constructor is internal.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ValueQuery2Row(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Fails with InvalidCastException if the owning table is not a
                // ValueQuery2DataTable.
                this.tableValueQuery2 = ((ValueQuery2DataTable)(this.Table));
            }
            
            /// <summary>
            /// Reads filter as text; DBNull is rethrown as StrongTypingException, so check
            /// IsfilterNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string filter {
                get {
                    try {
                        return ((string)(this[this.tableValueQuery2.filterColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'filter\' in table \'ValueQuery2\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueQuery2.filterColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads name as text with the same DBNull handling.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string name {
                get {
                    try {
                        return ((string)(this[this.tableValueQuery2.nameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'name\' in table \'ValueQuery2\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueQuery2.nameColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads format as text with the same DBNull handling.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string format {
                get {
                    try {
                        return ((string)(this[this.tableValueQuery2.formatColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'format\' in table \'ValueQuery2\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueQuery2.formatColumn] = value;
                }
            }
            
            /// <summary>
            /// Link value to the owning result; unboxing DBNull fails and is rethrown as
            /// StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Result_Id {
                get {
                    try {
                        return ((int)(this[this.tableValueQuery2.Result_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Result_Id\' in table \'ValueQuery2\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValueQuery2.Result_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Follows Result_ValueQuery2 up to the owning result by relation name; null when no
            /// Result row matches.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ResultRow ResultRow {
                get {
                    return ((ResultRow)(this.GetParentRow(this.Table.ParentRelations["Result_ValueQuery2"])));
                }
                set {
                    // Assigning a parent copies its key values into this row's child columns of
                    // the relation.
                    this.SetParentRow(value, this.Table.ParentRelations["Result_ValueQuery2"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsfilterNull() {
                // True when filter holds DBNull.
                return this.IsNull(this.tableValueQuery2.filterColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetfilterNull() {
                // Clears filter by storing DBNull.
                this[this.tableValueQuery2.filterColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsnameNull() {
                // True when name holds DBNull.
                return this.IsNull(this.tableValueQuery2.nameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetnameNull() {
                // Clears name by storing DBNull.
                this[this.tableValueQuery2.nameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsformatNull() {
                // True when format holds DBNull.
                return this.IsNull(this.tableValueQuery2.formatColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetformatNull() {
                // Clears format by storing DBNull.
                this[this.tableValueQuery2.formatColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsResult_IdNull() {
                // True when this row carries no Result_Id link value.
                return this.IsNull(this.tableValueQuery2.Result_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetResult_IdNull() {
                // Clears the link value by storing DBNull.
                this[this.tableValueQuery2.Result_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class ValuesTableRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Typed ValuesTable table owning this row, cached by the constructor.
            /// </summary>
            private ValuesTableDataTable tableValuesTable;
            
            /// <summary>
            /// Rows come from the ValuesTable table, which passes the DataRowBuilder; the
            /// constructor is internal.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ValuesTableRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The cast fails with InvalidCastException if the owning table is not a
                // ValuesTableDataTable.
                this.tableValuesTable = ((ValuesTableDataTable)(this.Table));
            }
            
            /// <summary>
            /// Reads value as text; DBNull is rethrown as StrongTypingException, so check
            /// IsvalueNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string value {
                get {
                    try {
                        return ((string)(this[this.tableValuesTable.valueColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'value\' in table \'ValuesTable\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValuesTable.valueColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads name as text with the same DBNull handling; its null test is IsnameNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string name {
                get {
                    try {
                        return ((string)(this[this.tableValuesTable.nameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'name\' in table \'ValuesTable\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableValuesTable.nameColumn] = value;
                }
            }
            
            /// <summary>
            /// Link value to the owning DataInterfaceDefinition row; unboxing DBNull fails and is
            /// rethrown as StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int DataInterfaceDefinition_Id {
                get {
                    try {
                        return ((int)(this[this.tableValuesTable.DataInterfaceDefinition_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        // The message is built from two literals joined with +, which yields one
                        // string.
                        throw new global::System.Data.StrongTypingException("The value for column \'DataInterfaceDefinition_Id\' in table \'ValuesTable\' is DBNull." +
                                "", e);
                    }
                }
                set {
                    this[this.tableValuesTable.DataInterfaceDefinition_IdColumn] = value;
                }
            }
            
            /// <summary>
            /// Follows DataInterfaceDefinition_ValuesTable up to the owning definition row, looked
            /// up by name on each access; null when no definition row matches.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DataInterfaceDefinitionRow DataInterfaceDefinitionRow {
                get {
                    return ((DataInterfaceDefinitionRow)(this.GetParentRow(this.Table.ParentRelations["DataInterfaceDefinition_ValuesTable"])));
                }
                set {
                    // Assigning a parent copies its key values into this row's child columns of
                    // the relation.
                    this.SetParentRow(value, this.Table.ParentRelations["DataInterfaceDefinition_ValuesTable"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsvalueNull() {
                // True when value holds DBNull; reading the value property is only reliable after
                // this returns false.
                return this.IsNull(this.tableValuesTable.valueColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetvalueNull() {
                // Clears value by storing DBNull.
                this[this.tableValuesTable.valueColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsnameNull() {
                // True when name holds DBNull, the case in which the name getter throws
                // StrongTypingException.
                return this.IsNull(this.tableValuesTable.nameColumn);
            }
        }
    }
}
#pragma warning restore 1591
