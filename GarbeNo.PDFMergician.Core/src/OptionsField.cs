/*
 * Base for form fields whose value is picked from the option list of a PDF field, with subclasses
 * supplying that list. Options turns the list into export names, and PopulateOptions can seed
 * child Option nodes from it when there are none. During merge, BindingMethod selects the path:
 * Boolean merges the child nodes, and Option evaluates OptionExpression, checks the result against
 * the options and writes it to the target field. Unspecified only logs a warning. Flattening is
 * applied to the target field after either bound path.
 */
using System;
using System.Xml.Serialization;
using TallComponents.PDF.Forms;
using TallComponents.PDF.Shapes.Fields;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
    public abstract class OptionsField : Field
    {
        private BindingMethod bindingMethod;

        /// <summary>
        /// Subclasses assigning this directly bypass the property setter, so the resolver would not
        /// be set on the new expression.
        /// </summary>
        protected ComplexTextExpression optionExpression;
        /// <summary>
        /// When true, an unmatched option is logged as an error instead of a warning; the value is
        /// written in both cases.
        /// </summary>
        protected bool optionMustExist = false;
        protected string defaultOption;

        protected abstract OptionCollection GetOptions(TallComponents.PDF.Forms.Field field);

        public OptionsField()
        {
            OptionExpression = new ComplexTextExpression(this);
        }

        public override bool IsBound()
        {
            // Binding depends only on a chosen method, not on expression text as in CheckBox.
            return BindingMethod != BindingMethod.Unspecified;
        }

        /// <summary>
        /// <see cref="Field.Expression"/>
        /// </summary>
        public override Expressions.Expression Expression { get { return OptionExpression; } }

        public String[] Options
        {
            get
            {
                // Options come from the template's source field, not the output document's field;
                // null results when there is no page, field or collection.
                TallComponents.PDF.Forms.Field field = SourceField;
                if (field != null)
                {
                    OptionCollection options = GetOptions(field);
                    if (options != null)
                    {
                        String[] optionsList = new String[options.Count];
                        for (int i = 0; i < options.Count; i++)
                        {
                            // Export names, not display texts, are what the option expression
                            // result is compared against.
                            optionsList[i] = options[i].ExportName;
                        }
                        return optionsList;
                    }
                }
                return null;
            }
        }

		/// <summary>
		/// Accesses teh field name.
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
        internal override void SetParent(MergeNode node)
        {
            base.SetParent(node);
        }

        protected override void MergeField()
        {
            if (BindingMethod == GarbeNo.PDFMergician.Core.BindingMethod.Unspecified)
            {
                Log(Severity.Warning, "No binding method specified.");
            }
            else
            {
                try
                {
                    TallComponents.PDF.Forms.Field field = getTargetField(Name);
                    switch (BindingMethod)
                    {
                        case GarbeNo.PDFMergician.Core.BindingMethod.Boolean:
                            // Boolean binding relies on child Option nodes to do the merging, so
                            // an empty child list leaves nothing to write.
                            if (Children.Count == 0)
                            {
                                Log(Severity.Error, "Combo box has no predefinded options. Choose other binding method.");
                            }
                            else
                            {
                                this.Children.Merge();
                            }
                            break;
                        case GarbeNo.PDFMergician.Core.BindingMethod.Option:
                            // A non-string result makes this cast throw InvalidCastException,
                            // which is caught below; a null result stays null.
                            String expressionResult = (String) OptionExpression.Evaluate();

                            bool isAValidOption = false;
                            // Each read of Options rebuilds the array from the source field.
                            if (Options != null)
                            {
                                foreach(string option in Options)
                                {
                                    // Exact, case-sensitive comparison: "yes" does not match an
                                    // option "Yes", so the value is reported as unmatched.
                                    isAValidOption = expressionResult == option;
                                    if(isAValidOption)
                                    {
                                        break;
                                    }
                                }
                            }
                            if (!isAValidOption)
                            {
                                Log(optionMustExist ? Severity.Error : Severity.Warning,
                                    "Option '" + expressionResult + "' could not be matched to any of the field options.");
                            }
                            // Written whether or not it matched an option.
                            field.Value = expressionResult;
                            break;
                    }
                    // Runs after both binding paths, setting the persistency of every widget of
                    // the target field.
                    ApplyFlatten(field);
                }
                catch (Exception error)
                {
                    // Failures are logged instead of propagated, so other fields still merge.
                    Log(error);
                }
            }
        }

        /// <summary>
        /// <see cref="MergeNode.Preview(MergeNode)"/>
        /// </summary>
        /// <param name="mergeNode"></param>
        public override void Preview(MergeNode mergeNode)
        {
            // Evaluates only its own expression when it is the previewed node, otherwise it
            // delegates to the children.
            if (Equals(mergeNode))
            {
                OptionExpression.Evaluate();
            }
            else
            {
                Children.Preview(mergeNode);
            }
        }

        internal void PopulateOptions()
        {
            // Seeding only an empty child list keeps repeated calls from adding duplicate Option
            // nodes.
            if (Children.Count == 0)
            {
                String[] options = Options;
                if(options != null)
                {
                    for (int count = 0; count < options.Length; count++)
                    {
                        Children.Add(new Option(options[count]));
                    }
                }
            }
        }

        public BindingMethod BindingMethod
        {
            get
            {
                return bindingMethod;
            }
            set
            {
                bindingMethod = value;
                SetDirty();
            }
        }

        public ComplexTextExpression OptionExpression
        {
            get
            {
                return optionExpression;
            }
            set
            {
                optionExpression = value;
                if (optionExpression != null)
                {
                    // Sets this field as the resolver so the expression's queries resolve against
                    // it.
                    optionExpression.ExpressionResolver = this;
                }
            }
        }

        public bool OptionMustExist
        {
            get
            {
                return optionMustExist;
            }
            set
            {
                optionMustExist = value;
                SetDirty();
            }
        }

        public string DefaultOption
        {
            get
            {
                return defaultOption;
            }
            set
            {
                defaultOption = value;
                SetDirty();
            }
        }
    }
}
