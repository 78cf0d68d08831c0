// Stands in for the commercial SyntaxEditor control (namespaces ActiproSoftware.SyntaxEditor and
// ActiproSoftware.WinUICore). Written from its callers in this repo (the expression editor, 005):
// only the members they use, on a WinForms RichTextBox.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace ActiproSoftware.WinUICore
{
	public class ViewSplitter
	{
		public enum UIViewSplitterType { None }
	}
}

namespace ActiproSoftware.SyntaxEditor
{
	public enum OutliningMode { None }
	public enum LexicalPatternType { Explicit }

	public delegate void TriggerEventHandler( object sender, TriggerEventArgs e );
	public delegate void DocumentModificationEventHandler( object sender, DocumentModificationEventArgs e );

	public class TriggerEventArgs : EventArgs
	{
		public TriggerEventArgs( KeyPressTrigger trigger ) { Trigger = trigger; }
		public KeyPressTrigger Trigger { get; private set; }
	}

	public class DocumentModificationEventArgs : EventArgs {}

	public interface IKeyed { string Key { get; } }

	// A list that is also looked up by key.
	public class KeyedList<T> : List<T> where T : class, IKeyed
	{
		public T this[ string key ] { get { return Find( x => x.Key == key ); } }
	}

	#region Language
	public class HighlightingStyle : IKeyed
	{
		// Empty colours mean the editor's own colours.
		public HighlightingStyle( string key, string name, Color foreColor, Color backColor, bool bold, bool italic, bool underline )
		{
			// name, bold, italic and underline are dropped here, so text is only coloured. The
			// library's HighlightingStyle keeps these settings and draws them.
			Key = key;
			ForeColor = foreColor;
			BackColor = backColor;
		}
		public string Key { get; private set; }
		public Color ForeColor { get; private set; }
		public Color BackColor { get; private set; }
	}

	public class LexicalPatternGroup
	{
		internal string TokenKey;
		internal HighlightingStyle Style;
		string[] patterns;

		// Explicit patterns, separated by white space.
		public LexicalPatternGroup( LexicalPatternType type, string tokenKey, HighlightingStyle style, string patterns )
		{
			TokenKey = tokenKey;
			Style = style;
			this.patterns = patterns.Split( new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries );
		}

		// The length of the pattern found at pos, 0 if none. Word patterns match whole words, in any case.
		internal int Match( string text, int pos )
		{
			foreach ( string p in patterns )
			{
				if ( pos + p.Length <= text.Length && String.Compare( text, pos, p, 0, p.Length, StringComparison.OrdinalIgnoreCase ) == 0
					&& !( IsWord( p[0] ) && pos > 0 && IsWord( text[pos - 1] ) )
					&& !( IsWord( p[p.Length - 1] ) && pos + p.Length < text.Length && IsWord( text[pos + p.Length] ) ) )
					return p.Length;
			}
			return 0;
		}

		static bool IsWord( char c ) { return Char.IsLetterOrDigit( c ) || c == '_'; }
	}

	public class LexicalScope
	{
		public LexicalPatternGroup StartLexicalPatternGroup { get; set; }
		public LexicalPatternGroup EndLexicalPatternGroup { get; set; }
	}

	public class LexicalState : IKeyed
	{
		public LexicalState( string key ) { Key = key; }
		public string Key { get; private set; }
		public string DefaultTokenKey { get; set; }
		public HighlightingStyle DefaultHighlightingStyle { get; set; }
		// When set, the text inside this state's scope is lexed by that state.
		public LexicalState LexicalStateTransitionLexicalState { get; set; }
		public List<LexicalState> ChildLexicalStates { get; } = new List<LexicalState>();
		public List<LexicalScope> LexicalScopes { get; } = new List<LexicalScope>();
		public List<LexicalPatternGroup> LexicalPatternGroups { get; } = new List<LexicalPatternGroup>();
	}

