/*
 * Manages a list of repeated item sets bound to XML data, the event arguments it raises, and the
 * client side of a print-manager session. ItemSetList makes new entries by cloning a prototype or
 * by constructing its first entry's type. It copies item properties from its first entry to each
 * new entry and raises DataBinding and AdditDataBinding so handlers can follow the change. ScaBind
 * separately creates or removes the XML node for one entry through an XPath. PrintStatusPolling
 * sends status or cancel requests through ItemSet's web service call and parses each reply into a
 * fresh PrintMonitor, and ScaPrintObject holds the arguments of one print job and runs it through
 * ItemSet.ScaPrint.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using System.Collections.Specialized;

#region class UISigma.Behaviour.ItemEventArgs - Arguments of item events
namespace Brironix.UISigma.Behaviour
{
	public partial class ItemEventArgs : EventArgs
	{
		#region Properties DataID
		public string DataID
		{
			get
			{
				return m_strDataID;
			}
			set
			{
				m_strDataID = value;
			}
		}
		/// <summary>
		/// Starts as null; nothing in this class fills it in.
		/// </summary>
		private string m_strDataID = null;
		#endregion Properties DataID

		#region Constructors
		public ItemEventArgs()
		{
		}
		#endregion Constructors
	}
}
#endregion class UISigma.Behaviour.ItemEventArgs - Arguments of item events

#region class UISigma.Behaviour.ItemSetListEventArgs - Arguments of item set list events

namespace Brironix.UISigma.Behaviour
{
	public partial class ItemSetListEventArgs : ItemEventArgs
	{
		#region Constructors
		public ItemSetListEventArgs()
		{
		}
		/// <summary>
		/// The operation and index name the list entry that was appended, inserted or removed; the
		/// parameterless constructor leaves Append and 0.
		/// </summary>
		public ItemSetListEventArgs(OperType operType, int index)
		{
			_operType = operType;
			_index = index;
		}
		#endregion Constructors

		#region Public Methods
		public OperType OperType
		{
			get
			{
				return _operType;
			}
			set
			{
				_operType = value;
			}
		}
		public int Index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
			}
		}
		#endregion Public Methods

		#region Internal Data Members
		private OperType _operType = OperType.Append;
		private int _index = 0;
		#endregion Internal Data Members
	}
}
#endregion class UISigma.Behaviour.ItemSetListEventArgs - Arguments of item set list events

#region class UISigma.Behaviour.ItemValidateEventArgs - Arguments of item validate events
namespace Brironix.UISigma.Behaviour
{
	public partial class ItemValidateEventArgs : EventArgs
	{
		#region Constructors
		/// <summary>
		/// Kept private so every instance has to state whether the change came from the user.
		/// </summary>
		private ItemValidateEventArgs()
		{
			//This event must be called with a parameter.
		}
		#endregion Constructors

		#region Constructors
		public ItemValidateEventArgs(bool blnIsUserChange)
		{
			m_blnIsUserChange = blnIsUserChange;
		}
		#endregion Constructors

		#region Properties IsUserChange
		public bool IsUserChange
		{
			get
			{
				return m_blnIsUserChange;
			}
			set
			{
				m_blnIsUserChange = value;
			}
		}
		private bool m_blnIsUserChange = false;
		#endregion Properties IsUserChange

		#region Properties NextDelegate
		/// <summary>
		/// Carries a further validation handler along with the event; this class only stores it,
		/// and it starts as null.
		/// </summary>
		public ItemValidateEventHandler NextDelegate
		{
			get
			{
				return m_objNextDelegate;
			}

			set
			{
				m_objNextDelegate = value;
			}
		}
		private ItemValidateEventHandler m_objNextDelegate = null;
		#endregion Properties NextDelegate
	}

}
#endregion class UISigma.Behaviour.ItemValidateEventArgs - Arguments of item validate events

#region class UISigma.Behaviour.ItemSetList - Repository for item sets

namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// Keeps ItemSet entries in CollectionBase's List. The public members see every entry, while
	/// the IItemSetList view hides a lone placeholder entry. Entries added through Add or Insert
	/// get this list as their Parent and take shared properties from entry 0.
	/// </summary>
	public class ItemSetList : CollectionBase, IItemSetList, IObject, IDisposable
	{
		private string _name;

		/// <summary>
		/// The body is empty, so disposing through IDisposable leaves the entries and events
		/// untouched.
		/// </summary>
		void IDisposable.Dispose()
		{
		}
		/// <summary>
		/// Name and PathName both return the name given to the constructor.
		/// </summary>
		string IObject.Name
		{
			get
			{
				return _name;
			}
		}
		string IObject.PathName
		{
			get
			{
				return _name;
			}
		}
		
		/// <summary>
		/// Both transactions stay null unless a derived class assigns the protected fields.
		/// </summary>
		ITransaction IObject.StateTransaction
		{
			get
			{
				return _stateTransaction;
			}
		}

		ITransaction IObject.ActionTransaction
		{
			get
			{
				return _actionTransaction;
			}
		}
		/// <summary>
		/// Casts the parent to IItemSet, so Parent must be set before this is read; the public
		/// Model property takes a different route through Parent.GetModel.
		/// </summary>
		IModel IItemSetList.Model
		{
			get
			{
				return ((IItemSet)m_objParent).Model;
			}
					}
		/// <summary>
		/// A list holding one entry that is still flagged as an empty first line reports 0. For
		/// example, after Remove drops the last real row, Count is 1 and IsFirstLineEmpty is true,
		/// so this returns 0.
		/// </summary>
		int IItemSetList.Count
		{
			get
			{
				if (Count == 1 && IsFirstLineEmpty)
					return 0;
				else
					return Count;
			}
		}
		IItemSet IItemSetList.this[int index]
		{
			get
			{
				// Checked against the interface Count, so when the only entry is the placeholder,
				// index 0 throws here. Negative indexes pass this check and fail inside List
				// instead.
				if (index >= ((IItemSetList)this).Count)
					throw new System.IndexOutOfRangeException("index should be < Count");
				return (List[index] as IItemSet);
			}
		}
		int IItemSetList.IndexOf(IItemSet val)
		{
			return List.IndexOf(val);
		}
		string IItemSetList.Dump()
		{
			// Starts with the path name and appends each set's own dump on a new line. The loop
			// walks the whole collection, placeholder included.
			string dumpstr = ((IObject)this).PathName;
			foreach (IItemSet set in this)
			{
				dumpstr+="\n";
				dumpstr+=set.Dump();
			}
			return dumpstr;
		}

		public event ItemSetListChangedEventHandler ItemSetInserted;
		public event ItemSetListChangedEventHandler ItemSetRemoved;
		protected ITransaction _stateTransaction = null;
		protected ITransaction _actionTransaction = null;

		#region Constructors
		public ItemSetList(string name)
		{
			_name = name;
		}
		#endregion Constructors

		#region Properties SelectedIndex
		/// <summary>
		/// Stored as given; nothing here checks it against Count or moves it when entries are
		/// inserted or removed.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				return _selectedIndex;
			}
			set
			{
				_selectedIndex = value;
			}
		}
		private int _selectedIndex = 0;
		#endregion Properties SelectedIndex

		#region Properties Parent
		public ItemSet Parent
		{
			get
			{
				return m_objParent;
			}
			set
			{
				m_objParent = value;
			}
		}
		private ItemSet m_objParent = null;
		#endregion Properties Parent

		#region Property IsFirstLineEmpty
		public bool IsFirstLineEmpty
		{
			get
			{
				return _isFirstLineEmpty;
			}
			set
			{
				_isFirstLineEmpty = value;
			}
		}
		/// <summary>
		/// Starts true, so a list with one entry reports a Count of 0 through IItemSetList until
		/// this is set false. Remove sets it back to true before refilling an emptied list.
		/// </summary>
		private bool _isFirstLineEmpty = true;
        #endregion Property IsFirstLineEmpty

        #region Properties ReadOnly
        public ItemSetReadOnlyState ReadOnly
        {
            get
            {
                return m_enReadOnly;
            }
            set
            {
                m_enReadOnly = value;
            }
        }

        /// <summary>
        /// True only for ItemSetReadOnlyState.True; every other state leaves children writable.
        /// </summary>
        internal bool ChildrenReadOnly
        {
            get
            {
                return (m_enReadOnly == ItemSetReadOnlyState.True);
            }
        }

        private ItemSetReadOnlyState m_enReadOnly = ItemSetReadOnlyState.False;
        #endregion Properties ReadOnly

        #region Properties Model
        public ModelBase Model
		{
			get
			{
				return Parent.GetModel();
			}
		}
		#endregion Properties Model

		#region Properties DataID
		public string DataID
		{
			get
			{
				return m_strDataID;
			}
			set
			{
				m_strDataID = value;
			}
		}
		private string m_strDataID = "";
		#endregion Properties DataID

		#region Properties Ref
		/// <summary>
		/// A leading slash marks an absolute reference, which is returned as is. Otherwise the
		/// reference is joined to the Ref of the list two Parent steps up. For example, "Line"
		/// under a list whose Ref is "/Doc" gives "/Doc/Line".
		/// </summary>
		public string Ref
		{
			get
			{
				if (m_strRef.StartsWith("/"))
					return m_strRef;
				else
					return Parent.Parent.Ref + "/" + m_strRef;
			}
			set
			{
				m_strRef = value;
			}
		}
		private string m_strRef = "";
		#endregion Properties Ref

		#region Properties IsReference
		public bool IsReference
		{
			get
			{
				return m_isReference;
			}
			set
			{
				m_isReference = value;
			}
		}
		private bool m_isReference = false;
		#endregion Properties IsReference

		#region Properties ItemSetPrototype
		/// <summary>
		/// A reference list takes its prototype from the enclosing list two Parent steps up. Any
		/// other list uses its own first entry, so it must hold at least one entry.
		/// </summary>
		private ItemSet Prototype
		{
			get
			{
				if (IsReference)
					return Parent.Parent.Prototype;
				else
					return this[0];
			}
		}
		#endregion Properties ItemSetPrototype

		#region Properties DualBinding
		/// <summary>
		/// When false, Append, Insert and Remove skip DataBinding and raise only AdditDataBinding.
		/// </summary>
		public bool DualBinding
		{
			get
			{
				return m_blnDualBinding;
			}
			set
			{
				m_blnDualBinding = value;
			}
		}
		private bool m_blnDualBinding = false;
		#endregion Properties DualBinding

		#region Properties Refs
		/// <summary>
		/// Maps data IDs to reference strings, kept sorted by data ID.
		/// </summary>
		private SortedList m_objRefs = new SortedList();
		#endregion Properties Refs

		#region Properties Item
		/// <summary>
		/// Unlike the IItemSetList indexer, this one reaches every entry, placeholder included. Its
		/// setter replaces an entry without setting Parent or copying shared properties.
		/// </summary>
		public ItemSet this[int intIndex]
		{
			get
			{	return (ItemSet)this.List[intIndex]; }
			set
			{	this.List[intIndex] = value; }
		}
		#endregion Properties Item

		#region Properties MinOccurs
		public int MinOccurs
		{
			get
			{
				return m_intMinOccurs;
			}
			// Only raises the value. Setting 2 after 0 gives 2, and a later 1 leaves it at 2.
			set
			{
				if (value > m_intMinOccurs)
					m_intMinOccurs = value;
			}
		}
		private int m_intMinOccurs = 0;
		#endregion Properties MinOccurs

		#region Properties MaxOccurs
		public int MaxOccurs
		{
			get
			{
				return m_intMaxOccurs;
			}
			// Only lowers the value, and -1 is ignored. Starting from int.MaxValue, setting 5
			// gives 5, and a later 8 leaves 5.
			set
			{
				if (value < m_intMaxOccurs && value != -1)
					m_intMaxOccurs = value;
			}
		}
		private int m_intMaxOccurs = int.MaxValue;
		#endregion Properties MaxOccurs

		#region Properties Binding

		/// <summary>
		/// Looks up the schema element for the reference and returns false if it is missing.
		/// Otherwise it tightens MinOccurs and MaxOccurs from the schema and returns true, even
		/// when no limits were applied.
		/// </summary>
		public bool AddRestrictions(string dataId, string elementReference)
		{
			System.Xml.Schema.XmlSchemaElement element = DocumentSchemas.GetSchemaElement(dataId, elementReference);
			if(element == null)
				return false;
			System.Xml.Schema.XmlSchemaElement parentElement = null;
			// The parent reference is everything before the last slash; for example,
			// "/Doc/Lines/Line" gives "/Doc/Lines". A reference whose only slash is at position 0
			// gives an empty string and no parent lookup.
			if (elementReference.IndexOf('/') != -1)
			{
				string sparentElementReference = elementReference.Substring(0, elementReference.LastIndexOf('/'));
				if (sparentElementReference.Length > 0)
				{
					parentElement = DocumentSchemas.GetSchemaElement(dataId, sparentElementReference);
				}
			}
			//Insignificant restriction for the top group
			if (elementReference.IndexOf("/") != elementReference.LastIndexOf("/"))
			{
				// Reached only when the reference has at least two slashes. "/Doc" has its first
				// and last slash both at 0 and is skipped, while "/Doc/Line" (0 and 4) gets its
				// limits applied.
				System.Xml.Schema.XmlSchemaParticle elementParent = element;
				MinOccurs = Decimal.ToInt32(elementParent.MinOccurs);

				decimal maxOccurs = elementParent.MaxOccurs;
				// If the parent's content is a choice or a sequence whose maxOccurs is larger,
				// that larger count is used. For example, an element with maxOccurs 1 inside a
				// choice with maxOccurs 3 allows 3.
				if (parentElement != null && parentElement.ElementSchemaType is System.Xml.Schema.XmlSchemaComplexType)
				{
					System.Xml.Schema.XmlSchemaComplexType parentElementSchemaType = parentElement.ElementSchemaType as System.Xml.Schema.XmlSchemaComplexType;
					if (parentElementSchemaType.ContentTypeParticle is System.Xml.Schema.XmlSchemaChoice)
					{
						decimal curMaxOccurs = (parentElementSchemaType.ContentTypeParticle as System.Xml.Schema.XmlSchemaChoice).MaxOccurs;
						if (maxOccurs < curMaxOccurs)
						{
							maxOccurs = curMaxOccurs;
						}
					}
					else if (parentElementSchemaType.ContentTypeParticle is System.Xml.Schema.XmlSchemaSequence)
					{
						decimal curMaxOccurs = (parentElementSchemaType.ContentTypeParticle as System.Xml.Schema.XmlSchemaSequence).MaxOccurs;
						if (maxOccurs < curMaxOccurs)
						{
							maxOccurs = curMaxOccurs;
						}
					}
				}

				// An unbounded maxOccurs, which XmlSchema reports as decimal.MaxValue, or any
				// value of int.MaxValue or more leaves MaxOccurs as it was.
				if (maxOccurs < new Decimal(int.MaxValue))
				{
					MaxOccurs = Decimal.ToInt32(maxOccurs);
				}
			}
			return true;
		}

		/// <summary>
		/// SortedList.Add throws ArgumentException if the data ID is already present.
		/// </summary>
		public void AddRef(string strDataID, string strRef)
		{
			m_objRefs.Add(strDataID, strRef);
		}

		public bool ContainsRef(string strDataID)
		{
			return m_objRefs.ContainsKey(strDataID);
		}

		/// <summary>
		/// Returns null for a data ID that has no entry.
		/// </summary>
		public string GetRef(string strDataID)
		{
			return (string)m_objRefs[strDataID];
		}
		#endregion Properties Binding

		#region Public Methods
		/// <summary>
		/// Uses this list's own resolved Ref and DataID.
		/// </summary>
		public void ScaBind(OperType opertype, int intIndex)
		{
			string strRef = Ref;
			string strDataID = DataID;
			ScaBind(opertype, intIndex, strDataID, strRef);
		}
		public void ScaBind(OperType opertype, int intIndex, string strDataID, string strRef)
		{
			ItemSet itemSet = this[intIndex];
			// For Insert and Remove, the XPath gets a 1-based position: index 2 becomes "[3]".
			// Append uses the bare path, so the new node is created without a position.
			string strXPath = ItemSet.GetXPath(this, strDataID, strRef);
			XmlDataInfo xmlDataInfo = itemSet.FindXmlDataInfo(strDataID);
			if (opertype != OperType.Append)
				strXPath = strXPath + "[" + (intIndex + 1) + "]";
			// Any other operation value changes no XML.
			switch (opertype)
			{
				case OperType.Remove:
					xmlDataInfo.RemoveNode(strXPath);
					break;
				case OperType.Append:
				case OperType.Insert:
					xmlDataInfo.CreateNode(strXPath);
					break;
			}
		}
		public void Append()
		{
			Append(true);
		}
		/// <summary>
		/// With mustBindData false, no binding events are raised; Remove uses this when it adds a
		/// placeholder.
		/// </summary>
		public void Append(bool mustBindData)
		{
			// Clones the prototype, which is usually entry 0. Add then copies the shared
			// properties and sets Parent before the new set receives its resources.
			int index = Add(Prototype.CloneItemSet());
			ItemSet itemSet = this[index];
			itemSet.SetListItemRsc(itemSet);
			ItemSetListEventArgs e = new ItemSetListEventArgs(OperType.Append, index);
			// DataBinding also needs DualBinding, while AdditDataBinding needs only mustBindData.
			if (mustBindData && DualBinding)
				OnDataBinding(this, e);
			if (mustBindData)
				OnAdditDataBinding(this, e);
		}
		public int Add(ItemSet itemSet)
		{
			if(Count > 0)
			{
				// Only when an entry already exists; the first set added keeps its own shared
				// properties.
				CopySharedProperties(this[0], itemSet);
			}
			itemSet.Parent = this;
			return(List.Add(itemSet));
		}
		public void Insert(int index, ItemSet itemSet)
		{
			if(Count > 0)
			{
				CopySharedProperties(this[0], itemSet);
			}
			itemSet.Parent = this;
			List.Insert(index, itemSet);
		}
		/// <summary>
		/// Assigns the source item's SharedProperties to the destination item.
		/// </summary>
		internal static void CopySharedProperties(Item itemSrc, Item itemDst)
		{
			itemDst.SharedProperties = itemSrc.SharedProperties;
		}
		internal static void CopySharedProperties(ItemSetList listSrc, ItemSetList listDst)
		{
			// Lists of different length are left untouched; otherwise entries are paired by
			// position.
			if (listSrc.Count != listDst.Count)
			{
				return;
			}
			for (int i = 0; i < listSrc.Count; i++)
			{
				CopySharedProperties(listSrc[i], listDst[i]);
			}
		}
		internal static void CopySharedProperties(ItemSet setSrc, ItemSet setDst)
		{
			if (setSrc.Count != setDst.Count)
			{
				return;
			}
			for (int i = 0; i < setSrc.Count; i++)
			{
				// Stops at the first position where the entry types differ, leaving the pairs
				// before it already copied.
				if (setSrc.GetByIndex(i).GetType() != setDst.GetByIndex(i).GetType())
				{
					return;
				}
				// Entries whose type is exactly Item are copied directly; every other entry is
				// treated as a nested ItemSetList and recursed into.
				if (setSrc.GetByIndex(i).GetType() == typeof(Item))
				{
					CopySharedProperties((Item)setSrc.GetByIndex(i), (Item)setDst.GetByIndex(i));
				}
				else
				{
					CopySharedProperties((ItemSetList)setSrc.GetByIndex(i), (ItemSetList)setDst.GetByIndex(i));
				}
			}
		}
		/// <summary>
		/// Sets the model's IsChangingState flag before inserting; plain Insert leaves the flag
		/// alone.
		/// </summary>
		public void InsertWithStateChange(int index)
		{
			Model.IsChangingState = true;
			this.Insert(index);
		}
		public void Insert(int index)
		{

			// Builds a fresh set of the same runtime type as entry 0 from its Params and this
			// list's Model, instead of cloning it as Append does. That type needs a public
			// constructor taking a NameValueCollection and a ModelBase, and the list must hold at
			// least one entry.
			ConstructorInfo constructor = this[0].GetType().GetConstructor(new Type[]{typeof(NameValueCollection), typeof(ModelBase)});
			Insert(index, (ItemSet)constructor.Invoke(new object[]{this[0].Params, Model}));
			ItemSet itemSet = this[index];
			itemSet.SetListItemRsc(itemSet);
			ItemSetListEventArgs e = new ItemSetListEventArgs(OperType.Insert, index);
			// Binding events are raised after the set is in place, so handlers find it at index.
			if (DualBinding)
				OnDataBinding(this, e);
			OnAdditDataBinding(this, e);
		}
		public int IndexOf(object objValue)
		{
			return this.List.IndexOf(objValue);
		}
		public bool Contains(object objValue)
		{
			return this.List.Contains(objValue);
		}
		public void Remove(int intIndex)
		{
			Remove(intIndex, true);
		}
		public void Remove(int index, bool mustBindData)
		{
			// Binding events are raised before the entry is taken out, so handlers still see it at
			// index.
			Model.IsChangingState = true;
			ItemSetListEventArgs e = new ItemSetListEventArgs(OperType.Remove, index);
			if (mustBindData && DualBinding)
				OnDataBinding(this, e);
			if (mustBindData)
				OnAdditDataBinding(this, e);
			// Removing the last entry first appends an unbound copy of the prototype, then removes
			// index. The list ends with one placeholder, which the IItemSetList Count reports as
			// 0.
			if (Count == 1)
			{
				_isFirstLineEmpty = true;
				Append(false);
			}
			this.List.RemoveAt(index);
		}
		/// <summary>
		/// Removes by value with no events, no placeholder and no IsChangingState change.
		/// </summary>
		public void Remove(object objValue)
		{
			this.List.Remove(objValue);
		}
		internal void CopyTo(object[] array, int intIndex)
		{
			this.List.CopyTo(array, intIndex);
		}
		#endregion Public Methods

		#region Notification Methods
		public event ItemSetListEventHandler DataBinding;
		/// <summary>
		/// Any exception from a handler is caught and discarded, so the list operation that raised
		/// the event carries on.
		/// </summary>
		public virtual void OnDataBinding(object objSender, ItemSetListEventArgs objArgs)
		{
			try
			{
				if (DataBinding != null)
					DataBinding(objSender, objArgs);
			}
			catch
			{
			}
		}
		public event ItemSetListEventHandler AdditDataBinding;
		/// <summary>
		/// Same rules as OnDataBinding: a failing handler does not stop the caller.
		/// </summary>
		public virtual void OnAdditDataBinding(object objSender, ItemSetListEventArgs objArgs)
		{
			try
			{
				if (AdditDataBinding != null)
					AdditDataBinding(objSender, objArgs);
			}
			catch
			{
			}
		}
		#endregion Notification Methods
	}
}
#endregion class UISigma.Behaviour.ItemSetList - Repository for item sets
#region structure UISigma.Behaviour.ScaBehaviorString - Sorted List container key
namespace Brironix.UISigma.Behaviour
{
    /// <summary>
    /// Wraps a key together with an order number so that a SortedList can hold keys in the order
    /// they were added.
    /// </summary>
    public class ScaBehaviorString : IComparable
    {
        #region Properties
        private object m_objKey = null;
        private int m_iNumber = -1;
        #endregion Properties

        #region Constructors
        private ScaBehaviorString()
        {
        }
        private ScaBehaviorString(object objKey)
        {
            m_objKey = objKey;
        }
        /// <summary>
        /// The order number is the container's Count at creation. For example, the fourth key made
        /// for a list holding three entries gets number 3.
        /// </summary>
        public ScaBehaviorString(object objKey, SortedList objContainer): this(objKey, objContainer.Count)
        {
        }
        public ScaBehaviorString(object objKey, int iNumber): this(objKey)
        {
            m_iNumber = iNumber;
        }
        #endregion Constructors
        
        #region IComparable Members
        /// <summary>
        /// Compares by key with Comparer.Default, passing the other key first and this key second.
        /// A value that is not a wrapper is wrapped first, with order number -1.
        /// </summary>
        public int CompareTo(object objOther)
        {
            if (objOther.GetType() == typeof(ScaBehaviorString))
                return Comparer.Default.Compare(((ScaBehaviorString)objOther).m_objKey, m_objKey);
            else return CompareTo(new ScaBehaviorString(objOther));
        }
        #endregion IComparable Members

        #region Explicit cast operators
        /// <summary>
        /// Yields the key only when it is a string; any other key type gives null.
        /// </summary>
        public static explicit operator string(ScaBehaviorString objConv)
        {
            if (objConv.m_objKey.GetType() == typeof(string))
                return (string)objConv.m_objKey;
            else
                return null;
        }
        #endregion Explicit cast operators

        #region Nested Classes
        /// <summary>
        /// Orders wrappers by order number alone, ignoring the keys.
        /// </summary>
        public class ScaBehaviorStringComparer: IComparer
        {
            #region IComparer Members

            public int Compare(object objFirst, object objSecond)
            {
                // A bare value is wrapped with number -1, so it sorts before every wrapper made
                // from a container.
                if (objFirst.GetType() != typeof(ScaBehaviorString)) 
                    return Compare(new ScaBehaviorString(objFirst), objSecond);
                else if (objSecond.GetType() != typeof(ScaBehaviorString))
                    return Compare(objFirst, new ScaBehaviorString(objSecond));
                else
                    return Comparer.Default.Compare(((ScaBehaviorString)objFirst).m_iNumber, ((ScaBehaviorString)objSecond).m_iNumber);
            }

            #endregion
        }
        #endregion Nested Classes
    }
}
#endregion structure UISigma.Behaviour.ScaBehaviorString - Sorted List container key

#region class UISigma.Behaviour.PrintingMonitor - generic printing monitor
namespace Brironix.UISigma.Behaviour
{
    /// <summary>
    /// Holds the state of one print session as read from print-manager replies. Apply fills it and
    /// Clear resets it.
    /// </summary>
    public class PrintMonitor
    {
        #region Properties
        private PrintingState m_state = PrintingState.Empty;
        public PrintingState State 
        {
            get { return m_state; }
        }

        private int m_intReadyRecCount	= 0;
        public int ReadyRecCount 
        {
            get { return m_intReadyRecCount; }
        }

        private int m_intTotalRecCount	= 0;
        public int TotalRecCount 
        {
            get { return m_intTotalRecCount; }
        }

        private int m_intSentRecCount   = 0;
        public int SentRecCount
        {
            get { return m_intSentRecCount; }
        }

        /// <summary>
        /// Settable by callers; neither the reply parser nor Clear changes it.
        /// </summary>
        private int m_intBatchSize	    = 0;
        public int BatchSize
        {
            get { return m_intBatchSize; }
            set
            {
                m_intBatchSize = value;
            }
        }

        private string m_strCodebase	    = "";
        public string Codebase 
        {
            get { return m_strCodebase; }
        }

        private StringCollection m_colFileUrls = new StringCollection();
        public StringCollection FileUrls
        {
            get { return m_colFileUrls; }
        }

        private string m_strPrintSessionID = "";
        public string PrintSessionID
        {
            get { return m_strPrintSessionID; }
        }
        #endregion Properties

        #region Public methods

        /// <summary>
        /// Reads the state block and the session ID from a print-manager reply. A value is read
        /// only when its node is present, so fields not in the reply keep their previous values.
        /// </summary>
        public void ApplyPrintManagerResponce(XmlDocument objXmlDoc)
        {
            XmlNamespaceManager objNsMgr = new XmlNamespaceManager(objXmlDoc.NameTable);
            objNsMgr.AddNamespace("msg", XmlHelper.MsgNamespaceUri);
            objNsMgr.AddNamespace("dta", XmlHelper.PrintRespNamespaceUri);
            XmlNode xn, xnResult;
            XmlNode xnStateDetails = objXmlDoc.SelectSingleNode("/msg:msg/msg:req/msg:dta/dta:PrintManagerResponse/dta:SessStateDetails", objNsMgr);
            if (xnStateDetails != null)
            {
                xnResult = xnStateDetails.SelectSingleNode("dta:SessNotFoundState", objNsMgr);
                // The not-found and not-started states return at once, skipping the session-ID
                // lookup at the end.
                if (xnResult != null)
                {
                    m_state = PrintingState.SessNotFound;
                    return;
                }

                xnResult = xnStateDetails.SelectSingleNode("dta:NotStartedState", objNsMgr);
                if (xnResult != null)
                {
                    m_state = PrintingState.NotStarted;
                    return;
                }

                xnResult = xnStateDetails.SelectSingleNode("dta:DataRetrievingState", objNsMgr);
                // From here on, the state checks do not return, so when a reply holds several
                // state nodes, the last one matched in this order sets State.
                if (xnResult != null)
                {
                    m_state = PrintingState.DataRetrieving;
                    xn = xnResult.SelectSingleNode("dta:ReadyRecCount", objNsMgr);
                    if (xn != null)
                    {
                        m_intReadyRecCount = System.Convert.ToInt32(xn.InnerText);
                    }
                    xn = xnResult.SelectSingleNode("dta:TotalRecCount", objNsMgr);
                    if (xn != null)
                    {
                        m_intTotalRecCount = System.Convert.ToInt32(xn.InnerText);
                    }
                }

                xnResult = xnStateDetails.SelectSingleNode("dta:RepDataReadyState", objNsMgr);
                if (xnResult != null)
                {
                    m_state = PrintingState.RepDataReady;
                    
                    xn = xnResult.SelectSingleNode("dta:RepData", objNsMgr);
                    if (xn != null)
                    {
                        // The codebase is overwritten, while the file URLs are appended to those
                        // already held; only Clear empties the list.
                        m_strCodebase = xn.Attributes["codebase"].Value;                        
                        foreach (XmlNode xnUrl in xn.ChildNodes)
                        {
                            m_colFileUrls.Add(xnUrl.InnerText);
                        }
                    }

                    xn = xnResult.SelectSingleNode("dta:SentRecCount", objNsMgr);
                    if (xn != null)
                    {
                        m_intSentRecCount = System.Convert.ToInt32(xn.InnerText);
                    }
                }

                xnResult = xnStateDetails.SelectSingleNode("dta:PrintingState", objNsMgr);
                if (xnResult != null)
                {
                    m_state = PrintingState.Printing;
                }

                xnResult = xnStateDetails.SelectSingleNode("dta:PrintReadyState", objNsMgr);
                if (xnResult != null)
                {
                    m_state = PrintingState.PrintReady;
                    xn = xnResult.SelectSingleNode("dta:Exports", objNsMgr);
                    if (xn != null)
                    {
                        m_strCodebase = xn.Attributes["codebase"].Value;                        
                        foreach (XmlNode xnUrl in xn.ChildNodes)
                        {
                            m_colFileUrls.Add(xnUrl.InnerText);
                        }
                    }
                }

                xnResult = xnStateDetails.SelectSingleNode("dta:CancelledState", objNsMgr);
                if (xnResult != null)
                {
                    m_state = PrintingState.Cancelled;
                }

                xnResult = xnStateDetails.SelectSingleNode("dta:AbortedState", objNsMgr);
                if (xnResult != null)
                {
                    m_state = PrintingState.Aborted;
                }
            }

            // PrintSession and ID carry no prefix, so they match elements in no namespace, as
            // written by the request builders below.
            XmlNode objPrintSessionIdNode = objXmlDoc.SelectSingleNode("/msg:msg/msg:req/msg:ctx/PrintSession/ID", objNsMgr);
            if (objPrintSessionIdNode != null)
            {
                m_strPrintSessionID = objPrintSessionIdNode.InnerText;
            }
        }

        /// <summary>
        /// Resets every field except BatchSize.
        /// </summary>
        public virtual void Clear()
        {
            m_state = PrintingState.Empty;
            m_intReadyRecCount  = 0;
            m_intTotalRecCount	= 0;
            m_intSentRecCount   = 0;
            m_strCodebase	    = "";
            m_colFileUrls.Clear();
            m_strPrintSessionID = "";
        }
        #endregion Public methods
    }

    /// <summary>
    /// Adds the item, event sender, event arguments and sequence number of a model-driven print to
    /// the session state.
    /// </summary>
    public class ModelPrintMonitor: PrintMonitor
    {
        #region Properties
        private Item m_objItem = null;
        public Item Item
        {
            get { return m_objItem; }
            set { m_objItem = value; }
        }

        private object m_objEventSender = null;
        public object EventSender
        {
            get { return m_objEventSender; }
            set { m_objEventSender = value; }
        }

        private ItemValidateEventArgs m_objEventArgs = null;
        public ItemValidateEventArgs EventArgs
        {
            get { return m_objEventArgs; }
            set { m_objEventArgs = value; }
        }

        private int m_intSequenceNumber = 0;
        public int SequenceNumber
        {
            get { return m_intSequenceNumber; }
            set { m_intSequenceNumber = value; }
        }
        #endregion Properties

        #region
        /// <summary>
        /// Drops the item as well, but keeps EventSender, EventArgs and SequenceNumber.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            m_objItem = null;
        }
        #endregion
    }
}
#endregion class UISigma.Behaviour.PrintingMonitor - generic printing monitor

#region class UISigma.Behaviour.PrintStatusPolling - Out-of-process print status manager
namespace Brironix.UISigma.Behaviour
{
    /// <summary>
    /// Sends one request per call and returns a new PrintMonitor built from the reply.
    /// </summary>
    public class PrintStatusPolling
    {
        #region Protected static methods
        /// <summary>
        /// The session ID goes through SecurityElement.Escape, so characters such as &lt; and &amp;
        /// become entities instead of breaking the XML.
        /// </summary>
        protected static string GenerateStatusRequest(string strPrintSessionID)
        {
            return "<msg:msg xsi:schemaLocation=\"" + XmlHelper.MsgNamespaceUri + " " + XmlHelper.MsgSchemaLocation + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:msg=\"" + XmlHelper.MsgNamespaceUri + "\"><msg:req tag=\"Print Manager\"><msg:ctx><PrintSession><ID>"
                + System.Security.SecurityElement.Escape(strPrintSessionID)
                + "</ID></PrintSession></msg:ctx><msg:dta><dta:PrintManagerRequest xsi:schemaLocation=\"" + XmlHelper.PrintReqNamespaceUri + " " + XmlHelper.PrintReqSchemaLocation + "\" xmlns:dta=\"" + XmlHelper.PrintReqNamespaceUri + "\"><dta:GetSessState><dta:GetStateDetails/></dta:GetSessState></dta:PrintManagerRequest></msg:dta></msg:req></msg:msg>";
        }

        /// <summary>
        /// Same envelope as the status request, with a cancel element in place of the state query.
        /// </summary>
        protected static string GenerateCancelRequest(string strPrintSessionID)
        {
            return "<msg:msg xsi:schemaLocation=\"" + XmlHelper.MsgNamespaceUri + " " + XmlHelper.MsgSchemaLocation + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:msg=\"" + XmlHelper.MsgNamespaceUri + "\"><msg:req tag=\"Print Manager\"><msg:ctx><PrintSession><ID>"
                + System.Security.SecurityElement.Escape(strPrintSessionID)
                + "</ID></PrintSession></msg:ctx><msg:dta><dta:PrintManagerRequest xsi:schemaLocation=\"" + XmlHelper.PrintReqNamespaceUri + " " + XmlHelper.PrintReqSchemaLocation + "\" xmlns:dta=\"" + XmlHelper.PrintReqNamespaceUri + "\"><dta:CancelSession/></dta:PrintManagerRequest></msg:dta></msg:req></msg:msg>";
        }

        protected static PrintMonitor ProcessRequest(string strRequestXml, NameValueCollection objParams)
        {
            XmlDocument objRequestXmlDoc = new XmlDocument();
            objRequestXmlDoc.LoadXml(strRequestXml);
            XmlNamespaceManager objNsMgr = new XmlNamespaceManager(objRequestXmlDoc.NameTable);
            objNsMgr.AddNamespace("msg", XmlHelper.MsgNamespaceUri);
            
            // The context node is filled from the parameters before the request is sent.
            XmlDataInfo.FillCtxNode(objRequestXmlDoc.SelectSingleNode("/msg:msg/msg:req/msg:ctx", objNsMgr), objParams);

            XmlDocument objResponseXmlDoc = ItemSet.CallWebService(objParams, objRequestXmlDoc);
            PrintMonitor objMonitor = new PrintMonitor();
            // The reply is parsed into the monitor before errors are checked. An error reply still
            // throws, and the parsed monitor is discarded.
            objMonitor.ApplyPrintManagerResponce(objResponseXmlDoc);
            Item objItem = new Item(string.Empty);
            // Errors are collected into a throwaway item, using the parameters' "usrlan" value as
            // the language.
            ItemSet.ProcessWebServiceError(objItem, objResponseXmlDoc, new RscData(objParams), objParams["usrlan"]);
  
            // Any non-empty error summary becomes a thrown Exception carrying that text.
            if(objItem.ErrSumDescr != null && objItem.ErrSumDescr != "")
            {
                throw new Exception(objItem.ErrSumDescr);
            }

            return objMonitor;
        }
        #endregion Protected methods

        #region Public methods
        /// <summary>
        /// Takes the session ID from the "prnid" parameter; the overload below takes it from a
        /// monitor returned earlier.
        /// </summary>
        public static PrintMonitor GetSessState(NameValueCollection objParams)
        {
            return ProcessRequest(GenerateStatusRequest(objParams["prnid"]), objParams);
        }

        public static PrintMonitor GetSessState(PrintMonitor printMonitor, NameValueCollection objParams)
        {
            return ProcessRequest(GenerateStatusRequest(printMonitor.PrintSessionID), objParams);
        }

        /// <summary>
        /// The cancel overloads choose the session ID the same way as GetSessState.
        /// </summary>
        public static PrintMonitor CancelSession(NameValueCollection objParams)
        {
            return ProcessRequest(GenerateCancelRequest(objParams["prnid"]), objParams);
        }

        public static PrintMonitor CancelSession(PrintMonitor printMonitor, NameValueCollection objParams)
        {
            return ProcessRequest(GenerateCancelRequest(printMonitor.PrintSessionID), objParams);
        }

        #endregion Public methods
    }
}
#endregion class UISigma.Behaviour.PrintStatusPolling - Out-of-process print status manager
#region UISigma.Behaviour.ScaPrintObject -- print object

namespace Brironix.UISigma.Behaviour
{
    /// <summary>
    /// Holds the arguments of one print job so that it can be run later by Execute.
    /// </summary>
    public class ScaPrintObject
	{		
		#region Instance variables
        private Item item;
        private ItemSet itemSet;
		private string dataID;
		private string scaReqID;
		private string printManager;
		private string printingDocument;
		private int lifeTime;
		private int batchSize;
        private string businessDest;
        private string exportFormat;
        private ManagerConfig cfg;
        private string[][] scaReqData;
		#endregion Instance variables

		#region Properties

		public Item Item
		{
			get
			{
				return this.item;
			}
		}

        /// <summary>
        /// Splits the document path at its last slash into name, module and subdirectory.
        /// "Mod/Sub/Doc" gives "Mod", "Sub" and "Doc"; "Mod/Doc" gives "Mod", "" and "Doc";
        /// "A/B/C/Doc" gives "A/B", "C" and "Doc"; and "Doc" alone gives only the name.
        /// </summary>
        private string[] ParsePrintingDocument()
        {
            string[] names = { String.Empty, String.Empty, String.Empty };
            int index = printingDocument.LastIndexOf('/');
            if (index == -1)
            {
                // No submodules specified - root level execution
                names[2] = printingDocument;
            }
            else
            {
                names[2] = printingDocument.Substring(index + 1, printingDocument.Length - index - 1);       // Document name

                string dirs = printingDocument.Substring(0, index);                       // All rest
                index = dirs.LastIndexOf('/');
                if (index == -1)
                    // Only name and single directory
                    names[0] = dirs;
                else
                {
                    // Directory structure of some level
                    names[0] = dirs.Substring(0, index);              // Module name
                    names[1] = dirs.Substring(index + 1, dirs.Length - index - 1);     // Subdirectory name
                }
            }
            return names;
        }

        /// <summary>
        /// DocName, ModuleName and DocSubdir each parse the path again on every read.
        /// </summary>
        public string DocName
        {
            get
            {
                return ParsePrintingDocument()[2];
            }
        }

        public string ModuleName
        {
            get
            {
                return ParsePrintingDocument()[0];
            }
        }

        public string DocSubdir
        {
            get
            {
                return ParsePrintingDocument()[1];
            }
        }

		#endregion Properties
		#region Constructors
		public ScaPrintObject(ItemSet itemSet, Brironix.UISigma.Behaviour.Item objItem,
						  string strDataID,
						  string strScaReqID,
						  string strPrintManager,
						  string strPrintingDocument,
						  int intLifeTime,
						  int intBatchSize, 
                          string exportFormat,
                          string businessDest,
                          ManagerConfig cfg,
						  params string[][] strScaReqData)
		{			
            this.itemSet = itemSet;
			this.item = objItem;
			this.dataID = strDataID;
			this.scaReqID = strScaReqID;
			this.printManager = strPrintManager;
			this.printingDocument = strPrintingDocument;
			this.lifeTime = intLifeTime;
			this.batchSize = intBatchSize;
            this.businessDest = businessDest;
            this.exportFormat = exportFormat;
            this.cfg = cfg;
			this.scaReqData = strScaReqData;
		}

        /// <summary>
        /// The shorter constructors pass null for the business destination, the configuration, or
        /// both.
        /// </summary>
        public ScaPrintObject(ItemSet itemSet, Brironix.UISigma.Behaviour.Item objItem,
            string strDataID,
            string strScaReqID,
            string strPrintManager,
            string strPrintingDocument,
            int intLifeTime,
            int intBatchSize,
            string exportFormat,
            params string[][] strScaReqData)
            :this(itemSet, objItem,
            strDataID, strScaReqID, strPrintManager, strPrintingDocument,
            intLifeTime, intBatchSize, exportFormat, null, null, strScaReqData)
        {
        }

        public ScaPrintObject(ItemSet itemSet, Brironix.UISigma.Behaviour.Item objItem,
           string strDataID,
           string strScaReqID,
           string strPrintManager,
           string strPrintingDocument,
           int intLifeTime,
           int intBatchSize,
           string exportFormat,
           string strBusinessDest,
           params string[][] strScaReqData)
            : this(itemSet, objItem,
           strDataID, strScaReqID, strPrintManager, strPrintingDocument,
           intLifeTime, intBatchSize, exportFormat, strBusinessDest, null, strScaReqData)
        {
        }

        public ScaPrintObject(ItemSet itemSet, Brironix.UISigma.Behaviour.Item objItem,
            string strDataID,
            string strScaReqID,
            string strPrintManager,
            string strPrintingDocument,
            int intLifeTime,
            int intBatchSize,
            string exportFormat,
            ManagerConfig cfg,
            params string[][] strScaReqData)
            :this(itemSet, objItem,
            strDataID, strScaReqID, strPrintManager, strPrintingDocument,
            intLifeTime, intBatchSize, exportFormat, null, cfg, strScaReqData)
        {
        }
		#endregion Constructors
		#region Public member methods
		/// <summary>
		/// A CustomException from ScaPrint is caught here; callers learn of failures from the
		/// item's ErrSumSev, which is returned in every case. Other exceptions propagate.
		/// </summary>
		public SevLevel Execute()
		{
			try
			{
                this.itemSet.ScaPrint(this.item, this.dataID, this.scaReqID, this.printManager, this.printingDocument, this.lifeTime, this.batchSize, this.exportFormat, this.businessDest, this.cfg, this.scaReqData);
			}
			catch(Brironix.UISigma.Behaviour.CustomException)
			{				
			}			
			return this.item.ErrSumSev;
		}
		#endregion Public member methods
	}
}
#endregion UISigma.Behaviour.ScaPrintObject -- print object
