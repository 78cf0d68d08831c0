using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Reflection;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	#region DirtyEventHandler
	/// <summary>
	/// Represents the method that will handle the Dirty state event.
	/// </summary>
	public delegate void DirtyEventHandler(Object sender, DirtyEventArgs args);
	#endregion DirtyEventHandler

	#region DirtyEventArgs
	/// <summary>
	/// Holds the Dirty state for event handling.
	/// </summary>
	public class DirtyEventArgs : EventArgs
	{
		#region Class Variables
		private bool			dirty;
		#endregion // Class Variables

		#region Constructors
		/// <summary>
		/// Constructs a DirtyEventArgs object.
		/// </summary>
		/// <param name="dirty"></param>
		internal DirtyEventArgs(bool dirty)
		{
			this.dirty = dirty;
		}
		#endregion // Constructors

		#region Public Properties
		/// <summary>
		/// Dirty property.
		/// </summary>
		public bool Dirty
		{
			get
			{
				return dirty;
			}
		}
		#endregion // Public Properties
	}
	#endregion DirtyEventArgs

	#region EditionEnum
	/// <summary>
	/// The PDFM that the project will be serialized from
	/// </summary>
	public enum Edition
	{
		PDFMergician,
		VisualMerge,
	}

	#endregion EditionEnum

	/// <summary>
	/// Summary description for Project.
	/// </summary>
	public class Project : MergeNode
	{
		#region Event Handling
		public event DirtyEventHandler Dirty;
		#endregion // Event Handling

		#region Constructors
		public Project()
			: base()
		{
			evaluation = true;
			serial = "";
			parameters = new Parameters(this);
		}
		#endregion // Constructors

		public const string PROJECTFOLDER = "PROJECTFOLDER";
		public const string	CERTIFICATEFOLDER = "CERTIFICATEFOLDER";

		private Parameters parameters;
		private bool correctSignature;

		#region Serialization
		private string	path = "";
        private string serial = "";
		private bool evaluation = true;
		private string projectCoreVersion = "0.0.0.0";
		private string signature = "";
		#endregion // Serialization

		#region Serialization/Licensing
		private const string NO_SIGNATURE = "N/a";
		private const string DUMMY_SIGNATURE = "The license is correct!";
		#endregion // Serialization/Licensing

        /// <summary>
        /// Set a license.
        /// Value of old serial is not checked.
        /// </summary>
        ///
        /// <param name="serial">The new serial number</param>
        /// <param name="evaluation">Is the new serial an evaluation license?</param>
        /// 
        [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0024000004800000940000000602000000240000525341310004000001000100219A2A3BDEB87A61BBCF11F1BD6677788BEA119DBC888A00FA3EE0222F49588D17E70D3EF21BBBDF7FED581DFB76FE75A3E57E83B07FD3CECAA53F0DB222B00A1A26B99782E6035304BA89F8EC3FFD50BFA854776DB2615A11BA19AC2AF6188F89EFB5EA6DEECD7036B884919BFA83FDDE5C4CF6A60A1EAE6CA23891FF4310B5")]
        public void SetEvaluation(string serial, bool evaluation, Edition userApplication)
		{
            this.serial = serial;
			this.evaluation = evaluation;
			this.userApplication = userApplication;
		}

		#region Public Properties

		public Parameters Parameters
		{
			get
			{
				return parameters;
			}
        }
        #endregion // Public Properties

		#region Public Method

		public override bool IsChildTypeAllowed(Type type)
		{
			// The project node can have outputdocument, data, and nested conditional or flow nodes
			// as children.
			return type.Equals(typeof(OutputDocument)) ||
				   type.Equals(typeof(Data))	|| 
				   type.Equals(typeof(Conditional)) ||
				   MergeNode.IsA(type, typeof(CommandNode)) ||
				   MergeNode.IsA(type, typeof(FlowNode));
		}

		#endregion // Public Method

		#region Public Methods
		public override void Merge()
		{
			try
			{
				DateTime start = System.DateTime.Now;
				Log(Severity.Info, "Merge started.");
				if (Evaluation)
				{
					Log(Severity.Warning, "This project is created/edited using an evaluation version. A notice will be placed across the generated documents. This notice will disappear when you activate the product and re-save this project.");
				}
				if (Children.Count == 0)
				{
					Log(Severity.Error, "Project node has no children.");
				}
				else
				{
					if (FindChild(typeof(OutputDocument)) == null)
					{
						Log(Severity.Error, "Project tree contains no output document.");
					}
					else
					{
						foreach(Parameter parameter in parameters)
						{
							if (parameter.Required && parameter.Value == null)
							{
								Log(Severity.Error, "Required parameter " + parameter.Name + " has not been set.");
							}
						}
						Children.Merge();
					}
				}
				if (Children.Cancelled)
				{
					Log(Severity.Info, "Merge cancelled by user.");
					Children.Cancel(false);
				}
				else
				{
					TimeSpan span = System.DateTime.Now.Subtract(start);
					if (span.Hours > 0)
					{
						Log(Severity.Info, String.Format("Merge finished in {0} hours, {1} minutes and {2}.{3:d3} seconds.", span.Hours, span.Minutes, span.Seconds, span.Milliseconds));
					}
					else
					{
						Log(Severity.Info, String.Format("Merge finished in {0} minutes and {1}.{2:d3} seconds.", span.Minutes, span.Seconds, span.Milliseconds));
					}
				}
			}
			catch (Exception ex)
			{
                Log(ex);
			}
		}

		public void Cancel()
		{
			Children.Cancel(true);
		}

		public bool Cancelled
		{
			get
			{
				return Children.Cancelled;
			}
		}

		#endregion // Public Methods
		
		#region MergeNode (Root)
		/// <summary>
		/// TreeNode path of current project.
		/// </summary>
		public string Path
		{
			get
			{
				return path;
			}
		}

		/// <summary>
		/// Render tree node dirty.
		/// </summary>
		public override void SetDirty()
		{
            IsDirty = true;
		}
		#endregion MergeNode (Root)

		private Edition creator;
		/// <summary>
		/// The PDFM that the project will be serialized to
		/// </summary>
		public Edition Creator
		{
			get { return creator; }
			set { creator = value; }
		}

		public string CreatorName
		{
			get
			{
				switch(this.creator)
				{
					case Edition.VisualMerge: return "Visual Merge";
					default: return "PDF/Mergician";
				}
			}
		}

		/// <summary>
		/// Returns a token used for encoding (PDF/Mergician - PDFMergician)
		/// </summary>
		public string CreatorCode
		{
			get
			{
				switch(this.creator)
				{
					case Edition.VisualMerge: return "VisualMerge";
					default: return "PDFMergician";
				}
			}
		}

		private Edition creatorLicense;
		/// <summary>
		/// The Edition of Visual Merge that was used to create the project
		/// </summary>
		public Edition CreatorLicense
		{
			get { return creatorLicense; }
			set { creatorLicense = value; }
		}

		#region Serialization
		public static Project Load(string path)
		{
			// Make sure the path is rooted otherwise we get invalid images.
			if (!System.IO.Path.IsPathRooted(path))
			{
				path = System.IO.Path.GetFullPath(path);
			}
			try
			{
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					Project root = Load(stream);
					root.path = path;
					root.IsDirty = false;
					// Now read return the root:
					string signature = GetSignature(stream);
					root.correctSignature = (root.signature == signature);
					return root;
				}
			}
			catch (Exception x)
			{
				if(x.InnerException is InvalidLicenceException)
				{
					// Rethrow licence exception:
					throw x.InnerException;
				}
				// Deserializing the root failed somewhere. Anyway, we could read the file...
				throw x;
			}
		}

		private static bool initialized = false;

		public static void Idle()
		{
			// The first use of the XmlSerializer takes very long hopefully doing this 
			// in a separate thread will lessen the problem:
			if (!initialized)
			{
				initialized = true;
				XmlSerializer root = ProjectSerializer;
			}
		}

		public static Project Load(Stream stream)
		{
			try
			{
				// This line takes very long the first time...
				XmlSerializer serializer = ProjectSerializer;
				Project root = serializer.Deserialize(stream) as Project;
				root.IsDirty = false;
				string signature = GetSignature(stream);
				root.correctSignature = (root.signature == signature);
				return root;
			}
			catch (Exception x)
			{
				if (x.InnerException is InvalidLicenceException)
				{
					// Rethrow licence exception:
					throw x.InnerException;
				}
				// Deserializing the root failed somewhere. Anyway, we could read the file...
				throw x;
			}
		}

		private static XmlSerializer ProjectSerializer
		{
			get
			{
				return new XmlSerializer(typeof(Project));
			}

		}

		public override Type GetDataType(string query)
		{
			if (parameters != null)
			{
				Parameter parameter = parameters.Find(query);
				if (parameter != null)
				{
					switch(parameter.Type)
					{
						case ParameterType.boolean:
							return typeof(bool);
						case ParameterType.text:
							return typeof(String);
						case ParameterType.date:
							return typeof(DateTime);
						case ParameterType.time:
							return typeof(DateTime);
						case ParameterType.number:
							return typeof(Int64);
						case ParameterType.fractional:
							return typeof(Double);
					}
				}
			}
			return null;
		}

		public override object ResolveQuery(string query)
		{
			switch(query)
			{
				case CERTIFICATEFOLDER:
					return CertificateFolder;
				case PROJECTFOLDER:
					return ProjectFolder;
			}
			if (parameters != null)
			{
				Parameter parameter = parameters.Find(query);
				if (parameter != null)
				{
					object value = parameter.Value;
					if (value == null)
					{
						if (parameter.Required)
						{
							Log(Severity.Error, String.Format("Required parameter {0} has no value.", parameter.Name));
						}
						value = parameter.DefaultValue;
					}
					return value;
				}
			}
			return null;
		}


		private string ProjectFolder
		{
			get
			{
				try
				{
					return System.IO.Path.GetDirectoryName(path);
				}
				catch
				{
					return "";
				}
			}
		}


		private string CertificateFolder
		{
			get
			{
				try
				{
					return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"GarbeNo\Security");
				}
				catch
				{
					return "";
				}
			}
		}


		public void SaveAs(string path)
		{
			XmlSerializer serializer = ProjectSerializer;
			// If evaluation, just use a dummy signature
			signature = NO_SIGNATURE;
			projectCoreVersion = CoreVersion;
			if(!evaluation)
			{
				// if licensed, get the actual signature:
				using (MemoryStream stream = new MemoryStream())
				{
					serializer.Serialize(stream, this);
					signature = GetSignature(stream);
				}
			}
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.GetEncoding("unicode"));
				writer.Formatting = System.Xml.Formatting.Indented;
				serializer.Serialize(writer, this);
			}
			this.path = path;
			IsDirty = false;
		}
		#endregion // Serialization

		public override bool NameReadOnly
		{
			get
			{
				return false;
			}
		}

		#region Dirty/Dirty state
		private bool dirty;

		[XmlIgnoreAttribute]
		public bool IsDirty
		{
			get
			{
				return dirty;
			}
			set
			{
				dirty = value;
				if (Dirty != null)
				{
					Dirty(this, new DirtyEventArgs(dirty));
				}
			}
		}

		#endregion Dirty Dirty state

		/// <summary>
		/// Signals that the project requires a serial
		/// number as a licence.
		/// </summary>
		public bool IsEvaluation
		{
			get
			{
				return evaluation;
			}
			set
			{
			}
		}

		public string CoreVersion
		{
			get
			{
				return GetCoreVersion().ToString();
			}
			set
			{
				if (value != null)
				{
					projectCoreVersion = value;
				}
			}
		}

		private Version GetCoreVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version;
		}

		public int PmfVersion
		{
			get { return 1; }
			set { }
		}

		public string Signature
		{
			get
			{
				return signature;
			}
			set
			{
				signature = value;
			}
		}

		private Edition userApplication;
		
		internal bool Evaluation
		{
			get
			{
				//avoid VisualMerge creation licences being reputable
				//(1st May 2012)
				if (CreatorLicense == Edition.VisualMerge && userApplication==Edition.PDFMergician)
					return true;

				//Version compatibility
				Version projectVersion = new Version(this.projectCoreVersion);
				Version thisVersion = this.GetCoreVersion();
				if (projectVersion.Major < thisVersion.Major)
					return true;
				// Check the signature only when in evaluation mode...
				return evaluation && (!correctSignature || dirty);
			}
		}
		
		protected override void addNodeNames(ArrayList list)
		{
			foreach(Parameter parameter in parameters)
			{
				list.Add(parameter.Name);
			}
			list.Add(PROJECTFOLDER);
		}

		private static string GetSignature(Stream stream)
		{
			// Long paragraph to stop people from looking up the hash values
			// of the xml file! 
			// One needs total freedom to use whitespaces and newlines without 
			// invalidating a project file!
			string root = "";
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			stream.Position = 0;
			doc.Load(stream);
			XmlNodeList junk = doc.GetElementsByTagName("Signature");
			for(int count = 0; count < junk.Count; count++)
			{
				XmlNode node = junk.Item(count);
				node.InnerText = DUMMY_SIGNATURE; // We sign a document with a dummy signature...
			}
			using (MD5 sha = new MD5CryptoServiceProvider())
			{
				string xml = doc.InnerText;
				xml = xml.Replace("\n", "");
				xml = xml.Replace("\r", "");
				xml = xml.Replace("\t", "");
				xml = xml.Replace(" ", "");
				byte[] bytes = System.Text.Encoding.Unicode.GetBytes(xml);
				byte[] hash = sha.ComputeHash(bytes);
				root = Convert.ToBase64String(hash);
			}
			return root;
		}

	}

}