	public class KeyPressTrigger
	{
		internal char Character;
		public KeyPressTrigger( string key, bool ignoreCase, char character )
		{
			Key = key;
			// ignoreCase is dropped in this stub, so the trigger fires only for the exact
			// character.
			Character = character;
		}
		public string Key { get; private set; }
		public List<LexicalState> ValidLexicalStates { get; } = new List<LexicalState>();
	}

	public class SyntaxLanguage
	{
		public SyntaxLanguage( string key, bool secure ) {}
		public KeyedList<HighlightingStyle> HighlightingStyles { get; } = new KeyedList<HighlightingStyle>();
		public KeyedList<LexicalState> LexicalStates { get; } = new KeyedList<LexicalState>();
		public List<KeyPressTrigger> Triggers { get; } = new List<KeyPressTrigger>();
		public LexicalState DefaultLexicalState { get; set; }
		public bool IsUpdating { get; set; }

		// A new language on each call, so that languages built from it share no states.
		public static SyntaxLanguage PlainText
		{
			get
			{
				SyntaxLanguage language = new SyntaxLanguage( "PlainText", false );
				language.HighlightingStyles.Add( new HighlightingStyle( "DefaultStyle", null, Color.Empty, Color.Empty, false, false, false ) );
				language.LexicalStates.Add( new LexicalState( "DefaultState" ) { DefaultTokenKey = "DefaultToken", DefaultHighlightingStyle = language.HighlightingStyles[0] } );
				language.DefaultLexicalState = language.LexicalStates[0];
				return language;
			}
		}

		// Reads <Language Key=""><Style Key="" ForeColor="" BackColor=""/>
		// <State Key="" TokenKey="" Style=""><Patterns TokenKey="" Style="">word word</Patterns></State></Language>.
		// Colours are HTML names or #RRGGBB. The first state is the default state.
		public static SyntaxLanguage LoadFromXml( Stream stream, int encryptionKey )
		{
			// encryptionKey is ignored and only plain XML is read, whereas the library uses the
			// key to load an encrypted language definition.
			XmlDocument doc = new XmlDocument();
			doc.Load( stream );
			SyntaxLanguage language = new SyntaxLanguage( doc.DocumentElement.GetAttribute( "Key" ), false );
			foreach ( XmlElement e in doc.DocumentElement.SelectNodes( "Style" ) )
				language.HighlightingStyles.Add( new HighlightingStyle( e.GetAttribute( "Key" ), null, ToColor( e, "ForeColor" ), ToColor( e, "BackColor" ), false, false, false ) );
			foreach ( XmlElement e in doc.DocumentElement.SelectNodes( "State" ) )
			{
				LexicalState state = new LexicalState( e.GetAttribute( "Key" ) ) { DefaultTokenKey = e.GetAttribute( "TokenKey" ), DefaultHighlightingStyle = language.HighlightingStyles[e.GetAttribute( "Style" )] };
				foreach ( XmlElement g in e.SelectNodes( "Patterns" ) )
					state.LexicalPatternGroups.Add( new LexicalPatternGroup( LexicalPatternType.Explicit, g.GetAttribute( "TokenKey" ), language.HighlightingStyles[g.GetAttribute( "Style" )], g.InnerText ) );
				language.LexicalStates.Add( state );
			}
			language.DefaultLexicalState = language.LexicalStates[0];
			return language;
		}

		static Color ToColor( XmlElement e, string name )
		{
			string value = e.GetAttribute( name );
			return value.Length == 0 ? Color.Empty : ColorTranslator.FromHtml( value );
		}

