/*
 * An expression resolver over a Core page that offers the page's node names plus one placeholder
 * node, DATANAME, whose single query is FIELDNAME, so expressions can name a data-source field.
 * Queries for any other node are passed on to the page. Node lookup, data-type lookup and query
 * resolution all return null.
 */
using System;
using System.Collections;

using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Controls
{
	public class SurrogateField : IExpressionResolver
	{
		internal const string DATANAME = "<datasource>";
		internal const string FIELDNAME = "<field>";

		private GarbeNo.PDFMergician.Core.Page page;

		public SurrogateField(GarbeNo.PDFMergician.Core.Page page)
		{
			this.page =  page;
		}
		#region IExpressionResolver Members

		public GarbeNo.PDFMergician.Expressions.IExpressionResolver FindNode(string nodeName)
		{
			return null;
		}

		public Type GetDataType(string query)
		{
			return null;
		}

		public string[] GetNodeNames()
		{
			string[] nodeNames = page.GetNodeNames();

			ArrayList t = new ArrayList();
			foreach (string nodeName in nodeNames)
			{
				t.Add(nodeName);
			}

			// The placeholder is added after all of the page's own node names.
			t.Add(DATANAME);

			return t.ToArray(typeof (string)) as string[];
		}

		public string[] GetQueries(string nodeName, string query)
		{
			// Any name other than DATANAME, including null, goes to the page.
			if (nodeName != DATANAME)
			{
				return page.GetQueries(nodeName, query);
			}

			return new string[] { FIELDNAME };
		}

		public object ResolveQuery(string query)
		{
			return null;
		}

		public void Preview()
		{
		}

		public void SetDirty()
		{
		}

		#endregion
	}
}
