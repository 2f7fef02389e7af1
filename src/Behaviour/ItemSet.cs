/*
 * Gives the behaviour tree its node type. Each set is a sorted list whose values are Item leaves
 * and ItemSetList children, each list holding further sets, and the root is the ModelBase reached
 * by climbing Parent links. Items bind to XML data in the model's XmlDataStorage through a DataID
 * and a Ref. GetXPath turns that Ref into an absolute path by inserting a 1-based row number for
 * each enclosing list bound to the same data. ScaCall builds a request, posts it with
 * CallWebService, applies the reply to the data and moves the reply's error nodes into an item;
 * ScaListBind and ScaListUnBind then copy node values into items or clear them. BindSecurity and
 * CheckLicense post hand-built SOAP envelopes whose security header depends on Params, and fill
 * the model's permissions or a licence state.
 */
namespace Brironix.UISigma.Behaviour
{
	using System;
	using System.Net;
	using System.Text;
	using System.Xml;
	using System.Collections;
	using System.Collections.Specialized;
	using System.IO;
	using System.Xml.Schema;
	using System.Security;
	using Brironix.UISigma.Layout;
	using ScaPCtxBase;

	/// <summary>
	/// Base class of the behaviour item sets: a sorted collection of items and item set lists.
	/// </summary>
	public abstract class ItemSet : SortedList, IItemSet, IObject, IDisposable, IObjects, System.Collections.ICollection, IEnumerable
	{
		/// <summary>
		/// Null after the parameterless constructor; GetModel() fills it on first use and then
		/// keeps it.
		/// </summary>
		private ModelBase m_objModel;						//The Model this child belongs to
		/// <summary>
		/// Null for the root set, which is where GetModel(ItemSet) and GetXPath stop climbing.
		/// </summary>
		private ItemSetList m_objItemSetList = null;
		/// <summary>
		/// Sent by BindSecurity as the escaped idParent attribute of the permission request.
		/// </summary>
		private string m_strUniqueID = "";
		/// <summary>
		/// Read by key ('svr', 'usrlan', 'useragent', 'sid', 'lid', and others) through the virtual
		/// Params property; ScaCall also writes 'BCtxImg' into it.
		/// </summary>
		private NameValueCollection m_objParams;		
		/// <summary>
		/// Empty here; a subclass may fill it from InitGenericQueryCalls, which the constructor
		/// runs.
		/// </summary>
		protected SortedList m_objGenericQueryCalls = new SortedList();
		public  object[] Rsc = new object[2];
		/// <summary>
		/// Both transactions are created with this set as owner and are exposed only through the
		/// explicit IObject members.
		/// </summary>
		private ComplexTransaction _actionTransaction;
		private ComplexTransaction _stateTransaction;
		
		//Constructors
		//------------

		/// <summary>
		/// Constructor.
		/// </summary>
		public ItemSet() : this(null)
		{ 
			// Runs after ItemSet(null), so the model is found later by GetModel(); both
			// transactions are created again here, replacing the ones the chained call made.
			_actionTransaction = new ComplexTransaction(this);
			_stateTransaction = new ComplexTransaction(this);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="model">The model.</param>
		public ItemSet(ModelBase model)
		{
			// A null model is allowed; GetModel() then climbs the Parent links on first use.
			m_objModel = model;
			// A virtual call from the constructor, so an override runs before the derived class's
			// constructor body.
			InitGenericQueryCalls();
			_actionTransaction = new ComplexTransaction(this);
			_stateTransaction = new ComplexTransaction(this);
		}

		//Interface implementations
		//-------------------------

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Enumerating, counting and copying through the collection interfaces expose only the
			// values (items and lists), never the ScaBehaviorString keys.
			return Values.GetEnumerator();
		}

		int System.Collections.ICollection.Count
		{
			get
			{
				return Values.Count;
			}
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get
			{
				return Values.IsSynchronized;
			}
		}

		object System.Collections.ICollection.SyncRoot
		{
			get
			{
				return Values.SyncRoot;
			}
		}

		void System.Collections.ICollection.CopyTo(Array array, int index)
		{
			Values.CopyTo(array, index);
		}

		IObject IObjects.this[string name]
		{
			get
			{
				// The as-cast yields null when the stored value is not an IObject.
				return this[name] as IObject;
			}
		}

		void IObjects.Insert(IObject val, IObject before)
		{
		}

		void IDisposable.Dispose()
		{
		}

		string IObject.Name
		{
			get
			{
				// The name is this set's position in its parent list, as returned by the list's
				// IndexOf, so it needs a parent.
				return ((IItemSet)this).Index.ToString();
			}
		}

		string IObject.PathName
		{
			get
			{
				// PathName carries no ancestors; it equals Name.
				return ((IObject)this).Name;
			}
		}

		ITransaction IObject.ActionTransaction
		{
			get
			{
				return _actionTransaction;
			}
		}

		ITransaction IObject.StateTransaction
		{
			get
			{
				return _stateTransaction;
			}
		}

		int IItemSet.Index
		{
			get
			{
				// Reads the position through the parent list; a set without one has no index.
				return ((IItemSetList)m_objItemSetList).IndexOf(this);
			}
		}

		IModel IItemSet.Model
		{
			get
			{
				return GetModel();
			}
		}

		IItemSetList IItemSet.Parent
		{
			get
			{
				return m_objItemSetList;
			}
		}

		string IItemSet.Dump()
		{
			// Starts with the path name and appends a newline plus a dump for each Item or
			// ItemSetList child; a child of any other type still adds the newline.
			string dump = ((IObject)this).PathName;
			foreach(object child in (IEnumerable)this)
			{
				dump += "\n";
				IItem childItem = child as IItem;
				if(childItem != null)
				{
					dump += childItem.Dump();
				}
				else
				{
					IItemSetList childList = child as IItemSetList;
					if(childList != null)
						dump += childList.Dump();
				}
			}
			return dump;
		}

		//ItemSet internal members
		//------------------------

		/// <summary>
		/// Creates a copy of this item set.
		/// </summary>
		public abstract ItemSet CloneItemSet();

		/// <summary>
		/// Hook for subclasses to register entries in m_objGenericQueryCalls; the base version
		/// registers nothing.
		/// </summary>
		protected virtual void InitGenericQueryCalls()
		{
		}

		/// <summary>
		/// Gets the StartUrl.
		/// </summary>
		public virtual ArrayList StartUrl
		{
			get
			{
				// This and the following model-wide members delegate to the root, so every set in
				// the tree sees the same values.
				return GetModel().StartUrl;
			}
		}

		/// <summary>
		/// Gets the Params.
		/// </summary>
		public virtual NameValueCollection Params
		{
			get
			{
				return m_objParams;
			}
			set
			{
				m_objParams = value;
			}
		}

		public virtual LaunchForm CurrentLaunchForm
		{
			get
			{
				return GetModel().CurrentLaunchForm;
			}
			set
			{
				GetModel().CurrentLaunchForm = value;
			}
		}

		public virtual IList LaunchForms
		{
			get
			{
				return GetModel().LaunchForms;
			}
		}
		
		public virtual ModelPrintMonitor PrintMonitor
		{
			get
			{
				return GetModel().PrintMonitor;
			}
		}

		public string UniqueID
		{
			get
			{
				return m_strUniqueID;
			}
			set
			{
				m_strUniqueID = value;
			}
		}

		public ItemSetList Parent
		{
			get
			{
				return m_objItemSetList;
			}
			set
			{
				m_objItemSetList = value;
			}
		}
		
		/// <summary>
		/// This method is close the LayoutContainer.
		/// </summary>
		public void CloseOk() 
		{
			GetModel().LayoutContainer.CloseOk();
		}

		/// <summary>
		/// This method is close the LayoutContainer.
		/// </summary>
		public void CloseCancel() 
		{
			GetModel().LayoutContainer.CloseCancel();
		}
		
		/// <summary>
		/// Gets whether the parent list makes its children read only.
		/// </summary>
		public virtual bool ReadOnly 
		{
			get
			{
				// Reads the parent list, so on a set without a Parent this works only if a
				// subclass overrides it.
				return this.Parent.ChildrenReadOnly;
			}
		}

		public virtual ILayoutContainer LayoutContainer 
		{
			get
			{
				return GetModel().LayoutContainer;
			}
			set
			{
				GetModel().LayoutContainer = value;
			}
		}

		public void CleanErrors(object objSender)
		{
			ILayoutContainer lc = this.LayoutContainer;
			// Clears the container's error by sending an empty message with SevLevel.Empty;
			// objSender is not read.
			lc.SetError("",SevLevel.Empty);
		}

		//Collections
		//---------------------

		public new ScaBehaviorString GetKey(int iPos)
		{
			// Hides SortedList.GetKey so that callers get the ScaBehaviorString key that Add wraps
			// around every key.
			return (ScaBehaviorString)base.GetKey(iPos);
		}

		//Sca bindings
		//-------------