		// Splits the text into tokens: scope start and end tokens, pattern tokens, and the state's default tokens between them.
		internal TokenCollection Lex( string text )
		{
			TokenCollection tokens = new TokenCollection();
			Stack<KeyValuePair<LexicalState, LexicalScope>> outer = new Stack<KeyValuePair<LexicalState, LexicalScope>>();
			LexicalState state = DefaultLexicalState;
			LexicalScope scope = null;
			int pos = 0, start = 0, n;

			Action<string, int, LexicalState, HighlightingStyle> add = ( key, length, s, style ) =>
			{
				if ( pos > start )
					tokens.Add( new Token( state.DefaultTokenKey, text.Substring( start, pos - start ), start, state, state.DefaultHighlightingStyle ) );
				tokens.Add( new Token( key, text.Substring( pos, length ), pos, s, style ) );
				start = pos += length;
			};

			while ( pos < text.Length )
			{
				if ( scope != null && ( n = scope.EndLexicalPatternGroup.Match( text, pos ) ) > 0 )
				{
					add( scope.EndLexicalPatternGroup.TokenKey, n, state, scope.EndLexicalPatternGroup.Style );
					state = outer.Peek().Key;
					scope = outer.Pop().Value;
					continue;
				}
				LexicalState child = null;
				foreach ( LexicalState c in state.ChildLexicalStates )
				{
					foreach ( LexicalScope sc in c.LexicalScopes )
					{
						if ( child == null && ( n = sc.StartLexicalPatternGroup.Match( text, pos ) ) > 0 )
						{
							child = c.LexicalStateTransitionLexicalState ?? c;
							add( sc.StartLexicalPatternGroup.TokenKey, n, child, sc.StartLexicalPatternGroup.Style );
							outer.Push( new KeyValuePair<LexicalState, LexicalScope>( state, scope ) );
							state = child;
							scope = sc;
						}
					}
				}
				if ( child != null )
					continue;
				LexicalPatternGroup group = state.LexicalPatternGroups.Find( g => g.Match( text, pos ) > 0 );
				if ( group != null )
					add( group.TokenKey, group.Match( text, pos ), state, group.Style );
				else
					pos++;
			}
			if ( pos > start )
				tokens.Add( new Token( state.DefaultTokenKey, text.Substring( start ), start, state, state.DefaultHighlightingStyle ) );
			return tokens;
		}
	}
	#endregion

	#region Document and tokens
	public class Token
	{
		internal int StartOffset;
		internal LexicalState State;
		internal HighlightingStyle Style;

		internal Token( string key, string text, int startOffset, LexicalState state, HighlightingStyle style )
		{
			Key = key;
			Text = text;
			StartOffset = startOffset;
			State = state;
			Style = style;
		}
		public string Key { get; private set; }
		public string Text { get; private set; }
		internal int EndOffset { get { return StartOffset + Text.Length; } }
	}

	public class TokenCollection : List<Token>
	{
		// The index of the token holding the offset; Count at the end of the text.
		public int IndexOf( int offset )
		{
			int index = FindIndex( t => offset < t.EndOffset );
			return index < 0 ? Count : index;
		}
	}

	public class TokenStream
	{
		TokenCollection tokens;
		internal TokenStream( TokenCollection tokens, int position )
		{
			this.tokens = tokens;
			Position = position;
		}
		public int Position { get; set; }
		public Token ReadReverse() { return tokens[--Position]; }
	}

	public class Selection
	{
		SyntaxEditor editor;
		internal Selection( SyntaxEditor editor ) { this.editor = editor; }
		public int EndOffset { get { return editor.SelectionStart + editor.SelectionLength; } }
	}

	public class EditorView
	{
		internal EditorView( SyntaxEditor editor ) { Selection = new Selection( editor ); }
		public Selection Selection { get; private set; }
	}

	public class Document
	{
		SyntaxEditor editor;
		string lexed;
		TokenCollection tokens;

		internal Document( SyntaxEditor editor )
		{
			this.editor = editor;
			CurrentView = new EditorView( editor );
		}
		public EditorView CurrentView { get; private set; }

		public TokenCollection Tokens
		{
			get
			{
				string text = editor.Text;
				if ( tokens == null || text != lexed )
				{
					tokens = editor.Language.Lex( text );
					lexed = text;
				}
				return tokens;
			}
		}

