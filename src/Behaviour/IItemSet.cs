/*
 * Declares item sets, the ordered lists that hold them and named collections of those lists. Each
 * set knows its index, its model and its parent list. A list raises ItemSetInserted and
 * ItemSetRemoved with itself as sender and the affected set as the second argument.
 */
#region Using directives
using System;
using System.Collections;
#endregion

namespace Brironix.UISigma.Behaviour {
	#region ItemSetListChangedEventHandler
	public delegate void ItemSetListChangedEventHandler(IItemSetList sender, IItemSet itemSet);
	#endregion

	#region ItemSetReadOnlyState 
	/// <summary>
	/// Values ascend from no read-only restriction, through the root alone, to fully read-only.
	/// </summary>
	public enum ItemSetReadOnlyState {False = 0, RootOnly = 1, True = 2,}
	#endregion

	#region IItemSet
	public interface IItemSet : IObject, IObjects {
		int Index {get;}
		IModel Model {get;}
		IItemSetList Parent {get;}
		string Dump();
	} // IItemSet
	#endregion

	#region IItemSetList
	public interface IItemSetList : IObject, IEnumerable {
		event ItemSetListChangedEventHandler ItemSetInserted;
		event ItemSetListChangedEventHandler ItemSetRemoved;
		IModel Model {get;}
		int Count {get;}
		IItemSet this[int index] {get;}
		int IndexOf(IItemSet val);
		string Dump();
	} // IItemSetList
	#endregion

	#region IItemSetLists
	public interface IItemSetLists : ICollection {
		IItemSetList this[string name] {get;}
	} // IItemSetLists
	#endregion

	#region IItems
	public interface IItems : ICollection {
		IItem this[string name] {get;}
		bool Contains(IItem val);
		IItem Create(string name);
		void Insert(IItem val, IItem before);
		void Remove(IItem val);
		void Clear();
	} // IItems
	#endregion
} // namespace