		public void AddScaReqDataRestrictions(params string[][] strScaReqData)
		{
			// Row 0 describes the schema: [0] root element name, [1] namespace declarations, [2]
			// schema location, and an optional [3] passed to RegisterSchemaEx. Without three
			// fields in that row, nothing is done.
			if(strScaReqData.Length < 1)
				return;
			if(strScaReqData[0].Length < 3)
				return;

			XmlNamespaceManager namespaceManager = new XmlNamespaceManager(new NameTable());
			XmlHelper.ParceSelectionNamespaces(strScaReqData[0][1], namespaceManager);
			DocumentSchemas.RegisterSchemaEx(strScaReqData[0][2],(strScaReqData[0].Length > 3)?strScaReqData[0][3]:null);
			XmlSchema schema = DocumentSchemas.SchemaByLocation(strScaReqData[0][2]);
			string path;
			string curRoot;

			// Each later row with exactly four fields holds a parent element, a kind ('Tag' for a
			// child element, anything else for an attribute), the child or attribute name, and the
			// key of the item receiving the restrictions. Rows of other lengths are skipped.
			for(int i = 1; i < strScaReqData.Length; i++)
			{
				if(strScaReqData[i].Length == 4)
				{
					curRoot = strScaReqData[i][0];
					bool isRefferAttr = strScaReqData[i][1]!="Tag";
					// Example with row 0 {"Doc",ns,loc}, row 1 {"Order","Tag","Line","a"} and row
					// 2 {"Line","Tag","Qty","q"}. For row 2 the path starts as "/Line/Qty". Row
					// 1's third field is "Line", so it becomes "/Order/Line/Qty", and the root
					// then makes it "/Doc/Order/Line/Qty". For an attribute, the path ends at the
					// parent element and the attribute name is passed separately.
					path = "/"+curRoot;
					if(!isRefferAttr)
						path += "/"+strScaReqData[i][2];
					// For each later entry, earlier entries whose third field names the current
					// root are prepended, building the path upward from the element.
					for(int j = i-1; j > 0; j--)
					{
						if(strScaReqData[j].Length > 2 && curRoot == strScaReqData[j][2])
						{
							curRoot = strScaReqData[j][0];
							path = "/"+curRoot+path;
						}
					}
					// The root from row 0 is prepended only when the path does not already start
					// at it, so a row whose parent is the root gives "/Doc/X" and not
					// "/Doc/Doc/X".
					if(path != "/"+strScaReqData[0][0] && !path.StartsWith("/"+strScaReqData[0][0]+"/"))
						path = "/"+strScaReqData[0][0]+path;
					// A failure while finding the schema node or the item skips only this row; the
					// remaining rows are still processed.
					try
					{
						if(isRefferAttr)
						{
							XmlSchemaAttribute childAttr = DocumentSchemas.GetSchemaAttribute(schema,namespaceManager,path,strScaReqData[i][2]);
							if(childAttr != null)
							{
								// GetItem may find the item anywhere in the model, not just in
								// this set.
								this.GetItem(strScaReqData[i][3]).AddRestrictions(childAttr);
							}
						}
						else
						{
							XmlSchemaElement childElem = DocumentSchemas.GetSchemaElement(schema,namespaceManager,path);
							if(childElem != null)
							{
								this.GetItem(strScaReqData[i][3]).AddRestrictions(childElem);
							}
						}
					}
					catch{}
				}
			}
		}

		private static string GetLogonIdToken(string logonServerHost, string lid)
		{
			// Host and token value go through SecurityElement.Escape, so characters such as < & "
			// become entities inside the attribute and element text.
			return "<scasec:BinarySecurityToken LogonServer=\"" + SecurityElement.Escape(logonServerHost) + "\"" +
							" ValueType=\"scasec:LogonID\"" +
							" EncodingType=\"scasec:XMLEncodedText\">" + SecurityElement.Escape(lid)  +
						"</scasec:BinarySecurityToken>";
		}

		private static string GetWebSessionIdToken(string logonServerHost, string sid)
		{
			return "<scasec:BinarySecurityToken LogonServer=\"" + SecurityElement.Escape(logonServerHost) + "\"" +
						" ValueType=\"scasec:WebSessionID\"" + 
						" EncodingType=\"scasec:XMLEncodedText\">" + SecurityElement.Escape(sid) +
					"</scasec:BinarySecurityToken>";
		}

		private static string GetUsernameToken(string logonServerHost, string usr, string pwd)
		{
			string retValue;
			
			// A null user name yields an empty Username element, and a null password leaves out
			// the Password element entirely.
			retValue = "<scasec:UsernameToken LogonServer=\"" + SecurityElement.Escape(logonServerHost) + "\">" +  
							"<scasec:Username>" + (usr != null ? SecurityElement.Escape(usr) : "" ) + "</scasec:Username>";
			if (pwd != null)
			{
				retValue += "<scasec:Password>" + SecurityElement.Escape(pwd) + "</scasec:Password>";
			}
			return retValue + "</scasec:UsernameToken>";
		}

		private static string GetDelegationHeader(string addr, string agent)
		{
			// Returns the empty string unless both remote address and user agent are present, so
			// the caller can append the result without a check.
			if((addr != null) && (agent != null))
			{
				return "<scasec:Delegation soapenv:mustUnderstand=\"1\" xmlns:scasec=\"urn:syrarel-com:ws-security\">" +
								"<scasec:RemoteAddress>"+SecurityElement.Escape(addr)+"</scasec:RemoteAddress>" +
								"<scasec:UserAgent>"+SecurityElement.Escape(agent)+"</scasec:UserAgent>" +
						   "</scasec:Delegation>";
			}else return "";
		}

		private static string GetSecurityHeader(NameValueCollection parameters, ref string delegationHeader)
		{
			// The token follows a fixed priority: 'lid' wins, then 'sid', then user name and
			// password. Only the 'sid' branch sets delegationHeader; otherwise it keeps the
			// caller's value.
			string retValue = "<scasec:Security soapenv:mustUnderstand=\"1\" xmlns:scasec=\"urn:syrarel-com:ws-security\">";
			string logonServerHost = parameters["lh"];

			if (logonServerHost == null)
			{
				// With no 'lh' parameter, the literal "(default)" is sent as the logon server.
				logonServerHost = "(default)";
			}

			string lid = parameters["lid"];
			string sid = parameters["sid"];

			if(lid != null)
			{
				retValue += GetLogonIdToken(logonServerHost, lid);
			}
			else if(sid != null)
			{
				retValue += GetWebSessionIdToken(logonServerHost, sid);
				delegationHeader = GetDelegationHeader(parameters["remoteaddr"],parameters["useragent"]);
			}
			else
			{
				retValue += GetUsernameToken(logonServerHost, parameters["usr"], parameters["pwd"]);
			}
			return retValue + "</scasec:Security>";
		}

		private static string GetPermissionRequest(NameValueCollection parameters, string uniqueId)
		{
			string delegationHeader = "";
			// The security header must be built before the delegation header is known, which is
			// why that header comes back through ref and is appended after it, still inside the
			// SOAP Header.
			string retStr = "<?xml version='1.0' encoding='UTF-8'?>" +
							"<soapenv:Envelope xmlns:soapenv='http://schemas.xmlsoap.org/soap/envelope/'>" +
								"<soapenv:Header>" + GetSecurityHeader(parameters, ref delegationHeader);

			retStr += delegationHeader + "</soapenv:Header>";

			// The date is local time to the second with no zone suffix.
			retStr +=	"<soapenv:Body>" +
							"<sca:GetPermissionValuesRequest idParent=\"" + SecurityElement.Escape(uniqueId) + "\" " +
							"date=\"" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\"" +
							" xmlns:sca=\"urn:syrarel-com:wsdl-soap-doc-literal\"/>" +
							"</soapenv:Body>" +
						"</soapenv:Envelope>";
			return retStr;
		}

		private static void FillRequestProperties(int contentLength, string agent, ref HttpWebRequest webRequest)
		{
			// Sends the process's default credentials. ContentLength must equal the UTF-8 byte
			// count of the body that FillWebRequest writes afterwards.
			webRequest.Credentials = CredentialCache.DefaultCredentials;
			webRequest.Method = "POST";
			webRequest.ContentType = "text/xml";
			webRequest.ContentLength = contentLength;
			webRequest.UserAgent = agent;
		}

		private static String GetSvrSlashed(String svr)
		{
			int len = svr.Length;
			if((len > 0) && (svr[len-1] != '/'))
			{
				return svr + "/";
			}
			return svr;
		}

		private static ServerError FillWebRequest(string request, string svr, string userAgent, ref HttpWebRequest webRequest)
		{
			try
			{
				// WebRequest.Create throws for a malformed or unsupported URI; that case is
				// returned as a ServerError instead of thrown.
				webRequest = (HttpWebRequest) WebRequest.Create(GetSvrSlashed(svr) + "scawww.dll?func=31");
			}
			catch
			{
				return new ServerError("Your logon credentials are not defined.");
			}
			FillRequestProperties(Encoding.UTF8.GetByteCount(request), userAgent, ref webRequest);
			
			try
			{
				// StreamWriter(Stream) writes UTF-8 without a byte order mark, so the bytes sent
				// match the count given as ContentLength.
				StreamWriter sw = new StreamWriter(webRequest.GetRequestStream());
				sw.Write(request);
				sw.Close();
			}
			catch(WebException webException)
			{
				return new ServerError("Web server error (limit of connections may be exceeded): " +
										webException.Message);
			}
			// Null means the body was sent; webRequest, set through ref, is then read by
			// FillWebResponse.
			return null;
		}

		private static ServerError FillWebResponse(HttpWebRequest webRequest, ref bool isResponseContainError, ref string response)
		{
			HttpWebResponse webResponse;
			
			try
			{
				webResponse = (HttpWebResponse) webRequest.GetResponse();
			}
			catch(WebException webException)
			{
				// The error response of the failed call is read as the body. A failure that
				// carried no response (connection refused, DNS failure, time-out) is an error.
				webResponse = (HttpWebResponse) webException.Response;
				if(webResponse == null)
					return new ServerError("Web server error: " + webException.Message);
				isResponseContainError = true;
			}

			// The body is read as text whether or not the status was an error; the flag tells the
			// caller which case it is.
			StreamReader sr = new StreamReader(webResponse.GetResponseStream());
			response = sr.ReadToEnd();
			sr.Close();
			return null;
		}

		private static ServerError FillWebResponse(string request, string svr,
			string userAgent, ref bool isResponseContainError, ref string response)
		{
			// The flag is reset first, so callers see true only when the server answered with an
			// error response.
			isResponseContainError = false;
			HttpWebRequest webRequest = null;
			ServerError error = FillWebRequest(request, svr, userAgent, ref webRequest);

			if(null != error)
			{
				return error;
			}
			return FillWebResponse(webRequest, ref isResponseContainError, ref response);
		}