		public TokenStream GetTokenStream( int index ) { return new TokenStream( Tokens, index ); }
		internal void Reset() { tokens = null; }
	}
	#endregion

	#region IntelliPrompt
	public class IntelliPromptMemberListItem
	{
		internal string PreText, PostText;
		public IntelliPromptMemberListItem( string text, int imageIndex ) : this( text, imageIndex, "", text, "" ) {}
		// Picking the item inserts preText before the caret and postText after it.
		public IntelliPromptMemberListItem( string text, int imageIndex, string description, string preText, string postText )
		{
			// imageIndex and description are dropped, so the popup lists text only, without the
			// icons and descriptions the library's member list shows.
			Text = text;
			PreText = preText;
			PostText = postText;
		}
		public string Text { get; private set; }
		public override string ToString() { return Text; }
	}

	public class IntelliPromptMemberList : List<IntelliPromptMemberListItem>
	{
		SyntaxEditor editor;
		internal IntelliPromptMemberList( SyntaxEditor editor ) { this.editor = editor; }

		// Pops up the items under the caret. Enter or a double click inserts one; Escape or leaving closes.
		public void Show()
		{
			Form popup = new Form();
			ListBox listBox = new ListBox();
			listBox.Dock = DockStyle.Fill;
			listBox.IntegralHeight = false;
			listBox.Items.AddRange( ToArray() );
			listBox.SelectedIndex = 0;
			popup.FormBorderStyle = FormBorderStyle.None;
			popup.ShowInTaskbar = false;
			popup.StartPosition = FormStartPosition.Manual;
			popup.Controls.Add( listBox );
			Point caret = editor.GetPositionFromCharIndex( Math.Max( 0, editor.SelectionStart - 1 ) );
			popup.Bounds = new Rectangle( editor.PointToScreen( new Point( caret.X, caret.Y + editor.Font.Height + 2 ) ), new Size( 200, Math.Min( Count, 8 ) * listBox.ItemHeight + 4 ) );

			bool closed = false;
			Action<bool> close = insert =>
			{
				if ( closed )
					return;
				closed = true;
				IntelliPromptMemberListItem item = (IntelliPromptMemberListItem) listBox.SelectedItem;
				popup.Close();
				editor.Focus();
				if ( insert && item != null )
				{
					editor.SelectedText = item.PreText + item.PostText;
					editor.SelectionStart -= item.PostText.Length;
				}
			};
			listBox.DoubleClick += ( s, e ) => close( true );
			listBox.KeyDown += ( s, e ) =>
			{
				if ( e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape )
					close( e.KeyCode == Keys.Enter );
			};
			popup.Deactivate += ( s, e ) => close( false );
			popup.Show( editor.FindForm() );
			listBox.Focus();
		}
	}

	public class IntelliPrompt
	{
		internal IntelliPrompt( SyntaxEditor editor ) { MemberList = new IntelliPromptMemberList( editor ); }
		public IntelliPromptMemberList MemberList { get; private set; }
	}
	#endregion

	public class SyntaxEditor : RichTextBox
	{
		SyntaxLanguage language = SyntaxLanguage.PlainText;
		bool highlighting, modified;

		public SyntaxEditor()
		{
			Document = new Document( this );
			IntelliPrompt = new IntelliPrompt( this );
		}

		#region Design properties, kept but not drawn
		public bool AutoScroll { get; set; }
		public bool BracketHighlightingVisible { get; set; }
		public bool ContentDividersVisible { get; set; }
		public bool IndentationGuidesVisible { get; set; }
		public bool IndicatorMarginVisible { get; set; }
		public int IndicatorMarginWidth { get; set; }
		public bool LineModificationMarkingEnabled { get; set; }
		public int LineNumberMarginWidth { get; set; }
		public OutliningMode OutliningMode { get; set; }
		public int SelectionMarginWidth { get; set; }
		public ActiproSoftware.WinUICore.ViewSplitter.UIViewSplitterType SplitterType { get; set; }
		#endregion

