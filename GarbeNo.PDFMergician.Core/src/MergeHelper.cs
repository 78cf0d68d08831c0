using System;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Severity type to indicate level logged message.
	/// </summary>
	public enum Severity
	{
		/// <summary>
		/// Implicit values run 0 to 3 in declaration order, so inserting a member renumbers every
		/// member after it.
		/// </summary>
		Info,
		Diagnostics,
		Warning,
		Error
	}

    /// <summary>
    /// None has the implicit value 0, so an unset mode is None.
    /// </summary>
    public enum SecurityMode
    {
        None,
        Bit40,
        Bit128
    }

	#region BindingMethod
	/// <summary>
	/// Unspecified is value 0, so it is the default for any uninitialised field.
	/// </summary>
	public enum BindingMethod
	{
		Unspecified,
		Boolean,
		Option
	}
	#endregion BindingMethod

	#region MergeNodeVisitor
	/// <summary>
	/// Represents a method that visits a merge node.
	/// </summary>
	public delegate void MergeNodeVisitor(MergeNode child);
	#endregion MergeNodeVisitor

	#region NameChangedEventHandler
	/// <summary>
	/// Represents the method that will handle the NameChanged event.
	/// </summary>
	public delegate void NameChangedEventHandler(Object sender, NameChangedEventArgs e);
	#endregion NameChangedEventHandler

	#region ContextNodeType
	/// <summary>
	/// Describes types of nodes which may be part of the current query context.
	/// </summary>
	public enum ContextNodeType
	{
		/// <summary>
		/// A merge node that is a document.
		/// </summary>
		Document,
		/// <summary>
		/// A merge node that has a child.
		/// </summary>
		ParentNode
	}
	#endregion ContextNodeType

    #region MessageEventHandler
    /// <summary>
    /// Represents the method that will handle the Message event.
    /// </summary>
    public delegate void MessageEventHandler(Object sender, MessageEventArgs e);
    #endregion MessageEventHandler

    #region DocumentEventHandler
    /// <summary>
    /// Represents the method that will handle the Document event.
    /// </summary>
    public delegate void DocumentEventHandler(Object sender, DocumentEventArgs e);
    #endregion DocumentEventHandler

    #region ChildEventHandler
    /// <summary>
    /// Represents the method that will handle the Child changed event.
    /// </summary>
    public delegate void ChildEventHandler(Object sender, ChildEventArgs args);

	#endregion ChildEventHandler

	#region ParameterType
	/// <summary>
	/// The lowercase names are what ToString produces and what a case-sensitive Enum.Parse expects,
	/// so renaming changes their text form.
	/// </summary>
	public enum ParameterType
	{
		text,
		boolean,
		date,
		time,
		number,
		fractional
	}
	#endregion // ParameterType
}