		private static XmlDocument LoadXml(string content)
		{
			StringReader strReader = new StringReader(content);
			XmlTextReader xReader = new XmlTextReader(strReader);
			// The resolver is removed, so DTD or entity references in the reply are not fetched,
			// and validation is off. Malformed text throws XmlException, which BindSecurity turns
			// into a ServerError.
			xReader.XmlResolver = null;
			XmlReaderSettings xrSettings = new XmlReaderSettings();
			xrSettings.ValidationType = ValidationType.None;
			XmlReader reader = XmlReader.Create(xReader, xrSettings);

			XmlDocument xmlDoc = new XmlDocument();

			xmlDoc.Load(reader);
			return xmlDoc;
		}

		private static XmlNamespaceManager GetNamespaceManager(XmlDocument xmlDoc)
		{
			// These prefixes are used only by the XPath queries in FillPermissions and
			// CheckLicense; the reply may use other prefixes for the same namespaces.
			XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);

			namespaceManager.AddNamespace("soapenv", "http://schemas.xmlsoap.org/soap/envelope/");
			namespaceManager.AddNamespace("sca",     "urn:syrarel-com:wsdl-soap-doc-literal");

			return namespaceManager;
		}

		private void FillPermissions(XmlDocument xmlDoc, XmlNamespaceManager xmlNSMgr)
		{
			// Each pxval element's id and val attributes are written into the model's Permissions
			// in document order; an element missing either attribute throws
			// NullReferenceException.
			XmlNodeList nodes = xmlDoc.SelectNodes("/soapenv:Envelope/soapenv:Body/sca:GetPermissionValuesResponse/sca:pxval", xmlNSMgr);
			ModelBase model = GetModel();

			for(int nodeCnt = 0; nodeCnt < nodes.Count; nodeCnt++)
			{
				model.Permissions[nodes[nodeCnt].Attributes.GetNamedItem("id").InnerText] = nodes[nodeCnt].Attributes.GetNamedItem("val").InnerText;
			}
		}

		/// <summary>
		/// Checks a licensed feature at the server.
		/// </summary>
		/// <param name="id">The feature id.</param>
		/// <param name="isValid">Set to whether the feature is licensed.</param>
		/// <param name="ls">Set to the licence state.</param>
		/// <returns>The error, or null on success.</returns>
	    protected ServerError CheckLicense(string id, ref bool isValid, ref LicenseState ls)
		{
			// isValid is cleared first, so every early return reports the feature as not licensed;
			// ls is left unchanged on those returns.
			isValid = false;
			string svr = Params["svr"];

			if(svr == null)
			{
				return new ServerError("Server is not specified - 'svr' parameter is missing.");
			}

			string reqDoc = "<?xml version='1.0' encoding='UTF-8'?>" +
							"<soapenv:Envelope xmlns:soapenv='http://schemas.xmlsoap.org/soap/envelope/'>" +
								"<soapenv:Body>" +
									"<sca:CheckFeatureRequest xmlns:sca=\"urn:syrarel-com:wsdl-soap-doc-literal\">" +
										"<sca:feat id=\"" + SecurityElement.Escape(id) + "\" " +
										"date=\"" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\" />" +
									"</sca:CheckFeatureRequest>" +
								"</soapenv:Body>" +
							"</soapenv:Envelope>";
			string response = "";
			bool isResponseContainError = false;
			ServerError webServiceError = FillWebResponse(reqDoc, svr, Params["useragent"], 
									ref isResponseContainError, ref response);

			// A transport failure without a response body is returned as is. When the server sent
			// an error body, that body is parsed below and wrapped into a ServerError instead.
			if(!isResponseContainError && webServiceError != null)
			{
				return webServiceError;
			}

			XmlDocument xmlDoc = LoadXml(response);
			XmlNamespaceManager xmlNSMgr = GetNamespaceManager(xmlDoc);

			if(isResponseContainError)
				return new ServerError(xmlDoc, xmlNSMgr);

			XmlNode retNode = xmlDoc.SelectSingleNode("/soapenv:Envelope/soapenv:Body/sca:CheckFeatureResponse/sca:feat", xmlNSMgr);
			string state = retNode.Attributes.GetNamedItem("stat").InnerText;
			string licValue = retNode.Attributes.GetNamedItem("val").InnerText;
			uint type = XmlConvert.ToUInt32(retNode.Attributes.GetNamedItem("type").InnerText);
			// Valid needs stat 1, 2 or 3, type 11 and val other than "0". For example, stat=2,
			// type=11, val=5 gives true with ls Warning, while stat=1, type=11, val=0 gives false
			// even though ls becomes Ok.
			isValid = ((state == "1") || (state == "2") || (state == "3")) && ((type == 11) && (licValue != "0"));

			//<option ConstName="LS_Ok" ConstValue="1" />
			//<option ConstName="LS_OkDemo" ConstValue="3" />
			//<option ConstName="LS_Warning" ConstValue="2" />

			switch(state) 
			{
				case "1":
					ls = LicenseState.Ok;
					break;
				case "3":
					ls = LicenseState.OkDemo;
					break;
				case "2":
					ls = LicenseState.Warning;
					break;
				default:
					ls = LicenseState.Error;
					break;
			}
			return null;
		}

		/// <summary>
		/// Asks the server for the permission values of this set's UniqueID and stores them in the
		/// model.
		/// </summary>
		public virtual ServerError BindSecurity()
		{
			string svr = Params["svr"];

			if(svr == null)
			{
				return new ServerError("Server is not specified - 'svr' parameter is missing.");
			}

			string xmlReqDoc = GetPermissionRequest(Params, UniqueID);
			string response = "";
			bool isResponseContainError = false;
			ServerError webServiceError = FillWebResponse(xmlReqDoc, svr, Params["useragent"], 
													ref isResponseContainError, ref response);

			// With an error response, precedence goes to the transport error, then the raw body
			// text, then a generic message.
			if (isResponseContainError)
			{
				if(webServiceError != null) return webServiceError;	
				else if(!string.IsNullOrEmpty(response)) return new ServerError(response);
				else return new ServerError("Server response is not recognized.");
			}else if(webServiceError != null) return webServiceError;

			XmlDocument xmlDoc;

			try
			{
				xmlDoc = LoadXml(response);
			}
			catch(Exception exc)
			{
				return new ServerError("Server response is not recognized: " + exc.ToString());
			}

			if(null == xmlDoc)
			{
				return new ServerError("Server response is not recognized. Response is :'" + response + "'");
			}

			XmlNamespaceManager xmlNSMgr = GetNamespaceManager(xmlDoc);

			// Permissions are written only after the reply parses, so on any earlier return the
			// model's permissions are left as they were.
			FillPermissions(xmlDoc, xmlNSMgr);
			return null;
		}
		
		//Adding behavior objects to Behavior Item/Set list
		//-------------------------------------------------		

		/// <summary>
		/// DualBinding overload.
		/// </summary>
		/// <param name="objKey">The new key.</param>
		/// <param name="objValue">The new value.</param>
		/// <param name="strDataID">The strDataID.</param>
		/// <param name="strRef">The strRef.</param>
		/// <param name="blnDual">The blnDual.</param>

		public void Add(object objKey, object objValue, string strDataID, string strRef, bool blnDual)
		{
			this.Add(objKey, objValue, strDataID, strRef);
			// The exact-type test means only a value of type Item itself is treated as an item;
			// anything else, including a subclass of Item, is cast to ItemSetList.
			if(objValue.GetType() == typeof(Item))
				((Item)this[objKey]).DualBinding = blnDual;
			else
				((ItemSetList)this[objKey]).DualBinding = blnDual;
		}

		/// <summary>
		/// Adds new object to collection.
		/// </summary>
		/// <param name="objKey">The new key.</param>
		/// <param name="objValue">The new value.</param>
		/// <param name="strDataID">The strDataID.</param>
		/// <param name="strRef">The strRef.</param>
		public void Add(object objKey, object objValue, string strDataID, string strRef) 
		{
			// The two-argument Add sets the parent link before DataID and Ref are copied onto the
			// stored entry.
			this.Add(objKey, objValue);
			if(objValue.GetType() == typeof(Item))
			{
				((Item)this[objKey]).DataID = strDataID;
				((Item)this[objKey]).Ref = strRef;
			}
			else
			{
				((ItemSetList)this[objKey]).DataID = strDataID;
				((ItemSetList)this[objKey]).Ref = strRef;
			}
		}

		/// <summary>
		/// Adds new object to collection.
		/// </summary>
		/// <param name="objKey">The new key.</param>
		/// <param name="objValue">The new value.</param>
		public override void Add(object objKey, object objValue) 
		{
			//Set parent to current ItemSetBehavior
			if(objValue.GetType() == typeof(Item))
			{
				((Item)objValue).Parent = this;
				// Only exact Items get their ValueChanged event wired to ItemValueChanged_Handler;
				// lists just receive the parent link.
				IItem objItem = (IItem)objValue;
				objItem.ValueChanged += new ValueChangedEventHandler(ItemValueChanged_Handler);
			}
			else
				((ItemSetList)objValue).Parent = this;

			// The key is wrapped in a ScaBehaviorString tied to this set, which GetKey and the
			// binding walkers rely on. SortedList.Add throws ArgumentException for a key its
			// comparer finds already present.
			base.Add(new ScaBehaviorString(objKey, this), objValue);
		}

		private void ItemValueChanged_Handler(IItem item, ValueChangedEventArgs e)
		{
		}

		/// <summary>
		/// Locks item for editing
		/// </summary>
		/// <param name="objItem">The Item</param>
		/// <param name="RID">The record identifier.</param>
		/// <returns>Failure = -1 and other values => success</returns>
		public int ScaLock(Item objItem, string RID)
		{
			// When no key is given, a lock uses "*" as its key, while an unlock uses the empty
			// string.
			return ScaLock(objItem, RID, "*");
		}

