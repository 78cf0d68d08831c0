using System;

using GarbeNo.PDFMergician.Expressions;

using TallComponents.PDF.Forms;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Summary description for FieldArray.
	/// </summary>
	public class FieldArray : Field
	{
        #region Fields

		/// <summary>
		/// Each expression resolves through this node; the property setters link them, so assign
		/// through the properties.
		/// </summary>
		private ComplexTextExpression fieldValue;
		private ComplexTextExpression fieldName;
		
        #endregion
        #region Constructors and Destructor

		public FieldArray() 
		{
			FieldValue = new ComplexTextExpression();
			FieldName = new ComplexTextExpression();
		}
        #endregion
        #region Properties

        /// <summary>
        /// Gets and sets the name of the field as defined in the source document.
        /// </summary>
		public ComplexTextExpression FieldName 
		{
			get   
		    {
		        return fieldName;
		    }
			set   
		    {
		        fieldName = value;
                if(fieldName!= null)
                {
                    fieldName.ExpressionResolver = this;
                }
        
		    }
		}

        /// <summary>
        /// Gets and sets the value of the field.
        /// </summary>
		public ComplexTextExpression FieldValue 
		{
			get    
		    {
		        return fieldValue;
		    }
			set   
		    {    
		        fieldValue = value;
                if(fieldValue != null)
                {
                    fieldValue.ExpressionResolver = this;
                }
                
		    }
		}
		
        /// <summary>
        /// Gets whether the name of this node is read-only.
        /// </summary>
		public override bool NameReadOnly 
		{
			get 
			{
				return false;
			}
		}
		
		/// <summary>
		/// Determines whether the mergeObjectType can be added to this MergeNode as child.
		/// </summary> 
		/// <param name="mergeObjectType">the mergeObjectType to check</param>
		/// <returns>true if the mergeObjectType is a Field but not a Field array,
		/// false otherwise</returns>
		public override bool IsChildTypeAllowed(Type mergeObjectType) 
		{
			// Only plain fields may be children; nested field arrays are refused.
			return MergeNode.IsA(mergeObjectType, typeof(Field)) &&
				!MergeNode.IsA(mergeObjectType, typeof(FieldArray));
		} 

		public override bool IsChildAllowed(MergeNode node) 
		{
			Field field = node as Field;
			if (null != field) 
			{
				// A child field is accepted only when it has widgets to draw.
				return field.HasWidgets;
			} 
			else 
			{
				return base.IsChildAllowed(node);
			}
		}
        #endregion
        #region Methods

		/// <summary>
		/// Applies a link between this merge node and the source document.
		/// </summary>
		protected override void MergeField()
		{
            if(fieldName == null)
            {
                Log(Severity.Error, "No field name specified for field array."); 
                return;  
            }
            
            if(fieldValue == null)
            {
                Log(Severity.Warning, "No field value specified for field array.");
                return;
            }
            
            try
            {
				//
                // Link the field name to a field in the source document
				//
                string fieldNameValue = fieldName.Evaluate() as string;
                // The evaluated name is looked up in the document first; only when no field is
                // found is it used as the key of a child field.
                TallComponents.PDF.Forms.Field targetField = getTargetField(fieldNameValue);
                
                // Link the field value to the target field
				string fieldValueValue = fieldValue.Evaluate() as string;
                if (null != targetField)
                {
                    targetField.Value = fieldValueValue;
					ApplyFlatten(targetField);
                }
                else
                {
					// Apply the fields widgets
					Field field = null;
					if (Children.Count > 0)
					{ 
						// Children is only searched when it has entries.
						field = Children[fieldNameValue] as Field;
					}
					if (null != field)
					{
						field.Merge();
					}
					else 
					{
						Log(Severity.Error, "Failed to link field array '" + fieldNameValue + "' to a PDF field in the source document.");
					}
                }
            }
            catch (Exception e)
            {
                Log(e);                
            }
		}

		
		/// <summary>
		/// Generates a preview of the media dependant on this node.
		/// </summary>
		/// <param name="mergeNode">Current merge node. If this is not the merge node you need a preview it is supposed to walk through all its children to 
		/// reach the one you need a preview of</param>
		public override void Preview(MergeNode mergeNode)
		{
			// If the merge node passed is this node do whatever you have to
			// to satisfy the need for a preview (usually some type of a merge)
			if (Equals(mergeNode))
            {
                // Preview only evaluates both expressions and never writes to the document. It
                // assumes neither expression has been set to null.
                fieldName.Evaluate();
                fieldValue.Evaluate();
            }
			else
            {
                // Traverse all children of this node until a preview is
                // generated.
				Children.Preview(mergeNode);                
            }
			
		}
        #endregion
	}
}
