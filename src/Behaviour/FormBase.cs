using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using Brironix.UISigma.Layout;

namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// The root item set of a form: holds the form's parameters, data documents, resources,
	/// errors, permissions and the state that every item set of the form hands on to it.
	/// </summary>
	public abstract class ModelBase : ItemSet, IModel
	{
		#region Member variables
		private string m_strName;
		private ArrayList m_objStartUrl = new ArrayList();
		private LaunchForm m_objCurrentLaunchForm = null;
		private ArrayList m_objLaunchForms = new ArrayList();
		private ModelPrintMonitor m_objPrintMonitor = new ModelPrintMonitor();
		private ILayoutContainer m_objLayoutContainer = null;
		private XmlData m_objXmlData = new XmlData();
		private RscData m_objRscData;
		private RestrictionErrors m_objRestrictionErrors = new RestrictionErrors();
		private Hashtable m_objPermissions = new Hashtable();
		private bool m_blnSecurityEnabled = false;
		private object m_objBOContext = null;
		private bool m_blnIsChangingState = false;
		private bool m_blnIsLicenseValid = false;
		private Items m_objErrorItems = new Items();
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="objParams">The form's parameters.</param>
		public ModelBase(NameValueCollection objParams)
		{
			Params = objParams;
			m_strName = GetType().Name;
			m_objRscData = new RscData(objParams);
			UniqueIdAttribute objUniqueId = (UniqueIdAttribute)Attribute.GetCustomAttribute(GetType(), typeof(UniqueIdAttribute));
			if (objUniqueId != null)
				UniqueID = objUniqueId.ID;
		}
		#endregion

		#region IObject, IModel
		string IObject.Name
		{
			get
			{
				return Name;
			}
		}

		string IObject.PathName
		{
			get
			{
				return Name;
			}
		}

		IItems IModel.ErrorItems
		{
			get
			{
				return m_objErrorItems;
			}
		}

		IItemSetList IModel.FindItemSetList(string name)
		{
			return GetItemSetList(name);
		}

		IItem IModel.FindItem(string name)
		{
			return GetItem(name);
		}

		/// <summary>
		/// Updates every item of the model.
		/// </summary>
		void IModel.Update()
		{
			foreach (IMyItem objItem in new ModelItems(this))
				objItem.Update();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the form's name: the name of the form class.
		/// </summary>
		public string Name
		{
			get
			{
				return m_strName;
			}
		}

		public override ArrayList StartUrl
		{
			get
			{
				return m_objStartUrl;
			}
		}

		public override LaunchForm CurrentLaunchForm
		{
			get
			{
				return m_objCurrentLaunchForm;
			}
			set
			{
				m_objCurrentLaunchForm = value;
			}
		}

		public override IList LaunchForms
		{
			get
			{
				return m_objLaunchForms;
			}
		}

		public override ModelPrintMonitor PrintMonitor
		{
			get
			{
				return m_objPrintMonitor;
			}
		}

		/// <summary>
		/// Gets or sets the layout container; the host sets it.
		/// </summary>
		public override ILayoutContainer LayoutContainer
		{
			get
			{
				return m_objLayoutContainer;
			}
			set
			{
				m_objLayoutContainer = value;
			}
		}

		/// <summary>
		/// The root has no parent list to make it read only.
		/// </summary>
		public override bool ReadOnly
		{
			get
			{
				return false;
			}
		}

		public XmlData XmlDataStorage
		{
			get
			{
				return m_objXmlData;
			}
		}

		public RscData RscDataStorage
		{
			get
			{
				return m_objRscData;
			}
		}

		public RestrictionErrors RestrictionErrors
		{
			get
			{
				return m_objRestrictionErrors;
			}
		}

		/// <summary>
		/// Gets the permissions by id, as BindSecurity reads them.
		/// </summary>
		public Hashtable Permissions
		{
			get
			{
				return m_objPermissions;
			}
		}

		public bool SecurityEnabled
		{
			get
			{
				return m_blnSecurityEnabled;
			}
			set
			{
				m_blnSecurityEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets the business-object context; the host hands it in.
		/// </summary>
		public object BOContext
		{
			get
			{
				return m_objBOContext;
			}
			set
			{
				m_objBOContext = value;
			}
		}

		public bool IsChangingState
		{
			get
			{
				return m_blnIsChangingState;
			}
			set
			{
				m_blnIsChangingState = value;
			}
		}

		/// <summary>
		/// Gets whether the server confirmed the licence at the last CheckLicense.
		/// </summary>
		public bool IsLicenseValid
		{
			get
			{
				return m_blnIsLicenseValid;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Checks a licensed feature at the server and keeps whether it is valid.
		/// </summary>
		/// <param name="strFeatureID">The feature id.</param>
		/// <returns>The error, or null on success.</returns>
		public ServerError CheckLicense(string strFeatureID)
		{
			bool blnIsValid = false;
			LicenseState enState = LicenseState.Error;
			ServerError objError = CheckLicense(strFeatureID, ref blnIsValid, ref enState);
			m_blnIsLicenseValid = blnIsValid;
			return objError;
		}

		public void AddErrorItem(Item objItem)
		{
			if (!m_objErrorItems.Contains(objItem))
				m_objErrorItems.Add(objItem);
		}

		public void RemoveErrorItem(Item objItem)
		{
			m_objErrorItems.Remove(objItem);
		}

		/// <summary>
		/// Locks or unlocks a record at the lock manager.
		/// </summary>
		/// <param name="objItem">The item that receives the server's errors.</param>
		/// <param name="RID">The record identifier.</param>
		/// <param name="LKey">The lock key.</param>
		/// <param name="blnLock">Lock when true, unlock when false.</param>
		/// <returns>Failure = -1, success = 0.</returns>
		public int ScaLockUnlock(Item objItem, string RID, string LKey, bool blnLock)
		{
			objItem.ErrSumSev = SevLevel.Empty;
			objItem.ErrSumDescr = "";
			// The record and key go inside the Lock or Unlock element.
			string strOperation = blnLock ? "Lock" : "Unlock";
			try
			{
				XmlDocument objXmlReqDoc = FindXmlDataInfo(objItem.DataID).GenerateRequest("Lock Manager", 0, 0, Params, null, new string[][]
					{
						new string[]{"LockRequest", "http://www.syrarel.net/LockRequest/1.1", ""},
						new string[]{"LockRequest", "Tag", strOperation},
						new string[]{strOperation, "Tag", "RID", RID},
						new string[]{strOperation, "Tag", "LKey", LKey}
					});
				XmlDocument objXmlRespDoc = CallWebService(Params, objXmlReqDoc);
				ProcessWebServiceError(objItem, objXmlRespDoc, RscDataStorage, Params["usrlan"]);
			}
			catch (Exception exc)
			{
				objItem.ErrSumSev = SevLevel.FatalError;
				objItem.ErrSumDescr = exc.Message;
			}
			return objItem.ErrSumSev.IsEmpty() ? 0 : -1;
		}
		#endregion
	}
}
