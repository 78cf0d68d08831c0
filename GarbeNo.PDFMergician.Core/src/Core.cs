/*
 * Builds and runs a tree of merge nodes, where each node knows its parent, creates its children on
 * demand, and passes messages, document notices and dirty marks up to the nearest ancestor that
 * handles them. A whole subtree can be saved to XML or copied through the serializer, which is
 * built for the abstract node type and learns the derived types from its attributes. Command nodes
 * are leaves: one starts an external process, and the other sends SQL to a data source. Data
 * sources read rows over OLE DB in the order Reset, Next and GetValue, then End, and they cache
 * column and table names between calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Data.OleDb;
using System.Data;
using System.Xml.Serialization;
using System.Diagnostics;
using GarbeNo.PDFMergician.Expressions;
using TallComponents.PDF;
using TallComponents.PDF.Forms;
using System.Data.Odbc;
using System.CodeDom.Compiler;

namespace GarbeNo.PDFMergician.Core {
	/// <summary>
	/// The serializer is built for MergeNode, so it can write or read only the derived types listed
	/// here; a new node type must be added to this list before a tree that contains it can
	/// round-trip.
	/// </summary>
	[XmlInclude(typeof(Command))]
	[XmlInclude(typeof(ListBox))]
	[XmlInclude(typeof(Parameter))]
	[XmlInclude(typeof(FieldArray))]
	[XmlInclude(typeof(PushButton))]
	[XmlInclude(typeof(Signature))]
	[XmlInclude(typeof(Conditional))]
	[XmlInclude(typeof(Loop))]
	[XmlInclude(typeof(Pagination))]
	[XmlInclude(typeof(Switch))]
	[XmlInclude(typeof(SwitchCase))]
	[XmlInclude(typeof(SwitchElse))]
	[XmlInclude(typeof(Option))]
	[XmlInclude(typeof(Data))]
	[XmlInclude(typeof(SQLCommand))]
	[XmlInclude(typeof(OutputDocument))]
	[XmlInclude(typeof(Page))]
	[XmlInclude(typeof(FrontCoverPage))]
	[XmlInclude(typeof(BackCoverPage))]
	[XmlInclude(typeof(TextBox))]
	[XmlInclude(typeof(CheckBox))]
	[XmlInclude(typeof(ComboBox))]
	[XmlInclude(typeof(RadioButton))]
	public abstract class MergeNode : IExpressionResolver {

		/// <summary>
		/// When a node has no subscriber, the message goes on to its parent, so one handler on the
		/// root hears the whole tree.
		/// </summary>
		public event MessageEventHandler Message;

		public event NameChangedEventHandler NameChanged;

		/// <summary>
		/// Both IsChildAllowed and the string overload end here, so this one override decides which
		/// child types a node accepts.
		/// </summary>
		public abstract bool IsChildTypeAllowed(Type mergeObjectType);

		public abstract void Merge();

		public event DocumentEventHandler DocumentCreated;

		private MergeNodes mergeNodes;

		private MergeNode parent;

		private string name;

		/// <summary>
		/// The value is trimmed before it is checked and stored, so " Cover " becomes "Cover"; an
		/// empty or all-space name throws before NameChanged fires or anything is marked dirty.
		/// </summary>
		public virtual string Name {
			get {
                return this.name;
            }
			set {
                string str = value.Trim();
                if (str.Length == 0)
                    throw new ApplicationException("Name cannot be empty.");

                this.name = str;
                
                if (this.NameChanged != null)
                    this.NameChanged(this, new NameChangedEventArgs(this.name));

                this.SetDirty();
			}
		}

		public MergeNode Parent {
			get { return this.parent; }
		}

		/// <summary>
		/// SetDirty runs before and after the switch, so the old ancestor chain and the new one are
		/// both marked.
		/// </summary>
		internal virtual void SetParent(MergeNode node) {
            this.SetDirty();
            this.parent = node;
            this.SetDirty();
        }
		
		public bool HasChild(MergeNode mergeNode) {
            return this.Children.HasChild(mergeNode);
        }
		
		/// <summary>
		/// The call walks down through the children until it reaches the target; the base does
		/// nothing for the target itself, and overrides evaluate their own expressions there.
		/// </summary>
		public virtual void Preview(MergeNode mergeNode) {
			if(this.Equals(mergeNode))
                return;

            this.Children.Preview(mergeNode);
        }

		/// <summary>
		/// This climbs the Parent chain and returns null when no ancestor is a Project.
		/// </summary>
		public Project Project {
			get {
				if (this is Project)
				    return this as Project;
				
				MergeNode tmp = this.Parent;
				while (!(tmp == null || tmp is Project))
				    tmp = tmp.Parent;
                
                return tmp as Project;
            }
		}

		/// <summary>
		/// The collection is made on first read with this node as its owner; the setter drops the
		/// value, so the instance never changes once it exists.
		/// </summary>
		public MergeNodes Children {
			get {
				if (this.mergeNodes == null)
                    this.mergeNodes = new MergeNodes(this);

                return this.mergeNodes;
            }
			set {
            }
		}

		public virtual bool NameReadOnly {
			get { return true; }
		}

		

		/// <summary>
		/// The check stops at the first failing child; when recursive is false, the base always
		/// passes.
		/// </summary>
		public virtual bool Validate(bool recursive) {
			if (recursive)
                foreach (MergeNode child in Children) 
                    if (!child.Validate(recursive))
                        return false;

			return true;
        }

		internal void FireDocumentCreated(string path) {
			this.FireDocumentCreated(this, path);
		}

		/// <summary>
		/// The first sender travels along while the event moves upward, so handlers see the node
		/// that made the document, not the node that holds the handler.
		/// </summary>
		private void FireDocumentCreated(MergeNode sender, string path){
			if (this.DocumentCreated != null)
                this.DocumentCreated(sender, new DocumentEventArgs(sender, path));
            else if (this.Parent != null)
                this.Parent.FireDocumentCreated(sender, path);
        }

		private void FireMessage(MergeNode sender, Severity severity, string format) {
			if (this.Message != null)
                this.Message(sender, new MessageEventArgs(new Message(sender, severity, format)));
            else if (this.Parent != null)
                this.Parent.FireMessage(sender, severity, format);
        }

		/// <summary>
		/// The text goes to the nearest subscribed node in the chain, with this node as the sender.
		/// </summary>
		public void Log(Severity severity, string format) {
			this.FireMessage(this, severity, format);
        }

		/// <summary>
		/// Overloads are picked at compile time, so this checks the runtime type by hand; otherwise
		/// a CompileException passed as Exception would log only its bare message.
		/// </summary>
		public void Log(Exception exception) {
			if (exception is CompileException)
                Log(exception as CompileException);
            else if (exception is RuntimeException)
                Log(exception as RuntimeException);
            else
                Log(Severity.Error, exception.Message);
        }

		/// <summary>
		/// One Error line joins the message and the VB text, then each compiler error follows as a
		/// Diagnostics line indented by three spaces.
		/// </summary>
		public void Log(CompileException exception) {
			Log(Severity.Error, exception.Message + ": " + exception.VB);
            foreach (CompilerError err in exception.Results.Errors)
                Log(Severity.Diagnostics, "   " + err.ErrorText);
		}

		public void Log(RuntimeException exception) {
			Log(Severity.Error, exception.Message + ": " + exception.VB);
            Log(Severity.Diagnostics, "   " + exception.Exception.Message);
		}

		/// <summary>
		/// This walks the BaseType chain, so only classes match, IsA(T, T) is true, and an
		/// interface given as baseType never matches.
		/// </summary>
		public static bool IsA(Type derivedType, Type baseType) {
			for (Type type = derivedType; type != null; type = type.BaseType)
                if (type.Equals(baseType))
                    return true;

            return false;
		}

		/// <summary>
		/// The search starts at the parent, so this node is never returned, and through IsA a
		/// subclass of type also counts as a match.
		/// </summary>
		internal MergeNode GetParent(Type type) {
			MergeNode tmp = this.Parent;
			
            while (!(tmp == null || IsA(tmp.GetType(), type))) 
                tmp = tmp.Parent;
			
            return tmp;
		}

		/// <summary>
		/// The search is depth-first, and a child is checked before its descendants; unlike
		/// GetParent, it needs the exact type, so subclasses don't match.
		/// </summary>
		internal MergeNode FindChild(Type type) {
			foreach (MergeNode child in Children) {
				if (child.GetType() == type)
                    return child;

				MergeNode tmp = child.FindChild(type);
				if (tmp != null)
                    return tmp;
            }

            return null;
        }

		public virtual bool IsChildAllowed(MergeNode node) {
            return node != null && IsChildTypeAllowed(node.GetType());
        }

		/// <summary>
		/// The base only passes the mark upward, so on a node with no parent it does nothing.
		/// </summary>
		public virtual void SetDirty() {
			if (this.Parent != null)
                this.Parent.SetDirty();
        }


		/// <summary>
		/// The walk starts at the project, so every node on the path down to this one takes part;
		/// any exception, including one from having no project, is logged and not thrown.
		/// </summary>
		public void Preview() {
			try {
                this.Project.Preview(this);
			}
            catch (Exception exception) {
                this.Log(exception);
			}
        }

		/// <summary>
		/// Names are gathered from this node first and then from each ancestor, nearest first; an
		/// ancestor that is an IQueryNode also adds its own Name after its entries.
		/// </summary>
		public string[] GetNodeNames() {
			ArrayList list = new ArrayList();
            addNodeNames(list);
            
            for (MergeNode p = Parent; p != null; p = p.Parent) {
                p.addNodeNames(list);
                if(p is IQueryNode)
                    list.Add(p.Name);
            }
            
            return list.ToArray(typeof(string)) as string[];
        }

		protected virtual void addNodeNames(ArrayList list) {
        }

		/// <summary>
		/// FindNode looks only at this node and its ancestors, so a name elsewhere in the tree
		/// gives null, and so does a match that is not an IQueryNode.
		/// </summary>
		public string[] GetQueries(string nodeName, string query) {
            IExpressionResolver resolver = FindNode(nodeName);
            if (resolver is IQueryNode) {
                IQueryNode queryNode = resolver as IQueryNode;
                return queryNode.GetQueries(query);
            }

            return null;
        }

		/// <summary>
		/// Type.GetType finds a type from a plain name only in the calling assembly or the core
		/// library, so other types need an assembly-qualified name; an unknown name returns false.
		/// </summary>
		public bool IsChildTypeAllowed(string typeName) {       
            Type type = Type.GetType(typeName);
            if(type == null)
                return false;

            return IsChildTypeAllowed(type);
        }
		
		/// <summary>
		/// The subtree below this node is serialized through the base-type serializer, and the
		/// bytes are decoded as UTF-8.
		/// </summary>
		public string GetXmlString() {
			string xmlString = "";

            XmlSerializer serializer = XmlSerializer;

            using (MemoryStream stream = new MemoryStream()) {
                serializer.Serialize(stream, this);
                xmlString = Encoding.UTF8.GetString(stream.ToArray());
            }
            
            return xmlString;
        }

		/// <summary>
		/// The copy is made by writing and reading XML, so only serialized members carry over;
		/// event subscribers don't, and the copy's root has no parent because Parent is read-only
		/// and the serializer skips it.
		/// </summary>
		public MergeNode DeepClone() {
			string xmlString = this.GetXmlString();
			return CreateFromXmlString(xmlString);
		}

		/// <summary>
		/// This returns null when deserializing throws or when the root element is not a MergeNode.
		/// </summary>
		public static MergeNode CreateFromXmlString(string xmlString) {
			MergeNode node = null;

			byte[] data = Encoding.UTF8.GetBytes(xmlString);
			using(MemoryStream stream = new MemoryStream(data)) {
				try {
                    XmlSerializer serializer = XmlSerializer;
					node = serializer.Deserialize(stream) as MergeNode;
                }
				catch(Exception) {
            }
        }

            return node;
        }

		/// <summary>
		/// Each access builds a new serializer; for this constructor the framework reuses the
		/// generated serialization assembly.
		/// </summary>
		private static XmlSerializer XmlSerializer {
			get { return new XmlSerializer(typeof(MergeNode)); }
		}
	

		/// <summary>
		/// A null name means the project; any other name matches only this node or an ancestor, or
		/// gives null.
		/// </summary>
		public IExpressionResolver FindNode(string nodeName) {
			if(nodeName == null) 
                return this.Project;
            return findParent(nodeName);
        }

		/// <summary>
		/// Nodes that supply values override this; the base always throws, naming the node and the
		/// query.
		/// </summary>
		public virtual object ResolveQuery(string query) {
            throw new NodeCannotResolveQueryException(this.Name, query);
        }

		public virtual Type GetDataType(string query) {
            return null;
        }

		private MergeNode findParent(string nodeName) {
			if(Name != nodeName) {
                if(Parent != null)
                    return Parent.findParent(nodeName);
            } else return this;

			return null;
        }

		/// <summary>
		/// The visitor sees each node before its descendants, and it never sees this node.
		/// </summary>
		public void VisitChildren(MergeNodeVisitor visitor, bool recursive) {
			foreach (MergeNode node in Children) {
				visitor.Invoke(node);
				if(recursive)
                    node.VisitChildren(visitor, recursive);
            }
        }
	}

	/// <summary>
	/// Command nodes are leaves that take no children, and their names can be edited.
	/// </summary>
	public abstract class CommandNode : MergeNode {
		public override bool IsChildTypeAllowed(Type mergeObjectType) {
			return false;
		}

		public override bool NameReadOnly {
			get {
				return false;
			}
		}
	}

	/// <summary>
	/// Starts an external program built from three text expressions, and can wait for it and check
	/// its exit code.
	/// </summary>
	public class Command : CommandNode {
		private bool checkExitCode;

		private int successExitCode;

		private ComplexTextExpression fileName;

		private ComplexTextExpression arguments;

		private ComplexTextExpression workingDirectory;

		private bool waitForExit = true;

		/// <summary>
		/// The properties are set through their setters, so each new expression resolves its
		/// queries against this command.
		/// </summary>
		public Command() {
			this.FileName = new ComplexTextExpression(this);
            this.Arguments = new ComplexTextExpression(this);
            this.WorkingDirectory = new ComplexTextExpression(this);
		}

		/// <summary>
		/// Any expression assigned here, for example by the deserializer, is bound to this node
		/// again.
		/// </summary>
		public ComplexTextExpression FileName {
			get {
				return this.fileName;
			}
			set {
                this.fileName = value;
                if (this.fileName != null)
                    this.fileName.ExpressionResolver = this;
			}
		}

		public ComplexTextExpression Arguments {
			get {
				return this.arguments;
			}
			set {
                this.arguments = value;
                if (this.arguments != null)
                    this.arguments.ExpressionResolver = this;
			}
		}

		public ComplexTextExpression WorkingDirectory {
			get {
				return this.workingDirectory;
			}
			set {
                this.workingDirectory = value;
                if (this.workingDirectory != null)
                    this.workingDirectory.ExpressionResolver = this;
			}
		}

		public bool WaitForExit {
			get {
				return this.waitForExit;
			}
			set {
				if (this.waitForExit != value) {
                    this.waitForExit = value;
                    this.SetDirty();
                }
			}
		}

		public bool CheckExitCode {
			get {
				return this.checkExitCode;
			}
			set {
				if (this.checkExitCode != value) {
                    this.checkExitCode = value;
                    this.SetDirty();
                }
			}
		}

		public int SuccessExitCode {
			get {
				return this.successExitCode;
			}
			set {
				if (this.successExitCode != value) {
                    this.successExitCode = value;
                    this.SetDirty();
                }
			}
		}

		/// <summary>
		/// For the target, the three expressions are only evaluated, which shows their errors
		/// without starting a process.
		/// </summary>
		public override void Preview(MergeNode mergeNode) {
			if (this.Equals(mergeNode)) {
                    try {
                        this.fileName.Evaluate();
                        this.arguments.Evaluate();
                        this.workingDirectory.Evaluate();
                    } catch (Exception ex) {
                        Log(ex);
                    }
            }
            else
				base.Children.Preview(mergeNode);
		}

		public override void Merge() {
			// A missing file name or missing arguments stops this node with a warning, not an
			// error.
			if(this.fileName == null) {
				Log(Severity.Warning, "No file name specified for command.");
				return;
			}

			if (this.arguments == null) {
				Log(Severity.Warning, "No arguments specified for command.");
				return;
			}

			try {
				string fileName = this.fileName.Evaluate() as string;

				string arguments = this.arguments.Evaluate() as string;

				ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);

				startInfo.WorkingDirectory = this.workingDirectory.Evaluate() as string;
                startInfo.CreateNoWindow = false;
                startInfo.ErrorDialog = false;
                // With shell execution, the shell resolves the file name, so a document path works
                // as well as a program.
                startInfo.UseShellExecute = true;
                
                Log(Severity.Diagnostics, string.Concat("Command '", fileName, "' with arguments '", arguments, "' is starting..."));
				using (Process process = Process.Start(startInfo)) {
					Log(Severity.Diagnostics, string.Concat("Command '", fileName, "' with arguments '", arguments, "' is started"));

					// A document handed to a program that is already running gives no process to
					// wait for.
					if (this.waitForExit && process != null) {
						process.WaitForExit();
						Log(Severity.Diagnostics, string.Concat(new object[] { "Command '", fileName, "' with arguments '", arguments, "' has exited with code ", process.ExitCode }));
						// With CheckExitCode true and SuccessExitCode 0, an exit code of 2 throws
						// here; the handler below logs it, and the merge goes on.
						if (this.checkExitCode && process.ExitCode != this.successExitCode)
							throw new MergeException(string.Concat(new object[] { "Command '", fileName, "' with arguments '", arguments, "' has an invalid exit code ", process.ExitCode }));
					}
				}
			}
            catch (Exception exception) {
                // Every failure is logged and not rethrown, so the rest of the merge still runs.
                this.Log(exception);
            }
		}

	}

	/// <summary>
	/// Runs one non-query SQL statement, built from an expression, against its data source.
	/// </summary>
	public class SQLCommand : CommandNode {
		private DataSource dataSource;

		private SQLExpression commandText;

		public SQLCommand() {
			this.commandText = new SQLExpression(this);
		}

		/// <summary>
		/// The value must not be null, since setData is called on it to bind the source's
		/// expressions to this command.
		/// </summary>
		public DataSource DataSource {
			get {
				return this.dataSource;
			}
			set {
                this.dataSource = value;
                this.dataSource.setData(this);
                this.SetDirty();
			}
		}

		public SQLExpression Command {
			get {
				return this.commandText;
			}
			set {
                this.commandText = value;
                if (this.commandText != null)
                    this.commandText.ExpressionResolver = this;
                this.SetDirty();
			}
		}

		public override void Merge() {
			if (this.dataSource == null) {
                this.Log(Severity.Error, "No data source has been defined.");
                return;
            }
            try {
                string sql = this.commandText.Evaluate() as string;
                // The count is whatever the data source returns; for the OLE DB source it is the
                // result of ExecuteNonQuery.
                int rows = this.dataSource.Execute(sql);
                Log(Severity.Diagnostics, string.Format("{0} rows affected", rows));
			}
            catch (Exception exception) {
                this.Log(exception);
			}
		}

		/// <summary>
		/// Only the target does work here, since the node has no children: the data source
		/// expressions are evaluated first, then the command text.
		/// </summary>
		public override void Preview(MergeNode mergeNode) {
			if (this.dataSource == null && this.Equals(mergeNode)) {
                this.Log(Severity.Error, "No data source has been defined.");
                return;
            }
            
            if (this.Equals(mergeNode)) {
                try {
                    Expression[] expressions = this.dataSource.getExpressions();
                    foreach(Expression expression in expressions) {
                        if(expression != null)
                            expression.Evaluate();
                    }
                    this.Command.Evaluate();
                } catch(Exception exception) {
                    Log(exception);
                }
			}
		}
	}

	/// <summary>
	/// The derived sources are listed so that a node's DataSource property can be serialized as any
	/// of them.
	/// </summary>
	[XmlInclude(typeof(XLSDataSource))]
	[XmlInclude(typeof(OleDbDataSource))]
	[XmlInclude(typeof(CSVDataSource))]
	[XmlInclude(typeof(MDBDataSource))]
	[XmlInclude(typeof(XmlDataSource))]
	[XmlInclude(typeof(OdbcDataSource))]
	public abstract class DataSource {
		/// <summary>
		/// This is the owning node, which every expression of the source resolves against.
		/// </summary>
		protected MergeNode data;

		/// <summary>
		/// The OLE DB sources use the calls in this order: Reset opens a reader, Next moves to each
		/// row until it returns false, GetValue reads the current row, and End closes it.
		/// </summary>
		public abstract void Reset();

		public abstract bool Next();

		public abstract void End();

		public abstract int Execute(string sql);

		public abstract object GetValue(string identifier);

		internal abstract Expression[] getExpressions();

		internal abstract string[] getQueries(string query);

		/// <summary>
		/// getExpressions also creates any missing expressions, so after this call each one exists
		/// and resolves against the owner.
		/// </summary>
		internal void setData(MergeNode data) {
			this.data = data;
			Expression[] expressions = this.getExpressions();
            foreach(Expression expression in expressions) {
                if(expression != null)
                    expression.ExpressionResolver = data;
            }
        }

		/// <summary>
		/// Before setData has run, there is no owner and this does nothing.
		/// </summary>
		protected void setDirty() {
			if (this.data != null)
                this.data.SetDirty();
        }

		public MergeNode getData() {
			return this.data;
		}

	}

	public class OleDbDataSource : DataSource, IDbDataSource {
        
        /// <summary>
        /// These hold the raw expression texts from the last field read, and getFields compares
        /// against them to decide whether to reload.
        /// </summary>
        private string lastConnectionString;

		private string lastCommandText;

		private string lastTable;

		private OleDbConnection connection;

		private OleDbDataReader reader;

		private string[] fieldNames;

		private string[] fieldTypes;

		/// <summary>
		/// The table names are cached for tablesConnectionString, the evaluated connection string
		/// they were read with.
		/// </summary>
		private string[] tables = null;

		private string tablesConnectionString;

		private QueryMethod queryMethod;

		private ComplexTextExpression connectionString;

		protected SQLExpression commandText;

		private string table;

		public string[] FieldNames {
			get {
				this.getFields();
				return this.fieldNames;
			}
		}

		public string[] FieldTypes {
			get {
				this.getFields();
				return this.fieldTypes;
			}
		}

		public bool SupportsGetTables {
			get { return true; }
		}

		/// <summary>
		/// An empty connection string gives null; otherwise the schema is asked only for entries of
		/// type TABLE, trailing NUL characters are trimmed from each name, and the list is cached
		/// until the connection string changes.
		/// </summary>
		public string[] GetTables() {
			string connectionString = this.ConnectionString.Evaluate() as string;
			if (connectionString.Length == 0)
                return null;

            if (this.tables == null || connectionString != this.tablesConnectionString) {
                this.tables = null;
				using (OleDbConnection conn = new OleDbConnection(connectionString)) {
					conn.Open();
					DataTable schema = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[]{null, null, null, "TABLE"});
					ArrayList tableList = new ArrayList();
					foreach (DataRow row in schema.Rows)
                        tableList.Add(row["TABLE_NAME"].ToString().TrimEnd(new char[]{'\0'}));

                    this.tablesConnectionString = connectionString;
                    this.tables = tableList.ToArray(typeof(string)) as string[];
                }
			}

            return this.tables;
        }

		private void getFields() {
			// Because && binds tighter than ||, the last part reads as (SQL and the command text
			// changed) or (Table and the table changed); the texts compared are raw, so a change
			// only in a value they refer to does not trigger a reload.
			if (this.fieldNames == null || this.fieldTypes == null || this.lastConnectionString != this.ConnectionString.Text || (this.queryMethod == QueryMethod.SQL && this.lastCommandText != this.commandText.Text || this.queryMethod == QueryMethod.Table && this.lastTable != this.table)) {
                try {
                    // Only the first entry of each preview collection is used to open the reader.
                    string connectionString = PreviewCollection.Create(this.ConnectionString)[0] as string;
					if (this.queryMethod == QueryMethod.Table)
						this.reset(connectionString, "", this.table, CommandType.TableDirect);
					else {
						string commandText = PreviewCollection.Create(this.commandText)[0] as string;
						this.reset(connectionString, commandText, "", CommandType.Text);
					}
					this.lastConnectionString = this.ConnectionString.Text;
					if (this.queryMethod == QueryMethod.SQL) {
						this.lastCommandText = this.commandText.Text;
						this.lastTable = null;
					}
					if (this.queryMethod == QueryMethod.Table) {
						this.lastCommandText = null;
						this.lastTable = this.table;
					}
				}
				finally {
					// The connection is always closed afterward, so only the names and types
					// remain, and the reader is null.
					this.End();
                }
            }
        }

		/// <summary>
		/// Any open connection is closed first, the command type comes from queryMethod, and the
		/// column names and types are refreshed on every call.
		/// </summary>
		private OleDbDataReader reset(string connectionString, string commandText, string table, CommandType commandType) {
			this.End();
			this.connection = new OleDbConnection(connectionString);
			this.connection.Open();
			OleDbCommand command = new OleDbCommand();
			if (this.queryMethod == QueryMethod.Table) {
				command.CommandText = table;
				command.CommandType = CommandType.TableDirect;
			}
			else {
				command.CommandText = commandText;
				command.CommandType = CommandType.Text;
			}
			command.Connection = this.connection;
			this.reader = command.ExecuteReader();
			this.fieldNames = new string[this.reader.FieldCount];
			this.fieldTypes = new string[this.reader.FieldCount];
			for (int index = 0; index < this.fieldNames.Length; ++index) {
				this.fieldNames[index] = this.reader.GetName(index);
				this.fieldTypes[index] = this.reader.GetDataTypeName(index);
			}
			return this.reader;
		}

		/// <summary>
		/// The live values of the expressions are used, not previews, and the reader stays open for
		/// Next and GetValue until End.
		/// </summary>
		public override void Reset() {
			string connectionString = this.ConnectionString.Evaluate() as string;
			string commandText = "";
			if (this.queryMethod == QueryMethod.Table) {
				this.reader = this.reset(connectionString, commandText, this.table, CommandType.TableDirect);
			}
			else {
				commandText = this.commandText.Evaluate() as string;
				this.reader = this.reset(connectionString, commandText, this.table, CommandType.Text);
			}
		}

		public override bool Next() {
			return this.reader.Read();
		}

		/// <summary>
		/// Calling this again with nothing open only clears the fields.
		/// </summary>
		public override void End() {
			if (this.connection != null)
                this.connection.Close();
			this.connection = null;
			this.reader = null;
        }

		/// <summary>
		/// A separate connection is opened for each call, apart from the reader, and it is closed
		/// in finally even when the command throws.
		/// </summary>
		public override int Execute(string sql) {
			string connectionString = this.ConnectionString.Evaluate() as string;
			int rows = 0;
			OleDbConnection cnn = new OleDbConnection(connectionString);
			cnn.Open();
			
            try {
			    OleDbCommand cmd = new OleDbCommand();
			    cmd.CommandText = sql;
                cmd.CommandType = CommandType.Text;            
			    cmd.Connection = cnn;
					
				rows = cmd.ExecuteNonQuery();
			}
			finally {
				cnn.Close();
			}

			return rows;
		}

		/// <summary>
		/// Names match exactly and case-sensitively through Array.IndexOf; an unknown name returns
		/// null, and a known one reads from the current row of the open reader.
		/// </summary>
		public override object GetValue(string identifier) {
			if (this.fieldNames == null)
                this.getFields();
			
            int index = Array.IndexOf(this.fieldNames, identifier);
			if (index > -1)
				return this.reader[index];
			return null;
		}

		internal override Expression[] getExpressions() {
            if(this.commandText == null)
                this.commandText = new SQLExpression(this.data);

            if(this.ConnectionString == null)
                this.ConnectionString = new ComplexTextExpression(this.data);

            return new Expression[]{this.commandText, this.ConnectionString};
        }

		/// <summary>
		/// Any failure while reading the fields, such as a connection that won't open, gives an
		/// empty list; so does a source with no owner.
		/// </summary>
		internal override string[] getQueries(string query) {
			string[] queries;
			if(this.data != null) {
				try {
                    queries = this.FieldNames;
				}
                catch { 
                    queries = new string[0];
                }
			}
			else return new string[0];
			return queries;
        }

		public OleDbDataSource() {
		}

		/// <summary>
		/// These setters mark the owner dirty on every assignment, even when the value is the same.
		/// </summary>
		public QueryMethod QueryMethod {
			get {
				return this.queryMethod;
			}
			set {
				this.queryMethod = value;
				this.setDirty();
			}
		}

		public virtual ComplexTextExpression ConnectionString {
			get {
				return this.connectionString;
			}
			set {
				this.connectionString = value;
				this.setDirty();
			}
		}

		public string Table {
			get {
				return this.table;
			}
			set {
				this.table = value;
				this.setDirty();
			}
		}

		public SQLExpression Command {
			get {
				return this.commandText;
			}
			set {
				this.commandText = value;
				this.setDirty();
			}
		}
    }

    /// <summary>
    /// Reads delimited text files in a folder through OLE DB, building its connection string from
    /// the folder and the header flag.
    /// </summary>
    public class CSVDataSource : OleDbDataSource {
        bool header = true;
        ComplexTextExpression folder;
        /// <summary>
        /// This field hides the base one, and the overridden ConnectionString below makes the base
        /// class code read this one.
        /// </summary>
        ComplexTextExpression connectionString;
        /// <summary>
        /// {0} takes the folder text, and {1} takes Yes or No from Header; with Yes, the first line
        /// of each file gives the column names.
        /// </summary>
        const string TEMPLATE = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}; Extended Properties=\"text;HDR={1};FMT=Delimited\"";

        public CSVDataSource() { }

        public bool Header {
            get { return header; }
            set { header = value; }
        }

        public ComplexTextExpression Folder {
            get { return folder; }
            set { folder = value; }
        }

        internal override Expression[] getExpressions() {
            if(this.folder == null)
                this.folder = new ComplexTextExpression(this.data);

            if(this.ConnectionString == null)
                this.ConnectionString = new ComplexTextExpression(this.data);

            if(this.commandText == null)
                this.commandText = new SQLExpression(this.data);

            return new Expression[]{this.folder, this.ConnectionString, this.commandText};
        }

        /// <summary>
        /// Every read rewrites Text, so a change to Folder or Header shows on the next read, and
        /// any text set by hand is replaced; with folder text "in" and Header true, the result
        /// contains "Data Source=in" and "HDR=Yes".
        /// </summary>
        public override ComplexTextExpression ConnectionString {
            get {
                this.updateConnectionString();
                return this.connectionString;
            }
            set {
                this.connectionString = value;
                this.setDirty();
            }
        }

        private void updateConnectionString() {
            if(this.connectionString != null) {
                // The folder's raw Text goes into the template, not its evaluated value.
                this.connectionString.Text = string.Format(TEMPLATE, this.folder.Text, this.header ? "Yes":"No");
            }
        }
    }
}
