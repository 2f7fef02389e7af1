/*
 * Declares a model as an item set that also finds item-set lists and items by name, exposes the
 * items in error and can update itself, plus a name-indexed model collection.
 */
#region Using directives
using System.Collections;
#endregion

namespace Brironix.UISigma.Behaviour {
	#region IModel
	public interface IModel : IItemSet, IObjects {
		IItems ErrorItems {get;}
		IItemSetList FindItemSetList(string name);
		IItem FindItem(string name);
		void Update();
	} // IModel
	#endregion

	#region IModels
	public interface IModels : ICollection {
		IModel this[string name] {get;}
        bool Contains(IModel model);
        void Insert(IModel model, IModel before);
	} // IModels
	#endregion
} // namespace