		/// <summary>
		/// Locks item for editing
		/// </summary>
		/// <param name="objItem">The Item</param>
		/// <param name="RID">The record identifier.</param>
		/// <param name="LKey">The lock key.</param>
		/// <returns>Failure = -1 and other values => success</returns>
		public int ScaLock(Item objItem, string RID, string LKey)
		{
			int lockRes = -1;
			// The failure value is -1; otherwise the model's ScaLockUnlock result is passed
			// through, with true meaning lock and false meaning unlock.
			if(GetModel() != null)
				lockRes = GetModel().ScaLockUnlock(objItem, RID, LKey, true);
			return lockRes;
		}

		/// <summary>
		/// Unlocks the specified object item.
		/// </summary>
		/// <param name="objItem">The Item</param>
		/// <param name="RID">The record identifier.</param>
		/// <returns>Failure = -1 and other values => success</returns>
		public int ScaUnlock(Item objItem, string RID)
		{
			return ScaUnlock(objItem, RID, "");
		}


		/// <summary>
		/// Unlocks the specified object item.
		/// </summary>
		/// <param name="objItem">The Item</param>
		/// <param name="RID">The record identifier.</param>
		/// <param name="LKey">The lock key.</param>
		/// <returns>Failure = -1 and other values => success</returns>
		public int ScaUnlock(Item objItem, string RID, string LKey)
		{
			int lockRes = -1;
			if(GetModel() != null)
				lockRes = GetModel().ScaLockUnlock(objItem, RID, LKey, false);
			return lockRes;
		}

		//Sca methods
		//-----------
		
		/// <summary>
		/// Makes a request to the server and applies the response to the data.
		/// </summary>
		/// <param name="objLC">The LayoutContainer.</param>
		/// <param name="strDataID">The strDataID.</param>
		/// <param name="strReqDataID">The strReqDataID.</param>
		/// <param name="intPageSize">Size of the int page.</param>
		/// <param name="intPageNum">Number of the int page.</param>
		/// <param name="cfg">The Request Options for <i>UIWebService.dll.</i></param>
		/// <returns>The severity of the errors returned by the server.</returns>
		public SevLevel ScaCall(ILayoutContainer objLC, string strDataID, string strReqDataID, int intPageSize, int intPageNum, ManagerConfig cfg)
		{
			// Public entry for a data request. A throw-away Item with an empty name collects the
			// errors; the call type is ScaDES and the request id comes from strReqDataID's
			// configuration.
			return ScaCall(objLC, new Item(string.Empty), strDataID, strReqDataID, CallType.ScaDES, null, intPageSize, intPageNum, cfg);
		}

		/// <summary>
		/// Forwards to the full ScaCall overload.
		/// </summary>
		protected SevLevel ScaCall(ILayoutContainer objLC, Item objItem, string strDataID, string strReqDataID, CallType calltype, string strScaReqID, int intPageSize, int intPageNumber)
		{
			// Supplies no ManagerConfig.
			return ScaCall(objLC, objItem, strDataID, strReqDataID, calltype, strScaReqID, intPageSize, intPageNumber, (ManagerConfig)null);
		}

		/// <summary>
		/// Forwards to the full ScaCall overload.
		/// </summary>
		protected SevLevel ScaCall(ILayoutContainer objLC, Item objItem, string strDataID, string strReqDataID, CallType calltype, string strScaReqID, int intPageSize, int intPageNumber, ManagerConfig cfg)
		{
			// Supplies an empty set of request data rows.
			return ScaCall(objLC, objItem, strDataID, strReqDataID, calltype, strScaReqID, intPageSize, intPageNumber, cfg, new string[][]{});
		}

		/// <summary>
		/// Forwards to the full ScaCall overload.
		/// </summary>
		protected SevLevel ScaCall(ILayoutContainer objLC, Item objItem, string strDataID, string strReqDataID, CallType calltype, string strScaReqID, int intPageSize, int intPageNumber, params string[][] strScaReqData)
		{
			// Supplies no ManagerConfig while keeping the caller's rows.
			return ScaCall(objLC, objItem, strDataID, strReqDataID, calltype, strScaReqID, intPageSize, intPageNumber, null, strScaReqData);
		}
		
		/// <summary>
		/// Posts an already-built request document to the server named by 'svr' and parses the
		/// reply. Unlike the SOAP helpers above, every failure here is thrown instead of returned.
		/// </summary>
		public static XmlDocument CallWebService(NameValueCollection objParams, XmlDocument objXmlReqDoc)
		{
			//Convert the request to a string
			string strXmlReqDoc = objXmlReqDoc.InnerXml;
			string strRealServer = objParams["svr"];

			if(strRealServer==null)
			{
				throw new Exception("Server is not specified - 'svr' parameter is missing." );
			}

			int len = strRealServer.Length;
			if((len > 2) && (strRealServer[len-1] != '/'))
			{
				strRealServer += "/";
			}
			string strParRealServerKeyID = objParams["sid"];

			// A non-empty 'sid' is added to the query string as "&sid=" followed by its value as
			// given; a missing or empty one adds nothing.
			if((strParRealServerKeyID != null) && (strParRealServerKeyID.Length>0))
				strParRealServerKeyID = "&sid="+strParRealServerKeyID;
			else
				strParRealServerKeyID = "";
			
			HttpWebRequest objWebRequest;
			try
			{
				objWebRequest = (HttpWebRequest) WebRequest.Create(strRealServer+"scawww.dll?func=32" + strParRealServerKeyID);
			}
			catch
			{
				throw new WebException("Your logon credentials are not defined.");
			}
			objWebRequest.Credentials = CredentialCache.DefaultCredentials;

			UTF8Encoding objUTF8 = new UTF8Encoding();

			objWebRequest.Method = "POST";
			// new UTF8Encoding() emits no byte order mark, so the bytes written equal
			// GetByteCount, and the charset named in the content type matches the body.
			objWebRequest.ContentType = "text/xml; charset=" + objUTF8.WebName;
			objWebRequest.ContentLength = objUTF8.GetByteCount(strXmlReqDoc);
			objWebRequest.UserAgent	 = objParams["useragent"];
			

			// Write the content of the SOAP request to the stream on the request.
			// Use the UTF8 encoder for the request body.
			try
			{
				StreamWriter objRequestWriter = new StreamWriter(objWebRequest.GetRequestStream(), objUTF8);
				objRequestWriter.Write(strXmlReqDoc);
				objRequestWriter.Close();
			}
			catch(WebException objWebError)
			{
				throw new WebException("Web server error (limit of connections may be exceeded): " +
										objWebError.Message);
			}

			//Get response
			HttpWebResponse objWebResponse;
			try
			{
				objWebResponse = (HttpWebResponse) objWebRequest.GetResponse();
			}
			catch(WebException objWebError)
			{
				// The error response is closed to free its connection, then a new WebException
				// carries only the message.
				if(objWebError.Response != null)
					objWebError.Response.Close();
				throw new WebException("Web server error : " + objWebError.Message);
			}

			// Read the response and load it into an XML document.
			StreamReader objResponseReader = new StreamReader(objWebResponse.GetResponseStream());
			strXmlReqDoc = objResponseReader.ReadToEnd();
			objResponseReader.Close();

			XmlDocument objResponseDocument =new XmlDocument();
			// Loading with a null resolver keeps DTDs and entities in the reply from being
			// fetched. Malformed text throws XmlException, which ScaCall wraps in a
			// CustomException.
			objResponseDocument.XmlResolver = null;
			objResponseDocument.LoadXml(strXmlReqDoc);

			return objResponseDocument;
		}

		public static XmlNodeList CallWebService(string strURL, string strAction, XmlNodeList objReqNodes, ICredentials requestCred)
		{
			//Build the SOAP envelope around the request nodes.
			string strXmlReqDoc = "<?xml version='1.0' encoding='UTF-8'?>";
			strXmlReqDoc += "<soapenv:Envelope xmlns:soapenv='http://schemas.xmlsoap.org/soap/envelope/'>";
			strXmlReqDoc += "<soapenv:Body>";
			// Each request node's outer XML is copied into the Body as is.
			foreach(XmlNode reqNode in objReqNodes)
				strXmlReqDoc += reqNode.OuterXml;
			strXmlReqDoc += "</soapenv:Body>";
			strXmlReqDoc += "</soapenv:Envelope>";

			HttpWebRequest objWebRequest = (HttpWebRequest) WebRequest.Create(strURL);
			objWebRequest.Credentials = requestCred;

			UTF8Encoding objUTF8 = new UTF8Encoding();
			objWebRequest.Method = "POST";
			objWebRequest.ContentType = "text/xml; charset=" + objUTF8.WebName;
			objWebRequest.ContentLength = objUTF8.GetByteCount(strXmlReqDoc);
			// The SOAPAction header carries strAction unchanged.
			objWebRequest.Headers["SOAPAction"] = strAction;

			//Write the content of the SOAP request to the stream on the request.
			//Use the UTF8 encoder for the request body.
			try
			{
				StreamWriter objRequestWriter = new StreamWriter(objWebRequest.GetRequestStream(), objUTF8);
				objRequestWriter.Write(strXmlReqDoc);
				objRequestWriter.Close();
			}
			catch(WebException objWebError)
			{
				throw new WebException("Web server error (limit of connections may be exceeded): " +
										objWebError.Message);
			}

			//Get response
			HttpWebResponse objWebResponse;
			try
			{
				objWebResponse = (HttpWebResponse) objWebRequest.GetResponse();
			}
			catch(WebException objWebError)
			{
				if(objWebError.Response != null)
					objWebError.Response.Close();
				throw new WebException("Web server error: " + objWebError.Message);
			}

			//Read the response and load it into an XML document.
			StreamReader objResponseReader = new StreamReader(objWebResponse.GetResponseStream());
			strXmlReqDoc = objResponseReader.ReadToEnd();
			objResponseReader.Close();

			XmlDocument objResponseDocument =new XmlDocument();
			objResponseDocument.XmlResolver = null;
			objResponseDocument.LoadXml(strXmlReqDoc);

			XmlNamespaceManager objNamespMan = new XmlNamespaceManager(objResponseDocument.NameTable);
			// The envelope prefix is taken from the reply's last child, so a reply using a prefix
			// other than soapenv still resolves; the namespace URI bound to it is always the SOAP
			// 1.1 envelope.
			string prefix = objResponseDocument.LastChild.Prefix;
			objNamespMan.AddNamespace(prefix, "http://schemas.xmlsoap.org/soap/envelope/");

			string path = "/" + prefix + ":Envelope/" + prefix + ":Body";

			// With no Body under that prefix, SelectSingleNode returns null and reading ChildNodes
			// throws NullReferenceException.
			return objResponseDocument.SelectSingleNode(path, objNamespMan).ChildNodes;
		}

