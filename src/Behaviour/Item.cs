/*
 * Holds one named, typed string value of a behaviour model, together with XML-schema facet rules
 * that AddRestrictions collects and CheckRestrictions enforces. Update either validates at once or
 * queues a ValidateTransaction so the same OnValidate call runs when the surrounding action
 * transaction commits. OnValidate checks the restrictions first and records failures as error
 * severity, description and model restriction errors. If the restrictions pass, it optionally
 * binds data, fires the UserChange and Validate handlers, then swaps handlers according to the
 * event args. Visibility and read-only state combine the ItemProperties flags with the parent
 * model's security permissions and license. ScaCallWS builds a web-service request from the
 * parent's XML data, sends it and applies the response.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using System.Data;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Collections.Specialized;


namespace Brironix.UISigma.Behaviour
{

	/// <summary>
	/// 
	/// </summary>
	public class Item : ItemBase, IItem, IMyItem, IObject, IDisposable, ICloneable
	{
		#region [ Private members, plus init. ]

		/// <summary>
		/// Counter shared by all instances; each new instance takes the current value and bumps it,
		/// so the first gets 0 and the next 1.
		/// </summary>
		private static int _nextHashCode = 0;
		/// <summary>
		/// Fixed at construction, so the hash stays the same when the name or value changes and the
		/// instance stays findable in hash-based collections.
		/// </summary>
		private int _hashCode = GetNextHashCode();

		private ItemSet m_objParent = null;
		private string m_strName = string.Empty;
		private string m_strDataID = "";
		private string m_strRef = "";
		private bool m_blnDualBinding = false;
		private bool m_blnFatalErr = false;
		private SevLevel m_objErrSumSev = new SevLevel(); // severityLevel
		private string m_strErrSumDescr = ""; // description
		private bool m_blnIsRestrictionOnRequestError = false;
		private string m_strType = "string";
		private string m_strValue = string.Empty;
		private string m_strHelp = string.Empty;
		private string m_strReadID = string.Empty;
		private string m_strModifyID = string.Empty;
		
		/// <summary>
		/// -1 means no exact-length rule; CheckRestrictions tests Length &gt; -1 before comparing.
		/// </summary>
		private int m_intLength = -1;
		private int m_intTotalDigits = -1; //-1 means Default.
		private int m_intFractionDigits = -1; //-1 means Default.
		/// <summary>
		/// The four range bounds start at the extreme doubles so every number passes until a facet
		/// narrows them; their setters only ever tighten.
		/// </summary>
		private double m_dblMinInclusive = double.MinValue;
		private double m_dblMaxInclusive = double.MaxValue;
		private double m_dblMaxExclusive = double.MaxValue;
		private double m_dblMinExclusive = double.MinValue;
		/// <summary>
		/// Patterns and enumerations accumulate across AddRestrictions calls and are never cleared
		/// here.
		/// </summary>
		private ArrayList m_arPatterns = new ArrayList();
		private ArrayList m_arEnumeration = new ArrayList();
		private WhiteSpaceType m_enWhiteSpace = WhiteSpaceType.None;

		/// <summary>
		/// Starts at int.MaxValue so no limit applies; the setter only lowers it.
		/// </summary>
		private int m_intMaxLength = int.MaxValue;
		private int m_intMinLength = -1; //-1 means Default.
		private StringCollection m_objErrNumSet=new StringCollection();  

		/// <summary>
		/// Set from schema minOccurs or attribute use; once true, later AddRestrictions calls
		/// cannot reset it.
		/// </summary>
		private bool m_blnRequiredWhenEmpty = false;
		/// <summary>
		/// Two slots indexed by casting the index to RscType; each non-null slot holds an Rsc, and
		/// RscBinding skips null slots.
		/// </summary>
		public object[] Rsc = new object[2];
		/// <summary>
		/// Keys and values are both data IDs, so duplicates collapse; the collection travels with
		/// every restriction error this instance records.
		/// </summary>
		private NameValueCollection m_colDataIDs = new NameValueCollection();
		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		public Item(string name): base(name)
		{
			m_strName = name;
			
		}

		#endregion

		#region [ internal & protected members ]

		internal ItemProperties SharedProperties
		{
			get { return _sharedProperties; }
			set
			{
				// A null assignment is ignored, so _sharedProperties is never null.
				if (value != null)
				{
					_sharedProperties = value;
				}
			}
		}

		private ItemProperties _sharedProperties = new ItemProperties();

		/// <summary>
		/// 
		/// </summary>
		public ItemSet Parent
		{
			get { return m_objParent; }
			set { m_objParent = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public ModelBase Model
		{
			// Reads through Parent, so it throws if the instance is not attached to an ItemSet.
			get { return Parent.GetModel(); }
		}

		IItemSet IMyItem.Parent
		{
			get { return m_objParent; }
		}

		IModel IMyItem.Model
		{
			get { return ((IMyItem)this).Parent.Model; }
		}

		void IMyItem.Update()
		{
			// While an action transaction is in progress, validation is deferred: a
			// ValidateTransaction is begun and inserted so OnValidate runs on commit. Otherwise
			// OnValidate runs now as a user change.
			if (((IObject)this).ActionTransaction.State == TransactionState.InProgress)
			{
				ITransaction transaction = new ValidateTransaction(this);
				transaction.Begin();
				ActionTransaction.Transactions.Insert(transaction);
			}
			else
				OnValidate(null, new ItemValidateEventArgs(true));
		}

		void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// 
		/// </summary>
		public string DataID
		{
			set { m_strDataID = value; }
			get { return m_strDataID; }
		}

		/// <summary>
		/// 
		/// </summary>
		public string Ref
		{
			set { m_strRef = value; }
			get
			{
				// A leading slash marks an absolute path. Otherwise the path is built from the Ref
				// of Parent.Parent: for example, "/Order" plus "Qty" gives "/Order/Qty".
				if (m_strRef.StartsWith("/"))
                    return m_strRef; else
                    return Parent.Parent.Ref + "/" + m_strRef;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public bool ReadOnly
		{
			set { _sharedProperties.ReadOnly = value; }
			get
			{
				// Its own flag or a read-only parent forces true. With security on, only a
				// permission value of 2 under ModifyID makes it writable, and a missing entry
				// means read-only. Without security, the own flag decides, which is false at that
				// point.
				if (_sharedProperties.ReadOnly || Parent.ReadOnly)
				{
					return true;
				}

				ModelBase model = Parent.GetModel();
				if (model.SecurityEnabled)
				{
					object obj = model.Permissions[ModifyID];
					return (obj == null || Convert.ToInt16(obj) != 2);
				}

				else
				{
					return _sharedProperties.ReadOnly;
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public bool Enabled
		{
			set { _sharedProperties.Enabled = value; }
			get { return _sharedProperties.Enabled; }
		}

		/// <summary>
		/// 
		/// </summary>
		public bool DualBinding
		{
			set	{ m_blnDualBinding = value; }
			get	{ return m_blnDualBinding; }
		}
		/// <summary>
        /// 
		/// </summary>
		public bool FatalErr
		{
			// Reading returns the flag and clears it, so a second read gives false until
			// OnValidate sets it again.
			get { bool temp=m_blnFatalErr;m_blnFatalErr=false;return temp; }
		}

		/// <summary>
		/// 
		/// </summary>
		public SevLevel ErrSumSev
		{
			set { 
				// The new severity is stored only if the current one is empty, the new one is
				// empty, or the new one compares less than or equal to the current one. A stored
				// severity also keeps the model's error-item list in step: empty removes this
				// instance, non-empty adds it.
				if(m_objErrSumSev.IsEmpty() || (value<=m_objErrSumSev || value.IsEmpty()))
				{	
					m_objErrSumSev = value;
					if (Parent != null)
					{
						ModelBase objModelBase = Parent.GetModel();
						if (objModelBase != null)
						{
							if (m_objErrSumSev.IsEmpty()) {//invalid
								objModelBase.RemoveErrorItem(this);
							} else { //sev>0
								objModelBase.AddErrorItem(this);
							}
						}
					}
				}
			}
			get	{ return m_objErrSumSev; }
		}

		/// <summary>
		/// 
		/// </summary>
		public string ErrSumDescr
		{
			set {
				m_strErrSumDescr = value;
				// Clearing the description also resets IsRestrictionOnRequestError.
				if( m_strErrSumDescr=="") m_blnIsRestrictionOnRequestError = false;
			}
			get	{ return m_strErrSumDescr; }
		}

        /// <summary>
		/// 
		/// </summary>
		public StringCollection ErrNumSet
		{
			get	{ return m_objErrNumSet; }
		}



		/// <summary>
		/// 
		/// </summary>
		public bool IsRestrictionOnRequestError
		{
			set {
				m_blnIsRestrictionOnRequestError = value;
			}
			get	{ return m_blnIsRestrictionOnRequestError; }
		}

		/// <summary>
		/// 
		/// </summary>
		public int Length { 
			set {
				m_intLength = value;
			}
			get {
				return m_intLength;
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		public int TotalDigits { 
			set {
				
				// Only a smaller value or the first value after the default -1 is taken. For
				// example, 10 then 8 leaves 8, and a later 12 is ignored.
				if(value<m_intTotalDigits ||(m_intTotalDigits==-1))
				{m_intTotalDigits = value;}
			}
			get {
				return m_intTotalDigits;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public int FractionDigits { 
			set {
				
				// Same tightening rule as TotalDigits: only a smaller value, or the first after
				// -1, is kept.
				if(value<m_intFractionDigits ||(m_intFractionDigits==-1))
				{m_intFractionDigits = value;}
			}
			get {
				return m_intFractionDigits;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public double MaxExclusive { 
			set {
				// Only lowers the bound, so several maxExclusive facets leave the tightest one.
				if(value < m_dblMaxExclusive)
				{m_dblMaxExclusive = value;}
			}
			get {
				return m_dblMaxExclusive;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public double MinExclusive { 
			set {
				// Only raises the bound, so the largest minExclusive wins.
				if(value > m_dblMinExclusive)
				{m_dblMinExclusive = value;}
			}
			get {
				return m_dblMinExclusive;
			}
		}


		/// <summary>
		/// 
		/// </summary>
		public ArrayList Patterns
		{
			set {
				m_arPatterns = value;
			}
			get {
				return m_arPatterns;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public ArrayList Enumeration
		{
			set {
				m_arEnumeration = value;
			}
			get {
				return m_arEnumeration;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public WhiteSpaceType WhiteSpace
		{
			set {
				m_enWhiteSpace = value;
			}
			get {
				return m_enWhiteSpace;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public bool RequiredWhenEmpty
		{
			set {
				m_blnRequiredWhenEmpty = value;
			}
			get {
				return m_blnRequiredWhenEmpty;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public bool IsBoundToGenericQuery()
		{
			// True only when the resolved path equals exactly "/GenericQueryResponse", so a
			// relative Ref qualifies if its grandparent prefix produces that path.
			return Ref!=null && Ref=="/GenericQueryResponse";
		}

		/// <summary>
		/// 
		/// </summary>
		public void FillGenericQueryTable(DataTable dtGenericQuery)
		{
			// The table is left untouched unless the data info for DataID exists, this instance is
			// bound to the generic query path, and the data info is flagged as a generic query.
			XmlDataInfo objXmlDataInfo = Parent.FindXmlDataInfo(m_strDataID);
														
			if(objXmlDataInfo==null || !IsBoundToGenericQuery() || !objXmlDataInfo.IsGenericQuery)
				return;
			objXmlDataInfo.FillGenericQueryTable(dtGenericQuery);
			if(dtGenericQuery.ExtendedProperties.Contains("QueryDescription"))
			{
				// Assigned to the field directly, so no value-changed notification is raised.
				m_strValue = (string)dtGenericQuery.ExtendedProperties["QueryDescription"];
			}
			// Set GenericQueryTableInfo.
			dtGenericQuery.ExtendedProperties["ResponseItem"]= this;
		}

		/// <summary>
		/// 
		/// </summary>
		public void RscBinding()
		{
			for(int i=0; i<this.Rsc.Length; ++i)
			{
				if(Object.Equals(this.Rsc[i],null)) continue;
				// A slot whose module, ID or language is null is skipped entirely; blank but
				// non-null parts are inherited below.
				String strMdl = ((Rsc)this.Rsc[i]).Mdl;
				String strId = ((Rsc)this.Rsc[i]).ID;
				String strLng = ((Rsc)this.Rsc[i]).Lng;
				if(	strMdl==null ||
					strId==null ||
					strLng==null)
					continue;

				int intRef = ((Rsc)this.Rsc[i]).Ref;
				ItemSet objItemSet = Parent;
				bool blnIsLoop = true;
				// Blank parts are filled from the same Rsc slot of ancestor ItemSets, stepping
				// through objItemSet.Parent.Parent. The walk stops when all three parts are
				// non-blank or an ItemSet with no Parent is reached, so blanks may remain.
				while( (strMdl.Trim()=="" ||
					 strId.Trim()=="" ||
					 strLng.Trim()=="") && blnIsLoop)
				{
					if(!Object.Equals(objItemSet.Rsc[i],null))
					{
						if(strMdl.Trim()=="") strMdl = ((Rsc)objItemSet.Rsc[i]).Mdl;
						if(strId.Trim()=="") strId = ((Rsc)objItemSet.Rsc[i]).ID;
						if(strLng.Trim()=="") strLng = ((Rsc)objItemSet.Rsc[i]).Lng;
					}
					blnIsLoop = !Object.Equals(objItemSet.Parent, null);
					if(blnIsLoop) objItemSet = objItemSet.Parent.Parent;
				}

				// The slot index picks the target: the LNG slot fills the value field and the UAH
				// slot fills Help, each looked up by module, resource type, ID, language and
				// reference number.
				switch((RscType)i)
				{
					case RscType.LNG:
						m_strValue = Parent.FindRscData().GetByRef(strMdl, RscType.LNG, strId, strLng, intRef);
						break;
					case RscType.UAH:
						m_strHelp = Parent.FindRscData().GetByRef(strMdl, RscType.UAH, strId, strLng, intRef);
						break;
				}
			}
		}

		#endregion

		#region [ private & public members ]

		/// <summary>
		/// 
		/// </summary>
		public string Name { get { return m_strName; } }

		string IObject.PathName
		{
			get { return Name; }
		}

		/// <summary>
		/// 
		/// </summary>
		public string Type { set { m_strType = value; } get { return m_strType; } }

		/// <summary>
		/// 
		/// </summary>
		public string Value
		{
			set {
				// The change notification fires only on an actual change, with the old and new
				// strings; assigning an equal string does nothing.
				if (m_strValue != value)
				{
					string oldValue = m_strValue;
					m_strValue = value;
					RaiseValueChanged(oldValue, value);
				}
			}
			get { return m_strValue; }
		}

		/// <summary>
		/// 
		/// </summary>
		public string Help { set { m_strHelp = value; } get { return m_strHelp; } }

		/// <summary>
		/// 
		/// </summary>
		public bool Visible
		{
			get
			{
       			// Needs the shared visible flag and a valid model license. With security on, it
       			// also needs a permission value of exactly 2 under ReadID, and a missing entry
       			// hides the item.
       			if (Parent.GetModel().SecurityEnabled)
				{
					object objAccessMode = Parent.GetModel().Permissions[ReadID];
					return (_sharedProperties.Visible
						&& objAccessMode != null
						&& Convert.ToInt16(objAccessMode)
						== 2)
						&& Parent.GetModel().IsLicenseValid;
				}
				else
				{
					return _sharedProperties.Visible && Parent.GetModel().IsLicenseValid;
				}
			}
			set { _sharedProperties.Visible = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public bool AlwaysEnabled
		{
			set
			{
				_sharedProperties.AlwaysEnabled = value;
				// Turning AlwaysEnabled on also turns Enabled on; turning it off leaves Enabled as
				// it was.
				if (value)
					_sharedProperties.Enabled = value;
			}
			get	{ return _sharedProperties.AlwaysEnabled; }
		}

		/// <summary>
		/// 
		/// </summary>
		public RequiredLevel RequiredLevel
		{
			set { _sharedProperties.RequiredLevel = value; }
			get { return _sharedProperties.RequiredLevel; }
		}

		/// <summary>
		/// 
		/// </summary>
		public ValueCase ValueCase
		{
			set { _sharedProperties.ValueCase = value; }
			get { return _sharedProperties.ValueCase; }
		}

		/// <summary>
		/// 
		/// </summary>
		public string ReadID { set { m_strReadID = value; } get { return m_strReadID; } }

		/// <summary>
		/// 
		/// </summary>
		public string ModifyID { set { m_strModifyID = value; } get { return m_strModifyID; } }

		/// <summary>
		/// 
		/// </summary>
		public double MinInclusive
		{
			set
			{
				if(value>m_dblMinInclusive)
					m_dblMinInclusive = value;
			}
			get
			{
				return m_dblMinInclusive;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public double MaxInclusive
		{
			set
			{
				if(value<m_dblMaxInclusive)
					m_dblMaxInclusive = value;
			}
			get
			{
				return m_dblMaxInclusive;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public int MaxLength
		{
			set
			{
				if(value < m_intMaxLength || m_intMaxLength==-1)
					m_intMaxLength = value;
			}
			get
			{
				return m_intMaxLength;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public int MinLength
		{
			set
			{
				if(value > m_intMinLength || m_intMinLength==-1)
					m_intMinLength = value;
			}
			get
			{
				return m_intMinLength;
			}
		}

		object IItem.this[string propertyName]
		{
			set
			{
				// Looks up a public property by name on the runtime type via reflection; for an
				// unknown name the setter does nothing and the getter returns null.
				Type type = GetType();
				if (type.GetProperty(propertyName) != null)
					type.InvokeMember(propertyName, BindingFlags.SetProperty, null, this, new object[] { value });
			}
			get
			{
				Type type = GetType();
				if (type.GetProperty(propertyName) != null)
					return type.InvokeMember(propertyName, BindingFlags.GetProperty, null, this, new object[0]);
				return null;
			}
		}

		#endregion

		#region [ Action ]

		/// <summary>
		/// Deferred form of Update: commit invokes OnValidate(object, ItemValidateEventArgs) with a
		/// user-change args object.
		/// </summary>
		private class ValidateTransaction : MethodCallTransaction, ITransaction
		{
			#region ITransaction Members

			void ITransaction.Commit()
			{
				BeginCommit();
				try
				{
					// A TransactionException is traced and ends the commit as failed. Otherwise
					// the commit succeeds only if the item's Errors collection is empty
					// afterwards.
					_method.Invoke(_owner, _parameters);
				}
				catch (TransactionException ex)
				{
					Tracer.Write(ex);
					EndCommit(false);
					return;
				}

				if (Item.Errors.Count > 0)
				{
					EndCommit(false);
				}
                else
                    EndCommit(true);
			}
			#endregion

			/// <summary>
			/// Makes the commit validate the item as a user change, as Update does when no
			/// transaction is in progress.
			/// </summary>
			public ValidateTransaction(Item item)
				: base(item, typeof(Item).GetMethod("OnValidate", new Type[] { typeof(object), typeof(ItemValidateEventArgs) }),
					new object[] { null, new ItemValidateEventArgs(true) })
			{
			}

			private IItem Item
			{
				get { return (IItem)_owner; }
			}
		}
		#endregion

		/// <summary>
		/// 
		/// </summary>
		public event EventHandler Initialize;

		/// <summary>
		/// 
		/// </summary>
		public bool AddRestrictions(string strDataID, string strRef, string strAttributeName)
		{
         	// Remembers the data ID for error reporting, then resolves the schema attribute;
         	// returns false when nothing is found.
         	m_colDataIDs[strDataID] = strDataID;
			return AddRestrictions(DocumentSchemas.GetSchemaAttribute(strDataID, strRef, strAttributeName));
		}

		/// <summary>
		/// 
		/// </summary>
		public bool AddRestrictions(string strDataID, string strRef)
		{
        	// Remembers the data ID, then resolves the schema element by data ID and reference.
        	m_colDataIDs[strDataID] = strDataID;
			return AddRestrictions(DocumentSchemas.GetSchemaElement(strDataID, strRef));
		}

		/// <summary>
		/// 
		/// </summary>
		public bool AddRestrictions(XmlSchemaElement objSchemaElement)
		{
			// A null element, a missing type or a type other than exactly XmlSchemaSimpleType
			// returns false; the required flag is still updated before the type checks.
			if (objSchemaElement == null) return false;
			if (!m_blnRequiredWhenEmpty)
			{
				m_blnRequiredWhenEmpty = objSchemaElement.MinOccurs > 0;
			}

			if (objSchemaElement.ElementSchemaType == null) return false;
			if (objSchemaElement.ElementSchemaType.GetType() != typeof(XmlSchemaSimpleType)) return false;

			return AddRestrictions((XmlSchemaSimpleType)objSchemaElement.ElementSchemaType);
		}

		/// <summary>
		/// 
		/// </summary>
		public bool AddRestrictions(XmlSchemaAttribute objSchemaAttribute)
		{
			if (objSchemaAttribute == null) return false;
			if (!m_blnRequiredWhenEmpty)
			{
				// A required attribute makes the value required; optional or prohibited leaves an
				// earlier true untouched.
				m_blnRequiredWhenEmpty = objSchemaAttribute.Use == XmlSchemaUse.Required;
			}

			if (objSchemaAttribute.AttributeSchemaType == null) return false;
			if (objSchemaAttribute.AttributeSchemaType.GetType() != typeof(XmlSchemaSimpleType)) return false;

			return AddRestrictions(objSchemaAttribute.AttributeSchemaType);
		}

		/// <summary>
		/// 
		/// </summary>
		public bool AddRestrictions(XmlSchemaSimpleType objSchemaType)
		{
			// Returns true without adding rules when there is no content or the content is not a
			// restriction, for example a list or union.
			if (objSchemaType == null || objSchemaType.Content == null) return true;

			if (objSchemaType.Content.GetType() != typeof(XmlSchemaSimpleTypeRestriction)) return true;

			XmlSchemaSimpleTypeRestriction objSchemaSimpleTypeRestriction  = (XmlSchemaSimpleTypeRestriction)objSchemaType.Content;
			XmlSchemaObjectCollection objXmlSchemaFacetCollection = objSchemaSimpleTypeRestriction.Facets;

			XmlSchemaObject objXmlSchemaFacet;
            for (int i = 0; i < objXmlSchemaFacetCollection.Count; i++)
            {
                objXmlSchemaFacet = objXmlSchemaFacetCollection[i];
				// Facets pass through the tightening setters, so repeated calls keep the strictest
				// bounds; Length is simply overwritten and whitespace facets are recognised but
				// not applied. Matching uses exact type equality.
				if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaLengthFacet))	{
					Length = Convert.ToInt32(((XmlSchemaLengthFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaMinLengthFacet))	{
					MinLength = Convert.ToInt32(((XmlSchemaMinLengthFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaMaxLengthFacet))	{
					MaxLength = Convert.ToInt32(((XmlSchemaMaxLengthFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaPatternFacet))	{
					Patterns.Add(((XmlSchemaPatternFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaEnumerationFacet))	{
					Enumeration.Add(((XmlSchemaEnumerationFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaMaxInclusiveFacet))	{
					MaxInclusive = Convert.ToDouble(((XmlSchemaMaxInclusiveFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaMaxExclusiveFacet))	{
					MaxExclusive = Convert.ToDouble(((XmlSchemaMaxExclusiveFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaMinInclusiveFacet))	{
					MinInclusive = Convert.ToDouble(((XmlSchemaMinInclusiveFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaMinExclusiveFacet))	{
					MinExclusive = Convert.ToDouble(((XmlSchemaMinExclusiveFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaFractionDigitsFacet))	{
					FractionDigits = Convert.ToInt32(((XmlSchemaFractionDigitsFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaTotalDigitsFacet))	{
					TotalDigits = Convert.ToInt32(((XmlSchemaTotalDigitsFacet)objXmlSchemaFacet).Value);
				} else if (objXmlSchemaFacet.GetType()==typeof(XmlSchemaWhiteSpaceFacet))	{
				}
            }
			return true;
		}
		
		/// <summary>
		/// Returns -1 when the value passes, or the ItemRestrictErrCodes code of the first rule it
		/// breaks, with param set to the limit to put in the message. Checks run in a fixed order:
		/// type conversion, enumeration, string length and pattern, then digits and numeric range.
		/// </summary>
		private int CheckRestrictions(ref object param)
		{
			try
			{
				switch(m_strType)
				{
					case "date":
						// Parsing also normalises the stored value in place without a change
						// notification. For example, int "007" becomes "7"; a date must be exactly
						// twelve digits of yyyyMMddHHmm; "boolean" is parsed as an integer. Any
						// parse failure reports NotMatchType with the type name as param.
						m_strValue = DateTime.ParseExact(m_strValue, "yyyyMMddHHmm", new DateTimeFormatInfo()).ToString("yyyyMMddHHmm");
						break;
					case "int":
						m_strValue = Convert.ToInt32(m_strValue).ToString();
						break;
					case "double":
						m_strValue = Convert.ToDouble(m_strValue).ToString();
						break;
					case "boolean":
						m_strValue = Convert.ToInt32(m_strValue).ToString();
						break;
				}
			} catch
			{
				param = m_strType;
				return (int)ItemRestrictErrCodes.NotMatchType;
			}
			
			// A matching enumeration value passes at once and skips every later check; no match
			// returns the Enumeration code.
			if(Enumeration.Count>0)
			{
  				for(int i=0;i<Enumeration.Count;i++)
				{
					if(m_strValue==Enumeration[i].ToString())
						return -1;
				}
				return (int)ItemRestrictErrCodes.Enumeration;
			}

			if(m_strType=="string")
			{
				// String length checks run as exact length, then maximum (only if above 0), then
				// minimum (only if above -1), and the first failure returns.
				if(Length>-1 && m_strValue.Length!=Length)
				{
					param=Length;
					return (int)ItemRestrictErrCodes.Length;
				}
				
				if(MaxLength>0 && m_strValue.Length > MaxLength)
				{
					param=MaxLength;
					return (int)ItemRestrictErrCodes.MaxLength;
				}

				if(MinLength>-1 && m_strValue.Length < MinLength)
				{
					param=MinLength;
					return (int)ItemRestrictErrCodes.MinLength;
				}

				if(Patterns.Count>0)
				{
					for(int i=0;i<Patterns.Count;i++)
					{
						// Each pattern is anchored to the whole string, so "[0-9]{3}" accepts
						// "123" but not "1234"; every stored pattern must match.
						Regex objRegex = new Regex("^(?:" + Patterns[i].ToString() + ")\\z");
						if(!objRegex.Match(m_strValue).Success)
						{
							param=Patterns[i].ToString();
							return (int)ItemRestrictErrCodes.Pattern;
						}
						objRegex = null;
					}
				}

				if(WhiteSpace!=WhiteSpaceType.None)
				{
				}
			}

			if(m_strType=="int")
			{
				// Digits are counted as string length, so a leading minus sign counts: "-123" has
				// length 4.
				if(TotalDigits>-1 && m_strValue.Length > TotalDigits)
				{
					param=TotalDigits;
					return (int)ItemRestrictErrCodes.TotalDigits;
				}
			}
			
			if(m_strType=="double")
			{
				// With a decimal point, one character is dropped from the count. For example,
				// "12.345" has length 6 and the point at 2, giving 5 total digits and 6-1-2 = 3
				// fraction digits.
				int intIndexPoint = m_strValue.IndexOf('.');
				if(TotalDigits>-1 && intIndexPoint==-1&& m_strValue.Length > TotalDigits)				
				{
					param=TotalDigits;
					return (int)ItemRestrictErrCodes.TotalDigits;
				}
				
				if(TotalDigits>-1 && intIndexPoint>-1&& m_strValue.Length-1 > TotalDigits)				
				{
					param=TotalDigits;
					return (int)ItemRestrictErrCodes.TotalDigits;
				}
				
				if(FractionDigits>-1 && intIndexPoint>-1 && m_strValue.Length-1-intIndexPoint > FractionDigits)
				{
					param=FractionDigits;
					return (int)ItemRestrictErrCodes.FractionDigits;
				}
			}

			if(m_strType=="int" || m_strType=="double")
			{
				// Bounds are tested in this order and the first failure returns. With MaxExclusive
				// 100, the value 100 fails and 99.9 passes.
				double dblValue = Convert.ToDouble(m_strValue);
				
				if(dblValue > MaxInclusive)
				{
					param=MaxInclusive;
					return (int)ItemRestrictErrCodes.MaxInclusive;
				}

				if(dblValue >= MaxExclusive)
				{
					param=MaxExclusive;
					return (int)ItemRestrictErrCodes.MaxExclusive;
				}

				if(dblValue < MinInclusive)
				{
					param=MinInclusive;
					return (int)ItemRestrictErrCodes.MinInclusive;
				}

				if(dblValue <= MinExclusive)
				{
					param=MinExclusive;
					return (int)ItemRestrictErrCodes.MinExclusive;
				}
			}

			return -1;
		}

		private static int GetNextHashCode()
		{
			return _nextHashCode++;
		}

		public override int GetHashCode()
		{
			return _hashCode;
		}

		/// <summary>
		/// 
		/// </summary>
		public virtual void OnInitialize(object objSender, EventArgs objArgs)
		{
			try
			{
				// Handler exceptions are swallowed so a failing subscriber cannot break the
				// caller.
				if(Initialize != null) Initialize(objSender, objArgs);
			}
			catch(Exception) {
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public event EventHandler Activate;


		/// <summary>
		/// 
		/// </summary>
		public virtual void OnActivate(object objSender, EventArgs objArgs)
		{
			try
			{
				if(Activate != null) Activate(objSender, objArgs);
			}
			catch(Exception) {
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public event EventHandler Change;

		/// <summary>
		/// 
		/// </summary>
		public virtual void OnChange(object objSender, EventArgs objArgs)
		{
			try
			{
				if(Change != null) Change(objSender, objArgs);
				
			}
			catch(Exception) {
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		public event ItemValidateEventHandler Validate;

		public event ItemValidateEventHandler DefaultValidate;

		public event ItemValidateEventHandler UserChange;

		public event ItemValidateEventHandler DefaultUserChange;

		/// <summary>
		/// Removes only the first delegate in each invocation list, then appends the default
		/// handler; a null default adds nothing, and further subscribers stay attached.
		/// </summary>
		public void RestoreDefaultHandlers()
		{
			if(UserChange!=null)
			{
				UserChange -= (ItemValidateEventHandler)UserChange.GetInvocationList()[0];
			}

			UserChange += DefaultUserChange;
			
			if(Validate!=null)
			{
				Validate -= (ItemValidateEventHandler)Validate.GetInvocationList()[0];
			}
			
			Validate += DefaultValidate;
		}
		
		/// <summary>
		/// 
		/// </summary>
		public virtual void OnValidate(object objSender)
		{
			// Both short overloads validate with data binding enabled.
			OnValidate(objSender, new ItemValidateEventArgs(true), true);
		}

		/// <summary>
		/// 
		/// </summary>
		public virtual void OnValidate(object objSender, ItemValidateEventArgs objArgs)
		{
			OnValidate(objSender, objArgs, true);
		}

        /// <summary>
        /// Only replays Validate with the monitor's stored sender and args; no restriction checks,
        /// binding or handler swapping happen.
        /// </summary>
        public virtual void OnValidate(ModelPrintMonitor objModelPrintMonitor)
        {
            if (Validate != null)
            {
                Validate(objModelPrintMonitor.EventSender, objModelPrintMonitor.EventArgs);
            }
        }

		/// <summary>
		/// 
		/// </summary>
		public virtual void OnValidate(object objSender, ItemValidateEventArgs objArgs, bool blnBindData)
		{
			// The chane state is really used by the the Cut, Paste, Delete and Duplicate.
			if (objArgs!=null && objArgs.IsUserChange)  Model.IsChangingState = true;

			// Operate CheckRestrictions Begin
			object objParam = null;
			// A restriction failure sets the fatal flag and tries to raise the severity, which is
			// subject to the setter's rule. It then builds a two-line message and records it with
			// the data IDs. The early return skips binding, events and the handler swap in the
			// finally block below.
			int intRestrictionsResult = CheckRestrictions(ref objParam);
			if(intRestrictionsResult!=-1)
			{
				m_blnFatalErr = true;
				ErrSumSev = SevLevel.FatalError;
				String strErrLine1;
				String strErrLine2;
				ItemSet objItemSet = Parent;
				String strUsrlanParam = objItemSet.Params["usrlan"];
				// Without the "usrlan" parameter, no resource lookup is possible, so a fixed
				// message is used.
				if(strUsrlanParam==null){
					ErrSumDescr = "Parameter 'usrlan' is missing.";
				} else{
					RscData objRscData = objItemSet.FindRscData();
					// Line one is the resource text indexed by the error code, filled with the
					// limit; line two is index 0, filled with name and value. A formatting failure
					// keeps the unformatted text.
					strErrLine1 = objRscData.GetByRef("SY", RscType.LNG, "UIBEHAVIOUR", strUsrlanParam, intRestrictionsResult);
					strErrLine2 = objRscData.GetByRef("SY", RscType.LNG, "UIBEHAVIOUR", strUsrlanParam, 0);
					try{strErrLine1 = string.Format(strErrLine1, objParam);}catch{}
					try{strErrLine2 = string.Format(strErrLine2, m_strName, m_strValue);}catch{}
					ErrSumDescr = strErrLine1+"\n"+strErrLine2;
				}
                Parent.GetModel().RestrictionErrors.Add(m_colDataIDs, m_strName, ErrSumDescr);

				return;
			}
			// Operate CheckRestrictions End.

			// Operate Restriction Validation Begin.
			try 
			{

			// Binding runs only when requested and DualBinding is on. An XsdValidatingException is
			// either shown through the layout container or recorded like a restriction error with
			// LogicError, depending on IsWinForm. Either way the method returns, but the finally
			// block still swaps handlers.
			if(blnBindData && DualBinding)
			{
				// Issue: It's a schema error and can't be sendable to the server.
                try
                {
                    OnDataBinding(objSender, objArgs);
                }
                catch (XmlDataInfo.XsdValidatingException e)
                {
                    bool blnHTMLRuntime = false;
                    if (Parent != null)
                    {
                        ModelBase objModelBase = Parent.GetModel();
                        if (objModelBase != null)
                        {
                            if (objModelBase.LayoutContainer != null)
                            {
                                blnHTMLRuntime = objModelBase.LayoutContainer.IsWinForm();
                            }
                        }
                    }

                    // Just show the error.
                    if (blnHTMLRuntime)
                    {
                        Parent.GetModel().LayoutContainer.SetError(e.Message, SevLevel.LogicError);
                    }
                    else
                    {
                        m_blnFatalErr = true;
                        ErrSumSev = SevLevel.LogicError;
                        ErrSumDescr = e.Message;
                        Parent.GetModel().RestrictionErrors.Add(m_colDataIDs, m_strName, ErrSumDescr);
                    }

                    return; //do not distribute event.
                }
            }

			// User-change handlers fire first. Validate fires only when no NextDelegate is
			// chained, and IsUserChange is cleared beforehand, so those handlers see false.
			if(objArgs.IsUserChange)
			{
				if(UserChange!=null)
				{
					UserChange(objSender, objArgs);
				}
				
			}
			
			//to avoid the duplicated distribution
			if(objArgs.NextDelegate==null)
			{
				objArgs.IsUserChange=false;
				if(Validate!=null)
				{
					Validate(objSender, objArgs);
				}
			}
			
			// Additional binding always gets fresh empty args, not the validation args.
			OnAdditDataBinding(objSender, new ItemEventArgs());
			
			}
			catch(Exception e)
			{
				// This error is a really Fatal Error.
				m_blnFatalErr = true;

				// Any other exception marks the fatal flag. An existing severity and description
				// are kept; otherwise FatalError and the exception message are used before
				// CreateError is called.
				if(ErrSumSev.IsEmpty())
				{
					ErrSumSev = SevLevel.FatalError;
					ErrSumDescr = e.Message;
				}

				CreateError(ErrSumSev, ErrSumDescr);
			}
			finally
			{
				// A chained NextDelegate replaces the first handler of UserChange or Validate,
				// chosen by IsUserChange, so the next validation calls it. Without one, the
				// default handlers are restored.
				if(objArgs.NextDelegate!=null)
				{
					if(objArgs.IsUserChange)
					{
						if(UserChange!=null)
						{
							UserChange -= (ItemValidateEventHandler)UserChange.GetInvocationList()[0];
						}
						UserChange += objArgs.NextDelegate;
					}
					else
					{
						if(Validate!=null)
						{
							Validate -= (ItemValidateEventHandler)Validate.GetInvocationList()[0];
						}
						Validate += objArgs.NextDelegate;
					}
				}else 
					RestoreDefaultHandlers();
			}
			// Operate Restriction Validation End.
		}

		/// <summary>
		/// 
		/// </summary>
		public event EventHandler DataBinding;

		/// <summary>
		/// 
		/// </summary>
		public virtual void OnDataBinding(object objSender, EventArgs objArgs)
		{
			try
			{
				// Schema-validation errors are rethrown so OnValidate can report them; every other
				// handler exception is swallowed.
				if(DataBinding!=null) DataBinding(objSender, objArgs);			
			}
            catch (XmlDataInfo.XsdValidatingException e)
            {
                throw e;
            }
			catch{}
		}

		/// <summary>
		/// 
		/// </summary>
		public event ItemEventHandler AdditDataBinding;


		/// <summary>
		/// 
		/// </summary>
		public virtual void OnAdditDataBinding(object objSender, ItemEventArgs objArgs)
		{
			try
			{
				if(AdditDataBinding!=null) AdditDataBinding(objSender, objArgs);			
			}
			catch(Exception){}
		}
		/// <summary>
		/// 
		/// </summary>
		public SevLevel ScaCallWS(string strReqDataID, string strResDataID, string strURL, string strSOAPAction, params string[][] strScaReqData)
		{
			// Uses a default WebServiceConfig.
			return ScaCallWS(strReqDataID, strResDataID, strURL, strSOAPAction, new WebServiceConfig(), strScaReqData);
		}

		/// <summary>
		/// 
		/// </summary>
		public SevLevel ScaCallWS(string strReqDataID, string strResDataID, string strURL, string strSOAPAction, WebServiceConfig Config, params string[][] strScaReqData)
		{
			try
			{
				//Validate Restriction Errors in this dataset.
				String strRestrictionsErrDesc; 
				// Pending restriction errors for the request data ID abort the call. The whole
				// restriction error list is cleared, and the description resurfaces as a
				// CustomException after IsRestrictionOnRequestError is set.
				if(!Parent.GetModel().RestrictionErrors.IsEmpty(strReqDataID))
				{
					strRestrictionsErrDesc = Parent.GetModel().RestrictionErrors.GetDescription(strReqDataID);
					Parent.GetModel().RestrictionErrors.Clear();
					throw new RestrictionWebException(strRestrictionsErrDesc);
				}

				// An empty severity is always accepted by the setter, which also removes this
				// instance from the model's error-item list.
				ErrSumSev = SevLevel.Empty;
				ErrSumDescr = "";
				XmlDataInfo objXmlDataInfo = Parent.FindXmlDataInfo(strReqDataID);
				
				XmlNodeList objNewXmlNodeList = objXmlDataInfo.GetWSRequest(Parent.Params, strScaReqData);
				ICredentials objWebCredential = Config.GetCredentials();
				// Credentials from the config take priority; otherwise the schema-level
				// credentials for the request data ID are used.
				if (objWebCredential == null) objWebCredential = DocumentSchemas.GetCredentials(strReqDataID);
				XmlDataInfo objXmlDataInfoRes = Parent.FindXmlDataInfo(strResDataID);
				
				// The request nodes go to the shared ItemSet web-service call, and the reply is
				// applied to the response data info with the same parameters and key data.
				XmlNodeList objSendXmlNodeList = ItemSet.CallWebService(strURL, strSOAPAction, objNewXmlNodeList, objWebCredential);
				
				objXmlDataInfoRes.ApplyWSResponse(objSendXmlNodeList, Parent.Params, strScaReqData);
				
			}
			catch(RestrictionWebException e)
			{
				IsRestrictionOnRequestError=true;
				throw new CustomException(this, SevLevel.FatalError, e.Message);
			}
			catch(Exception e)
			{
				// Any other failure is wrapped as FatalError with its message and stack trace.
				throw new CustomException(this, SevLevel.FatalError, e.Message+":\n"+e.StackTrace);
			}
			
			// Empty after the reset above, unless applying the response changed this instance's
			// severity.
			return ErrSumSev;
		}
    }
}
