/*
 * Names six kinds of syntax; Text is first, so it is the default value.
 */
namespace GarbeNo.PDFMergician.Expressions.UI
{
	public enum SyntaxType
	{
		Text,
		SimpleText,
		ComplexText,
		VBExpression,
		XPath,
		SQL
	}
}
