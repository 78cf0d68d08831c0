/*
 * Holds one log entry: the node that raised it, its severity and its text. Text returns the stored
 * format string as given, without applying any formatting.
 */
using System;

namespace GarbeNo.PDFMergician.Core
{
	public class Message
	{
		Severity severity;
		MergeNode mergeNode;
		string format;

		public Message(MergeNode mergeNode, Severity severity, string format)
		{
			this.mergeNode = mergeNode;
			this.severity = severity;
			this.format = format;
		}

		public Severity Severity
		{
			get
			{
				return severity;
			}
		}

		public MergeNode MergeNode
		{
			get
			{
				return mergeNode;
			}
		}

		public String Text
		{
			get
			{
				return format;
			}
		}

		public String ResourceID
		{
			get
			{
				return "";
			}
		}
	}
}