		/// <summary>
		/// Collects the errors of a server response into the item and removes them from the response.
		/// </summary>
		/// <param name="objItem">The error description for this item will be filled.</param>
		/// <param name="objXmlRespDoc">Source XML document.</param>
		/// <param name="objRscData">Resource container which will be used.</param>
		/// <param name="strLan">Preffered language.</param>
		public static void ProcessWebServiceError(
			Item				objItem,
			XmlDocument			objXmlRespDoc,
			RscData				objRscData,
			string				strLan)
		{
			string strErrDescr = "";
			string strErrDescrTmp = "";
			// Error numbers from an earlier call are cleared. ErrSumSev and ErrSumDescr are
			// changed only when at least one error node is found.
			objItem.ErrNumSet.Clear();

			XmlNamespaceManager xnm = new XmlNamespaceManager(new NameTable());
			xnm.AddNamespace("msg", "http://Brironix.com/InternalMessage/1.1"); 
			// Errors are read at msg/req/ers/error in the internal message namespace; each error's
			// 'type' attribute gives its severity.
			XmlNodeList objErrNodes = objXmlRespDoc.SelectNodes("/msg:msg/msg:req/msg:ers/msg:error", xnm);
			for(int nodeCnt = 0; nodeCnt < objErrNodes.Count; nodeCnt++)
			{
				for(int nodeCntInner = 0; nodeCntInner < objErrNodes[nodeCnt].ChildNodes.Count; nodeCntInner++)
				{
					XmlNode tmpNode = objErrNodes[nodeCnt].ChildNodes[nodeCntInner];
					if(tmpNode.LocalName == "number")
					{
						SevLevel thisSevlevel = (SevLevel)objErrNodes[nodeCnt].Attributes["type"].InnerText;
						// A number of "0" with severity Warning or higher stops reading that
						// error's remaining children, so its later description, native error and
						// source are not added; the error node is still removed below.
						if(tmpNode.InnerText == "0" && thisSevlevel >= SevLevel.Warning)
						{
							break;
						}
						// Each line is a language resource label chosen by ScaCallErrCodes, then
						// the node text and CRLF; the source line ends with a blank line, which
						// separates one error from the next.
						strErrDescr = strErrDescr + objRscData.GetByRef("SY", RscType.LNG, "UIBEHAVIOUR", strLan, (int)ScaCallErrCodes.ErrorNumber) + tmpNode.InnerText + "\r\n";
						objItem.ErrNumSet.Add(tmpNode.InnerText);
						strErrDescr = strErrDescr + objRscData.GetByRef("SY", RscType.LNG, "UIBEHAVIOUR", strLan, (int)ScaCallErrCodes.SeverityLevel) + objErrNodes[nodeCnt].Attributes["type"].InnerText + "\r\n";
						// ErrSumSev keeps the most severe of the numbered errors read.
						objItem.ErrSumSev = thisSevlevel;
						
					}
					if(tmpNode.LocalName == "description")
					{
						strErrDescrTmp = tmpNode.InnerText;
						strErrDescr = strErrDescr + objRscData.GetByRef("SY", RscType.LNG, "UIBEHAVIOUR", strLan, (int)ScaCallErrCodes.Description) + strErrDescrTmp + "\r\n";
					}
					if(tmpNode.LocalName == "NativeError")
					{
						strErrDescr = strErrDescr + objRscData.GetByRef("SY", RscType.LNG, "UIBEHAVIOUR", strLan, (int)ScaCallErrCodes.NativeError) + tmpNode.InnerText + "\r\n";
					}
					if(tmpNode.LocalName == "source")
						strErrDescr = strErrDescr +objRscData.GetByRef("SY", RscType.LNG, "UIBEHAVIOUR", strLan, (int)ScaCallErrCodes.Source) + tmpNode.InnerText + "\r\n\r\n";
				}

				// Every error node is taken out of the reply. The last one removes its whole ers
				// container instead; e.g. with three errors, the first two are removed singly and
				// the third removes ers.
				if(nodeCnt == objErrNodes.Count - 1)
					objErrNodes[nodeCnt].ParentNode.ParentNode.RemoveChild(objErrNodes[nodeCnt].ParentNode);
				else
					objErrNodes[nodeCnt].ParentNode.RemoveChild(objErrNodes[nodeCnt]);

				// The description built so far is assigned after each error, so the final value
				// covers every error read.
				objItem.ErrSumDescr = strErrDescr;
			}
		}

		/// <summary>
		/// This method will be retur SevLevel, what will be show on screen.
		/// </summary>
		public SevLevel ScaCall(ILayoutContainer objLC, Item objItem, string strDataID, string strReqDataID, CallType calltype, string strScaReqID, int intPageSize, int intPageNumber, ManagerConfig cfg, params string[][] strScaReqData)
		{
			try
			{
				// Error texts are looked up in this language. The exception thrown here becomes a
				// fatal CustomException in the last catch.
				if(null == Params["usrlan"])
				{
					throw new Exception("Parameter 'usrlan' is missing." );
				}

				RestrictionErrors restrictionErrors = GetModel().RestrictionErrors;
				// Pending restriction errors for the request data block a ScaDES call. All
				// recorded restriction errors are cleared, and the message reaches the caller
				// marked as a restriction error on the item.
				if((calltype == CallType.ScaDES) && (!restrictionErrors.IsEmpty(strReqDataID)))
				{
					string msg = restrictionErrors.GetDescription(strReqDataID);
					GetModel().RestrictionErrors.Clear();
					throw new RestrictionWebException(msg);
				}

				// Reset so that a call reporting no errors returns SevLevel.Empty.
				objItem.ErrSumSev = SevLevel.Empty;
				objItem.ErrSumDescr = "";

				XmlDataInfo xmldConfig = FindXmlDataInfo(strReqDataID);

				// A null request id falls back to the one configured for strReqDataID.
				if(strScaReqID == null)
					strScaReqID = xmldConfig.ScaReqID;

				bool isSessionContext = xmldConfig.IsSessionContext;

				// A plain ScaReq with no rows and no session context has nothing to send; it
				// returns Empty without touching the data.
				if (calltype == CallType.ScaReq && (strScaReqData == null || strScaReqData.Length == 0) && !isSessionContext) 
					return SevLevel.Empty;

				// Paging restarts when the container's filter no longer matches the one last sent:
				// either the container has none while the configuration still holds one, or it is
				// in filtered mode with a different filter.
				if(calltype == CallType.ScaDES && objLC != null && 
				   ((objLC.QueryFilter == null && xmldConfig.QueryFilter != null) ||
				   (objLC.QueryMode == GenericQueryMode.QueryWithFilter && !objLC.QueryFilter.IsEqual(xmldConfig.QueryFilter))))
				{
					xmldConfig.PagingInfo.SetToBegin();
				}

				//Persist BOContext
				ScaPCtxBase.IScaPersistStr persister = GetModel().BOContext as ScaPCtxBase.IScaPersistStr;
				// The serialized business context goes into Params under 'BCtxImg' before the
				// request is generated from Params.
				if(null != persister)
				{
					string strImg = "";
					persister.Save(ref strImg);
					Params["BCtxImg"] = strImg;
				}

				// Session context is also chosen when the first row's first field is
				// "SessionContext".
				isSessionContext = isSessionContext || (strScaReqData != null && strScaReqData.Length > 0 && strScaReqData[0].Length > 0 &&
														strScaReqData[0][0] == "SessionContext");
				XmlDocument objXmlReqDoc;
				if (calltype == CallType.ScaReq && isSessionContext)
				{
					objXmlReqDoc = xmldConfig.GenerateSessionContext(strScaReqID, Params, GetModel().BOContext);
				}
				else
				{
					objXmlReqDoc = xmldConfig.GenerateRequest(strScaReqID, intPageSize, intPageNumber, Params, cfg, strScaReqData);
				}

				switch(calltype)
				{
					// Any call type other than ScaDES does not contact the server here. The
					// generated request document is applied to strDataID's data as a ScaReq
					// response.
					default:
						FindXmlDataInfo(strDataID).ApplyResponse(CallType.ScaReq, intPageSize, objXmlReqDoc, strScaReqData);
						break;
					case CallType.ScaDES:
						
						XmlNamespaceManager xnm = new XmlNamespaceManager(objXmlReqDoc.NameTable);
						string requestStructure = "";
						// For the generic query with a container not in plain Query mode, the
						// request is changed before sending. A field-info request gets
						// structureOnly="true" on its Query element; a filtered query gets a
						// Filter child filled by the container and remembered for the paging check
						// above; any other mode clears the stored filter.
						if(strScaReqID == "UI Generic Query" && 
							objLC != null && objLC.QueryMode != GenericQueryMode.Query)
						{
							xnm.AddNamespace("msg", "http://Brironix.com/InternalMessage/1.1"); 
							xnm.AddNamespace("dta", "http://www.syrarel.net/GenericQueryRequest/1.1"); 
							
							if(objLC.QueryMode == GenericQueryMode.FieldInfoRequest)
							{
								XmlElement objFieldInfoNode =(XmlElement)objXmlReqDoc.SelectSingleNode("/msg:msg/msg:req/msg:dta/dta:GenericQueryRequest/dta:Query", xnm);
								if(objFieldInfoNode != null)
								{
									XmlAttribute structureOnly = objXmlReqDoc.CreateAttribute("structureOnly");
									structureOnly.Value = "true";
									objFieldInfoNode.Attributes.Append(structureOnly);
									// The query text is kept for the error message used when the
									// reply has no structure row.
									requestStructure = objFieldInfoNode.InnerText;
								}
							}
							else if(objLC.QueryMode == GenericQueryMode.QueryWithFilter)
							{
								XmlNode objFilter = objXmlReqDoc.SelectSingleNode("/msg:msg/msg:req/msg:dta/dta:GenericQueryRequest", xnm);
								if(objFilter != null)
								{
									XmlNode objFilterNode = objXmlReqDoc.CreateElement("dta", "Filter", "http://www.syrarel.net/GenericQueryRequest/1.1");
									objFilter.AppendChild(objFilterNode);
									objLC.QueryFilter.GenerateFilterContent((XmlElement)objFilterNode);
									xmldConfig.QueryFilter = objLC.QueryFilter;
								}
							}
							else
							{
								xmldConfig.QueryFilter = null;
							}
						}

						XmlDocument objXmlRespDoc = CallWebService(Params, objXmlReqDoc);
						// A field-info reply is read with the response namespace under the same
						// 'dta' prefix. Its first Row becomes a QueryStructure handed to the
						// container and paging restarts; no data is applied on this path.
						if(strScaReqID == "UI Generic Query" && 
							objLC != null && objLC.QueryMode == GenericQueryMode.FieldInfoRequest)
						{
							xnm.RemoveNamespace("dta", "http://www.syrarel.net/GenericQueryRequest/1.1");
							xnm.AddNamespace("dta", "http://www.syrarel.net/GenericQueryResponse/1.1"); 
							XmlElement resultNode = (XmlElement)objXmlRespDoc.SelectSingleNode("/msg:msg/msg:req/msg:dta/dta:GenericQueryResponse/dta:Row", xnm);
							if(resultNode != null)
							{
								QueryStructure queryStructure = new QueryStructure();
								queryStructure.ApplyResponse(resultNode, xnm);
								objLC.SetFieldInfo(queryStructure);
								xmldConfig.PagingInfo.SetToBegin();
								return objItem.ErrSumSev;
							}
							else
							{
								RscData objRscData = FindRscData();
								ProcessWebServiceError(objItem, objXmlRespDoc, objRscData, Params["usrlan"]);
								// When the reply has neither a Row nor any error, a fatal error is
								// reported using resource entry 55, with {0} replaced by the query
								// text.
								if(objItem.ErrSumSev == SevLevel.Empty)
								{
									objItem.ErrSumSev = SevLevel.FatalError;
									objItem.ErrSumDescr = objRscData.GetByRef("SY", RscType.LNG, "UIBEHAVIOUR", Params["usrlan"], 55).Replace("{0}", requestStructure);
								}
								return objItem.ErrSumSev;
							}
						}

						// Order matters: the reply is applied to the data first, and only then are
						// its errors moved into objItem and removed from the document.
						FindXmlDataInfo(strDataID).ApplyResponse(CallType.ScaDES, intPageSize, objXmlRespDoc, strScaReqData);

						ProcessWebServiceError(objItem, objXmlRespDoc, FindRscData(), Params["usrlan"]);
						break;
				}
			}
			catch(RestrictionWebException exc)
			{
				// Restriction errors are flagged on the item before wrapping. Every other
				// exception, including WebException and XmlException from the exchange, becomes a
				// fatal CustomException carrying the message and the stack trace.
				objItem.IsRestrictionOnRequestError = true;
				throw new CustomException(objItem, SevLevel.FatalError, exc.Message);
			}
			catch( System.Exception exc )
			{
				throw new CustomException(objItem, SevLevel.FatalError, exc.Message + ":\n" + exc.StackTrace);
			}
			return objItem.ErrSumSev;
		}

