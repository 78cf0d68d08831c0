/*
 * Exporters deliver a finished PDF document to one destination: a file on disk, a printer or fax
 * printer, a mail message with the PDF attached, or a set of other exporters chosen by condition.
 * Each exporter keeps its settings as expressions. setOutputDocument binds those expressions to
 * the owning output document, and getExpressions first creates any that are missing so the binding
 * reaches all of them. At export time the protected evaluate helpers turn each expression into a
 * trimmed string, an int or a bool, throwing NotSpecifiedException when a required value is empty.
 * Export returns whether the document was delivered.
 */
using System;
using System.Web.Mail;
using System.Drawing.Printing;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;

using TallComponents.PDF;

using ReaderDocument = TallComponents.PDF.ReaderControls.Document;
using ReaderPrintSettings = TallComponents.PDF.ReaderControls.PrintSettings;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// XmlInclude lists the concrete subclasses so XmlSerializer can write and read an
	/// Exporter-typed member as any of them.
	/// </summary>
	[XmlInclude(typeof(WebExporter))]
	[XmlInclude(typeof(FaxExporter))]
	[XmlInclude(typeof(DiskExporter))]
	[XmlInclude(typeof(MailExporter))]
	[XmlInclude(typeof(MultiExporter))]
	[XmlInclude(typeof(PrintExporter))]
	public abstract class Exporter
	{
		/// <summary>
		/// Set by setOutputDocument and null until then; while null, setDirty does nothing and
		/// getExpressions creates expressions with a null argument.
		/// </summary>
		protected OutputDocument outputDocument;

		public abstract bool Export(OutputDocument resolver, TallComponents.PDF.Document document);

		/// <summary>
		/// Must return every expression of this exporter, creating missing ones first, because
		/// setOutputDocument binds only what this returns.
		/// </summary>
		internal abstract Expression[] getExpressions();

		/// <summary>
		/// A null expression or a non-string result becomes "", and the result is trimmed. An empty
		/// result throws only when required; otherwise "" is returned. Example: " report.pdf "
		/// gives "report.pdf", and "   " with required false gives "".
		/// </summary>
		protected string evaluate(Expression expression, Expressions.IExpressionResolver _resolver, bool required, string property)
		{
			string textValue = expression != null ? expression.Evaluate() as string : "";
			if( textValue == null) {
				textValue = "";
			}
			textValue = textValue.Trim();
			if( textValue.Length==0) {
				if( required) {
					throw new NotSpecifiedException( property);
				}
			}
			return textValue;
		}
		/// <summary>
		/// A null expression or a null result yields defaultValue, or throws when required. A
		/// non-null result is unboxed, so it must be a boxed int.
		/// </summary>
		protected int evaluate(IntExpression expression, bool required, string property, int defaultValue)
		{
			object integer = expression != null ? expression.Evaluate() : null;
			if( required && integer == null) {
				throw new NotSpecifiedException( property);
			}
			return integer == null ? defaultValue : (int) integer;
		}
		/// <summary>
		/// Follows the same rules as the int overload; a non-null result must be a boxed bool.
		/// </summary>
		protected bool evaluate(BooleanExpression expression, bool required, string property, bool defaultValue)
		{
			object value = expression != null ? expression.Evaluate() : null;
			if( required && value == null) {
				throw new NotSpecifiedException( property);
			}
			return value == null ? defaultValue : (bool) value;
		}

		/// <summary>
		/// getExpressions runs before the loop, so lazily created expressions are included and each
		/// gets this document as its resolver.
		/// </summary>
		internal virtual void setOutputDocument(OutputDocument outputDocument) {
			this.outputDocument = outputDocument;
			Expression[] expressions = getExpressions();
			foreach( Expression e in expressions) {
				e.ExpressionResolver = outputDocument;
			}
		}

		internal void setDirty()
		{
			if( outputDocument != null) {
				outputDocument.SetDirty();
			}
		}
	}

	/// <summary>
	/// Writes the document as a file named by File inside the directory named by Folder.
	/// </summary>
	public class DiskExporter : Exporter
	{
		public DiskExporter() {
		}

		public override bool Export(OutputDocument resolver, TallComponents.PDF.Document document) {
			string folder = evaluate( Folder, resolver, true, "folder");
			DirectoryInfo d = new DirectoryInfo( folder);
			// A missing folder is created when CreateIfNotExists is set (the default); otherwise
			// DirectoryNotFoundException is thrown.
			if( !d.Exists) {
				if( createIfNotExists) {
					d.Create();
				} else {
					throw new DirectoryNotFoundException( "Folder \"" + folder + "\" does not exist.");
				}
			}
			string fileName = evaluate( File, resolver, true, "file");
			string filePath = Path.Combine( folder, fileName);

			// FileMode.Create truncates an existing file, while CreateNew throws IOException if
			// the file exists, so with the default OverwriteExistingFiles false an existing file
			// makes the export fail.
			using( FileStream fs = new FileStream( filePath, overwriteExistingFiles ? FileMode.Create : FileMode.CreateNew, FileAccess.Write)) {
				// The buffer is reused across calls, so it is emptied first. GetBuffer can return
				// an array longer than the data, which is why the write is bounded by Length.
				memoryStream.SetLength(0);
				document.Write(new BinaryWriter( memoryStream));
				fs.Write( memoryStream.GetBuffer(), 0, (int) memoryStream.Length);
			}
			resolver.Log( Severity.Diagnostics, string.Format( "Successfully wrote document '{0}' to '{1}'", resolver.Name, filePath));
			// Runs only after the using block has closed the file, and passes the full path.
			resolver.FireDocumentCreated( filePath);

			return true;
		}

		System.IO.MemoryStream memoryStream = new MemoryStream();

		ComplexTextExpression folder;
		public ComplexTextExpression Folder {
			get { return folder; }
			set { folder = value; }
		}
		ComplexTextExpression file;
		public ComplexTextExpression File {
			get { return file; }
			set { file = value; }
		}
		bool createIfNotExists = true;
		public bool CreateIfNotExists {
			get { return createIfNotExists; }
			set { createIfNotExists = value; setDirty(); }
		}
		bool overwriteExistingFiles = false;
		public bool OverwriteExistingFiles {
			get { return overwriteExistingFiles; }
			set { overwriteExistingFiles = value; setDirty(); }
		}

		/// <summary>
		/// Creates missing Folder and File expressions so both are bound even when never set.
		/// </summary>
		internal override Expression[] getExpressions()
		{
			if( folder == null) {
				folder = new ComplexTextExpression( outputDocument);
			}
			if( file == null) {
				file = new ComplexTextExpression( outputDocument);
			}
			return new Expression[] {
										file, 
										folder
									};
		}
	}

	public class DocumentInfo
	{
		public DocumentInfo() {
		}

		public Expressions.Expression Title {
			get {return null;}
			set {}
		}

		public Expressions.Expression Author {
			get {return null;}
			set {}
		}

		public Expressions.Expression Subject {
			get {return null;}
			set {}
		}

		public Expressions.Expression Keywords {
			get {return null;}
			set {}
		}
	}

	/// <summary>
	/// Prints by writing the document into memory, reopening it as a viewer document and printing
	/// it with settings built from the expressions. Subclasses can change the printer setup and
	/// report the outcome.
	/// </summary>
	public abstract class PrintingExporter : Exporter
	{
		/// <summary>
		/// Printer name meaning that the system's default printer stays selected.
		/// </summary>
		public const string DEFAULT_PRINTER = "DEFAULT";

		public override bool Export(OutputDocument resolver, TallComponents.PDF.Document document) {
			bool success = false;

			string printerName = evaluate( PrinterName, resolver, true, "Printer name");
			// Defaults when an expression yields nothing: 1 copy, auto-rotate on, scale-to-fit
			// off, centering off.
			int copies = evaluate( Copies, false, "Copies", 1);
			string paperSize = evaluate( PaperSize, resolver, false, string.Empty);
			bool autoRotate = evaluate( AutoRotate, false, "AutoRotate", true);
			bool scaleToFit = evaluate( ScaleToFit, false, "ScaleToFit", false);
			bool centerOnPage = evaluate( CenterOnPage, false, "CenterOnPage", false);

			using (MemoryStream stream = new MemoryStream())
			{
				document.Write(new BinaryWriter(stream));
				// Rewinds the stream so Open reads the document from its start.
				stream.Position = 0;
				ReaderDocument readerDocument = new ReaderDocument();
				try
				{
					readerDocument.Open(stream);

					ReaderPrintSettings printSettings = new ReaderPrintSettings();
					printSettings.PrinterSettings = new PrinterSettings();
					printSettings.Copies = copies;

					// The order matters: the printer is chosen first because InitializePaperSize
					// searches that printer's paper sizes, and InitializeAutoRotate reads the
					// paper size chosen there.
					InitializePrintSettings( resolver, printerName, printSettings);
					InitializePaperSize( paperSize, printSettings);
					InitializeAutoRotate( autoRotate, scaleToFit, centerOnPage, printSettings, document);

					readerDocument.Print( printSettings);
				}
				finally
				{
					// The finally block closes the viewer document even when opening or printing
					// throws.
					readerDocument.Close();
				}
			}

			// Reached only when Print returned without throwing.
			success = true;

			ReportSuccess( resolver, success, printerName);

			return success;
		}

		protected abstract void ReportSuccess( OutputDocument resolver, bool success, string printer);

		/// <summary>
		/// "DEFAULT" or an empty name leaves PrinterSettings on the system default printer.
		/// </summary>
		protected virtual void InitializePrintSettings( OutputDocument resolver, string printer, ReaderPrintSettings settings)
		{
			if( printer != DEFAULT_PRINTER && printer.Length > 0) {
				settings.PrinterSettings.PrinterName = printer;
			}
		}

		/// <summary>
		/// Compares case-insensitively with each size's Kind name (such as "A4") or its paper name;
		/// the first match wins. With no match settings.PaperSize is left unset, and
		/// InitializeAutoRotate then falls back to the printer's default paper.
		/// </summary>
		protected virtual void InitializePaperSize( string paperSize, ReaderPrintSettings settings) 
		{
			paperSize = paperSize.ToUpper();
			foreach( PaperSize size in settings.PrinterSettings.PaperSizes) {
				if( size.Kind.ToString().ToUpper().Equals( paperSize) || size.PaperName.ToUpper().Equals( paperSize)) {
					settings.PaperSize = size;
					break;
				}
			}
		}

		/// <summary>
		/// Builds one transformation from the first page's size, which is then applied when
		/// printing: an optional quarter turn when page and paper orientations differ, a uniform
		/// scale and an optional centering offset.
		/// </summary>
		protected virtual void InitializeAutoRotate( bool autoRotate, bool scaleToFit, bool centerOnPage, ReaderPrintSettings settings, TallComponents.PDF.Document document) 
		{
			// Get page's general ratio.
			TallComponents.PDF.Page page0 = document.Pages[ 0];
			float width = (float) page0.VisualOverlay.Width;
			float height = (float) page0.VisualOverlay.Height;
			float ratio = width/height;

			PaperSize ps = settings.PaperSize;
			if( ps == null) {
				ps = settings.PrinterSettings.DefaultPageSettings.PaperSize;
			}
			// PaperSize is measured in hundredths of an inch; multiplying by 72/100 gives points.
			// Example: A4 at 827 x 1169 becomes about 595.4 x 841.7.
			float pw = ps.Width * 72.0f / 100.0f;
			float ph = ps.Height * 72.0f / 100.0f;
			float paperRatio = pw / ph;
			float pageWidth = width;
			float pageHeight = height;

			System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();

			bool mustRotate = false;
			if( autoRotate) {
				// Rotate if the page's ratio is the reverse of the printer page.
				if( (ratio > 1.0f && paperRatio < 1.0f) || (ratio < 1.0f && paperRatio > 1.0f)) {
					// Swapping the sizes and inverting the ratio lets the later steps work in the
					// rotated orientation. Example: an 842 x 595 page (ratio 1.415) on A4 (0.707)
					// becomes 595 x 842 with ratio 0.707. A square page never rotates.
					mustRotate = true;
					float w = pageWidth;
					pageWidth = pageHeight;
					pageHeight = w;
					ratio = 1.0f / ratio;
				}
			}
			float scale = 1.0f;
			if( scaleToFit) {
				// A page relatively wider than the paper is limited by width, otherwise by height.
				// Example: 612 x 792 (0.773) on A4 (0.707) gives scale 595.4 / 612, about 0.973,
				// so the height becomes about 770.6 and fits.
				if( ratio > paperRatio) {
					scale = pw / pageWidth;
				}else{
					scale = ph / pageHeight;
				}
			}

			// Without scaleToFit the scale stays 1, so centering uses the page's own size, and the
			// offsets are negative when the page is larger than the paper.
			pageWidth = pageWidth * scale;
			pageHeight = pageHeight * scale;

			if( centerOnPage) {
				// Continuing the example: x offset 0 and y offset about (841.7 - 770.6) / 2, or
				// 35.6.
				float xoffset = (pw - pageWidth) / 2;
				float yoffset = (ph - pageHeight) / 2;

				matrix.Translate( xoffset, yoffset);
			}
			// Matrix operations prepend by default, so a point is scaled first, then shifted and
			// turned so that (x, y) lands at (pageWidth - y, x) inside the rotated page box, and
			// finally moved by the centering offset.
			if( mustRotate) {
				matrix.Rotate( 90);
				matrix.Translate( 0, -pageWidth);
			}

			matrix.Scale( scale, scale);

			settings.PrintTransformation = matrix;
		}

		ComplexTextExpression printerName;
		public ComplexTextExpression PrinterName {
			get { return printerName; }
			set { printerName = value; }
		}

		IntExpression copies;
		public IntExpression Copies {
			get { return copies; }
			set { copies = value; }
		}

		ComplexTextExpression paperSize;
		public ComplexTextExpression PaperSize {
			get { return paperSize; }
			set { paperSize = value; }
		}

		BooleanExpression autoRotate;
		public BooleanExpression AutoRotate {
			get { return autoRotate; }
			set { autoRotate = value; }
		}

		BooleanExpression scaleToFit;
		public BooleanExpression ScaleToFit {
			get { return scaleToFit; }
			set { scaleToFit = value; }
		}

		BooleanExpression centerOnPage;
		public BooleanExpression CenterOnPage {
			get { return centerOnPage; }
			set { centerOnPage = value; }
		}

		/// <summary>
		/// New boolean expressions get default texts that match the fallbacks used in Export.
		/// </summary>
		internal override Expression[] getExpressions()
		{
			if( printerName == null) {
				printerName = new ComplexTextExpression( outputDocument);
			}
			if( copies == null) {
				copies = new IntExpression( outputDocument);
			}
			if( paperSize == null) {
				paperSize = new ComplexTextExpression( outputDocument);
			}
			if( autoRotate == null) {
				autoRotate = new BooleanExpression( outputDocument);
				autoRotate.Text = true.ToString();
			}
			if( scaleToFit == null) {
				scaleToFit = new BooleanExpression( outputDocument);
				scaleToFit.Text = false.ToString();
			}
			if( centerOnPage== null) {
				centerOnPage = new BooleanExpression( outputDocument);
				centerOnPage.Text = false.ToString();
			}
			return new Expression[] {
										printerName,
										copies,
										paperSize,
										autoRotate,
										scaleToFit,
										centerOnPage
									};
		}
	}

	/// <summary>
	/// Prints to a fax printer through a print controller that carries the recipient's name and
	/// number.
	/// </summary>
	public class FaxExporter : PrintingExporter
	{
		ComplexTextExpression recipientName;
		public ComplexTextExpression RecipientName {
			get { return recipientName; }
			set { recipientName = value; }
		}

		ComplexTextExpression recipientNumber;
		public ComplexTextExpression RecipientNumber {
			get { return recipientNumber; }
			set { recipientNumber = value; }
		}

		/// <summary>
		/// The base call runs first. The controller receives the evaluated printer name as given,
		/// including "DEFAULT", and the recipient number is required.
		/// </summary>
		protected override void InitializePrintSettings(OutputDocument resolver, string printer, ReaderPrintSettings settings)
		{
			base.InitializePrintSettings (resolver, printer, settings);

			Common.Win32.FaxPrintController controller = new Common.Win32.FaxPrintController( printer);
			controller.RecipientName = evaluate( RecipientName, resolver, false, "Recipient name");
			controller.RecipientNumber = evaluate( RecipientNumber, resolver, true, "Recipient number");
			settings.PrintController = controller;
		}

		protected override void ReportSuccess(OutputDocument resolver, bool success, string printer)
		{
			if( success) {
				resolver.Log( Severity.Diagnostics, string.Format( "Successfully faxed document '{0}' to '{1}'", resolver.Name, printer));
			} else {
				resolver.Log( Severity.Error, string.Format( "Failed to faxed document '{0}' to '{1}'", resolver.Name, printer));
			}
		}

		/// <summary>
		/// Adds the recipient expressions to the base list so setOutputDocument binds them as well.
		/// </summary>
		internal override Expression[] getExpressions()
		{
			if( recipientName == null) {
				recipientName = new ComplexTextExpression( outputDocument);
			}
			if( recipientNumber == null) {
				recipientNumber = new ComplexTextExpression( outputDocument);
			}
			ArrayList list = new ArrayList();
			list.AddRange( base.getExpressions());
			list.Add( recipientName);
			list.Add( recipientNumber);

			return (Expression[]) list.ToArray( typeof (Expression));
		}
	}

	/// <summary>
	/// Saves the document as a file under the common application data folder, then sends a message
	/// with that file attached through an SMTP server.
	/// </summary>
	public class MailExporter : Exporter
	{
		public override bool Export(OutputDocument resolver, TallComponents.PDF.Document document) {
			// Every field except Cc and Bcc is required, so an empty one throws before any file is
			// written.
			string smtpServer = evaluate( SmtpServer, resolver, true, "SMTP server");
			string eSubject = evaluate( Subject, resolver, true, "subject");
			string eFrom = evaluate( From, resolver, true, "from");
			string eTo = evaluate( To, resolver, true, "to");
			string eCc = evaluate( Cc, resolver, false, "");
			string eBcc = evaluate( Bcc, resolver, false, "");
			string eAttachment = evaluate(Attachment, resolver, true, "attachment");
			string eBody = evaluate(Body, resolver, true, "body");

			string attachmentPath = "";
			// Save document as attachment.
			FileStream attachmentFile = null;
			System.IO.MemoryStream memoryStream = new MemoryStream();
			try {
				string commonAppData = System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonApplicationData);
				// The path is CommonApplicationData\<CreatorCode>\attachments\<attachment>.
				// CreateDirectory also succeeds when the folder already exists, and the Attachment
				// value becomes the file name.
				string attachmentFolder = Path.Combine( commonAppData, string.Format( @"{0}\attachments", resolver.Project.CreatorCode));
				Directory.CreateDirectory( attachmentFolder);
				attachmentPath = Path.Combine( attachmentFolder, eAttachment);
				// FileMode.Create replaces an earlier attachment that has the same name.
				attachmentFile = new FileStream( attachmentPath, FileMode.Create, FileAccess.Write);
				if( attachmentFile == null) {
					throw new InvalidOperationException( "Unable to create temporary file: " + attachmentPath);
				}

				document.Write(new BinaryWriter(memoryStream));
				attachmentFile.Write( memoryStream.GetBuffer(), 0, (int) memoryStream.Length);
			} finally {
				if( attachmentFile != null) {
					attachmentFile.Close();
				}
			}

			MailMessage message = new MailMessage();
			message.Subject = eSubject;
			message.To = eTo;
			message.Cc = eCc;
			message.Bcc = eBcc;
			message.From = eFrom;
			message.Body = eBody;
			MailAttachment attachment = new MailAttachment(attachmentPath);
			if( attachment == null) {
				throw new InvalidOperationException( "Unable to create attachment from file: " + attachmentPath);
			}
			message.Attachments.Add(attachment);

			bool success = false;
			// Only SmtpException is caught, logged and turned into a false result; any other
			// exception propagates to the caller.
			try {
				Common.Mail.Smtp email = new Common.Mail.Smtp();
				email.SmtpServer = smtpServer;
				email.SendEmail( message);
				success = true;
			} catch( Common.Mail.SmtpException e) {
				resolver.Log( Severity.Error, string.Format( "Email error '{0}'", e.Message));
			}

			if( success) {
				resolver.Log( Severity.Diagnostics, string.Format( "Successfully mailed document '{0}' to '{1}'", resolver.Name, eTo));
			} else {
				resolver.Log( Severity.Error, string.Format( "Failed to mail document '{0}' to '{1}'", resolver.Name, eTo));
			}

			return success;
		}

		ComplexTextExpression smtpServer;
		public ComplexTextExpression SmtpServer {
			get { return smtpServer; }
			set { smtpServer = value; }
		}
		ComplexTextExpression subject;
		public ComplexTextExpression Subject {
			get { return subject; }
			set { subject = value; }
		}
		ComplexTextExpression from;
		public ComplexTextExpression From {
			get { return from; }
			set { from = value; }
		}
		ComplexTextExpression to;
		public ComplexTextExpression To {
			get { return to; }
			set { to = value; }
		}
		ComplexTextExpression cc;
		public ComplexTextExpression Cc {
			get { return cc; }
			set { cc = value; }
		}
		ComplexTextExpression bcc;
		public ComplexTextExpression Bcc {
			get { return bcc; }
			set { bcc = value; }
		}
		ComplexTextExpression attachment;
		public ComplexTextExpression Attachment {
			get { return attachment; }
			set { attachment = value; }
		}
		ComplexTextExpression body;
		public ComplexTextExpression Body {
			get { return body; }
			set { body = value; }
		}
		
		internal override Expression[] getExpressions()
		{
			if( smtpServer == null) {
				smtpServer = new ComplexTextExpression( outputDocument);
			}
			if( subject == null) {
				subject = new ComplexTextExpression( outputDocument);
			}
			if( from == null) {
				from = new ComplexTextExpression( outputDocument);
			}
			if( to == null) {
				to = new ComplexTextExpression( outputDocument);
			}
			if( cc == null) {
				cc = new ComplexTextExpression( outputDocument);
			}
			if( bcc == null) {
				bcc = new ComplexTextExpression( outputDocument);
			}
			if( attachment == null) {
				attachment = new ComplexTextExpression( outputDocument);
			}
			if( body == null) {
				body = new ComplexTextExpression( outputDocument);
			}
			return new Expression[] {smtpServer, subject, from, to, cc, bcc, attachment, body};
		}
	}

	/// <summary>
	/// Sends the document to every destination whose condition holds.
	/// </summary>
	public class MultiExporter : Exporter
	{
		public MultiExporter() {
		}

		public override bool Export(OutputDocument resolver, TallComponents.PDF.Document document)
		{
			bool anyExported = false;
			foreach( Destination destination in Destinations) {
				// The resolver is reassigned on each export so the condition evaluates against the
				// current document. Evaluate must return a boxed bool for the cast to succeed.
				destination.Condition.ExpressionResolver = resolver;
				bool condition = (bool) destination.Condition.Evaluate();
				if( condition && destination.Exporter != null) {
					// There is no early exit; the result is true when at least one exporter
					// reported success. An exception stops the remaining destinations.
					anyExported |= destination.Exporter.Export( resolver, document);
				}
			}
			return anyExported;
		}

		Destination[] destinations;
		/// <summary>
		/// The getter never returns null. On a change, the setter binds the new destinations to the
		/// attached document and creates their missing expressions before marking it dirty.
		/// </summary>
		public Destination[] Destinations {
			get {
				if( destinations != null) {
					return destinations;
				}

				return new Destination[0];
			}
			set {
				if( destinations != value) {
					destinations = value;

					if( outputDocument != null && value != null) {
						foreach( Destination d in value) {
							d.setOutputDocument( outputDocument);
							d.getExpressions();
						}
					}
					setDirty();
				}
			}
		}

		/// <summary>
		/// Builds a new array one element longer, so the setter sees a new reference and binds and
		/// marks dirty.
		/// </summary>
		public void Add( Destination destination) {
			Destination[] newDestinations;

			if( destinations != null && destinations.Length > 0) {
				int length = destinations.Length;
				newDestinations = new Destination[ length + 1];
				destinations.CopyTo( newDestinations, 0);
			} else {
				newDestinations = new Destination[ 1];
			}
			newDestinations[ newDestinations.Length - 1] = destination;
			Destinations = newDestinations;
		}

		/// <summary>
		/// ArrayList.Remove drops only the first match. A destination that is absent still yields a
		/// new array, so the setter runs anyway.
		/// </summary>
		public void Remove( Destination destination) {
			if( destinations != null && destinations.Length > 0) {
				ArrayList l = new ArrayList( destinations);
				l.Remove( destination);
				Destinations = (Destination[]) l.ToArray( typeof (Destination));
			}
		}

		/// <summary>
		/// Destinations are bound first; base.setOutputDocument then calls getExpressions, which
		/// gathers every destination's expressions and binds them again.
		/// </summary>
		internal override void setOutputDocument(OutputDocument outputDocument)
		{
			foreach( Destination destination in Destinations) {
				destination.setOutputDocument( outputDocument);
			}
			base.setOutputDocument (outputDocument);
		}

		internal override Expression[] getExpressions()
		{
			ArrayList l = new ArrayList();
			foreach( Destination destination in Destinations) {
				l.AddRange( destination.getExpressions());
			}
			return (Expression[]) l.ToArray( typeof (Expression));
		}
	}

	/// <summary>
	/// Pairs an optional exporter with the condition that decides whether MultiExporter uses it.
	/// </summary>
	public class Destination
	{
		private BooleanExpression condition;
		private Exporter exporter;
		private OutputDocument outputDocument;

		public Destination() {
		}

		public BooleanExpression Condition {
			get { return condition; }
			set { 
				if( condition != value) {
					condition = value;
				}
			}
		}

		public Exporter Exporter {
			get { return exporter; }
			set { 
				if( exporter != value) {
					exporter = value;
				}
			}
		}

		internal void SetDirty()
		{
			if( outputDocument != null) {
				outputDocument.SetDirty();
			}
		}

		internal void setOutputDocument(OutputDocument outputDocument) {
			this.outputDocument = outputDocument;
			if( condition != null) {
				condition.ExpressionResolver = outputDocument;
			}
			if( exporter != null) {
				exporter.setOutputDocument( outputDocument);
			}
		}

		/// <summary>
		/// A missing condition is created on first call; the condition comes first, followed by the
		/// exporter's expressions.
		/// </summary>
		internal Expression[] getExpressions()
		{
			ArrayList l = new ArrayList();
			if( condition == null) {
				condition = new BooleanExpression( outputDocument);
			}
			l.Add( condition);
			if( exporter != null) {
				l.AddRange( exporter.getExpressions());
			}
			return (Expression[]) l.ToArray( typeof (Expression));
		}
	}
}
