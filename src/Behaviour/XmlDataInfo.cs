/*
 * Keeps one XML message document for a data ID, and builds, reads and edits messages in a msg/req
 * envelope. Requests have three parts: a ctx section filled from session parameters and optional
 * manager config, a dta section, and an optional wfl paging section. The dta section is built from
 * a compact row table (string[][]) or copied from the current document. ApplyResponse and
 * ApplyWSResponse store replies and remember the request tag, row table and paging state, and
 * later requests reuse these as defaults. Schema elements looked up through DocumentSchemas drive
 * PutValue's type checks and CreateNode's placement and count limits.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using Brironix.UISigma.Layout;
using ScaAppLogon;
using ScaPCtxBase;

namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// Instances hold state between calls. The current document, request tag, row table and paging
	/// info persist, so a GenerateRequest call with no tag or rows resends the ones stored by the
	/// last ApplyResponse or ApplyWSResponse.
	/// </summary>
	public class XmlDataInfo
	{
		/// <summary>
		/// Key for every DocumentSchemas lookup made here: the schema, both managers and the schema
		/// elements used by CheckValue, CreateNode and RemoveNode.
		/// </summary>
		public string m_strDataID = "";
		/// <summary>
		/// The current message. ApplyResponse and GetWSRequest replace it, ApplyWSResponse builds
		/// it when it is empty, and Clear empties it. GetValue, PutValue and the XPath helpers all
		/// query it through NsManager.
		/// </summary>
		public XmlDocument m_objXmlDoc = null;
		public XmlSchema m_objSchema = null;
		private XmlNamespaceManager m_objNsManager = null;
		/// <summary>
		/// Filled lazily by the SlManager getter, or preset by the constructor through the setter.
		/// </summary>
		private XmlSchemaLocationManager m_objSlManager = null;
		/// <summary>
		/// Updated by ApplyPagingInfo from each response's wfl section. GeneratePagingSection reads
		/// it to reuse the query session ID and the starting record.
		/// </summary>
		private PagingInfo m_objPagingInfo = new PagingInfo();
		/// <summary>
		/// Tag of the last ScaDES response's req element. It is the default tag for new requests
		/// and decides IsGenericQuery.
		/// </summary>
		private string m_strScaReqID = string.Empty;
		/// <summary>
		/// [i][1]: Qualified name, if "" then DataTemplate
		/// [i][2]: XML Attribute; for Tag=name; for Attribute="@name=value"; if empty, then InsideText
		///  [i][3]: InsideText if [1] is not empty
		/// </summary>
		private string[][] m_strScaReqData = new string[0][];
		private QueryFilter m_objFilter = null;


		public XmlNamespaceManager NsManager 
		{
			get 
			{
				// The first read asks DocumentSchemas for this data ID. A null stored by the
				// constructor's setter therefore triggers the lookup again here.
				if (m_objNsManager == null)
					m_objNsManager = DocumentSchemas.GetNsManager(this.m_strDataID);
				// When no manager is registered for the data ID, a fresh one holding only the msg
				// prefix is used, so envelope paths such as /msg:msg/msg:req/msg:dta still
				// resolve.
				if (m_objNsManager == null)
				{
					m_objNsManager = new XmlNamespaceManager( new NameTable() );
					m_objNsManager.AddNamespace("msg", "http://Brironix.com/InternalMessage/1.1");
				}
				return m_objNsManager;
			}
			set
			{
				m_objNsManager = value;
			}
		}


		public XmlSchemaLocationManager SlManager 
		{
			get 
			{
				// Same lazy lookup as NsManager, keyed by the data ID.
				if (m_objSlManager == null)
					m_objSlManager = DocumentSchemas.GetSlManager(this.m_strDataID);
				// The fallback knows only the schema location of the message namespace.
				if (m_objSlManager == null)
				{
					m_objSlManager = new XmlSchemaLocationManager();
					m_objSlManager.AddSchemaLocation("http://Brironix.com/InternalMessage/1.1", "http://scshost/schemas/brironix/ScaInternalMsg.xsd");
				}
				return m_objSlManager;
			}
			set
			{
				m_objSlManager = value;
			}
		}

		public QueryFilter QueryFilter
		{
			get
			{
				return m_objFilter;
			}
			set
			{
				m_objFilter = value;
			}
		}

		public string ScaReqID
		{
			get
			{
				return m_strScaReqID;
			}
		}

		public PagingInfo PagingInfo
		{
			get
			{
				return m_objPagingInfo;
			}
		}


		/// <summary>
		/// Assigns through the property setters, so a null from DocumentSchemas leaves the field
		/// null and the getter's lookup and fallback apply on first read. The empty XmlDocument
		/// makes ApplyWSResponse's ChildNodes.Count check see zero until a message is built.
		/// </summary>
		public XmlDataInfo(string strDataID)
		{
			this.m_strDataID = strDataID;
			this.m_objSchema = DocumentSchemas.GetSchema(this.m_strDataID);
			this.NsManager = DocumentSchemas.GetNsManager(this.m_strDataID);
			this.SlManager = DocumentSchemas.GetSlManager(this.m_strDataID);
			this.m_objXmlDoc = new XmlDocument();
		}


		/// <summary>
		/// Maps a namespace URI to the prefix NsManager uses for it. A URI that was never added to
		/// the manager's name table throws, and an empty prefix (the default namespace) comes back
		/// as "dta", matching LookupNamespace and the row-table convention.
		/// </summary>
		public string LookupPrefix(string strNsUri)
		{
			// NameTable.Get returns the atomized instance only if the string was added before, so
			// it doubles as a check that the namespace is known to this data ID.
			string strAtom = NsManager.NameTable.Get(strNsUri);
			if (strAtom == null)
			{
				throw new Exception( string.Format("namespace '{0}' not defined for DataID '{1}'", strNsUri, m_strDataID ) );
			}
			strNsUri = strAtom;
			string strRes = NsManager.LookupPrefix(strNsUri);
			if (strRes == "")
				return "dta";
			else
				return strRes;
		}


		public string LookupUriSchemaLocation(string strNsUri)
		{
			// Same name-table check as LookupPrefix before asking the schema location manager.
			string strAtom = NsManager.NameTable.Get(strNsUri);
			if (strAtom == null)
				throw new Exception( string.Format("namespace '{0}' not defined for DataID '{1}'", strNsUri, m_strDataID ) );
			strNsUri = strAtom;
			string strRes = this.SlManager.LookupUriSchemaLocation(strNsUri);
			if (strRes == "")
				return "dta";
			else
				return strRes;
		} // !LookupUriSchemaLocation


		/// <summary>
		/// Inverse of LookupPrefix: "dta" maps to the manager's default namespace and other
		/// prefixes go through the manager. A prefix missing from the name table throws.
		/// </summary>
		public string LookupNamespace(string strPrefix)
		{
			string strAtom = NsManager.NameTable.Get(strPrefix);
			if (strAtom == null)
			{
				throw new Exception( string.Format("prefix '{0}' not defined for DataID '{1}'", strPrefix, m_strDataID ) ) ;
			}
			strPrefix = strAtom;
			if (strPrefix == "dta")
				return this.NsManager.DefaultNamespace;
			else
				return this.NsManager.LookupNamespace(strPrefix);
		}
		
		/// <summary>
		/// Stores a response as the current document. A dta whose first child is missing or is not
		/// an element counts as no data. For ScaDES calls that case returns early, so the current
		/// document stays unchanged. Paging is read only when data is present. Afterwards ScaReq
		/// clears the stored tag and row table, ScaDES stores the req tag and a non-empty row
		/// table, and other call types leave both as they were.
		/// </summary>
		public void ApplyResponse(CallType callType, int nPageSize, XmlDocument objXmlResponse, string[][] strScaReqData)
		{
			// The local manager knows only the msg prefix, which is all the envelope paths below
			// need.
			XmlNamespaceManager objNsMngr = new XmlNamespaceManager(objXmlResponse.NameTable);
			objNsMngr.AddNamespace("msg", "http://Brironix.com/InternalMessage/1.1");

			XmlNode objDtaRoot = objXmlResponse.SelectSingleNode("/msg:msg/msg:req/msg:dta", objNsMngr);
			if (objDtaRoot != null)
			{
				XmlNode objChild = objDtaRoot.FirstChild;
				// A text, comment or whitespace node in first position also counts as empty here.
				if (objChild == null || objChild.NodeType != XmlNodeType.Element)
				{
					objDtaRoot = null;
					if (callType == CallType.ScaDES)
					{
						// This is a case of deleting last record - ignore it.
						// System managers return an empty dta node for such a request
						return;
					}
				}
			}
			this.m_objXmlDoc = objXmlResponse;
			// When the response had no element data, the paging info from earlier responses is
			// kept untouched.
			if (objDtaRoot != null)
			{
				XmlNode objWflRoot = objXmlResponse.SelectSingleNode("/msg:msg/msg:req/msg:wfl", objNsMngr);
				// A missing wfl section yields null here, and ApplyPagingInfo then resets paging.
				ApplyPagingInfo(nPageSize, objWflRoot as XmlElement, objNsMngr);
			}

			switch (callType)
			{
				case CallType.ScaReq:
					m_strScaReqID = string.Empty;
					m_strScaReqData = new string[0][];
					break;
				case CallType.ScaDES:
					// Only this tag is kept from a ScaDES response; it becomes the default tag for
					// later requests.
					XmlNode objReqRoot = objXmlResponse.SelectSingleNode("/msg:msg/msg:req", objNsMngr);
					if (objReqRoot != null)
					{
						// The req element must carry a tag attribute; otherwise the indexer
						// returns null and reading Value throws.
						m_strScaReqID = objReqRoot.Attributes["tag"].Value;
					}
					else
					{
						m_strScaReqID = string.Empty;
					}
					// An empty row table leaves the stored one in place, so later requests keep
					// replaying the previous rows.
					if (strScaReqData.Length > 0)
					{
						m_strScaReqData = strScaReqData;
					}
					break;
			}
		} // !ApplyResponse


		/// <summary>
		/// Puts web-service result nodes into the dta section of the current document. The current
		/// document is first turned into an envelope with an empty tag and no config if it has no
		/// nodes. Existing dta contents are removed, and each result node is deep-imported into
		/// this document. The stored tag and paging info are not touched.
		/// </summary>
		public void ApplyWSResponse(XmlNodeList objRespDtaNodes, NameValueCollection Params, string[][] strScaReqData)
		{
			if (this.m_objXmlDoc.ChildNodes.Count == 0)
				m_objXmlDoc = GenerateMsgSection("", Params, null);
			// This lookup uses NsManager, so that manager must map msg to the message namespace;
			// the fallback manager does.
			XmlNode objDataNode = this.m_objXmlDoc.SelectSingleNode("/msg:msg/msg:req/msg:dta", this.NsManager);
			objDataNode.RemoveAll();
			foreach (XmlNode objNode in objRespDtaNodes)
				objDataNode.AppendChild(m_objXmlDoc.ImportNode(objNode, true));

			if (strScaReqData.Length > 0)
			{
				m_strScaReqData = strScaReqData;
			}

		} // !ApplyWSResponse


		private XmlQualifiedName UnqualifyName(string strQName)
		{
			return XmlHelper.UnqualifyName(strQName, this.NsManager);
		}

		/// <summary>
		/// Builds one element per config parameter, recursing into child parameters, and attaches
		/// it only if it or some descendant has a value. Example: A(no value) with child B="1"
		/// yields &lt;A&gt;&lt;B&gt;1&lt;/B&gt;&lt;/A&gt; and returns true, while A with no value
		/// and no valued children adds nothing and returns false. Elements are created without a
		/// namespace.
		/// </summary>
		private bool AppendConfiguration(XmlDocument doc, XmlNode parent, ManagerConfig.Param prm)
		{
			XmlNode node = doc.CreateElement(prm.Name);
			bool nonEmpty = false;
			if (prm.Value != null)
			{
				node.InnerText = prm.Value;
				nonEmpty = true;
			}
			if (prm.Params != null)
			{
				foreach (ManagerConfig.Param p in prm.Params)
				{
					if (this.AppendConfiguration(doc, node, p)) nonEmpty = true;
				}
			}
			if (nonEmpty) parent.AppendChild(node);

			return nonEmpty;
		}
			
		/// <summary>
		/// Generates document with an empty msg/dta section.
		/// </summary>
		/// <param name="strScaReqID"></param>
		/// <param name="Params"></param>
		/// <param name="cfg"></param>
		/// <returns></returns>
		public XmlDocument GenerateMsgSection(string strScaReqID, NameValueCollection Params, ManagerConfig cfg)
		{
			// A fresh document, so the msg:msg element built by the private overload becomes its
			// root.
			XmlDocument objRootNode = new XmlDocument();
			this.GenerateMsgSection(objRootNode, strScaReqID, Params, cfg);
			return objRootNode;
		}

		/// <summary>
		/// Fills the ctx element of the system manager message.
		/// </summary>
		/// <param name="objCtxNode">ctx element of the system manager message</param>
		/// <param name="objParams"></param>
		public static void FillCtxNode(XmlNode objCtxNode, NameValueCollection objParams)
		{
			// Collects the ctx entries in a fixed order, then emits one child element per entry in
			// the ctx node's owner document, with no namespace. SrvLocation always comes first
			// with an empty value. A session id ("lid") takes precedence: user name and password
			// are added only when no lid is given. Company code, year and the BCtxImg entry follow
			// when present.
			XmlDocument objRootDoc = objCtxNode.OwnerDocument;

			NameValueCollection CtxCollection = new NameValueCollection();
			CtxCollection.Add("SrvLocation", "");
			if (objParams["lid"] != null)
			{
				CtxCollection.Add("SessionID", objParams["lid"]);
			}
			else
			{
				if (objParams["usr"]!=null)
				{
					CtxCollection.Add("UserName", objParams["usr"]);
					CtxCollection.Add("UserPwd",  objParams["pwd"]);
				}
			}
			if (objParams["ccode"] != null)
			{
				CtxCollection.Add("CompanyCode", objParams["ccode"]);
			}
			if (objParams["year"]!=null)
			{
				CtxCollection.Add("FiscalYear", objParams["year"]);

			}
			if (objParams["BCtxImg"]!=null)
			{
				CtxCollection.Add("BCtxImg", objParams["BCtxImg"]);
			}
			
			// Enumerating a NameValueCollection yields its keys in insertion order. Each key is
			// added only once above, so the indexer returns a single value.
			foreach (string strCtxKey in CtxCollection)
			{
				XmlNode objCtxElement = objRootDoc.CreateElement(strCtxKey);
				objCtxElement.InnerText = CtxCollection[strCtxKey];
				objCtxNode.AppendChild(objCtxElement);
			}
		}

		/// <summary>
		/// Builds msg:msg (with an xsi:schemaLocation attribute), then msg:req carrying the tag,
		/// then msg:ctx filled from the params and config, and finally msg:dta as a sibling after
		/// ctx. It returns the empty dta element. The root node may be a document or an element
		/// inside one. GeneratePrintRequest uses this to nest a whole message inside its
		/// CriteriaMsg element.
		/// </summary>
		private XmlNode GenerateMsgSection(XmlNode objRootNode, string strScaReqID, NameValueCollection Params, ManagerConfig cfg)
		{
			// A document has no OwnerDocument, so this picks the node itself as the factory when
			// it is a document and its owner otherwise.
			XmlDocument objRootDoc = objRootNode.OwnerDocument == null ? (XmlDocument)objRootNode : objRootNode.OwnerDocument;
			XmlNode objParent;
			XmlNode objElement = objRootDoc.CreateElement("msg", "msg", "http://Brironix.com/InternalMessage/1.1");
			XmlAttribute objAttr = objRootDoc.CreateAttribute("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
			objAttr.Value = "http://Brironix.com/InternalMessage/1.1 http://scshost/schemas/brironix/ScaInternalMsg.xsd";
			objElement.Attributes.Append(objAttr);
			objRootNode.AppendChild(objElement);
			objParent = objElement;
			objElement = objRootDoc.CreateElement("msg", "req", "http://Brironix.com/InternalMessage/1.1");
			// The tag attribute has no prefix and is written even when the tag is empty.
			objAttr = objRootDoc.CreateAttribute("tag");
			objAttr.Value = strScaReqID;
			objElement.Attributes.Append(objAttr);
			objParent.AppendChild(objElement);
			objParent = objElement;

			
			objElement = objRootDoc.CreateElement("msg", "ctx", "http://Brironix.com/InternalMessage/1.1");
			objParent.AppendChild(objElement);
			objParent = objElement;
			
			FillCtxNode(objParent, Params);
			
			// Config elements are appended inside ctx after the session entries.
			if (cfg != null && cfg.Params != null)
			{
				foreach (ManagerConfig.Param prm in cfg.Params)
					this.AppendConfiguration(objRootDoc, objParent, prm);
			}

			// Stepping back from ctx to req makes dta a sibling of ctx rather than its child.
			objParent = objParent.ParentNode;	// parent = <req> tag
			objElement = objRootDoc.CreateElement("msg", "dta", "http://Brironix.com/InternalMessage/1.1");
			objParent.AppendChild(objElement);
			return objElement;
		}

		private void GenerateDtaSection(XmlElement objDtaRoot, string[][] strScaReqData)
		{
			this.GenerateDtaSection("dta", objDtaRoot, strScaReqData);
		}

		/// <summary>
		/// Expands a row table below a dta node. Row 0 holds [root qualified name, namespace
		/// declarations, schema location] and creates the root element directly under the dta node.
		/// Each later row holds [parent local name, "Tag" or "Attribute", name, optional value] and
		/// adds a child element or attribute to the last matching element below the dta node. Empty
		/// rows, rows whose parent is not found and rows with other kinds are skipped silently.
		/// Example: ["CompanyInfo","Tag","Code","X"] appends &lt;Code&gt;X&lt;/Code&gt; under the
		/// latest CompanyInfo.
		/// </summary>
		private void GenerateDtaSection(string strDtaPrefix, XmlNode objDtaRoot, string[][] strScaReqData)
		{
			XmlDocument objRootDoc = objDtaRoot.OwnerDocument == null ? (XmlDocument)objDtaRoot : objDtaRoot.OwnerDocument;
			// This manager starts empty, so names in every row resolve only against what row 0's
			// second column declares.
			XmlNamespaceManager objNsMgr = new XmlNamespaceManager(new NameTable());

			XmlNode objCurNode;

			XmlNode oXml;
			XmlAttribute objXmlAttr;
			XPathNavigator objNavigator = objDtaRoot.CreateNavigator();

			for (int i = 0; i < strScaReqData.Length; i++)
			{
				string[] strCurReqItem = strScaReqData[i];
				if (strCurReqItem.Length == 0)
				{
					continue;
				}
				XmlQualifiedName qxml;
				// Row 0 always attaches to the dta node itself, never through an XPath match.
				if (i == 0)
				{
					// This code path is used only when ReqData is being passed to a manager,
					// so node's namespace should be equal to the selection namespace.
					objCurNode = ((IHasXmlNode)objNavigator).GetNode();
					if (strCurReqItem[1] != "")
					{
						XmlHelper.ParceSelectionNamespaces(strCurReqItem[1], objNsMgr);
					}
					qxml = XmlHelper.UnqualifyName(strCurReqItem[0], objNsMgr);
					oXml = objRootDoc.CreateElement(strDtaPrefix, qxml.Name, qxml.Namespace);
					objCurNode.AppendChild(oXml);
					// A root with no namespace gets an explicit xmlns declaration carrying
					// NsManager's default namespace.
					if (qxml.Namespace == "" && oXml.Attributes.GetNamedItem("xmlns") == null)
					{
						XmlAttribute objAttr = objRootDoc.CreateAttribute("xmlns");
						objAttr.InnerXml = this.NsManager.DefaultNamespace;
						oXml.Attributes.Append(objAttr);
					}
					// The schemaLocation value pairs the root's namespace with the location from
					// row 0, separated by a space.
					if (strCurReqItem[2] != "")
					{
						objXmlAttr = objRootDoc.CreateAttribute("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
						objXmlAttr.Value = qxml.Namespace + " " + strCurReqItem[2];
						oXml.Attributes.Append(objXmlAttr);
					}
					continue;
				}

				qxml = XmlHelper.UnqualifyName(strCurReqItem[0], objNsMgr);

				XPathNavigator nav = objNavigator;
				XPathNodeIterator iterator = nav.Select(".//*[local-name()='"+ qxml.Name + "' and namespace-uri()='" + qxml.Namespace + "']");
				// The last match in document order is used. This lets a row table build repeated
				// groups: after "SessionContext Tag UserInfo", later "UserInfo" rows fill the
				// newest UserInfo element.
				if (iterator.MoveNext())
				{
					// Move to the last matching node
					while (iterator.MoveNext());

					// Load the current node to the XmlNode type variable
					objCurNode = ((IHasXmlNode)iterator.Current).GetNode();

					// Switch on strScaReqData[i][1] property (XML type of m_strScaReqData)
					switch (strCurReqItem[1])
					{
							// Tag
						case "Tag":
							// The child element gets strDtaPrefix, so GetWSRequest's empty prefix
							// produces unprefixed elements.
							qxml = XmlHelper.UnqualifyName(strCurReqItem[2], objNsMgr);
							oXml = objRootDoc.CreateElement(strDtaPrefix, qxml.Name, qxml.Namespace);
							objCurNode.AppendChild(oXml);
							if (strCurReqItem.Length>3)
							{
								oXml.InnerText = strCurReqItem[3];
							}
							break;

							// Atribute
						case "Attribute":
							// The attribute is created from the raw name, without a namespace.
							objXmlAttr = objRootDoc.CreateAttribute(strCurReqItem[2]);
							objCurNode.Attributes.Append(objXmlAttr);
							if (strCurReqItem.Length>3)
							{
								objXmlAttr.InnerText = strCurReqItem[3];
							}
							break;
					}
				}
			}
		}
		
		/// <summary>
		/// With no row table, a request resends the current data: each element child of the current
		/// document's dta section is deep-imported into the new dta. Text and comment nodes are
		/// skipped. If the current document has no dta section, the new one stays empty.
		/// </summary>
		private void GenerateDtaSection(XmlElement objDtaRoot)
		{
			XmlNode objReqDataRoot = this.SelectSingleNode("/msg:msg/msg:req/msg:dta");
			if (objReqDataRoot != null)
			{
				foreach (XmlNode objChild in objReqDataRoot.ChildNodes)
				{
					if (objChild.NodeType == XmlNodeType.Element)
					{
						XmlNode objR = objDtaRoot.OwnerDocument.ImportNode(objChild, true);
						objDtaRoot.AppendChild(objR);
					}
				}
			}
		}

		/// <summary>
		/// Appends print settings to a ctx element after its session entries. PrintSession/LifeTime
		/// is written only for a positive lifetime, RepExecPlanSet is always written even when
		/// empty, and PrintDestination/Export is written only for a non-empty export format.
		/// </summary>
		public void GenerateCtxPrint(XmlElement objCtxElement, int intLifeTime, string strRepExecPlanSet, string exportFormat)
		{
			XmlDocument objXmlDoc = objCtxElement.OwnerDocument;
			XmlNode oNode;

			if (intLifeTime > 0)
			{
				oNode = objXmlDoc.CreateElement("PrintSession");
				XmlNode oSubNode = objXmlDoc.CreateElement("LifeTime");
				oSubNode.InnerText = intLifeTime.ToString();
				oNode.AppendChild(oSubNode);

				objCtxElement.AppendChild(oNode);
			}

			oNode = objXmlDoc.CreateElement("RepExecPlanSet");
			oNode.InnerText = strRepExecPlanSet;
			objCtxElement.AppendChild(oNode);

			// Any non-empty exportFormat asks for export in that format.
			if (exportFormat != string.Empty)
			{
				oNode = objXmlDoc.CreateElement("PrintDestination");
				XmlNode oSubNode = objXmlDoc.CreateElement("Export");
				XmlAttribute attr = objXmlDoc.CreateAttribute("exportFormat");
				attr.Value = exportFormat;
				oSubNode.Attributes.Append(attr);
				oNode.AppendChild(oSubNode);

				objCtxElement.AppendChild(oNode);
			}
		}

		/// <summary>
		/// An empty tag or row table falls back to the stored ones. The dta section comes from the
		/// row table if it has rows, and otherwise is copied from the current document. With a
		/// positive page size, a wfl paging section is appended to req after dta.
		/// </summary>
		public XmlDocument GenerateRequest(string strScaReqID, int intPageSize, int intPageNumber, NameValueCollection Params, ManagerConfig cfg, string[][] strScaReqData)
		{
			if (strScaReqID == null || strScaReqID.Length == 0)
			{
				strScaReqID = this.m_strScaReqID;
			}

			if (strScaReqData == null || strScaReqData.Length == 0)
			{
				strScaReqData = this.m_strScaReqData;
			}

			XmlDocument objRootNode = this.GenerateMsgSection(strScaReqID, Params, cfg);
			// The new document has its own name table, so a local manager maps msg for the lookups
			// below.
			XmlNamespaceManager objNsMngr = new XmlNamespaceManager( objRootNode.NameTable );
			objNsMngr.AddNamespace("msg", "http://Brironix.com/InternalMessage/1.1");
			XmlNode objDataNode = objRootNode.SelectSingleNode("/msg:msg/msg:req/msg:dta", objNsMngr);

			if (strScaReqData.Length > 0)
				this.GenerateDtaSection((XmlElement)objDataNode, strScaReqData);
			else
				this.GenerateDtaSection((XmlElement)objDataNode);

			if(intPageSize>0)
			{
				// wfl is appended after ctx and dta, making it the last child of req.
				objDataNode = objRootNode.CreateElement("msg", "wfl", "http://Brironix.com/InternalMessage/1.1");
				objRootNode.SelectSingleNode("/msg:msg/msg:req", objNsMngr).AppendChild(objDataNode);
				this.GeneratePagingSection((XmlElement)objDataNode, intPageSize, intPageNumber); 
			}

			return objRootNode;
		}

		/// <summary>
		/// With a non-empty row table, the current document is replaced by a new envelope with an
		/// empty tag, and the rows are expanded with an empty prefix, so the data elements come out
		/// unprefixed. With no rows, the current document is kept. In both cases the result is the
		/// live child list of the document's dta section, which must exist.
		/// </summary>
		public XmlNodeList GetWSRequest(NameValueCollection Params, string[][] strScaReqData)
		{
			if (strScaReqData.Length != 0)
			{
				m_objXmlDoc = this.GenerateMsgSection("", Params, null);
				XmlNode objDataNode = this.m_objXmlDoc.SelectSingleNode("/msg:msg/msg:req/msg:dta", this.NsManager);
				this.GenerateDtaSection("", objDataNode, strScaReqData);
			}

			return this.m_objXmlDoc.SelectSingleNode("/msg:msg/msg:req/msg:dta", this.NsManager ).ChildNodes;
		} // ! GetWSRequest 

		/// <summary>
		/// Builds an envelope whose dta holds a SessionContext built from the context object, when
		/// that object implements IBOContext2. Company and user fields go in through a row table,
		/// then AccDims with one AccDim per accounting-dimension record. Any other context object
		/// leaves dta empty.
		/// </summary>
		public XmlDocument GenerateSessionContext(string strScaReqID, NameValueCollection Params, object objBOContext)
		{
			if (strScaReqID == null || strScaReqID.Length == 0)
			{
				strScaReqID = this.m_strScaReqID;
			}

			XmlDocument objRootNode = this.GenerateMsgSection(strScaReqID, Params, null);
			XmlNamespaceManager objNsMngr = new XmlNamespaceManager( objRootNode.NameTable );
			objNsMngr.AddNamespace("msg", "http://Brironix.com/InternalMessage/1.1");
			XmlNode objDataNode = objRootNode.SelectSingleNode("/msg:msg/msg:req/msg:dta", objNsMngr);

			IBOContext2 _ibc = objBOContext as IBOContext2;
			if (_ibc != null)
			{
				// b) IScaUserContext
				IScaUserContext _isuc = _ibc.GetSupportInterface(BOScaLogonSupportEnum.scaUserCtx, null) as IScaUserContext;
				// Load XML to SessionContext
				string[][] oCtxReqData = new string[][]
					{
						new string[]{"SessionContext", "http://www.syrarel.net/SessionContext/1.1", "http://scshost/Schemas/Syrarel/1.1/SessionContext.xsd"},
						new string[]{"SessionContext", "Tag", "CompanyInfo"},
						new string[]{"CompanyInfo", "Tag", "Code", _ibc.get_CompanyCode(BOCCompanyTypes.cctCompany)},
						new string[]{"CompanyInfo", "Tag", "Year", _ibc.get_SyrarelYear(true)},
						new string[]{"SessionContext", "Tag", "UserInfo"},
						new string[]{"UserInfo", "Tag", "Code", _ibc.UserID},
						new string[]{"UserInfo", "Tag", "Name", _ibc.Username},
						new string[]{"UserInfo", "Tag", "LanCode", _ibc.LanCode},
						new string[]{"UserInfo", "Tag", "FullName", _isuc != null ? _isuc.UserFullName : ""}
					};
				// Rows 1 and 4 both hang off SessionContext, and rows 2–3 and 5–8 fill the
				// CompanyInfo and UserInfo elements just created, through the last-match rule.
				this.GenerateDtaSection("dta", objDataNode, oCtxReqData);

				// The first child of dta is the SessionContext root from row 0, and its first
				// child is CompanyInfo, appended by row 1 before UserInfo. So AccDims goes under
				// CompanyInfo.
				XmlNode oCtxNode1 = objDataNode.FirstChild.FirstChild;
				XmlNode oCtxNode2 = objRootNode.CreateElement("dta", "AccDims", "http://www.syrarel.net/SessionContext/1.1");
				oCtxNode1.AppendChild(oCtxNode2);
				if (_isuc != null)
				{
					// Get Accounting Dimensions...
					ICompanyInfo _isci = _isuc.CompanyInfo;
					if (_isci != null)
					{
						// Dimensions are requested in the language given by the "usrlan"
						// parameter.
						ADODB.Recordset _rs = _isci.GetDimension(Params["usrlan"]);
						if (_rs != null)
						{
							// Sloppy fix for problems with different version of the API
							if (_rs.BOF && !_rs.EOF)
								_rs.MoveNext();
							// The counter gives each AccDim a zero-based index attribute in record
							// order, e.g. 0, 1, 2 for three records.
							int _c = 0;
							while (!_rs.EOF)
							{
								XmlNode oCtxNode3 = objRootNode.CreateElement("dta", "AccDim", "http://www.syrarel.net/SessionContext/1.1");
								oCtxNode2.AppendChild(oCtxNode3);
								XmlAttribute oCtxAttr3 = objRootNode.CreateAttribute("index");
								oCtxAttr3.Value = _c.ToString();
								oCtxNode3.Attributes.Append(oCtxAttr3);
								// Name, ShortName, ...
								ADODB.Fields _fs = _rs.Fields;
								if (_fs != null)
								{
									// Name and ShortName become child elements of the AccDim when
									// the fields are present.
									ADODB.Field oField = _fs["Name"];
									if (oField != null)
									{
										XmlNode oCtxNode4 = objRootNode.CreateElement("dta", "Name", "http://www.syrarel.net/SessionContext/1.1");
										oCtxNode4.InnerText = oField.Value?.ToString();
										oCtxNode3.AppendChild(oCtxNode4);
									}
									oField = _fs["ShortName"];
									if (oField != null)
									{
										XmlNode oCtxNode4 = objRootNode.CreateElement("dta", "ShortName", "http://www.syrarel.net/SessionContext/1.1");
										oCtxNode4.InnerText = oField.Value?.ToString();
										oCtxNode3.AppendChild(oCtxNode4);
									}
								}
								_rs.MoveNext();
								_c++;
							} // !_rs.EOF
						}
					}
				}
			}

			return objRootNode;
		}

		/// <summary>
		/// The outer message is addressed to the print manager: its req tag is strPrintManager, and
		/// its ctx gets the session params plus the print settings. Its dta holds
		/// PrintManagerRequest/PrintByCriteria with CriteriaMsg, BatchSize and TotalRecCount
		/// (required="true"). A complete inner message with the real tag and the manager config is
		/// nested in CriteriaMsg, and its dta is filled from the row table. If a business
		/// destination is given, the inner req also gets wfl/BusinessDest.
		/// </summary>
		public XmlDocument GeneratePrintRequest(string strScaReqID, string strPrintManager, string strPrintedDocument, string strBusinessDest, int intLifeTime, int intBatchSize, NameValueCollection Params, string exportFormat, ManagerConfig cfg, string[][] strScaReqData)
		{
			if (strScaReqID == null || strScaReqID.Length == 0)
			{
				strScaReqID = this.m_strScaReqID;
			}

			if (strScaReqData == null || strScaReqData.Length == 0)
			{
				strScaReqData = this.m_strScaReqData;
			}

			// The outer envelope gets no manager config; cfg is applied only to the nested
			// message.
			XmlDocument objRootNode = this.GenerateMsgSection(strPrintManager, Params, null);
			XmlNamespaceManager objNsMngr = new XmlNamespaceManager( objRootNode.NameTable );
			objNsMngr.AddNamespace("msg", "http://Brironix.com/InternalMessage/1.1");
			XmlNode objDataNode = objRootNode.SelectSingleNode("/msg:msg/msg:req/msg:dta", objNsMngr);

			string[][] oCtxReqData = new string[][]
				{
					new string[]{"PrintManagerRequest", "http://www.syrarel.net/PrintManagerRequest/1.1", "http://scshost/Schemas/Syrarel/1.1/PrintManagerRequest.xsd"},
					
					new string[]{"PrintManagerRequest", "Tag", "PrintByCriteria"},
					new string[]{"PrintByCriteria", "Tag", "CriteriaMsg"},
					
					new string[]{"PrintByCriteria", "Tag", "BatchSize", intBatchSize.ToString()},

					new string[]{"PrintByCriteria", "Tag", "TotalRecCount", "0"},
					new string[]{"TotalRecCount", "Attribute", "required", "true"}
				};
			
			this.GenerateDtaSection("dta", objDataNode, oCtxReqData);

			// The "dta" prefix is mapped only now, for the XPaths below. They match only if the
			// elements built from the row table carry this namespace.
			objNsMngr.AddNamespace("dta", "http://www.syrarel.net/PrintManagerRequest/1.1");
			XmlNode objNode = objRootNode.SelectSingleNode("/msg:msg/msg:req/msg:dta/dta:PrintManagerRequest/dta:PrintByCriteria/dta:CriteriaMsg", objNsMngr);
			// The nested msg:msg goes inside CriteriaMsg, so it has its own ctx with the same
			// session params.
			this.GenerateMsgSection(objNode, strScaReqID, Params, cfg);
			
			objDataNode = objRootNode.SelectSingleNode("/msg:msg/msg:req/msg:dta/dta:PrintManagerRequest/dta:PrintByCriteria/dta:CriteriaMsg/msg:msg/msg:req/msg:dta", objNsMngr);
			// Unlike GenerateRequest, an empty row table leaves the nested dta empty instead of
			// copying the current data.
			if (strScaReqData.Length > 0)
				this.GenerateDtaSection((XmlElement)objDataNode, strScaReqData);

			// The absolute path selects only the outer ctx, so print settings never reach the
			// nested message.
			objNode = objRootNode.SelectSingleNode("/msg:msg/msg:req/msg:ctx", objNsMngr);
			GenerateCtxPrint( (XmlElement)objNode, intLifeTime, strPrintedDocument, exportFormat);

			//Broadcast to PrintStart
			if (strBusinessDest!=null)
			{
				objDataNode = objRootNode.CreateElement("msg", "wfl", "http://Brironix.com/InternalMessage/1.1");
				// wfl is appended to the nested req after its ctx and dta.
				objRootNode.SelectSingleNode("/msg:msg/msg:req/msg:dta/dta:PrintManagerRequest/dta:PrintByCriteria/dta:CriteriaMsg/msg:msg/msg:req", objNsMngr)
					.AppendChild(objDataNode);

				XmlNode oCtxElement2 = objRootNode.CreateElement("msg", "BusinessDest", "http://Brironix.com/InternalMessage/1.1");
				oCtxElement2.InnerText = strBusinessDest;

				objDataNode.AppendChild(oCtxElement2);
			}

			return objRootNode;
		}

		/// <summary>
		/// Builds DataPaging with an optional QuerySession/ID, a PageReq with FromRecNo and
		/// ToRecNo, and RecCount set to 0 with required="true". Example: page 3 with size 20 gives
		/// From = 2*20+1 = 41 and To = 41-1+20 = 60. A page number of 0 or less resumes at the
		/// stored FromRecNo, or at 1 when none is stored, e.g. stored 41 with size 20 again gives
		/// 41..60.
		/// </summary>
		private XmlElement GeneratePagingSection(XmlElement objWflRoot, int intPageSize, int intPageNumber)
		{
			XmlDocument objRootNode = objWflRoot.OwnerDocument;
			XmlNode objDataNode = objRootNode.CreateElement("msg", "DataPaging", "http://Brironix.com/InternalMessage/1.1");
			objWflRoot.AppendChild(objDataNode);

			// The query session ID from the previous response is sent back so the same query
			// continues. After a reset, ApplyPagingInfo has passed null and no session is sent.
			if(m_objPagingInfo.QueryID!=null)
			{
				XmlNode objIdRoot = objRootNode.CreateElement("msg", "QuerySession", "http://Brironix.com/InternalMessage/1.1");
				objDataNode.AppendChild(objIdRoot);

				XmlNode objIdNode = objRootNode.CreateElement("msg", "ID", "http://Brironix.com/InternalMessage/1.1");
				objIdRoot.AppendChild(objIdNode);
				objIdNode.InnerXml= m_objPagingInfo.QueryID;
			}
			
			
			
			XmlNode objPageDataNode = objRootNode.CreateElement("msg", "PageReq", "http://Brironix.com/InternalMessage/1.1");
			objDataNode.AppendChild(objPageDataNode);

			int intFromRecNo;
			if (intPageNumber > 0)
			{
				intFromRecNo = (intPageNumber-1) * intPageSize + 1;
			}
			else
			{
				intFromRecNo = m_objPagingInfo.FromRecNo > 0 ? m_objPagingInfo.FromRecNo : 1;
			}
			int intToRecNo = intFromRecNo - 1 + intPageSize;
		
			XmlNode objNode = objRootNode.CreateElement("msg", "FromRecNo", "http://Brironix.com/InternalMessage/1.1");
			objPageDataNode.AppendChild(objNode);
			objNode.InnerXml = intFromRecNo.ToString();

			objNode = objRootNode.CreateElement("msg", "ToRecNo", "http://Brironix.com/InternalMessage/1.1");
			objPageDataNode.AppendChild(objNode);
			objNode.InnerXml = intToRecNo.ToString();

			objNode = objRootNode.CreateElement("msg", "RecCount", "http://Brironix.com/InternalMessage/1.1");
			XmlAttribute objAttr = objRootNode.CreateAttribute("required");
			objAttr.Value = "true";
			objNode.Attributes.Append(objAttr);
			objNode.InnerXml = "0";
			// RecCount sits directly under DataPaging, not inside PageReq, which is the same place
			// ApplyPagingInfo reads it from.
			objDataNode.AppendChild(objNode);

			return objDataNode as XmlElement;
		}

		/// <summary>
		/// With no wfl section or a zero page size, paging resets to an empty state flagged as end
		/// of data. Otherwise each value is read from its element, and a missing element leaves ""
		/// or 0. Text that is not an integer makes XmlConvert.ToInt32 throw FormatException.
		/// </summary>
		private void ApplyPagingInfo(int nPageSize, XmlElement objWflRoot, XmlNamespaceManager objNsMngr)
		{
			if (objWflRoot == null || nPageSize == 0)
			{
				m_objPagingInfo.Update(null, 0, 0, 0, 0, true);
			}
			else
			{
				string strQueryId = string.Empty;
				int fromRecNo = 0;
				int toRecNo = 0;
				int recCount = 0;
				bool bEOF = false;

				string xPath = "msg:DataPaging/msg:QuerySession/msg:ID";
				XmlNode objNode = objWflRoot.SelectSingleNode(xPath, objNsMngr);
				if (objNode != null)
				{
					strQueryId = objNode.InnerText;
				}

				xPath = "msg:DataPaging/msg:PageReq/msg:FromRecNo";
				objNode = objWflRoot.SelectSingleNode(xPath, objNsMngr);
				if (objNode != null)
				{
					fromRecNo = XmlConvert.ToInt32(objNode.InnerText);
				}

				xPath = "msg:DataPaging/msg:PageReq/msg:ToRecNo";
				objNode = objWflRoot.SelectSingleNode(xPath, objNsMngr);
				if (objNode != null)
				{
					toRecNo = XmlConvert.ToInt32(objNode.InnerText);
				}

				xPath = "msg:DataPaging/msg:RecCount";
				objNode = objWflRoot.SelectSingleNode(xPath, objNsMngr);
				if (objNode != null)
				{
					recCount = XmlConvert.ToInt32(objNode.InnerText);
				}

				// End of data is signalled only by an EOFReached attribute on PageReq equal to
				// "true" or "1".
				xPath = "msg:DataPaging/msg:PageReq[@EOFReached=\"true\" or @EOFReached=\"1\"]";
				objNode = objWflRoot.SelectSingleNode(xPath, objNsMngr);
				if (objNode != null)
				{
					bEOF = true;
				}

				m_objPagingInfo.Update(strQueryId, fromRecNo, toRecNo, recCount, nPageSize, bEOF);
			}
		}

		/// <summary>
		/// Gets the value of the first element or attribute selected by the XPath expression. 
		/// The XPath should evaluate to a selected element or attribute that exists in the document.
		/// </summary>
		/// <param name="strXPath">XPath selecting an element or attribute.</param>
		/// <returns>Element or attribute value.</returns>
		public string GetValue(string strXPath)
		{
			// A missing node and an empty value both give "", so callers that need to tell them
			// apart use IsNodePresent.
			XmlNode objNode = this.m_objXmlDoc.SelectSingleNode(strXPath, this.NsManager);
			if (objNode != null)
			{
				return objNode.InnerText;
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Sets the value of the first element or attribute selected by the XPath expression. 
		/// Additionally, it implements partial content model validation: check whether a new subelement can be added
		/// </summary>
		/// <param name="strXPath">XPath selecting an element or attribute.</param>
		/// <param name="strNewValue">New value of element or attribute.</param>
		/// <param name="blnAutoCreate">Creates the element/attribute if it does not exist.</param>
		public void PutValue(string strXPath, string strNewValue, bool blnAutoCreate, bool bDoCheck, LanRsc Lan, 
			DeleteXMLTagFlags DeleteFlag)
		{
			// Validation runs before the document is touched: an invalid value throws
			// XsdValidatingException and nothing changes. The returned flag means the node should
			// be deleted instead of written.
			bool bDeleteXMLTag = CheckValue(strXPath, strNewValue, bDoCheck, DeleteFlag, Lan);
			XmlNode objNode = this.m_objXmlDoc.SelectSingleNode(strXPath, this.NsManager);
			// Deletion requests never create the node, so deleting a node that is absent does
			// nothing. CreateNode can throw when schema count limits are reached.
			if (objNode == null && blnAutoCreate != false && !bDeleteXMLTag)	// create XML Tag unless it is to be deleted
				objNode = CreateNode(strXPath);
			if (objNode != null)	// Check WAS done in CreateNode
			{
				if (bDeleteXMLTag)
					objNode.ParentNode.RemoveChild(objNode);
				else
					objNode.InnerText = strNewValue;
			}
		}

		/// <summary>
		/// Controls what an empty value does in PutValue. never keeps the node with empty text.
		/// always deletes it without consulting the schema. ifOptional deletes it when the schema
		/// element has minOccurs 0. ifEmptyInvalid deletes it when the element is optional and its
		/// type is one of the simple types CheckValue checks.
		/// </summary>
		public enum DeleteXMLTagFlags
		{
			never, always, ifOptional, ifEmptyInvalid
		}

		/// <summary>
		/// Thrown by CheckValue with a message localized through LanRsc, so callers can show it
		/// directly.
		/// </summary>
		public class XsdValidatingException : Exception
		{
			public XsdValidatingException(string msg) : base(msg) {}
		} // !XsdValidatingException

		/// <summary>
		/// Returns true when PutValue should delete the node, false when it should write the value,
		/// and throws on a malformed value. The schema is consulted only if a check or a
		/// conditional delete is requested. A path with no schema element, or a type outside the
		/// listed built-in names, passes unchecked. Example: empty value, ifOptional, minOccurs 0
		/// returns true. A non-empty value with bCheck false returns false without any lookup.
		/// </summary>
		private bool CheckValue(string strXPath, string strNewValue, bool bCheck,  DeleteXMLTagFlags DeleteFlag,
			LanRsc Lan)
		// When false, no check is done
		{
			bool bDeleteOnEmptyValueInvalid = false;
			bool bDeleteOnEmptyOptionalXMLTag = false;

			// strNewValue must not be null, since its Length is read first.
			if (strNewValue.Length == 0) // Empty
			{
				if (DeleteFlag == DeleteXMLTagFlags.always)
				{
					return true;
				}
				bDeleteOnEmptyValueInvalid = (DeleteFlag == DeleteXMLTagFlags.ifEmptyInvalid);
				bDeleteOnEmptyOptionalXMLTag = (DeleteFlag == DeleteXMLTagFlags.ifOptional);
			}

			if (bCheck || bDeleteOnEmptyValueInvalid || bDeleteOnEmptyOptionalXMLTag)
			{
				XmlSchemaElement objElem = this.GetSchemaElement(strXPath);
				if (objElem != null)
				{
					// MinOccurs 0 marks the element as optional for both conditional delete modes.
					bool bOptionalXMLTag = objElem.MinOccurs<=0;
					if (bDeleteOnEmptyOptionalXMLTag && bOptionalXMLTag) 
					{
						return true;
					}
					if (bCheck || bDeleteOnEmptyValueInvalid)
					{
						// Partial XSD Validation
						string localName = objElem.SchemaTypeName.Name;

						if (localName == "boolean")
						{
							if (bDeleteOnEmptyValueInvalid && bOptionalXMLTag) // OK - delete empty Boolean
							{
								return true;
							}
							// The same pattern repeats in every type branch. An optional element
							// with an empty value is deleted under ifEmptyInvalid. Otherwise,
							// without bCheck, the value is written unchecked, including an empty
							// value for a required element.
							if (!bCheck)
							{
								return false;
							}
							// Error: invalid Boolean format
							if (strNewValue != "true" && strNewValue != "false" && strNewValue != "0" && strNewValue != "1")
							{
								string strErrMessage = Lan.FormatString((int)ValidationErrCodes.ExpectBoolean, "Invalid data format: there should be \"XML Boolean\", one of \"true\", \"false\", \"1\", \"0\", is \"{0}\".", strNewValue ) ;
								throw new XsdValidatingException(strErrMessage);
							}
						}
						else if (localName == "date")
						{
							if (bDeleteOnEmptyValueInvalid&& bOptionalXMLTag) // OK - delete empty date
							{
								return true;
							}
							if (!bCheck)
							{
								return false;
							}
							// Error: invalid date format
							bool bFormatException = false;
							try
							{
								// Accepts a plain date or a date with a timezone offset, using
								// exact formats.
								XmlConvert.ToDateTime(strNewValue, 
									  new string[] {
													 "yyyy-MM-ddzzzzzz" 
													 , "yyyy-MM-dd"
												   });
							}
							catch (FormatException)
							{
								bFormatException = true;
							}
							if (bFormatException)
							{
								string strErrMessage = Lan.FormatString((int)ValidationErrCodes.ExpectDate, "Invalid data format: there should be \"XML date\", \"yyyy-MM-dd\", is \"{0}\".", strNewValue ) ;
								throw new XsdValidatingException(strErrMessage);
							}
						}
						else if (localName == "dateTime")
						{
							if (bDeleteOnEmptyValueInvalid&& bOptionalXMLTag) // OK - delete empty dateTime
							{
								return true;
							}
							if (!bCheck)
							{
								return false;
							}
							// Error: invalid date format
							bool bFormatException = false;
							try
							{
								// The single-argument overload parses general xsd:dateTime text; a
								// FormatException marks the value invalid.
								XmlConvert.ToDateTime(strNewValue);
							}
							catch (FormatException)
							{
								bFormatException = true;
							}
							if (bFormatException)
							{
								string strErrMessage = Lan.FormatString((int)ValidationErrCodes.ExpectDateTime, "Invalid data format: there should be \"XML dateTime\", \"yyyy-MM-ddTHH:mm:sszzzzzz\", is \"{0}\".", strNewValue ) ;
								throw new XsdValidatingException(strErrMessage);
							}
						}
						else if (localName == "double")
						{
							if (bDeleteOnEmptyValueInvalid && bOptionalXMLTag) // OK - delete empty double
							{
								return true;
							}
							if (!bCheck)
							{
								return false;
							}
							// Error: invalid double format
							bool bFormatException = false;
							string strErrMessage = string.Empty;
							try
							{
								// Overflow gets its own message, which quotes double's range.
								XmlConvert.ToDouble(strNewValue);
							}
							catch (FormatException)
							{
								bFormatException = true;
								strErrMessage = Lan.FormatString((int)ValidationErrCodes.ExpectDouble, "Invalid data format: there should be \"XML double\", is \"{0}\".", strNewValue );
							}
							catch (OverflowException)
							{
								bFormatException = true;
								strErrMessage = Lan.FormatString((int)ValidationErrCodes.OverflowDouble, "Invalid data format: \"XML double\" should be between \"{0}\" and \"{1}\", is \"{2}\".", double.MinValue.ToString(), double.MaxValue.ToString(), strNewValue );
							}
							if (bFormatException)
							{
								throw new XsdValidatingException(strErrMessage);
							}
						}
						else if (localName == "int")
						{
							if (bDeleteOnEmptyValueInvalid && bOptionalXMLTag) // OK - delete empty int
							{
								return true;
							}
							if (!bCheck)
							{
								return false;
							}
							// Error: invalid int format
							bool bFormatException = false;
							string strErrMessage = string.Empty;
							try
							{
								XmlConvert.ToInt32(strNewValue);
							}
							catch (FormatException)
							{
								bFormatException = true;
								strErrMessage = Lan.FormatString((int)ValidationErrCodes.ExpectInt, "Invalid data format: there should be \"XML int\", is \"{0}\".", strNewValue );
							}
							catch (OverflowException)
							{
								bFormatException = true;
								strErrMessage = Lan.FormatString((int)ValidationErrCodes.OverflowInt, "Invalid data format: \"XML int\" should be between \"{0}\" and \"{1}\", is \"{2}\".", int.MinValue.ToString(), int.MaxValue.ToString(), strNewValue );
							}
							if (bFormatException)
							{
								throw new XsdValidatingException(strErrMessage);
							}
						}
						else if (localName == "integer")
						{
							if (bDeleteOnEmptyValueInvalid && bOptionalXMLTag) // OK - delete empty integer
							{
								return true;
							}
							if (!bCheck)
							{
								return false;
							}
							// Error: invalid integer format
							bool bFormatException = false;

							// xsd:integer has no size limit, so a scan replaces numeric parsing:
							// one optional sign followed by at least one digit. "+12" and "-7"
							// pass; "-" and "1.0" fail. Char.IsDigit also accepts non-ASCII
							// decimal digits.
							if (strNewValue.Length <= 0)
								bFormatException = true;
							else
							{
								// scanning for the stand-alone '+' or '-'
								int i = 0;
								if (strNewValue[i] == '+' || strNewValue[i] == '-')
									i++;

								if (i >= strNewValue.Length)
									bFormatException = true;
								else // scanning for the rest '[0..9]'
									while (i < strNewValue.Length)
									{
										if (!Char.IsDigit(strNewValue, i))
										{
											bFormatException = true;
											break;
										}
										i++;
									}
							}
							if (bFormatException)
							{
								string strErrMessage = Lan.FormatString((int)ValidationErrCodes.ExpectInteger, "Invalid data format: there should be \"XML integer\", is \"{0}\".", strNewValue ) ;
								throw new XsdValidatingException(strErrMessage);
							}
						}
						else if (localName == "long")
						{
							if (bDeleteOnEmptyValueInvalid&& bOptionalXMLTag) // OK - delete empty long
							{
								return true;
							}
							if (!bCheck)
							{
								return false;
							}
							// Error: invalid long format
							bool bFormatException = false;
							string strErrMessage = string.Empty;
							try
							{
								// Unlike integer, long is parsed, so values outside long's range
								// get the overflow message.
								XmlConvert.ToInt64(strNewValue);
							}
							catch (FormatException)
							{
								bFormatException = true;
								strErrMessage = Lan.FormatString((int)ValidationErrCodes.ExpectLong, "Invalid data format: there should be \"XML long\", is \"{0}\".", strNewValue );
							}
							catch (OverflowException)
							{
								bFormatException = true;
								strErrMessage = Lan.FormatString((int)ValidationErrCodes.OverflowLong, "Invalid data format: \"XML long\" should be between \"{0}\" and \"{1}\", is \"{2}\".", long.MinValue.ToString(), long.MaxValue.ToString(), strNewValue );
							}
							if (bFormatException)
							{
								throw new XsdValidatingException(strErrMessage);
							}
						}
						else if (localName == "nonNegativeInteger")
						{
							if (bDeleteOnEmptyValueInvalid&& bOptionalXMLTag) // OK - delete empty nonNeg.Integer
							{
								return true;
							}
							if (!bCheck)
							{
								return false;
							}
							// Error: invalid data format
							bool bFormatException = false;
							if (strNewValue.Length <= 0)
								bFormatException = true;
							else
							{
								// A leading '-' is allowed only before zeros: "-0" and "-00" pass,
								// "-5" fails. A lone "+" or "-" fails through the length check.
								bool bSignFound = false;
								int i = 0;
								// scanning for the stand-alone '+'
								if (strNewValue[i] == '+')
									i++;
								else if (strNewValue[i] == '-')
								{
									bSignFound = true;
									i++;
								}
								if (i >= strNewValue.Length)
									bFormatException = true;
								else // scanning for the rest '[0..9]'
									while (i < strNewValue.Length)
									{
										if (bSignFound)
										{
											if (strNewValue[i] != '0')
											{
												bFormatException = true; // !for negative values only 0 is allowed;
												break;
											}
										}
										else
										{
											if (!Char.IsDigit(strNewValue, i))
											{
												bFormatException = true;
												break;
											}
										}
										i++;
									}
							}
							if (bFormatException)
							{
								string strErrMessage = Lan.FormatString((int)ValidationErrCodes.ExpectNonNegativeInteger, "Invalid data format: there should be \"XML nonNegativeInteger\", is \"{0}\".", strNewValue ) ;
								throw new XsdValidatingException(strErrMessage);
							}
						}
						else if (localName == "positiveInteger")
						{
							if (bDeleteOnEmptyValueInvalid && bOptionalXMLTag) // OK - delete empty postive integer
							{
								return true;
							}
							if (!bCheck)
							{
								return false;
							}
							// Error: invalid data format
							bool bFormatException = false;
							if (strNewValue.Length <= 0)
								bFormatException = true;
							else
							{
								// After an optional '+', the value must be all digits with at
								// least one non-zero digit. "007" passes, "000" fails, and "-1"
								// fails because '-' is not a digit.
								int i = 0;
								// scanning for the stand-alone '+'
								if (strNewValue[i] == '+')
									i++;
								if (i >= strNewValue.Length)
									bFormatException = true;
								else 
								{
									// scanning for the rest '[0..9]' contains at leat one not 0-digit
									bool bAllIsZeroSoFar = true;
									while (i < strNewValue.Length)
									{
										if (!Char.IsDigit(strNewValue, i))
											bFormatException = true;
										if (bAllIsZeroSoFar && strNewValue[i] != '0')
											bAllIsZeroSoFar = false;
										i++;
									}
									if (bAllIsZeroSoFar)
										bFormatException = true;
								}
							}
							if (bFormatException)
							{
								string strErrMessage = Lan.FormatString((int)ValidationErrCodes.ExpectPositiveInteger, "Invalid data format: there should be \"XML positiveInteger\", is \"{0}\".", strNewValue ) ;
								throw new XsdValidatingException(strErrMessage);
							}
						}
					} // !If bDoCheck
				} // !If schema element is found
			} // !If anything to do
			// Reached when nothing was requested, no schema element was found, the type is not
			// checked, or the value is valid. In each case the value is written.
			return false;
		} // !CheckValue

		/// <summary>
		/// Gets a schema element or attribute type, depending on the XML path and file location (schema file url).
		/// </summary>
		/// <param name="xPath">XPath expression</param>
		/// <param name="nextElements">The queue with following allowed XML elements</param>
		/// <returns>Schema element</returns>
		private XmlSchemaElement GetSchemaElement(string xPath, out Queue nextElements)
		{
			// The out queue lists schema elements allowed after the one found; CreateNode uses it
			// to keep sequence order.
			return DocumentSchemas.GetSchemaElement(m_strDataID, xPath, out nextElements);
		}

		/// <summary>
		/// Gets a schema element or attribute type, depending on the XML path and file location (schema file url).
		/// </summary>
		/// <param name="xPath">XPath expression</param>
		/// <returns>Schema element</returns>
		private XmlSchemaElement GetSchemaElement(string xPath)
		{
			return DocumentSchemas.GetSchemaElement(m_strDataID, xPath);
		}

		#region CreateNode

		private XmlNode CreateAttribute(string xPath, int attributePosition)
		{
			string parentPath = xPath.Substring(0, attributePosition);
			XmlNode parent = this.m_objXmlDoc.SelectSingleNode(parentPath, this.NsManager);
			if (parent == null)
			{
				parent = CreateNode(parentPath);
				if (parent == null)
				{
					throw new Exception( string.Format("can't create node by given XPath {0}", xPath ) );
				}
			}
			string strValue = xPath.Substring(attributePosition+2);
			XmlAttribute oXml = (XmlAttribute)parent.Attributes.GetNamedItem(strValue);
			if (oXml == null)
			{
				oXml = this.m_objXmlDoc.CreateAttribute(strValue);
				parent.Attributes.Append(oXml);
			}
			return oXml;
		}

		/// <summary>
		/// Prefixes are ignored, so elements that differ only in prefix compare equal.
		/// </summary>
		private static bool AreQualifiedNamesEqual(XmlNode leftNode, XmlNode rightNode)
		{
			return leftNode.LocalName == rightNode.LocalName &&
				leftNode.NamespaceURI == rightNode.NamespaceURI;
		}

		/// <summary>
		/// Creates subelement by XPath expression. 
		/// Note: element name should be qualified for custom schemas like "dta:Tag". But "msg:cts" may not be qualified!
		/// </summary>
		/// <param name="xPath">XPath expression.</param>
		/// <returns>Created subelement.</returns>
		public XmlNode CreateNode(string xPath)
		{
			// Builds a whole envelope into the current document, with the stored tag and empty
			// params, and returns its new dta. This ends the recursion when the ancestors up to
			// dta are missing.
			if (xPath == "/msg:msg/msg:req/msg:dta")
			{
				return this.GenerateMsgSection(this.m_objXmlDoc, this.m_strScaReqID, new NameValueCollection(), null);
			}

			int attributePosition = xPath.LastIndexOf("/@");
			if (attributePosition > 0)
			{
				return CreateAttribute(xPath, attributePosition);
			}

			Queue nextElements;
			// The path must resolve to a schema element, because MaxOccurs and QualifiedName are
			// read from it below.
			XmlSchemaElement schemaElement = this.GetSchemaElement(xPath, out nextElements);

			bool bAlreadyHasAPredicate = false;
			// If a path with a predicate already matches a node, the new element is inserted
			// before that node as its sibling, and the count limit does not apply.
			if (xPath.EndsWith("]")) // There is a XPath predicate; node count can't be limited in this case
			{
				int n = xPath.LastIndexOf("[");
				if (n != -1)
				{
					XmlNode predicateNode = this.m_objXmlDoc.SelectSingleNode(xPath, this.NsManager);
					bAlreadyHasAPredicate = predicateNode != null;
				}
			}
			XmlNodeList nodes = this.m_objXmlDoc.SelectNodes(xPath, this.NsManager);
			// Node count check
			bool bNodeAlreadyExists = nodes.Count > 0;
			// Example: maxOccurs 1 with one existing node throws. Multiple elements are still
			// allowed when they sit directly under the message's dta.
			if (bNodeAlreadyExists && nodes.Count >= schemaElement.MaxOccurs)
			{
				XmlNode nodesParent = nodes[0].ParentNode;
				if (nodesParent.LocalName != "dta" || nodesParent.NamespaceURI != "http://Brironix.com/InternalMessage/1.1")
				{
					throw new Exception( string.Format("can't create node by given XPath {0}. Count of nodes can't exceed {1} nodes", xPath, schemaElement.MaxOccurs ) );
				}
			}

			int lastIndex = xPath.LastIndexOf("/"); 
			string parentPath = string.Empty;
			XmlNode parent = null;
			// A single leading slash, as in "/x", makes the document itself the parent. A path
			// with no slash is rejected.
			if (lastIndex == 0)
			{
				parent = this.m_objXmlDoc;
			}
			else if (lastIndex > 0)
			{
				parentPath = xPath.Substring(0, lastIndex);
				parent = this.m_objXmlDoc.SelectSingleNode(parentPath, this.NsManager);
			}
			else
			{
				throw new Exception( string.Format("invalid XPath {0}", xPath ) );
			}
			
			if (parent == null)
			{
				// Recursion creates the missing ancestors top-down before this element is added.
				parent = CreateNode(parentPath);
				if (parent == null)
				{
					throw new Exception( string.Format("can't create node by given XPath {0}", xPath ) );
				}
			}

			// Create the new element
			XmlQualifiedName qn = schemaElement.QualifiedName;
			// The prefix comes from LookupPrefix, so the default namespace yields "dta" and an
			// unknown namespace throws.
			XmlElement newXmlElement = this.m_objXmlDoc.CreateElement(this.LookupPrefix(qn.Namespace), qn.Name, qn.Namespace);
			// Elements placed directly under dta get an xsi:schemaLocation attribute taken from
			// the schema location manager.
			if (parent.LocalName == "dta")
				newXmlElement.SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", this.LookupUriSchemaLocation(qn.Namespace));
				

			if (bAlreadyHasAPredicate)
			{
				// Here the source and the target nodes are at the same level.
				return parent.InsertBefore(newXmlElement, this.m_objXmlDoc.SelectSingleNode(xPath, this.NsManager));
			}
			else
			{
				// Here the target (newly inserted) node is 1 level below the source node
				if (bNodeAlreadyExists || nextElements.Count > 0)
				{
					// Sets the insert position. If same-named siblings exist, the new element goes
					// after the first run of them. Otherwise it goes before the first existing
					// child that the schema allows only after this element. Example: with a
					// sequence A, B, C and only C present, a new B lands before C. Failing both,
					// the element is appended.
					foreach (XmlNode childNode in parent.ChildNodes)
					{
						if (bNodeAlreadyExists)
						{
							// examine existing nodes;
							// schema (sequence) is assumed to be correct after writing

							if (AreQualifiedNamesEqual(childNode, newXmlElement))
							{
								XmlNode last;
								// Walks past consecutive same-named siblings. A null result makes
								// InsertBefore append at the end.
								for ( last = childNode.NextSibling;
									last != null && AreQualifiedNamesEqual(last, newXmlElement); 
									last = last.NextSibling
									);
								return parent.InsertBefore(newXmlElement, last);
							}
						}
						else // Insert node at the right position by using a queue of allowed subelements;
						{
							foreach (XmlSchemaElement childElement in nextElements)
							{
								if (childNode.LocalName == childElement.QualifiedName.Name &&
									childNode.NamespaceURI == childElement.QualifiedName.Namespace)
								{
									return parent.InsertBefore(newXmlElement, childNode);
								}
							}
						}
					}
				}
				return parent.AppendChild(newXmlElement);
			}
		}

		#endregion


		/// <summary>
		/// Verifies whether given XPath makes root element path.
		/// </summary>
		/// <param name="xPath">Xpath expression.</param>
		/// <returns>True/False.</returns>
		private bool IsRootElement(string xPath)
		{
			// True when the part after the dta path contains exactly one slash, i.e. a direct
			// child of dta. Example: ".../msg:dta/dta:Order" gives "/dta:Order" and true;
			// ".../msg:dta/dta:Order/dta:Line" gives false.
			if (xPath.Length > "/msg:msg/msg:req/msg:dta".Length)
			{
				string strSubString = xPath.Substring("/msg:msg/msg:req/msg:dta".Length);
				return strSubString.IndexOf("/") == strSubString.LastIndexOf("/");
			}
			return false;
		}

		/// <summary>
		/// Refuses to go below the schema's minOccurs. Siblings are counted with the trailing
		/// predicate stripped, and direct children of dta are exempt. Example: minOccurs 1 with two
		/// matching nodes allows removal, one node throws. The path must resolve to a schema
		/// element, and a path that matches nothing throws.
		/// </summary>
		public void RemoveNode(string xPath)
		{
			XmlSchemaElement schemaElement = this.GetSchemaElement(xPath);
			string lookupXPath = xPath;
			if (xPath.EndsWith("]")) // there is a XPath predicate; node count can't be limited in this case
			{
				int n = xPath.LastIndexOf("[");
				if (n != -1)
				{
					// Only the last predicate is removed: "/a/b[2]" counts every b under a.
					lookupXPath = xPath.Substring(0, n);
				}
			}
			XmlNodeList nodes = this.m_objXmlDoc.SelectNodes(lookupXPath, this.NsManager);
			if (nodes.Count <= schemaElement.MinOccurs && !this.IsRootElement(lookupXPath))
			{
				throw new Exception( string.Format("can't delete node by given XPath {0}. Count of nodes can't be less then {1} nodes", xPath, schemaElement.MinOccurs ) );
			}

			XmlNode node = this.m_objXmlDoc.SelectSingleNode(xPath, this.NsManager); 
			if (node == null)
			{
				throw new Exception( string.Format("can't delete node by given XPath {0}. Node not found", xPath ) );
			}

			node.ParentNode.RemoveChild(node);
		}

		/// <summary>
		/// Removes without schema checks; a path that matches nothing is ignored.
		/// </summary>
		public void RawRemoveNode(string xPath)
		{
			XmlNode node = this.m_objXmlDoc.SelectSingleNode(xPath, this.NsManager);
			if (node != null)
			{
				node.ParentNode.RemoveChild(node);
			}
		}

		public bool IsNodePresent(string xPath)
		{
			XmlNode node = this.m_objXmlDoc.SelectSingleNode(xPath, this.NsManager);
			return node != null;
		}

		public XmlNodeList SelectNodesByXPath(string strXPath)
		{
			XmlNodeList objNodes = this.m_objXmlDoc.SelectNodes(strXPath, this.NsManager);
			return objNodes;
		}

		public XmlNode SelectSingleNode(string strXPath)
		{
			return this.m_objXmlDoc.SelectSingleNode(strXPath, this.NsManager);
		}

		/// <summary>
		/// True when the data ID's schema targets the same namespace that GenerateSessionContext
		/// writes its AccDims elements in.
		/// </summary>
		public bool IsSessionContext
		{
			get
			{
				return (m_objSchema != null 
					&& m_objSchema.TargetNamespace == "http://www.syrarel.net/SessionContext/1.1" );
			}
		}

		/// <summary>
		/// Depends on the tag stored from a ScaDES response; a ScaReq response clears it, making
		/// this false.
		/// </summary>
		public bool IsGenericQuery
		{
			get
			{
				return (m_strScaReqID == "UI Generic Query");
			}
		}

		/// <summary>
		/// Rebuilds the table from the GenericQueryResponse in the current document. The "_" prefix
		/// in these paths must be defined in NsManager. Columns come from the first Row's children:
		/// a Name attribute is required, ColumnDesc is optional, and every column is typed string.
		/// Other rows fill cells by position, so their child order must match the first row's.
		/// PageSize is derived as To-From+1, e.g. 41..60 gives 20.
		/// </summary>
		public void FillGenericQueryTable(DataTable dtGenericQuery)
		{
			if (!this.IsGenericQuery)
				return ;

			XmlNode objNode = m_objXmlDoc.SelectSingleNode("/msg:msg/msg:req/msg:dta/_:GenericQueryResponse/_:QueryDesc", this.NsManager);
			string strQueryDescription = objNode == null ? "" : objNode.InnerText;
			// Columns are cleared even when the response has no rows, while existing rows are
			// cleared only when new rows arrive.
			dtGenericQuery.Columns.Clear();
			dtGenericQuery.ExtendedProperties["QueryDescription"] = strQueryDescription;
			dtGenericQuery.ExtendedProperties["GenericQuery"] = true;

			objNode = m_objXmlDoc.SelectSingleNode("/msg:msg/msg:req/msg:dta/_:GenericQueryResponse/_:ReturnVal", this.NsManager);
			string strReturnVal = objNode == null ? "" : objNode.InnerText;
			dtGenericQuery.ExtendedProperties["ReturnVal"] = strReturnVal;
			dtGenericQuery.ExtendedProperties["IsBOF"] = this.m_objPagingInfo.IsBof;
			dtGenericQuery.ExtendedProperties["PageSize"] = this.m_objPagingInfo.ToRecNo - m_objPagingInfo.FromRecNo + 1;
			dtGenericQuery.ExtendedProperties["IsEOF"] = this.m_objPagingInfo.IsEof;

			XmlNodeList list = m_objXmlDoc.SelectNodes("/msg:msg/msg:req/msg:dta/_:GenericQueryResponse/_:Row", this.NsManager);
			if (list.Count > 0)
			{
				XmlNodeList cols = list[0].ChildNodes;
				for (int i = 0; i < cols.Count; i++)
				{
					DataColumn col = new DataColumn();
					col.DataType = System.Type.GetType("System.String");
					col.ColumnName = cols[i].Attributes["Name"].Value;
					if (cols[i].Attributes["ColumnDesc"] != null)
					{
						col.Caption = cols[i].Attributes["ColumnDesc"].Value;
					}
					dtGenericQuery.Columns.Add(col);
				}
				dtGenericQuery.Rows.Clear();
				for (int r = 0; r < list.Count; r++)
				{
					cols = list[r].ChildNodes;
					DataRow row = dtGenericQuery.NewRow();
					for (int c = 0; c < cols.Count; c++)
					{
						row[c] = cols[c].InnerText;
					}
					dtGenericQuery.Rows.Add(row);
				}
			}
		}

		/// <summary>
		///	Clear a xml document.
		/// </summary>
		public void Clear()
		{
			// Resets the per-request state while keeping the schema, managers and filter.
			// RemoveAll empties the same document object, so ApplyWSResponse later finds no child
			// nodes and rebuilds the envelope.
			m_strScaReqID = string.Empty;
			m_strScaReqData = new string[0][];
			m_objXmlDoc.RemoveAll();
			m_objPagingInfo = new PagingInfo();
		}
	}
}
