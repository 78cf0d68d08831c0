using System;
using System.Xml.Serialization;
using TallComponents.PDF;
using TallComponents.PDF.Forms;
using TallComponents.PDF.Shapes;
using GarbeNo.Common.PdfKit;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Base for all mergeable form fields; subclasses supply MergeField and, when they can be
	/// drawn, CreateWidget. A field has no child nodes.
	/// </summary>
	public abstract class Field : MergeNode, IQueryNode
	{
        private const string VALUE = "Value";

        private Widget[] widgets;

        protected abstract void MergeField();

		/// <summary>
		/// Create an instance of the Field object.
		/// </summary>
		public Field() {}

        /// <summary>
        /// Determines if at least one of the properties of the field has a Query expression.
        /// </summary>
        /// <returns>True if at least one property has a Query expression, otherwise false.</returns>
        public virtual bool IsBound()
        {
            return false;
        }

        /// <summary>
        /// The field main expression. Base implementation returns null.
        /// </summary>
        public virtual Expressions.Expression Expression { get { return null; } }

		/// <summary>
		/// Accesses the field name.
		/// </summary>
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}

        /// <summary>
        /// Flag indicating that <see cref="Name"/> is read-only, in the property grid.
        /// Overridden here to indicate that field name is relevant only with widgets.
        /// </summary>
        public override bool NameReadOnly
        {
            get
            {
                return !HasWidgets;
            }
        }

        /// <summary>
        /// Never returns null: an empty array stands in for no widgets, so callers can iterate
        /// without a check. Setting the array binds every widget back to this field so its edits
        /// mark the field dirty.
        /// </summary>
        public Widget[] Widgets
        {
            get
            {
                if (widgets != null)
                {
                    return widgets;
                }
                else
                {
                    return new Widget[0];
                }
            }
            set
            {
                widgets = value;

                // A null assignment clears the widgets; HasWidgets then reports false.
                if (value != null)
                {
                    foreach (Widget widget in value)
                    {
                        widget.SetField(this);
                    }
                }
            }
        }

        public bool HasWidgets
        {
            get
            {
                return widgets != null && widgets.Length > 0;
            }
        }

        /// <summary>
        /// Add a new widget to the collection of widgets, used to locate the field in the output document.
        /// For most field types, overriding the <see cref="CreateWidget"/> method is sufficient.
        /// </summary>
        /// <returns>the widget.</returns>
        public Widget AddWidget()
        {
            // Rebuilds the array one slot larger and reassigns it through the setter so the new
            // widget is bound to this field. Returns null and leaves the array unchanged when the
            // field type creates no widget.
            Widget widget = CreateWidget();
            if (widget != null)
            {
                Widget[] copy;
                if (HasWidgets)
                {
                    copy = new Widget[Widgets.Length + 1];
                    Widgets.CopyTo(copy, 0);
                }
                else
                {
                    copy = new Widget[1];
                }
                copy[copy.Length - 1] = widget;

                Widgets = copy;
            }
            return widget;
        }

        protected virtual Widget CreateWidget()
        {
            return null;
        }

        internal static Field Create(TallComponents.PDF.Forms.Field field)
        {             
            return KitFieldMappings.CreateField(field);
        }

		/// <summary>
		/// Tests whether a child type is allowed under this parent element type.
		/// Always returns false. A field cannot have any sub elements.
		/// </summary>
		/// <param name="mergeObjectType"></param>
		/// <returns></returns>
		public override bool IsChildTypeAllowed (Type mergeObjectType)
		{
			return false;
		}

        /// <summary>
        /// Get the field in the source document that corresponds with the field in the template.
        /// </summary>
        protected TallComponents.PDF.Forms.Field SourceField
        {
            get
            {
                // Looked up by name on the enclosing Page; yields null when the field is not under
                // a Page.
                Page page = GetParent(typeof(Page)) as Page;
                if (page != null)
                {
                    return page.GetTemplatePageField(Name);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Merges the field and registers it with the output document when it is not flattened.
        /// </summary>
        public override void Merge()
        {
            // The field is merged first; only fields that end up editable are registered with the
            // output document.
            MergeField();

            if (!Flatten)
            {
                OutputDocument output = GetParent(typeof(OutputDocument)) as OutputDocument;
                if (output != null)
                {
                    output.RegisterWrittenField(this);
                }
            }
        }

        /// <summary>
        /// Walks up the parents but stops at the first Page, so a FieldArray above the page does
        /// not count.
        /// </summary>
        public bool IsFieldArrayField
        {
            get
            {
                for (MergeNode parent = Parent; parent != null; parent = parent.Parent)
                {
                    if (parent is FieldArray)
                    {
                        return true;
                    }
                    if (parent is Page)
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        protected object FieldArrayValue
        {
            get
            {
                // Only valid when IsFieldArrayField is true; without a FieldArray ancestor the
                // cast target is null and this throws.
                FieldArray fieldArray = GetParent(typeof(FieldArray)) as FieldArray;
                return fieldArray.FieldValue.Evaluate();
            }
        }

        /// <summary>
        /// Fields are flattened unless explicitly set otherwise.
        /// </summary>
        private bool flatten = true;
        /// <summary>
        /// Flags a field to be flattend in the output.
        /// </summary>
        public bool Flatten
        {
            get
            {
                // A request to keep the field editable is honoured only when the output document
                // allows writing this field; without an output document it is allowed.
                if (!flatten)
                {
                    OutputDocument output = GetParent(typeof(OutputDocument)) as OutputDocument;
                    bool canWrite = true;
                    if (output != null)
                    {
                        canWrite = output.CanWriteField(this);
                    }
                    return !canWrite || flatten;
                }
                return true;
            }
            set
            {
                flatten = value;
                SetDirty();
            }
        }

        internal void AddTargetPageShape(Shape shape)
        {
            Page mergedPage = GetParent(typeof(Page)) as Page;
            if (mergedPage != null)
            {
                mergedPage.AddTargetPageShape(shape);
            }
        }

        internal TallComponents.PDF.Forms.Field getTargetField(string fieldName)
        {
            Page mergedPage = GetParent(typeof(Page)) as Page;
            if (mergedPage != null)
            {
                return mergedPage.GetTargetPageField(fieldName);
            }
            return null;
        }

        internal void ApplyFlatten(TallComponents.PDF.Forms.Field field)
        {
            ApplyFlatten(field, false);
        }

        internal void ApplyFlatten(TallComponents.PDF.Forms.Field field, bool forceFlatten)
        {
            WidgetPersistency flattening;
            // forceFlatten overrides the field's own setting, never the other way round.
            if (Flatten || forceFlatten)
            {
                flattening = WidgetPersistency.Flatten;
            }
            else
            {
                flattening = WidgetPersistency.Normal;
            }
            foreach (TallComponents.PDF.Forms.Widget w in field.Widgets)
            {
                w.Persistency = flattening;
            }
        }
        internal void InitializeShape(TallComponents.PDF.Shapes.Fields.FieldShape shape, Widget widget)
        {
            // Shape takes the field name so the drawn field keeps its identity in the output;
            // flattened fields become read-only.
            shape.Name = Name;
            widget.Apply(shape);
            shape.ReadOnly = Flatten;
        }

        /// <summary>
        /// Every field exposes the single query "Value", whatever query is passed in.
        /// </summary>
        public virtual string[] GetQueries(string query)
        {
            return new string[] { VALUE };
        }

        /// <summary>
        /// Resolves the expression query.
        /// </summary>
        /// <param name="query">the query to resolve.</param>
        /// <returns></returns>
        public override object ResolveQuery(string query)
        {
            switch (query)
            {
                case VALUE:
                    return Value;
            }
            return null;
        }


        protected virtual string Value
        {
            get
            {
                // Fields with widgets are drawn from their own expression; others read the value
                // of the PDF field, preferring the target page over the template page.
                if (HasWidgets)
                {
                    return WidgetValue;
                }

                TallComponents.PDF.Forms.Field field = getTargetField(Name);
                if (field == null)
                {
                    field = SourceField;
                }
                if (field != null)
                {
                    return field.Value;
                }
                else
                {
                    // Errors are logged rather than thrown, and the empty string keeps dependent
                    // expressions evaluating.
                    Log(Severity.Error, "Failed to link field '" + Name + "' to a PDF field in the source document.");
                    return string.Empty;
                }
            }
        }

        protected virtual string WidgetValue
        {
            get
            {
                // A thread-local slot keyed by type, field name and property marks this field as
                // being evaluated, so an expression that refers back to its own field is caught
                // instead of recursing forever. The key is per name, so two fields of the same
                // type and name share it.
                LocalDataStoreSlot recursionDetector = System.Threading.Thread.GetNamedDataSlot(GetType().Name + "#" + Name + "#WidgetValue.Lock");
                if (System.Threading.Thread.GetData(recursionDetector) != null)
                {
                    Log(Severity.Error, "Detected recursion in field '" + Name + "'.");
                    return string.Empty;
                }
                try
                {
                    System.Threading.Thread.SetData(recursionDetector, this);
                
                    Expressions.Expression expression = Expression;
                    object value = null;
                    if (expression != null)
                    {
                        value = expression.Evaluate();
                    }
                    if (value != null)
                    {
                        return value.ToString();
                    }
                    else
                    {
                        Log(Severity.Error, "Failed to resolve expression of field '" + Name + "'.");
                        return string.Empty;
                    }
                }
                finally
                {
                    // Cleared in finally so a throwing expression does not leave the field
                    // permanently marked as recursive on this thread.
                    System.Threading.Thread.SetData(recursionDetector, null);
                }
            }
        }
    }
}
