/*
 * Wraps a private ArrayList so ReferenceItem entries are added, inserted, found and removed
 * through typed members, while the ICollection members forward to that same list. Every member
 * delegates to the one referenceItems field, so bad indexes and nulls behave as ArrayList handles
 * them.
 */
using System;
using System.Collections;
namespace GarbeNo.PDFMergician.Expressions.UI
{
	public class ReferenceItemList : ICollection
	{
		#region  CollectionsBase

		ArrayList referenceItems = new ArrayList();

		public bool IsReadOnly 
		{ 
			get { return referenceItems.IsReadOnly; } 
		}

		public ReferenceItem this[int index] 
		{ 
			// The cast cannot fail because only typed members write the private list; a stored
			// null comes back as null.
			get { return ((ReferenceItem)(referenceItems[index])); } 
			set { referenceItems[index] = value; } 
		}

		public void RemoveAt(int index) 
		{ 
			referenceItems.RemoveAt(index); 
		}

		public void Insert(int index, ReferenceItem value) 
		{ 
			referenceItems.Insert(index, value); 
		}

		public void Remove(ReferenceItem value) 
		{ 
			// Removes only the first match, and an absent item is ignored without error.
			referenceItems.Remove(value); 
		}

		public bool Contains(ReferenceItem value) 
		{ 
			// ReferenceItem does not override Equals, so matching is by reference, not by equal
			// text.
			return referenceItems.Contains(value); 
		}

		public void Clear() 
		{ 
			referenceItems.Clear(); 
		}

		public int IndexOf(ReferenceItem value) 
		{ 
			return referenceItems.IndexOf(value); 
		}

		public int Add(ReferenceItem value) 
		{ 
			// Returns the new item's index, e.g. 0 for the first Add, then 1.
			return referenceItems.Add(value); 
		}


		public bool IsFixedSize 
		{ 
			get { return referenceItems.IsFixedSize; } 
		}
		public bool IsSynchronized 
		{ 
			get { return referenceItems.IsSynchronized; } 
		}
		public int Count 
		{ 
			get { return referenceItems.Count; } 
		}

		public void CopyTo(Array array, int index) 
		{ 
			referenceItems.CopyTo(array, index); 
		}
		public object SyncRoot 
		{ 
			get { return referenceItems.SyncRoot; } 
		}

		public IEnumerator GetEnumerator() 
		{ 
			return referenceItems.GetEnumerator(); 
		}

		#endregion
	}
}