		/// <summary>
		/// This method will be retur SevLevel, what will be show on screen.
		/// </summary>
		protected SevLevel ScaPrint(Item objItem, string strDataID, string strScaReqID, string strPrintManager, string strPrintedDocument, int intLifeTime, int intBatchSize,
			string exportFormat, params string[][] strScaReqData)
		{
			// The three shorter overloads fill the business destination and the ManagerConfig with
			// null where not given.
			return ScaPrint(objItem, strDataID, strScaReqID, strPrintManager, strPrintedDocument, intLifeTime, intBatchSize, exportFormat, null, null, strScaReqData);
		}


		/// <summary>
		/// This method will be retur SevLevel, what will be show on screen.
		/// </summary>
		protected SevLevel ScaPrint(Item objItem, string strDataID, string strScaReqID, string strPrintManager, string strPrintedDocument, int intLifeTime, int intBatchSize,
			 string exportFormat, string strBusinessDest, params string[][] strScaReqData)
		{
			return ScaPrint(objItem, strDataID, strScaReqID, strPrintManager, strPrintedDocument, intLifeTime, intBatchSize, exportFormat, strBusinessDest, null, strScaReqData);
		}

		/// <summary>
		/// This method will be retur SevLevel, what will be show on screen.
		/// </summary>
		protected SevLevel ScaPrint(Item objItem, string strDataID, string strScaReqID, string strPrintManager, string strPrintedDocument, int intLifeTime, int intBatchSize,
			string exportFormat, ManagerConfig cfg, params string[][] strScaReqData)
		{
			return ScaPrint(objItem, strDataID, strScaReqID, strPrintManager, strPrintedDocument, intLifeTime, intBatchSize, exportFormat, null, cfg, strScaReqData);
		}

		/// <summary>
		/// This method will be retur SevLevel, what will be show on screen.
		/// </summary>
		public SevLevel ScaPrint(Item objItem, string strDataID, string strScaReqID, string strPrintManager, string strPrintedDocument, int intLifeTime, int intBatchSize,
			string exportFormat, string strBusinessDest, ManagerConfig cfg, params string[][] strScaReqData)
		{
			try
			{
				// Reset so that a print with no reported errors returns SevLevel.Empty.
				objItem.ErrSumSev = SevLevel.Empty;
				objItem.ErrSumDescr = "";

				XmlDataInfo xmlConfig = FindXmlDataInfo(strDataID);
				XmlDocument xmlReqDoc = xmlConfig.GeneratePrintRequest(strScaReqID, strPrintManager, strPrintedDocument, strBusinessDest, intLifeTime, intBatchSize,
					Params, exportFormat, cfg, strScaReqData);
				XmlDocument xmlRespDoc = CallWebService(Params, xmlReqDoc);

				// Before the print manager's reply is read, the monitor is cleared and given this
				// batch size and this item.
				PrintMonitor.Clear();
				PrintMonitor.BatchSize = intBatchSize;
				PrintMonitor.Item = objItem;
				PrintMonitor.ApplyPrintManagerResponce(xmlRespDoc);
				ProcessWebServiceError(objItem, xmlRespDoc, FindRscData(), Params["usrlan"]);

				// A reported error resets the monitor and its sequence number, just as the
				// exception path below does.
				if (!objItem.ErrSumSev.IsEmpty())
				{
					//Reset the counters
					PrintMonitor.Clear();
					PrintMonitor.SequenceNumber = 0;
				}
			}
			catch(System.Exception exc)
			{
				//Reset the counters
				PrintMonitor.Clear();
				PrintMonitor.SequenceNumber = 0;
				throw new CustomException(objItem, SevLevel.FatalError, exc.Message + ":\n" + exc.StackTrace);
			}
			return objItem.ErrSumSev;
		}

		protected void GetError(Item objItem) 
		{
		}

		//Get
		//------------------
		
		protected string GetValue(string strDataID, Item objItem, string strRef)
		{
			// GetXPath turns strRef into an absolute path inside strDataID's document, and that
			// node's value is read.
			return FindXmlDataInfo(strDataID).GetValue(GetXPath(objItem, strDataID, strRef));
		}

		protected string GetValue(ValSrc valsrc, Item objItem)
		{
			// ValSrc.Item reads the item's own value; any other source reads its bound XML node.
			if(valsrc == ValSrc.Item)
			{
				return ((IItem)objItem).Value;
			}
			else
			{
				return GetValue(objItem.DataID, objItem, objItem.Ref);
			}
		}

		public string GetValue(BindingObject obj, Item objItem)
		{
			// An item binding reads another item, found by name through GetItem, which may search
			// the whole model; objItem is then not used.
			if(obj.IsItemBinding)
			{
				return GetValue(ValSrc.Item, GetItem(obj.ItemName));
			}
			else
				return GetValue(obj.DataID, objItem, obj.Ref);
		}

		//Put
		//-----------------


		/// <summary>
		/// Sets item value.
		/// </summary>
		/// <param name="objItem">Item to set.</param>
		/// <param name="strValue">Value.</param>
		/// <param name="blnBindData">Perform/not perform OnValidate()</param>
		public void PutValue(Item objItem, string strValue, bool blnBindData) 
		{
			IItem item = objItem;
			try
			{
				// The value is first normalized by type, e.g. "007" for an int becomes "7". A
				// value that fails to convert is kept as given.
				switch(item.Type)
				{
					case "int":
						strValue = Convert.ToInt32(strValue).ToString();
						break;
					case "double":
						strValue = Convert.ToDouble(strValue).ToString();
						break;
					case "boolean":
						strValue = ScaTypeConverter.XmlStringToBoolean(strValue);
						break;
					case "date":
						strValue = ScaTypeConverter.XmlStringToDate(strValue);
						break;
				}
			}
			catch
			{
		 
			}

			// Validation runs only for a real change. A value that differs from a non-empty
			// current value only by leading zeros, such as "007" replacing "7" in a text item, is
			// stored without OnValidate.
			if(item.Value != strValue)
			{
				if(!(item.Value != null && item.Value.Length != 0 && item.Value.TrimStart('0') == strValue.TrimStart('0')))
				{
					item.Value = strValue;
					objItem.OnValidate(this, new ItemValidateEventArgs(false), blnBindData);
				}
				else
					item.Value = strValue;
			}
		}

