/*
 * Holds the state and step logic for a wizard that proposes bindings from page form fields to data
 * fields. AutoBindData collects one AutoBinding per field and groups matched bindings by form
 * field type and data field type into shared AutoBindType entries, each with an editable
 * expression template. AutoBindWizard maps step numbers to interior controls and hands each the
 * same AutoBindData, with one template step per type combination. On Finish, bindings are
 * committed through their type's template, and only text boxes are written.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace GarbeNo.PDFMergician.Controls
{
	public class AutoBindData
	{
		public AutoBindData(Wizard wizard, Core.Page page)
		{
			this.wizard = wizard;
			this.page = page;
		}

		public Core.Page Page
		{
			get { return page; }
		}

		public bool MatchCase
		{
			get { return matchCase; }
			set { matchCase = value; }
		}

		public ArrayList AutoBindings
		{
			get { return autoBindings; }
			set { autoBindings = value; }
		}

		public ArrayList TypeCombinations
		{
			get { return typeCombinations; }
		}

		public Wizard Wizard
		{
			get { return wizard; }
		}

		public int MatchCount
		{
			get { return matchCount; }
		}
		
		/// <summary>
		/// Clears the binding list, the combination list and its lookup table together so the list
		/// and the table stay in step, and resets MatchCount to zero.
		/// </summary>
		public void InitializeMatch()
		{
			AutoBindings.Clear();
			TypeCombinations.Clear();
			typeCombinationSet.Clear();
			matchCount = 0;
		}

		/// <summary>
		/// The key joins the field's runtime type name and the data type name; the first binding
		/// with a given key creates the AutoBindType, and later ones reuse it, so many bindings
		/// share one template. Only this overload counts toward MatchCount.
		/// </summary>
		public void AddFieldBinding(Core.Field field, string dataNodeName, string dataFieldName, string dataFieldTypeName)
		{
			// add a type combination for this binding
			string key = field.GetType().ToString() + "." + dataFieldTypeName;
			AutoBindType typeCombination = typeCombinationSet[key] as AutoBindType;
			if (typeCombination == null)
			{
				typeCombination = new AutoBindType(page, field.GetType(), dataFieldTypeName);
				typeCombinationSet[key] = typeCombination;
				typeCombinations.Add(typeCombination);
			}

			autoBindings.Add(new AutoBinding(field, dataNodeName, dataFieldName, typeCombination));
			matchCount ++;
		}

		/// <summary>
		/// Records a field with no data match; it gets no AutoBindType, so Finish skips it.
		/// </summary>
		public void AddFieldBinding(Core.Field field)
		{
			autoBindings.Add(new AutoBinding(field));
		}

		private Core.Page page;
		private bool matchCase;

		private ArrayList autoBindings = new ArrayList();
		private Hashtable typeCombinationSet = new Hashtable();
		private ArrayList typeCombinations = new ArrayList();

		private Wizard wizard;
		private int matchCount;
	}

	public class AutoBinding
	{
		public AutoBinding(Core.Field field)
		{
			this.field = field;
			// Fields that are already bound start excluded, so their existing bindings are kept
			// unless the user includes them.
			include = !field.IsBound();
		}

		public AutoBinding(Core.Field field, string dataNodeName, string dataFieldName, AutoBindType autoBindType)
		{
			this.field = field;
			this.dataNodeName = dataNodeName;
			this.dataFieldName = dataFieldName;
			this.autoBindType = autoBindType;
			include = !field.IsBound();
		}

		public string DataNodeName
		{
			get { return dataNodeName; }
		}

		public string DataFieldName
		{
			get { return dataFieldName; }
		}

		public bool Include
		{
			get { return include; }
			set { include = value; }
		}

		public Core.Field Field
		{
			get { return field; }
		}

		/// <summary>
		/// Replaces the placeholder in the type's template with the real names; for node "Orders"
		/// and field "Id", the unedited template "$[&lt;datasource&gt;:&lt;field&gt;]" becomes
		/// "$[Orders:Id]". This needs an AutoBindType, so it only applies to bindings created with
		/// a data match.
		/// </summary>
		public string SuggestedBinding
		{
			get
			{
				// create binding
				string key = string.Format("$[{0}:{1}]", "<datasource>", "<field>");
				string val = string.Format("$[{0}:{1}]", DataNodeName, DataFieldName);
				return AutoBindType.Expression.Text.Replace(key, val);
			}
		}

		public AutoBindType AutoBindType
		{
			get { return autoBindType; }
		}

		private AutoBindType autoBindType;

		private Core.Field field;
		private string dataFieldName;
		private string dataNodeName;
		private bool include;
	}

	public class AutoBindType
	{
		/// <summary>
		/// The template is built over a SurrogateField for the page rather than over a real field,
		/// and it starts as the bare placeholder, so an unedited template yields just the data
		/// field reference.
		/// </summary>
		public AutoBindType(Core.Page page, Type formFieldType, string dataFieldTypeName)
		{
			this.formFieldType = formFieldType;
			this.dataFieldTypeName = dataFieldTypeName;

			SurrogateField surrogate = new SurrogateField(page);
			expression = new Expressions.ComplexTextExpression(surrogate);
			expression.Text = defaultBinding;
		}

		public bool Include
		{
			get { return include; }
			set { include = value; }
		}

		public Type FormFieldType
		{
			get { return formFieldType; }
		}

		public string DataFieldType
		{
			get { return dataFieldTypeName; }
		}

		public Expressions.Expression Expression
		{
			get { return expression; }
		}

		private string defaultBinding
		{
			get { return string.Format("$[{0}:{1}]", "<datasource>", "<field>"); }
		}

		private bool include = true;
		private Type formFieldType;
		private string dataFieldTypeName;
		private Expressions.ComplexTextExpression expression; 
	}

	public class AutoBindWizard : Wizard
	{
		[Obsolete]
		public AutoBindWizard()
		{
		}
		
		public AutoBindWizard(Core.Page page)
		{
			data = new AutoBindData(this, page);
			InitializeComponent();
		}

		protected override string Title
		{
			get {return "Auto-Bind"; }
		}

		protected override string WelcomeSummary
		{
			get { return "This wizard will make the best attempt to bind PDF form fields to database fields. This is done by looking for matching names. In case of nested data sources, the wizard will traverse the tree upwards until a match is found."; }
		}

		protected override string FinishSummary
		{
			get { return "The wizard has finished binding PDF form fields to database fields. Click Finish to commit the suggested bindings. Click Cancel to exit the wizard without making any changes."; }
		}

		/// <summary>
		/// Steps run: 0 welcome, 1 match case, 2 find matches, then one template per type
		/// combination, then confirm, then finish. With 2 combinations, steps 3 and 4 are templates
		/// numbered 1 of 2 and 2 of 2, step 5 confirms, and step 6 finishes. Template controls are
		/// created anew on each call, while the other controls are reused.
		/// </summary>
		protected override InteriorControl GetControl(int from, int to)
		{
			// return an interior control for the specific page number
			InteriorControl ui = null;

			if (to == 0)
				ui = null; // welcome summary
			else if (to == 1)
				ui = controls[0]; // match case
			else if (to == 2)
				ui = controls[1]; // find matches
			else if (to > 2 && to < 3 + data.TypeCombinations.Count) // templates
				ui = new ExpressionTemplate(data.TypeCombinations[to - 3] as AutoBindType, to - 3 + 1, data.TypeCombinations.Count);
			else if (to == 3 + data.TypeCombinations.Count) // Confirm
				ui = confirmBindings;
			else
				ui = null; // finish summary

			// Summary steps have no control, so nothing receives the data.
			if (ui != null)
				ui.Data = data;

			return ui;
		}

		/// <summary>
		/// A binding is committed only when both it and its type combination are included;
		/// unmatched fields have no type and are skipped.
		/// </summary>
		protected override void Finish()
		{
			// commit bindings
			foreach (AutoBinding autoBinding in data.AutoBindings)
			{
				if (autoBinding.Include && autoBinding.AutoBindType != null && autoBinding.AutoBindType.Include)
					bind(autoBinding);
			}
		}

		protected override System.Drawing.Image WizardIcon
		{
			get { return imageList.Images[0]; }
		}

	    /// <summary>
	    /// Only text boxes are written; included fields of other types are left unchanged.
	    /// </summary>
	    private void bind(AutoBinding autoBinding)
		{
			if (autoBinding.Field is Core.TextBox)
			{
				Core.TextBox textBox = autoBinding.Field as Core.TextBox;
				textBox.Text.Text = autoBinding.SuggestedBinding;
			}
		} 

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AutoBindWizard));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(24, 24);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
			// 
			// AutoBindWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(498, 358);
			this.Name = "AutoBindWizard";
			this.Text = " Wizard";
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList;

		private AutoBindData data;
		/// <summary>
		/// Created once with the wizard, so these controls keep their state across visits to their
		/// steps.
		/// </summary>
		private InteriorControl[] controls = new InteriorControl[] { new MatchCase(), new FindMatches() };
		private ConfirmBindings confirmBindings = new ConfirmBindings();
	}
	
	/// <summary>
	/// Base for the wizard's step controls; the wizard sets the untyped Data to its AutoBindData
	/// before returning a control.
	/// </summary>
	public class InteriorControl : System.Windows.Forms.UserControl
	{
		internal virtual string Header
		{
			get { return ""; }
		}

		internal virtual string Summary
		{
			get { return ""; }
		}

		internal virtual void Start(bool afterNext)
		{
		}

		internal object Data
		{
			get { return data; }
			set { data = value; }
		}

		private object data;
	}
}