		public new event DocumentModificationEventHandler TextChanged;
		public event TriggerEventHandler Trigger;
		public event EventHandler DocumentModifiedChanged;

		public Document Document { get; private set; }
		public IntelliPrompt IntelliPrompt { get; private set; }

		public SyntaxLanguage Language
		{
			get { return language; }
			set
			{
				language = value;
				Document.Reset();
				Highlight();
			}
		}

		protected override void OnHandleCreated( EventArgs e )
		{
			base.OnHandleCreated( e );
			Highlight();
		}

		// A single line editor is one line high.
		protected override void SetBoundsCore( int x, int y, int width, int height, BoundsSpecified specified )
		{
			base.SetBoundsCore( x, y, width, Multiline ? height : Font.Height + 6, specified );
		}

		protected override void OnTextChanged( EventArgs e )
		{
			base.OnTextChanged( e );
			if ( highlighting )
				return;
			Highlight();
			if ( TextChanged != null )
				TextChanged( this, new DocumentModificationEventArgs() );
			if ( !modified )
			{
				modified = true;
				if ( DocumentModifiedChanged != null )
					DocumentModifiedChanged( this, e );
			}
		}

		// Types the character, then fires the language's trigger for it if the character lies in a valid state.
		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			base.OnKeyPress( e );
			if ( e.KeyChar == '\r' && !Multiline )
				e.Handled = true;
			KeyPressTrigger trigger = language.Triggers.Find( t => t.Character == e.KeyChar );
			if ( e.Handled || ReadOnly || trigger == null )
				return;
			e.Handled = true;
			SelectedText = e.KeyChar.ToString();
			TokenCollection tokens = Document.Tokens;
			LexicalState state = tokens[tokens.IndexOf( SelectionStart - 1 )].State;
			// States count by key, so a state of an embedded language counts as its namesake.
			if ( Trigger != null && trigger.ValidLexicalStates.Exists( s => s.Key == state.Key ) )
				Trigger( this, new TriggerEventArgs( trigger ) );
		}

		// Colours each token with its style.
		void Highlight()
		{
			highlighting = true;
			int start = SelectionStart, length = SelectionLength;
			foreach ( Token token in Document.Tokens )
			{
				Select( token.StartOffset, token.Text.Length );
				HighlightingStyle style = token.Style;
				SelectionColor = style == null || style.ForeColor.IsEmpty ? ForeColor : style.ForeColor;
				SetSelectionBackColor( style == null || style.BackColor.IsEmpty ? BackColor : style.BackColor );
			}
			Select( start, length );
			highlighting = false;
			Invalidate();
		}

		// Mono's RichTextBox keeps SelectionBackColor without drawing it, so there the colour goes to its text document.
		static readonly FieldInfo monoDocument = typeof( TextBoxBase ).GetField( "document", BindingFlags.NonPublic | BindingFlags.Instance );

		void SetSelectionBackColor( Color color )
		{
			SelectionBackColor = color;
			if ( monoDocument == null )
				return;
			object document = monoDocument.GetValue( this );
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
			object start = document.GetType().GetField( "selection_start", flags ).GetValue( document ), end = document.GetType().GetField( "selection_end", flags ).GetValue( document );
			FieldInfo line = start.GetType().GetField( "line", flags ), pos = start.GetType().GetField( "pos", flags );
			MethodInfo format = document.GetType().GetMethod( "FormatText", flags );
			format.Invoke( document, new object[] { line.GetValue( start ), (int) pos.GetValue( start ) + 1, line.GetValue( end ), (int) pos.GetValue( end ) + 1,
				null, Color.Empty, color, Enum.ToObject( format.GetParameters()[7].ParameterType, 2 ) } );
		}
	}
}