		/// <summary>
		/// Subclass hooks consulted on every write to XML data: whether the value is checked
		/// against the schema, and when an empty value removes its tag.
		/// </summary>
		protected virtual bool DoXsdCheck(Item objItem)
		{
			return true;
		}

		protected virtual XmlDataInfo.DeleteXMLTagFlags DoDeleteVoidXmlTag(Item objItem)
		{
			return XmlDataInfo.DeleteXMLTagFlags.ifEmptyInvalid;
		}

		protected void PutValue(ValSrc valsrc, Item objItem, string strValue)
		{
			// ValSrc.Item writes the item and validates it; any other source converts the value to
			// its XML form and writes the bound node.
			if(valsrc == ValSrc.Item)
			{
				PutValue(objItem, strValue, true);
			}
			else
			{
				// Conversion here runs the opposite way to PutValue(Item, ...): dates and booleans
				// become their XML string form.
				switch(((IItem)objItem).Type)
				{
					case "date":
						strValue = ScaTypeConverter.DateToXmlString(strValue);
						break;
					case "int":
						strValue = Convert.ToInt32(strValue).ToString();
						break;
					case "double":
						strValue = Convert.ToDouble(strValue).ToString();
						break;
					case "boolean":
						strValue = ScaTypeConverter.BooleanToXmlString(strValue);
						break;
				}
				string strProgLanguage = Params["usrlan"];
				LanRsc objErrRscModel;
				// Without 'usrlan', a LanRsc with no resource data and empty names is passed
				// instead.
				if(strProgLanguage != null)
				{
					RscData objRscData = FindRscData();
					objErrRscModel = new LanRsc(objRscData, "SY", "UIBEHAVIOUR", strProgLanguage);
				}
				else
				{
					objErrRscModel = new LanRsc(null, "", "", "");
				}
				XmlDataInfo xmldConfig = FindXmlDataInfo(objItem.DataID);
				string strXPath = GetXPath(objItem, objItem.DataID, objItem.Ref);
				xmldConfig.PutValue(
					strXPath, strValue, true, DoXsdCheck(objItem), 
					objErrRscModel, DoDeleteVoidXmlTag(objItem));
			}
		}

		public void DeleteXmlTag(Item objItem) 
		{
			XmlDataInfo xmldConfig = FindXmlDataInfo(objItem.DataID);
			// Uses the same path that PutValue would write for this item or list.
			string strXPath = GetXPath(objItem, objItem.DataID, objItem.Ref);
			xmldConfig.RawRemoveNode(strXPath);
		}

		public void DeleteXmlTag(ItemSetList objList) 
		{
			XmlDataInfo xmldConfig = FindXmlDataInfo(objList.DataID);
			string strXPath = GetXPath(objList, objList.DataID, objList.Ref);
			xmldConfig.RawRemoveNode(strXPath);
		}

		public bool IsXmlTagPresent(Item objItem)
		{
			XmlDataInfo xmldConfig = FindXmlDataInfo(objItem.DataID);
			string strXPath = GetXPath(objItem, objItem.DataID, objItem.Ref);
			return xmldConfig.IsNodePresent(strXPath);
		}

		public bool IsXmlTagPresent(ItemSetList objList)
		{
			XmlDataInfo xmldConfig = FindXmlDataInfo(objList.DataID);
			string strXPath = GetXPath(objList, objList.DataID, objList.Ref);
			return xmldConfig.IsNodePresent(strXPath);
		}

		//External Reference Collection
		//-----------------------------

		public XmlDataInfo FindXmlDataInfo(string strDataID)
		{
			// The data is looked up by id in the model's storage; what an unknown id yields
			// depends on that storage.
			return GetModel().XmlDataStorage[strDataID];
		}

		//Static service methods
		//--------------------

		internal static string GetXPath(object objItem, string strDataID, string strRef)
		{
			// isLocal is true when strDataID is the object's own data. Then only enclosing lists
			// bound to the same data add a row index; otherwise lists holding a reference for
			// strDataID add one, using that reference.
			bool isLocal = true;
			ItemSet objItemSet;
			if(objItem is Item)
			{
				objItemSet = ((Item)objItem).Parent;
				isLocal = strDataID == ((Item)objItem).DataID;
			}
			else if(objItem is ItemSetList)
			{
				objItemSet = ((ItemSetList)objItem).Parent;
				isLocal = strDataID == ((ItemSetList)objItem).DataID;
			}
			else
			{
				// Only Item and ItemSetList can be addressed; a detached object without a parent
				// set throws below.
				throw new ArgumentException("objItem should be of Item or ItemSetList type", "objItem");
			}

			if(objItemSet == null)
			{
				throw new Exception("objItem does not have a parent ItemSet object");
			}

			// Climbs to the root, adding row numbers. With a list Ref "/Order/Line" and the set at
			// IndexOf 1, Ref "Qty" becomes "/Order/Line[2]/Qty", and so does the rooted
			// "/Order/Line/Qty". An outer list "/Order" at IndexOf 0 then gives
			// "/Order[1]/Line[2]/Qty".
			while(objItemSet.Parent != null)
			{
				ItemSetList parentISL = objItemSet.Parent;
				if((isLocal && parentISL.DataID == strDataID) || 
						(!isLocal && parentISL.ContainsRef(strDataID)))
				{
					string ISLRef;
					if(isLocal)
						ISLRef = parentISL.Ref;
					else
						ISLRef = parentISL.GetRef(strDataID);

					if(!strRef.StartsWith("/"))
						strRef = ISLRef + "[" + (parentISL.IndexOf(objItemSet) + 1) + "]/" + strRef;
					else if(strRef.StartsWith(ISLRef))
						strRef = ISLRef + "[" + (parentISL.IndexOf(objItemSet) + 1) + "]" +
							strRef.Substring(ISLRef.Length);
				}
				objItemSet = parentISL.Parent;
			}
			// The path is qualified by XmlHelper with the '_' prefix and placed under the
			// msg/req/dta root of the request document.
			strRef = XmlHelper.QualifyXPath(strRef, "_");
			return "/msg:msg/msg:req/msg:dta" + strRef;
		}

		public static ModelBase GetModel(ItemSet objItemSet)
		{
			// Each step goes from a set to its parent list and then to that list's parent set. The
			// top set is cast to ModelBase, which throws InvalidCastException when it is not a
			// model.
			while(objItemSet.Parent != null)
			{
				objItemSet = objItemSet.Parent.Parent;
			}
			return (ModelBase)objItemSet;
		}

		public ModelBase GetModel()
		{
			// Cached after the first climb; a later change of Parent does not refresh it.
			if(m_objModel == null)
				m_objModel = GetModel(this);
			return m_objModel;
		}
		
		public RscData FindRscData()
		{
			return GetModel().RscDataStorage;
		}

		//Sca bindings
		//-------------

		protected void ScaBind(Item objItem) 
		{
			// Copies the item's own value to its bound XML node.
			PutValue(ValSrc.Node, objItem, GetValue(ValSrc.Item, objItem));
		}

		protected void ScaBind(Item objItem, string strDataID, string strRef) 
		{
			LanRsc objErrRscModel;
			string strProgLanguage = Params["usrlan"];
			if(strProgLanguage != null)
			{
				RscData objRscData = FindRscData();
				objErrRscModel = new LanRsc(objRscData, "SY", "UIBEHAVIOUR", strProgLanguage);
			}
			else
			{
				objErrRscModel = new LanRsc(null, "", "", "");
			}
			// Writes the item's value at strRef within strDataID, which may differ from the item's
			// own binding; GetXPath then treats it as a foreign reference.
			string ISLRef = GetXPath(objItem, strDataID, strRef);
			FindXmlDataInfo(strDataID).PutValue(ISLRef, ((IItem)objItem).Value, true, DoXsdCheck(objItem), objErrRscModel, DoDeleteVoidXmlTag(objItem));	
		}

		public void ScaBind(ItemSet objItemSet, string strDataID) 
		{
			ScaBind(objItemSet, strDataID, false);
		}

		protected void ScaBind(ItemSet objItemSet, string strDataID, bool blnBindErrs)
		{
			// Always starts at the model root and not at objItemSet, so the whole tree is bound.
			ScaListBind(GetModel(objItemSet), strDataID, blnBindErrs);
		}

