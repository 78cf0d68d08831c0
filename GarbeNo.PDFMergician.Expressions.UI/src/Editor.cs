/*
 * Hosts an ActiproSoftware SyntaxEditor inside a WinForms user control so that an Expression's
 * text can be edited with highlighting and auto-complete. The static constructor builds one
 * SyntaxLanguage per SyntaxType once, and all instances share them. Setting Expression picks the
 * language from the expression's runtime type and loads its text. Typing '$', ':', '/' or '@' in
 * the matching lexical state fires the Trigger handler, which asks the expression's resolver for
 * completions and shows them in a member list. Text edits are copied back into the Expression and
 * raise ExpressionChanged, as do changes to the document's modified flag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.IO;

using GarbeNo.PDFMergician.Expressions;

using ActiproSoftware.SyntaxEditor;

namespace GarbeNo.PDFMergician.Expressions.UI
{
	/// <summary>
	/// The Expression Editor
	/// </summary>
	public class Editor : System.Windows.Forms.UserControl
	{
		#region Private fields
		/// <summary>
		/// Backing delegate for the public ExpressionChanged event. The accessors forward to it and
		/// FireExpressionChanged invokes it.
		/// </summary>
		private event System.EventHandler ExpressionChangedEvent;
		/// <summary>
		/// Holds one entry per SyntaxType, filled once by the static constructor and read by
		/// switchSyntaxType.
		/// </summary>
		private static Hashtable syntaxLanguages;
		/// <summary>
		/// Stays null until the Expression property is assigned. While it is null, edits are not
		/// copied anywhere.
		/// </summary>
		private Expression expression;

		private ActiproSoftware.SyntaxEditor.SyntaxEditor synEditor;
		private System.ComponentModel.Container components;
		#endregion

		#region Public events
		public event System.EventHandler ExpressionChanged
		{
			add
			{
				ExpressionChangedEvent += value;
			}
			remove
			{
				ExpressionChangedEvent -= value;
			}
		}
		#endregion

		#region Static code
		// static code used to switch the syntax language based on the expression value
		static Editor()
		{
			syntaxLanguages = new Hashtable();

			// Text gets only plain-text lexing, with no reference triggers.
			SyntaxLanguage language = GetNewPlainTextLanguage( "Text" );

			syntaxLanguages.Add( SyntaxType.Text, language );

            language = GetNewPlainTextLanguage( "SimpleText" );

            // SimpleText adds $[...] reference highlighting and the completion triggers to plain
            // text.
            AddReferenceTriggers( language );

			syntaxLanguages.Add( SyntaxType.SimpleText, language );

			language = GetNewPlainTextLanguage( "ComplexText" );

			AddReferenceTriggers( language );

			// ComplexText also accepts {...} blocks that are lexed as VB.NET.
			AddEmbeddedVBNet( language );

			syntaxLanguages.Add( SyntaxType.ComplexText, language );

			// SQL and VB.NET grammars come from XML resources embedded in this assembly.
			language = LoadLanguage( "SQL.xml" );

			AddReferenceTriggers( language );

			AddEmbeddedVBNet( language );

			syntaxLanguages.Add( SyntaxType.SQL, language );

			language = LoadLanguage( "VBDotNet.xml" );

			AddReferenceTriggers( language );

			// VBExpression gets reference triggers on top of the VB.NET grammar but no nested
			// {...} block.
			syntaxLanguages.Add( SyntaxType.VBExpression, language );
		}
		#endregion 
	
		#region Construction and destruction

		/// <summary>
		/// A standard expression editor constructor
		/// </summary>
        public Editor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Subscribing here keeps Expression.Text in step with every document modification.
			synEditor.TextChanged += new ActiproSoftware.SyntaxEditor.DocumentModificationEventHandler(synEditor_TextChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose, not during finalization.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.synEditor = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
            this.SuspendLayout();
            // 
            // synEditor
            // 
            this.synEditor.AcceptsTab = false;
            this.synEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.synEditor.AutoScroll = true;
            this.synEditor.BracketHighlightingVisible = true;
            this.synEditor.ContentDividersVisible = false;
            this.synEditor.Font = new System.Drawing.Font("Courier New", 10F);
            this.synEditor.IndentationGuidesVisible = false;
            this.synEditor.IndicatorMarginVisible = false;
            this.synEditor.IndicatorMarginWidth = 0;
            this.synEditor.LineModificationMarkingEnabled = true;
            this.synEditor.LineNumberMarginWidth = 0;
            this.synEditor.Location = new System.Drawing.Point(0, 0);
            this.synEditor.Multiline = false;
            this.synEditor.Name = "synEditor";
            this.synEditor.OutliningMode = ActiproSoftware.SyntaxEditor.OutliningMode.None;
            this.synEditor.SelectionMarginWidth = 4;
            this.synEditor.Size = new System.Drawing.Size(320, 22);
            this.synEditor.SplitterType = ActiproSoftware.WinUICore.ViewSplitter.UIViewSplitterType.None;
            this.synEditor.TabIndex = 4;
            this.synEditor.Trigger += new ActiproSoftware.SyntaxEditor.TriggerEventHandler(this.synEditor_Trigger);
            this.synEditor.Resize += new System.EventHandler(this.synEditor_Resize);
            this.synEditor.DocumentModifiedChanged += new System.EventHandler(this.synEditor_DocumentModifiedChanged);
            // 
            // Editor
            // 
            this.Controls.Add(this.synEditor);
            this.Name = "Editor";
            this.Size = new System.Drawing.Size(320, 24);
            this.ResumeLayout(false);

		}
		#endregion

		#region Public properties
		/// <summary>
		/// The value of the expression editor
		/// </summary>
		public override string Text
		{
			get
			{
                // Reads and writes go straight to the inner editor. Setting this raises
                // synEditor_TextChanged, which copies the value into Expression.
                return this.synEditor.Text;
			}
			set
			{
				this.synEditor.Text = value;
			}
		}

		/// <summary>
		/// Sets the text presentation to that of the Text property
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.Text;
		}

		/// <summary>
		/// whether the editor allows multiline input
		/// </summary>
		[ DefaultValue( false ) ]
		public bool Multiline
		{
			get
			{
				return this.synEditor.Multiline;
			}
			set
			{
				this.synEditor.Multiline = value;
			}
		}

		/// <summary>
		/// whether the editor is read-only
		/// </summary>
		[ DefaultValue( false ) ]
		public bool ReadOnly
		{
			get
			{
                return this.synEditor.ReadOnly;
			}
			set
			{
                this.synEditor.ReadOnly = value;
			}
		}

		/// <summary>
		/// whether the selection margin is visible
		/// </summary>
		[ DefaultValue( false ) ]
		public bool ShowSelectionMargin
		{
			get
			{
                // A width of 4 counts as hidden and anything else as shown, so the designer
                // default of 4 reads as false.
                return synEditor.SelectionMarginWidth != 4;
			}
			set
			{
                // Uses 14 pixels when shown and 4 when hidden.
                synEditor.SelectionMarginWidth = value ? 14 : 4;
			}
		}

		/// <summary>
		/// The font used by the editor
		/// </summary>
		public Font Font
		{
			get
			{
                // Forwards to the inner editor's font; the control's own base font is not changed.
                return synEditor.Font;
			}
			set
			{
				synEditor.Font = value;
			}
		}

		/// <summary>
		/// The expression associated with the editor
		/// </summary>
		[ DefaultValue( SyntaxType.Text ) ]
		public Expression Expression
		{
			get
			{
				return expression;
			}
			set
			{
				// Stored even when null. With null, the current language and text are left
				// unchanged.
				expression = value;

				if ( expression != null )
				{
					// The language is switched before the text is assigned.
					switchSyntaxType();
					// Removes any data bindings on the inner editor, so that only the assignment
					// below sets its text.
					synEditor.DataBindings.Clear();
                    // This raises synEditor_TextChanged. Because Expression.Text already matches,
                    // nothing is written back, but ExpressionChanged still fires.
                    synEditor.Text = expression.Text;
				}
			}
		}
		#endregion

        private void synEditor_Resize( object sender, EventArgs e )
        {
            // Makes the control follow the inner editor's height whenever it resizes.
            this.Height = synEditor.Height;
        }

		#region Syntax Editor Event Handlers
		// activates the auto-complete list
        private void synEditor_Trigger( object sender, ActiproSoftware.SyntaxEditor.TriggerEventArgs e ) 
		{
			// clear the intelliprompt auto-complete list
			IntelliPromptMemberList list = synEditor.IntelliPrompt.MemberList;
			// Cleared on each trigger so that completions from an earlier trigger do not remain in
			// the list.
			list.Clear();

			// get some information about the current context of the cursor
			string prefix = "";
			string suffix = "";
			string[] queries = null;

			// These keys match the KeyPressTrigger names registered in AddReferenceTriggers.
			switch( e.Trigger.Key )
			{
				// Raised by '$' in the default state. Each top-level node name is offered and
				// inserted wrapped in brackets, so choosing "Orders" yields "$[Orders]".
				case "ReferenceTrigger":

					IExpressionResolver resolver = this.Expression.ExpressionResolver;

					// get a list of objects in the current context
					queries = this.Expression.ExpressionResolver.GetNodeNames();

					prefix = "[";
					suffix = "]";

					break;

				// Raised by ':', '/' or '@' inside a reference. The reference text typed so far is
				// rebuilt from tokens and passed to the resolver.
				case "ReferenceMemberTrigger":
				case "XPathElementTrigger":
				case "XPathAttributeTrigger":

					// gather the current reference
					ActiproSoftware.SyntaxEditor.TokenStream stream = synEditor.Document.GetTokenStream( synEditor.Document.Tokens.IndexOf( synEditor.Document.CurrentView.Selection.EndOffset ) );

					string text = String.Empty;

					// Walks backwards, prepending each token's text, until the "$[" start token.
					// That token is not included, and setting Position to 0 ends the loop.
					while ( stream.Position > 0 )
					{
						Token token = stream.ReadReverse();

						switch ( token.Key )
						{
							case "ReferenceStartToken":
								stream.Position = 0;
								break;

							default:
								text = token.Text + text;
								break;
						}
					}
					
                    // Splits at the first colon only. "Orders:Lines/x" becomes "Orders" and
                    // "Lines/x"; without a colon the second argument is "".
                    string[] parts = text.Split( new char[] { ':' }, 2 );

					// These completions are inserted as plain text because prefix stays empty in
					// this branch.
					queries = this.Expression.ExpressionResolver.GetQueries( parts[0], parts.Length > 1 ? parts[1] : "" );

					break;
			}

			// populate the list (if possible)
			if ( queries != null )
			{
				foreach ( string query in queries )
				{
					// An empty prefix means a plain item. Otherwise the prefix and suffix are
					// wrapped around the inserted text.
					if ( prefix.Length == 0 )
					{
						list.Add( new IntelliPromptMemberListItem( query, -1 ) );
					}
					else
					{
						list.Add( new IntelliPromptMemberListItem( query, -1, "", prefix + query, suffix ) );
					}
				}
			}

			// If the resolver returned null or nothing, no list is shown.
			if ( list.Count > 0 )
			{
				list.Show();
			}
		}

		// fires the ExpressionChanged event if the current content has been modified
		private void synEditor_TextChanged( object sender, ActiproSoftware.SyntaxEditor.DocumentModificationEventArgs e )
		{
			// update the expression
			if ( this.Expression != null && this.Expression.Text != synEditor.Text )
			{
				// Compares first, so the Expression is assigned only when the text really differs.
				this.Expression.Text = synEditor.Text;
			}

			// Fires on every modification, even when no Expression is set.
			FireExpressionChanged();
		}
		#endregion

		#region Private properties
		/// <summary>
		/// fetches the IExpressionResolver for the current expression
		/// </summary>
		private IExpressionResolver Resolver
		{
			get
			{
				// Throws ApplicationException instead of returning null when the expression has no
				// resolver.
				IExpressionResolver resolver = this.Expression.ExpressionResolver;

				if ( resolver == null )
				{
					throw new ApplicationException( "Expression has no reference to an IExpressionResolver." );
				}

				return resolver;
			}
		}
		#endregion

		#region Private methods
		// updates the editor according to the expression type
		private void switchSyntaxType()
		{
			SyntaxType type = GetSyntaxType( this.Expression );

			// Every SyntaxType returned by GetSyntaxType was registered in the static constructor.
			synEditor.Language = (SyntaxLanguage) syntaxLanguages[type];
		}

		// determines syntaxtype for the supplied expression
		private SyntaxType GetSyntaxType( object expr )
		{
			// The first matching check wins, so an object that is several of these types maps to
			// the earliest one listed.
			if ( expr is VBExpression )
			{
				return SyntaxType.VBExpression;
			}
			else if ( expr is SQLExpression )
			{
				return SyntaxType.SQL;
			}
			else if ( expr is ComplexTextExpression )
			{
				return SyntaxType.ComplexText;
			}
			else if ( expr is SimpleObjectExpression )
			{
				return SyntaxType.SimpleText;
			}
			else if ( expr is Expression )
			{
				return SyntaxType.Text;
			}
			else
			{
				// Null and non-Expression objects fall back to Text.
				return SyntaxType.Text;
			}
		}
		#endregion

		#region Static methods
		// loads the specified language from xml
		private static SyntaxLanguage LoadLanguage( string name )
		{
			Assembly assembly = Assembly.GetExecutingAssembly();

			// The name must equal the embedded resource's manifest name, or
			// GetManifestResourceStream finds nothing.
			string resourceName = String.Format( "GarbeNo.PDFMergician2.Expressions.UI.{0}", name );
			Stream stream = assembly.GetManifestResourceStream( resourceName );

			SyntaxLanguage language = SyntaxLanguage.LoadFromXml( stream, 0 );
			// The stream is closed once the XML has been parsed into the language.
			stream.Close();

			return language;
		}

		/// <summary>
		/// returns an instance of a new plaintext SyntaxLanguage
		/// </summary>
		/// <param name="key">the unique language key</param>
		/// <returns>a new language instance</returns>
		private static SyntaxLanguage GetNewPlainTextLanguage( string key )
		{
			// The key names the language. PlainText's styles and lexical states are copied in, so
			// "DefaultState" and "DefaultStyle" can be looked up later.
			SyntaxLanguage language = new SyntaxLanguage( key, false );

			foreach ( HighlightingStyle style in SyntaxLanguage.PlainText.HighlightingStyles )
			{
				language.HighlightingStyles.Add( style );
			}

			foreach ( LexicalState state in SyntaxLanguage.PlainText.LexicalStates )
			{
				language.LexicalStates.Add( state );
			}

			language.DefaultLexicalState = language.LexicalStates[ "DefaultState" ];

			// Ends the language's update batch.
			language.IsUpdating = false;

			return language;
		}

		/// <summary>
		/// sets up the specified language to listen for user input
		/// </summary>
		/// <param name="language"></param>
		private static void AddReferenceTriggers( SyntaxLanguage language )
		{
			// Groups the changes below into one update batch, which is closed at the end of the
			// method.
			language.IsUpdating = true;

			// set up the event to listen for user input for field references
			KeyPressTrigger trigger = new KeyPressTrigger( "ReferenceTrigger", false, '$' );

			// '$' triggers completion only outside references, in the default state.
			trigger.ValidLexicalStates.Add( language.LexicalStates["DefaultState"] );

			language.Triggers.Add( trigger );

			// setup syntax for reference instructions
            language.HighlightingStyles.Add( new HighlightingStyle( "ReferenceStyle", null, Color.DarkKhaki, Color.FloralWhite, false, false, false ) );
			language.HighlightingStyles.Add( new HighlightingStyle( "ReferenceDelimiterStyle", null, Color.DarkRed, Color.FloralWhite, false, false, false ) );
			language.HighlightingStyles.Add( new HighlightingStyle( "ReferenceSplitStyle", null, Color.DarkRed, Color.FloralWhite, false, false, false ) );
			language.HighlightingStyles.Add( new HighlightingStyle( "ReferenceBracketStyle", null, Color.DarkBlue, Color.FloralWhite, false, false, false ) );

			LexicalState referenceState = new LexicalState( "ReferenceState" );

			referenceState.DefaultTokenKey = "ReferenceDirectiveDefaultToken";
			referenceState.DefaultHighlightingStyle = language.HighlightingStyles[ "ReferenceStyle" ];

			language.LexicalStates.Add( referenceState );

			// Inserted first among DefaultState's children, so "$[" is tried ahead of any other
			// child state.
			language.LexicalStates["DefaultState"].ChildLexicalStates.Insert( 0, referenceState ); 

			referenceState.LexicalScopes.Add( new LexicalScope() );

            // A reference runs from "$[" to "]", and ':' inside it is highlighted as a split
            // token.
            referenceState.LexicalScopes[0].StartLexicalPatternGroup = new LexicalPatternGroup( LexicalPatternType.Explicit, "ReferenceStartToken", language.HighlightingStyles[ "ReferenceDelimiterStyle" ], '$'.ToString() + '['.ToString() );
            referenceState.LexicalScopes[0].EndLexicalPatternGroup   = new LexicalPatternGroup( LexicalPatternType.Explicit, "ReferenceEndToken",   language.HighlightingStyles[ "ReferenceDelimiterStyle" ], ']'.ToString() );
			LexicalPatternGroup splitTokens = new LexicalPatternGroup( LexicalPatternType.Explicit, "ReferenceSplitToken", language.HighlightingStyles[ "ReferenceSplitStyle" ], ':'.ToString() );

			referenceState.LexicalPatternGroups.Add( splitTokens );

			// Nested brackets get their own state. In "$[a[1]]" the inner "]" closes the bracket
			// scope, not the reference.
			LexicalState bracketState = new LexicalState( "BalancedBracketState" );

			bracketState.DefaultTokenKey = "BalancedBracketDefaultToken";
			bracketState.DefaultHighlightingStyle = language.HighlightingStyles[ "ReferenceBracketStyle" ];
			// After a bracket scope closes, lexing returns to the reference state.
			bracketState.LexicalStateTransitionLexicalState = referenceState;

			language.LexicalStates.Add( bracketState );

			language.LexicalStates["ReferenceState"].ChildLexicalStates.Insert( 0, bracketState ); 

			bracketState.LexicalScopes.Add( new LexicalScope() );

            bracketState.LexicalScopes[0].StartLexicalPatternGroup = new LexicalPatternGroup( LexicalPatternType.Explicit, "StartBracketToken", language.HighlightingStyles[ "ReferenceBracketStyle" ], '['.ToString() );
            bracketState.LexicalScopes[0].EndLexicalPatternGroup   = new LexicalPatternGroup( LexicalPatternType.Explicit, "CloseBracketToken", language.HighlightingStyles[ "ReferenceBracketStyle" ], ']'.ToString() );

            // add member reference trigger
            KeyPressTrigger memberTrigger = new KeyPressTrigger( "ReferenceMemberTrigger", false, ':' );
            // ':', '/' and '@' trigger completion only while inside a reference.
            memberTrigger.ValidLexicalStates.Add( language.LexicalStates["ReferenceState"] );

            language.Triggers.Add( memberTrigger );

            // add xpath trigger
            KeyPressTrigger xpElementTrigger = new KeyPressTrigger( "XPathElementTrigger", false, '/' );
            xpElementTrigger.ValidLexicalStates.Add( language.LexicalStates["ReferenceState"] );

            language.Triggers.Add( xpElementTrigger );

            KeyPressTrigger xpAttributeTrigger = new KeyPressTrigger( "XPathAttributeTrigger", false, '@' );
            xpAttributeTrigger.ValidLexicalStates.Add( language.LexicalStates["ReferenceState"] );

            language.Triggers.Add( xpAttributeTrigger );

			language.IsUpdating = false;
		}

		/// <summary>
		/// adds the VB.Net syntax into the given language
		/// </summary>
		/// <param name="language"></param>
		private static void AddEmbeddedVBNet( SyntaxLanguage language )
		{
			// Each call loads a fresh VB.NET language from its resource and gives it its own
			// reference triggers.
			SyntaxLanguage vbExpression = LoadLanguage( "VBDotNet.xml" );
			AddReferenceTriggers( vbExpression );

			language.IsUpdating = true;

			language.HighlightingStyles.Add( new HighlightingStyle( "ExpressionDelimiterStyle", null, Color.Black, Color.Yellow, false, false, false ) );

			LexicalState expressionState = new LexicalState( "ExpressionDirectiveState" );

			expressionState.DefaultTokenKey = "ExpressionDirectiveDefaultToken";
			expressionState.DefaultHighlightingStyle = language.HighlightingStyles[ "DefaultStyle" ];
			// Text between '{' and '}' is lexed with VB.NET's default state, so in "{1+2}" the
			// "1+2" is highlighted as VB.NET.
			expressionState.LexicalStateTransitionLexicalState = vbExpression.LexicalStates[ "DefaultState" ];

			language.LexicalStates.Add( expressionState );

			// Inserted first among DefaultState's children, so '{' is tried ahead of the reference
			// state added earlier.
			language.LexicalStates[ "DefaultState" ].ChildLexicalStates.Insert( 0, expressionState ); 

			expressionState.LexicalScopes.Add( new LexicalScope() );

            expressionState.LexicalScopes[0].StartLexicalPatternGroup = new LexicalPatternGroup( LexicalPatternType.Explicit, "ExpressionStartToken", language.HighlightingStyles[ "ExpressionDelimiterStyle" ], '{'.ToString() );
            expressionState.LexicalScopes[0].EndLexicalPatternGroup   = new LexicalPatternGroup( LexicalPatternType.Explicit, "ExpressionEndToken", language.HighlightingStyles[ "ExpressionDelimiterStyle" ], '}'.ToString() );

			language.IsUpdating = false;
		}		
		#endregion

        private void synEditor_DocumentModifiedChanged( object sender, System.EventArgs e )
        {
            // Listeners are notified by text changes and also whenever the document's modified
            // flag flips.
            FireExpressionChanged();
        }

		#region Event Firing
		/// <summary>
		/// notify listeners that the expression has changed
		/// </summary>
		private void FireExpressionChanged()
		{
			// With no subscribers nothing is raised. Otherwise the sender is this control, with
			// empty EventArgs.
			if ( ExpressionChangedEvent != null )
			{
				ExpressionChangedEvent( this, new EventArgs() );
			}
		}
		#endregion
    }
}
