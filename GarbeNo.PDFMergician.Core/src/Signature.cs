/*
 * A form field node that, when merged, can digitally sign a PDF signature field. The Sign
 * expression decides whether to sign. Only when it is true are the contact info, location, reason,
 * key store stream and password evaluated, and the key store is loaded into a PKCS12Store that
 * feeds a signature handler. If the source document has a matching field, the values are set on
 * that field; otherwise each designer widget becomes a new signature field shape on the target
 * page.
 */
using System;
using System.Collections;
using System.IO;
using TallComponents.PDF;
using TallComponents.PDF.DigitalSignatures;
using TallComponents.PDF.Forms;

using GarbeNo.Common.Util;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	[KitFieldType(typeof(SignatureField))]
	public class Signature : Field
	{
		/// <summary>
		/// Decides on each merge whether to sign; it is also exposed as this field's main
		/// Expression.
		/// </summary>
		BooleanExpression					sign;              
		 
		ComplexTextExpression				contactInfo;       
		ComplexTextExpression				reason;            
		ComplexTextExpression				location;          
		SimpleStreamExpression				keyStore;          
		ComplexTextExpression				keyStorePassword;  

		public Signature()
		{
			// Assigning through the properties rather than the fields makes each setter attach
			// this node as the resolver.
			ContactInfo = new ComplexTextExpression();
			Location = new ComplexTextExpression();
			Reason = new ComplexTextExpression();
			Sign = new BooleanExpression();
			KeyStore = new SimpleStreamExpression();
			KeyStorePassword = new ComplexTextExpression();
		}

		public Signature(string name) : this()
		{
			Name = name;
		}

		public override Expression Expression
		{
			get
			{
				return Sign;
			}
		}

		protected override Widget CreateWidget()
		{
			// signatures can not be flattened
			Flatten = false;
			return new SignatureWidget();
		}
		
		protected override void MergeField()
		{
			try
			{
				SignatureField signatureField = getTargetField(Name) as SignatureField;
            
				// The cast throws on a null or non-boolean result; the catch below logs it and
				// nothing is placed.
				bool doSign = (bool)Sign.Evaluate();
            
				// When not signing, the other expressions are never evaluated and their values
				// stay null.
				string contactInfo = doSign ? ContactInfo.Evaluate() as string : null;
				string location = doSign ? Location.Evaluate() as string : null;
				string reason = doSign ? Reason.Evaluate() as string : null;
				Stream keyStoreStream = doSign ? KeyStore.Evaluate() as Stream : null;
				string keyStorePass = doSign ? KeyStorePassword.Evaluate() as string : null;

				SignatureHandler signatureHandler = null;
				if (doSign)
				{
					// The one handler built here is shared by every widget placed below.
					PKCS12Store keyStore = new PKCS12Store(keyStoreStream, keyStorePass);
					signatureHandler = new PPKLiteSignatureHandler(keyStore);
				}

				if (signatureField != null)
				{
					// Values are written onto an existing field only when it is not flattened;
					// ApplyFlatten runs in either case.
					if (doSign && Flatten == false)
					{
						signatureField.ContactInfo = contactInfo;
						signatureField.Location = location;
						signatureField.Reason = reason;
						signatureField.SignatureHandler = signatureHandler;
					}
					ApplyFlatten(signatureField);
				}
				else if (HasWidgets)
				{
					// With no field in the source, each widget becomes its own signature shape;
					// the cast expects every widget to be a SignatureWidget, the type CreateWidget
					// returns.
					foreach (Widget w in Widgets)
					{
						SignatureWidget widget = (SignatureWidget)w;
						PlaceWidget(widget, doSign, contactInfo, location, reason, signatureHandler);
					}
				}
				else
				{
					Log(Severity.Error, "Failed to link field '" + Name + "' to a PDF field in the source document.");
				}
			}
			catch (Exception ex)
			{
				Log(ex);
			}
		}

		public override void Preview(MergeNode mergeNode)
		{
			if (Equals(mergeNode))
			{
				try
				{
					// Preview evaluates every expression whatever Sign holds, unlike Merge.
					sign.Evaluate();
					contactInfo.Evaluate();
					reason.Evaluate();
					location.Evaluate();
					keyStore.Evaluate();
					keyStorePassword.Evaluate();
				}
				catch (Exception ex)
				{
					Log(ex);
				}
			}
			else
			{
				Children.Preview(mergeNode);
			}
		}

		private void PlaceWidget(SignatureWidget widget, bool sign, string contactInfo, string location, string reason, SignatureHandler handler)
		{
			// The shape takes the widget's size, and InitializeShape is called before the signing
			// values are set; when not signing, the shape is added without them.
			TallComponents.PDF.Shapes.Fields.SignatureFieldShape signatureShape = new TallComponents.PDF.Shapes.Fields.SignatureFieldShape(widget.Width, widget.Height);

			InitializeShape(signatureShape, widget);

			if (sign)
			{
				signatureShape.ContactInfo = contactInfo;
				signatureShape.Location = location;
				signatureShape.Reason = reason;
				signatureShape.SignatureHandler = handler;
			}

			AddTargetPageShape(signatureShape);
		}

		public ComplexTextExpression ContactInfo
		{
			get
			{
				return contactInfo;
			}
			set
			{
				contactInfo = value;
				if (contactInfo != null)
				{
					contactInfo.ExpressionResolver = this;
				}
			}
		}

		public ComplexTextExpression Location
		{
			get
			{
				return location;
			}
			set
			{
				location = value;
				if (location != null)
				{
					location.ExpressionResolver = this;
				}
			}
		}

		public ComplexTextExpression Reason
		{
			get
			{
				return reason;
			}
			set
			{
				reason = value;
				if (reason != null)
				{
					reason.ExpressionResolver = this;
				}
			}
		}

		public BooleanExpression Sign
		{
			get
			{
				return sign;
			}
			set
			{
				sign = value;
				if (sign != null)
				{
					sign.ExpressionResolver = this;
				}
			}
		}

		public SimpleStreamExpression KeyStore
		{
			get
			{
				return keyStore;
			}
			set
			{
				keyStore = value;
				if (keyStore != null)
				{
					keyStore.ExpressionResolver = this;
				}
			}
		}

		public ComplexTextExpression KeyStorePassword
		{
			get
			{
				return keyStorePassword;
			}
			set
			{
				keyStorePassword = value;
				if (keyStorePassword != null)
				{
					keyStorePassword.ExpressionResolver = this;
				}
			}
		}

		protected override void addNodeNames(ArrayList list)
		{
			base.addNodeNames (list);

			list.Add("CERTIFICATEFOLDER");
		}
	}
}