		protected void ScaListBind(ItemSet objItemSet, string strDataID, bool blnBindErrs)
		{
			// The keys are copied and sorted with ScaBehaviorStringComparer, so binding follows
			// that order without reordering the set; each key is mapped back to its index.
			ArrayList SortedKeys = new ArrayList(objItemSet.Keys);
			SortedKeys.Sort(new ScaBehaviorString.ScaBehaviorStringComparer());
			for(int keyCnt = 0; keyCnt < SortedKeys.Count; keyCnt++)
			{
				int key = objItemSet.IndexOfKey(SortedKeys[keyCnt]);
				if (objItemSet.GetByIndex(key) is Item)
				{
					Item objItem = (Item)objItemSet.GetByIndex(key);
					if(objItem.DataID == strDataID)
					{
						if (blnBindErrs)
							GetError(objItem);
						else
						{
							if(!objItem.IsBoundToGenericQuery()) //we need this not to change any ReadOnly values when binding iterative items
							{
								// Node values are written with blnBindData false.
								PutValue(objItem, GetValue(ValSrc.Node, objItem), false);
							}
						}
					}
				}
				else
				{
					ItemSetList objItemSetList = (ItemSetList) objItemSet.GetByIndex(key);
					if (objItemSetList.DataID == strDataID)
					{
						XmlDataInfo xmldConfig = FindXmlDataInfo(strDataID);
						string strXPath = GetXPath(objItemSetList, strDataID, objItemSetList.Ref);

						// The list is sized to the number of matching nodes. Rows are appended as
						// needed, each row is bound recursively, and extra rows are removed from
						// the end.
						XmlNodeList xndReqPath = xmldConfig.SelectNodesByXPath(strXPath);
						if (xndReqPath.Count > 0)
						{
							// Cleared only when at least one node exists; it is not set again when
							// none do.
							objItemSetList.IsFirstLineEmpty = false;
						}
						
						for(int nodeCnt = 0; nodeCnt < xndReqPath.Count; nodeCnt++)
						{
							// While values are being bound, a row is appended once the node index
							// reaches the current row count.
							if(!blnBindErrs && nodeCnt == objItemSetList.Count)
							{
								objItemSetList.Append(false);
							}
							if(objItemSetList.IsReference && objItemSetList.Count == 1)
							{
								objItemSetList.Remove(0);
							}
							ScaListBind(objItemSetList[nodeCnt], strDataID, blnBindErrs);
						}
						// Rows beyond the node count are removed from the end; with zero nodes,
						// the loop stops after the removal made at a count of one.
						if(!blnBindErrs)
						{
							bool isBreak = false;
							while(!isBreak && xndReqPath.Count < objItemSetList.Count)
							{
								isBreak = objItemSetList.Count == 1;
								objItemSetList.Remove(objItemSetList.Count-1);
							}
						}
					}
					else
					{
						// Lists bound to other data are still descended, since their rows may hold
						// items bound to strDataID.
						for(int itCnt = 0; itCnt < objItemSetList.Count; itCnt++)
						{
							ScaListBind(objItemSetList[itCnt], strDataID, blnBindErrs);
						}
					}
				}
			}
		}

		protected void ScaUnBind(ItemSet objItemSet, string strDataID)
		{
			ScaListUnBind(GetModel(objItemSet), strDataID);
		}

		protected void ScaListUnBind(ItemSet objItemSet, string strDataID)
		{
			ArrayList SortedKeys = new ArrayList(objItemSet.Keys);
			SortedKeys.Sort(new ScaBehaviorString.ScaBehaviorStringComparer());
			for(int keyCnt = 0; keyCnt < SortedKeys.Count; keyCnt++)
			{
				int key = objItemSet.IndexOfKey(SortedKeys[keyCnt]);
				if(objItemSet.GetByIndex(key).GetType() == typeof(Item))
				{
					Item objItem = (Item)objItemSet.GetByIndex(key);
					if(objItem.DataID == strDataID)
						PutValue(objItem, "", false);
				}
				else
				{
					ItemSetList objItemSetList = (ItemSetList) objItemSet.GetByIndex(key);
					if(objItemSetList.DataID == strDataID)
					{
						// All rows but the first are removed with Remove(index, true), then the
						// first with Remove(0), and resources are rebound on objItemSetList[0].
						while(objItemSetList.Count > 1)
						{
							objItemSetList.Remove(objItemSetList.Count-1, true);
						}
						objItemSetList.Remove(0);
						SetListItemRsc(objItemSetList[0]);
					}
					else
					{
						for(int itCnt = 0; itCnt < objItemSetList.Count; itCnt++)
						{
							ScaListUnBind(objItemSetList[itCnt], strDataID);
						}
					}
				}
			}
		}


		protected static void SetItemsEnabled(ItemSet itemSet, bool isEnabled)
		{
			// Starts at the model root; lists are descended row by row.
			SetListItemsEnabled(GetModel(itemSet), isEnabled);
		}

		protected static void SetListItemsEnabled(ItemSet itemSet, bool isEnabled)
		{
			for(int j = 0; j < itemSet.Count; j++)
			{
				object obj = itemSet.GetByIndex(j);
				if(obj.GetType() == typeof(Item))
				{
					Item itm = obj as Item;
					// AlwaysEnabled items stay enabled whatever isEnabled says.
					itm.Enabled = itm.AlwaysEnabled ? true : isEnabled;
				}
				else
				{
					ItemSetList list = obj as ItemSetList;
					for(int i = 0; i < list.Count; i++)
					{
						SetListItemsEnabled(list[i], isEnabled);
					}
				}
			}
		}

		public void FireAdditDataBinding(string strDataID)
		{
			ItemSetListEventArgs e = new ItemSetListEventArgs();
			e.DataID = strDataID;
			// Unlike the binding walkers, this starts at this set and visits entries in stored
			// order. An item fires only if its trimmed value is non-empty or it is
			// RequiredWhenEmpty; each list fires for itself before each of its rows repeats the
			// walk.
			for(int k = 0; k <	this.Count; k++)
			{
				if(GetByIndex(k).GetType() == typeof(Item))
				{
					Item objItem = (Item)GetByIndex(k);
					if(((IItem)objItem).Value.Trim() != "" || objItem.RequiredWhenEmpty)
					{//--Item ResetDataBinding --
						objItem.OnAdditDataBinding(objItem, e);
					}
				}
				else
				{
					ItemSetList objList = (ItemSetList)GetByIndex(k);
					objList.OnAdditDataBinding(objList, e);
					for(int j = 0; j <	objList.Count; j++)
					{
						objList[j].FireAdditDataBinding(strDataID);
					}
				}
			}
		}

		protected void SetItemRsc()
		{
			// Starts the resource rebinding from the model root.
			SetListItemRsc(GetModel(this));
		}

		internal void SetListItemRsc(ItemSet objItemSet)
		{
			// Calls RscBinding on every exact Item in the subtree; lists are descended row by row.
			for(int j = 0; j < objItemSet.Count; j++)
			{
				if(objItemSet.GetByIndex(j).GetType() == typeof(Item))
				{
					((Item)objItemSet.GetByIndex(j)).RscBinding();
				}
				else
				{
					for(int i = 0; i < ((ItemSetList)objItemSet.GetByIndex(j)).Count; i++)
					{
						SetListItemRsc(((ItemSetList)objItemSet.GetByIndex(j))[i]);
					}
				}
			}
		}

		/// <summary>
		/// Gets the item.
		/// </summary>
		/// <param name="strKey">The string key.</param>
		/// <returns>The Item.</returns>
		public Item GetItem(string strKey)
		{
			// The cast throws InvalidCastException if the key names a list. A missing key falls
			// back to a model-wide Find with an empty position list, so only row 0 of each list is
			// searched.
			Item result = (Item)this[strKey];
			if(!Object.Equals(result, null))
				return result;
			else
				return (Item)GetModel().Find(strKey, new SortedList());
		}

		/// <summary>
		/// Gets the item.
		/// </summary>
		/// <param name="strKey">The string key.</param>
		/// <returns>The Item.</returns>
		public Item Item(string strKey)
		{
			Item result = GetItem(strKey);
			// Unlike GetItem, a missing item raises ItemNotFoundException instead of returning
			// null.
			if(result == null)
				throw new ItemNotFoundException(strKey);
			return result;
		}

		/// <summary>
		/// Gets the item set list.
		/// </summary>
		/// <param name="strKey">The string key.</param>
		/// <returns>The ItemSetList.</returns>
		public ItemSetList GetItemSetList(string strKey)
		{
			// The cast throws InvalidCastException if the key names an item. A missing key falls
			// back to Find, following row 0 of every list.
			ItemSetList result = (ItemSetList)this[strKey];
			if(!Object.Equals(result, null))
				return result;
			else
				return (ItemSetList)GetModel().Find(strKey, new SortedList());
		}

		/// <summary>
		/// Gets the item set list.
		/// </summary>
		/// <param name="strKey">The string key.</param>
		/// <returns>The ItemSetList.</returns>
		public ItemSetList ItemSetList(string strKey)
		{
			ItemSetList result = GetItemSetList(strKey);
			// Unlike GetItemSetList, a missing list raises ItemSetNotFoundException.
			if(result == null)
				throw new ItemSetNotFoundException(strKey);
			return result;
		}

		//Finder methods
		//--------------

		/// <summary>
		/// The main find function - searches for a specified object in the entire model
		/// the function descends BBT starting from this object -
		/// only one path is traversed
		/// each child object stores the path id to this object
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="position">The position.</param>
		/// <returns>
		/// The object found or null
		/// </returns>
		public object Find(string key, SortedList position)
		{
			// The model's own name returns the root, from any set.
			if(key == GetModel().Name)
				return GetModel();
			
			// A direct hit in this set ends the search; otherwise each list child is searched down
			// one row only.
			object objItem = this[key];
			if(objItem == null)
				for(int pathCnt = 0; pathCnt < Count; pathCnt++)
				{
					ItemSetList objItemSetList = GetByIndex(pathCnt) as ItemSetList;
					if(objItemSetList != null)
					{
						int pos;
						// position maps a list's key text to the row to follow; a missing or
						// out-of-range entry falls back to row 0. Example: position["Lines"] = 2
						// follows row 2 of a three-row list, but row 0 of a two-row list.
						object stored = position[(string)GetKey(pathCnt)];
						if(stored == null) 
						{
							pos = 0;
						}
						else
						{
							if((int)stored >= objItemSetList.Count)
							{
								pos = 0;
							}
							else
							{
								pos = (int)stored;
							}
						}
						// The first list whose chosen row yields a match wins; lists later in key
						// order are not searched.
						objItem = objItemSetList[pos].Find(key, position);
						if(objItem != null) 
						{
							break;
						}
					}
				}
			return objItem;
		}
	}
}
