/*
 * Defines the handler delegates and argument types passed with item events. A value change carries
 * both the previous and the current value, and validation carries its mode. Item and item-set
 * events carry the affected object.
 */
using System;

namespace Brironix.UISigma.Behaviour {
	#region Delegates
	public delegate void ItemEventHandler(object sender, ItemEventArgs e);
	public delegate void ItemSetListEventHandler(object sender, ItemSetListEventArgs e);
	public delegate void ItemValidateEventHandler(object sender, ItemValidateEventArgs e);
	#endregion

	#region ValueChangedEventArgs
	public partial class ValueChangedEventArgs : EventArgs {
		/// <summary>
		/// Both values are stored as given, so either may be null; nothing compares them here.
		/// </summary>
		public ValueChangedEventArgs(object oldVal, object currVal) {
			m_objOld = oldVal;
			m_objNew = currVal;
		}

		#region Properties
		public object Old {
			get {return m_objOld;}
		}

		public object New {
			get {return m_objNew;}
		}
		#endregion
		#region Member variables
		private object m_objOld;
		private object m_objNew;
		#endregion
	} // ValueChangedEventArgs
	#endregion

	#region ItemValidateEventArgs
	public partial class ItemValidateEventArgs : EventArgs {
		/// <summary>
		/// The mode is fixed at construction and can only be read back through ValidMode.
		/// </summary>
		public ItemValidateEventArgs(ValidationMode validMode) {
			m_validMode = validMode;
		}

		#region Properties
		public ValidationMode ValidMode {
			get {return m_validMode;}
		}
		#endregion
		#region Member variables
		private ValidationMode m_validMode;
		#endregion
	} // ItemValidateEventArgs
	#endregion

	#region ItemSetListEventArgs
	public partial class ItemSetListEventArgs {
		/// <summary>
		/// The set is held by reference, so handlers see its current state rather than a snapshot.
		/// </summary>
		public ItemSetListEventArgs(IItemSet objItemSet) {
			m_objItemSet = objItemSet;
		}

		#region Member variables
		private IItemSet m_objItemSet;
		#endregion

		#region Properties
		public IItemSet ItemSet {
			get {return m_objItemSet;}
		} // ItemSet

		#endregion
	} // ItemSetListEventArgs
	#endregion

	#region ItemEventArgs
	public partial class ItemEventArgs : EventArgs {
		public ItemEventArgs(IItem objItem) {
			m_objItem = objItem;
		}

		#region Member variables
		private IItem m_objItem;
		#endregion

		#region Properties
		public IItem Item {
			get {return m_objItem;}
		} // Item

		#endregion
	} // ItemEventArgs
	#endregion
} // namespace
