/*
 * Exposes security settings whose getters return fixed values: SecurityMode.None and null for
 * every expression. The setters discard what they are given, so nothing assigned here is kept.
 */
namespace GarbeNo.PDFMergician.Core
{
	using GarbeNo.PDFMergician.Expressions;

	public class Security
	{
		public Security()
		{
		}

		public SecurityMode SecurityMode
		{
			get
			{
				return SecurityMode.None;
			}
			// The assigned mode is discarded; reading the property back always gives None.
			set
			{
			}
		}

		public Expression RequireDocumentOpenPassword
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public Expression DocumentOpenPassword
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public Expression UseOwnersPassword
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public Expression OwnerPassword
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public Expression AllowPrinting
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public Expression AllowDocumentChanging
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public Expression AllowContentCopyAndExtraction
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
	}
}
