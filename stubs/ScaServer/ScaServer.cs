// Stand-in for the ERP application server that the library talks to. It serves one data folder
// on http://127.0.0.1:<port>/ and computes every answer from the request and that folder: files
// by GET, SOAP requests (strings, permissions, licence) at scawww.dll?func=31, internal messages
// (data managers, generic queries, locks, print sessions) at scawww.dll?func=32, and an echo of
// the SOAP body for any other path, standing in for an outside web service. As a stand-in of the
// licence server it refuses every feature.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace Brironix.UISigma.Stubs
{
	/// <summary>
	/// The stand-in ERP application server.
	/// </summary>
	public class ScaServer
	{
		#region Constants
		private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
		private const string ScaNs = "urn:syrarel-com:wsdl-soap-doc-literal";
		private const string MsgNs = "http://Brironix.com/InternalMessage/1.1";
		private const string PrintReqNs = "http://www.syrarel.net/PrintManagerRequest/1.1";
		private const string PrintRespNs = "http://www.syrarel.net/PrintManagerResponse/1.1";
		private const string LockNs = "http://www.syrarel.net/LockRequest/1.1";
		private const string QueryReqNs = "http://www.syrarel.net/GenericQueryRequest/1.1";
		#endregion

		#region Member variables
		private string m_strDataFolder;
		private string m_strBaseUrl = "";
		private HttpListener m_objListener = null;
		private Hashtable m_objManagers = new Hashtable();
		private Hashtable m_objLocks = new Hashtable();
		private Hashtable m_objPrintSessions = new Hashtable();
		private int m_intLastID = 0;
		#endregion

		/// <summary>
		/// A request that the server answers with an error of its own.
		/// </summary>
		private class ServerException : Exception
		{
			public int Number;

			public ServerException(int intNumber, string strMessage) : base(strMessage)
			{
				Number = intNumber;
			}
		}

		/// <summary>
		/// A print session: its records, how many are ready, and how far it has come.
		/// </summary>
		private class PrintSession
		{
			public int Total;
			public int BatchSize;
			public int Ready = 0;
			public int Stage = 0;
			public string Document;
			public string ExportFormat;
		}

		public ScaServer(string strDataFolder)
		{
			m_strDataFolder = strDataFolder;
		}

		/// <summary>
		/// Gets the base URL, with its closing slash.
		/// </summary>
		public string BaseUrl
		{
			get
			{
				return m_strBaseUrl;
			}
		}

		/// <summary>
		/// Starts serving on the port, or on a free one when it is 0, and returns the base URL.
		/// </summary>
		public string Start(int intPort)
		{
			if (intPort == 0)
			{
				TcpListener objProbe = new TcpListener(IPAddress.Loopback, 0);
				objProbe.Start();
				intPort = ((IPEndPoint)objProbe.LocalEndpoint).Port;
				objProbe.Stop();
			}
			m_strBaseUrl = "http://127.0.0.1:" + intPort + "/";
			m_objListener = new HttpListener();
			m_objListener.Prefixes.Add(m_strBaseUrl);
			m_objListener.Start();
			Thread objThread = new Thread(Serve);
			objThread.IsBackground = true;
			objThread.Start();
			return m_strBaseUrl;
		}

		public void Stop()
		{
			m_objListener.Close();
		}

		private void Serve()
		{
			while (m_objListener.IsListening)
			{
				HttpListenerContext objContext;
				try
				{
					objContext = m_objListener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Answer(objContext);
			}
		}

		#region Requests
		private void Answer(HttpListenerContext objContext)
		{
			HttpListenerRequest objRequest = objContext.Request;
			int intStatus = 200;
			string strBody;
			try
			{
				if (objRequest.HttpMethod == "GET")
				{
					string strFile = Path.Combine(m_strDataFolder, Uri.UnescapeDataString(objRequest.Url.AbsolutePath).TrimStart('/'));
					strBody = File.Exists(strFile) ? File.ReadAllText(strFile) : "";
					intStatus = File.Exists(strFile) ? 200 : 404;
				}
				else
				{
					XmlDocument objXmlRequest = new XmlDocument();
					objXmlRequest.LoadXml(new StreamReader(objRequest.InputStream, Encoding.UTF8).ReadToEnd());
					bool blnServer = objRequest.Url.AbsolutePath.EndsWith("/scawww.dll");
					if (blnServer && objRequest.QueryString["func"] == "31")
						strBody = AnswerSoap(objXmlRequest, ref intStatus);
					else if (blnServer && objRequest.QueryString["func"] == "32")
						strBody = AnswerMessage(objXmlRequest);
					else
						strBody = Echo(objXmlRequest);
				}
			}
			catch (Exception exc)
			{
				intStatus = 500;
				strBody = Fault("soapenv:Server", exc.Message);
			}
			byte[] arrBody = Encoding.UTF8.GetBytes(strBody);
			objContext.Response.StatusCode = intStatus;
			objContext.Response.ContentType = "text/xml; charset=utf-8";
			objContext.Response.ContentLength64 = arrBody.Length;
			objContext.Response.OutputStream.Write(arrBody, 0, arrBody.Length);
			objContext.Response.Close();
		}

		private static XmlElement Add(XmlNode objParent, string strQName, string strNs)
		{
			XmlDocument objDoc = objParent as XmlDocument ?? objParent.OwnerDocument;
			return (XmlElement)objParent.AppendChild(objDoc.CreateElement(strQName, strNs));
		}

		private static XmlElement Add(XmlNode objParent, string strQName, string strNs, string strText)
		{
			XmlElement objElement = Add(objParent, strQName, strNs);
			objElement.InnerText = strText;
			return objElement;
		}

		private static XmlElement FirstElement(XmlNode objNode)
		{
			if (objNode == null)
				return null;
			foreach (XmlNode objChild in objNode.ChildNodes)
			{
				if (objChild is XmlElement)
					return (XmlElement)objChild;
			}
			return null;
		}

		private static XmlNamespaceManager Namespaces(XmlDocument objDoc)
		{
			XmlNamespaceManager objNs = new XmlNamespaceManager(objDoc.NameTable);
			objNs.AddNamespace("soapenv", SoapNs);
			objNs.AddNamespace("sca", ScaNs);
			objNs.AddNamespace("msg", MsgNs);
			objNs.AddNamespace("prq", PrintReqNs);
			objNs.AddNamespace("gqr", QueryReqNs);
			objNs.AddNamespace("lck", LockNs);
			return objNs;
		}

		private static XmlElement NewEnvelope(out XmlDocument objDoc)
		{
			objDoc = new XmlDocument();
			XmlElement objEnvelope = Add(objDoc, "soapenv:Envelope", SoapNs);
			return Add(objEnvelope, "soapenv:Body", SoapNs);
		}

		private static string Fault(string strCode, string strText)
		{
			XmlDocument objDoc;
			XmlElement objFault = Add(NewEnvelope(out objDoc), "soapenv:Fault", SoapNs);
			Add(objFault, "faultcode", "", strCode);
			Add(objFault, "faultstring", "", strText);
			return objDoc.OuterXml;
		}

		/// <summary>
		/// Answers an outside web service's request with the elements of its body, as they came.
		/// </summary>
		private static string Echo(XmlDocument objRequest)
		{
			XmlDocument objDoc;
			XmlElement objBody = NewEnvelope(out objDoc);
			foreach (XmlNode objNode in objRequest.SelectSingleNode("/soapenv:Envelope/soapenv:Body", Namespaces(objRequest)).ChildNodes)
				objBody.AppendChild(objDoc.ImportNode(objNode, true));
			return objDoc.OuterXml;
		}
		#endregion

		#region SOAP: strings, permissions, licence
		private string AnswerSoap(XmlDocument objRequest, ref int intStatus)
		{
			XmlElement objAsked = FirstElement(objRequest.SelectSingleNode("/soapenv:Envelope/soapenv:Body", Namespaces(objRequest)));
			XmlDocument objDoc;
			XmlElement objBody = NewEnvelope(out objDoc);
			string strName = objAsked == null || objAsked.NamespaceURI != ScaNs ? "" : objAsked.LocalName;
			XmlElement objAnswer = Add(objBody, "sca:" + strName.Replace("Request", "Response"), ScaNs);
			switch (strName)
			{
				case "ModuleStringRequest":
					AddStrings(objAnswer, objAsked);
					break;
				case "MultipleModuleStringRequest":
					foreach (XmlElement objUnit in objAsked.SelectNodes("sca:unit", Namespaces(objRequest)))
						AddStrings(Add(objAnswer, "sca:unit", ScaNs), objUnit);
					break;
				case "GetPermissionValuesRequest":
					string strFile = Path.Combine(m_strDataFolder, "permissions", objAsked.GetAttribute("idParent") + ".txt");
					foreach (string strLine in File.Exists(strFile) ? File.ReadAllLines(strFile) : new string[0])
					{
						int intEquals = strLine.IndexOf('=');
						if (intEquals < 0)
							continue;
						XmlElement objValue = Add(objAnswer, "sca:pxval", ScaNs);
						objValue.SetAttribute("id", strLine.Substring(0, intEquals).Trim());
						objValue.SetAttribute("val", strLine.Substring(intEquals + 1).Trim());
					}
					break;
				case "CheckFeatureRequest":
					foreach (XmlElement objFeature in objAsked.SelectNodes("sca:feat", Namespaces(objRequest)))
					{
						XmlElement objRefused = Add(objAnswer, "sca:feat", ScaNs);
						objRefused.SetAttribute("id", objFeature.GetAttribute("id"));
						objRefused.SetAttribute("stat", "0");
						objRefused.SetAttribute("val", "0");
						objRefused.SetAttribute("type", "11");
					}
					break;
				default:
					intStatus = 500;
					return Fault("soapenv:Client", "The request '" + (objAsked == null ? "" : objAsked.Name) + "' is not known.");
			}
			return objDoc.OuterXml;
		}

		/// <summary>
		/// Adds one str per line of the strings file for the module, file and language asked.
		/// </summary>
		private void AddStrings(XmlElement objParent, XmlElement objAsked)
		{
			string strFile = Path.Combine(m_strDataFolder, "strings", objAsked.GetAttribute("module"),
				objAsked.GetAttribute("file").Replace(':', '_') + "." + objAsked.GetAttribute("lan") + ".txt");
			if (!File.Exists(strFile))
				return;
			foreach (string strLine in File.ReadAllLines(strFile))
				Add(objParent, "sca:str", ScaNs, strLine);
		}
		#endregion

		#region Internal messages
		private string AnswerMessage(XmlDocument objRequest)
		{
			XmlNamespaceManager objNs = Namespaces(objRequest);
			XmlElement objReq = (XmlElement)objRequest.SelectSingleNode("/msg:msg/msg:req", objNs);
			XmlElement objData = FirstElement(objReq.SelectSingleNode("msg:dta", objNs));
			XmlDocument objDoc = new XmlDocument();
			XmlElement objAnswer = Add(Add(objDoc, "msg:msg", MsgNs), "msg:req", MsgNs);
			objAnswer.SetAttribute("tag", objReq.GetAttribute("tag"));
			XmlElement objCtx = Add(objAnswer, "msg:ctx", MsgNs);
			XmlElement objDta = Add(objAnswer, "msg:dta", MsgNs);
			try
			{
				string strNs = objData == null ? "" : objData.NamespaceURI;
				if (strNs == PrintReqNs)
					AnswerPrint(objReq, objData, objCtx, objDta);
				else if (strNs == LockNs)
					AnswerLock(objData);
				else if (strNs == QueryReqNs)
					AnswerQuery(objReq, objData, objDta);
				else
					AnswerData(objReq, objData, objDta);
			}
			catch (ServerException exc)
			{
				objDta.RemoveAll();
				XmlElement objError = Add(Add(objAnswer, "msg:ers", MsgNs), "msg:error", MsgNs);
				objError.SetAttribute("type", "FatalError");
				Add(objError, "msg:number", MsgNs, exc.Number.ToString());
				Add(objError, "msg:description", MsgNs, exc.Message);
				Add(objError, "msg:source", MsgNs, "ScaServer");
			}
			return objDoc.OuterXml;
		}

		/// <summary>
		/// Gets the records of the manager named by the tag.
		/// </summary>
		private XmlDocument Manager(string strTag)
		{
			if (!m_objManagers.ContainsKey(strTag))
			{
				string strFile = Path.Combine(m_strDataFolder, "managers", strTag + ".xml");
				if (!File.Exists(strFile))
					throw new ServerException(1, "No manager answers the tag '" + strTag + "'.");
				XmlDocument objManager = new XmlDocument();
				objManager.Load(strFile);
				m_objManagers[strTag] = objManager;
			}
			return (XmlDocument)m_objManagers[strTag];
		}

		/// <summary>
		/// Selects the manager's records that match the request's data, or stores the record that
		/// the request's data is.
		/// </summary>
		private ArrayList Select(string strTag, XmlElement objData)
		{
			XmlElement objRoot = Manager(strTag).DocumentElement;
			if (objData == null)
				throw new ServerException(2, "The request to '" + strTag + "' holds no data.");
			ArrayList objRecords = new ArrayList();
			if (objData.LocalName != objRoot.LocalName)
			{
				XmlNodeList objSameName = objRoot.SelectNodes("*[local-name()='" + objData.LocalName + "']");
				if (objSameName.Count == 0)
					throw new ServerException(3, "The manager '" + strTag + "' can't read the data '" + objData.LocalName + "'.");
				XmlNode objStored = objRoot.OwnerDocument.ImportNode(objData, true);
				XmlElement objKey = FirstElement(objData);
				foreach (XmlNode objRecord in objSameName)
				{
					if (objKey != null && FirstElement(objRecord) != null && FirstElement(objRecord).InnerText == objKey.InnerText)
					{
						objRoot.ReplaceChild(objStored, objRecord);
						objRecords.Add(objStored);
						return objRecords;
					}
				}
				objRecords.Add(objRoot.AppendChild(objStored));
				return objRecords;
			}
			foreach (XmlNode objRecord in objRoot.ChildNodes)
			{
				if (objRecord is XmlElement && Matches((XmlElement)objRecord, objData))
					objRecords.Add(objRecord);
			}
			return objRecords;
		}

		/// <summary>
		/// Each element of the data that has text must equal the record's child of that name.
		/// </summary>
		private static bool Matches(XmlElement objRecord, XmlElement objData)
		{
			foreach (XmlNode objCriterion in objData.ChildNodes)
			{
				if (!(objCriterion is XmlElement) || objCriterion.InnerText.Length == 0)
					continue;
				XmlNode objValue = objRecord.SelectSingleNode("*[local-name()='" + objCriterion.LocalName + "']");
				if (objValue == null || objValue.InnerText != objCriterion.InnerText)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Copies the page of records that the request asks for into the answer, with the paging
		/// workflow section.
		/// </summary>
		private void AddPage(XmlElement objReq, ArrayList objRecords, XmlElement objTarget)
		{
			XmlNamespaceManager objNs = Namespaces(objReq.OwnerDocument);
			XmlNode objPageReq = objReq.SelectSingleNode("msg:wfl/msg:DataPaging/msg:PageReq", objNs);
			XmlNode objQueryID = objReq.SelectSingleNode("msg:wfl/msg:DataPaging/msg:QuerySession/msg:ID", objNs);
			int intFrom = 1;
			int intTo = objRecords.Count;
			if (objPageReq != null)
			{
				intFrom = Math.Max(1, int.Parse(objPageReq.SelectSingleNode("msg:FromRecNo", objNs).InnerText));
				intTo = Math.Min(objRecords.Count, int.Parse(objPageReq.SelectSingleNode("msg:ToRecNo", objNs).InnerText));
			}
			for (int i = intFrom; i <= intTo; i++)
				objTarget.AppendChild(objTarget.OwnerDocument.ImportNode((XmlNode)objRecords[i - 1], true));

			XmlElement objAnswerReq = (XmlElement)objTarget.OwnerDocument.DocumentElement.FirstChild;
			XmlElement objPaging = Add(Add(objAnswerReq, "msg:wfl", MsgNs), "msg:DataPaging", MsgNs);
			Add(Add(objPaging, "msg:QuerySession", MsgNs), "msg:ID", MsgNs,
				objQueryID != null && objQueryID.InnerText.Length > 0 ? objQueryID.InnerText : "Q" + (++m_intLastID));
			XmlElement objPage = Add(objPaging, "msg:PageReq", MsgNs);
			objPage.SetAttribute("EOFReached", intTo >= objRecords.Count ? "true" : "false");
			Add(objPage, "msg:FromRecNo", MsgNs, intFrom.ToString());
			Add(objPage, "msg:ToRecNo", MsgNs, Math.Max(intTo, intFrom - 1).ToString());
			Add(objPaging, "msg:RecCount", MsgNs, objRecords.Count.ToString());
		}

		private void AnswerData(XmlElement objReq, XmlElement objData, XmlElement objDta)
		{
			ArrayList objRecords = Select(objReq.GetAttribute("tag"), objData);
			XmlElement objRoot = Manager(objReq.GetAttribute("tag")).DocumentElement;
			AddPage(objReq, objRecords, (XmlElement)objDta.AppendChild(objDta.OwnerDocument.ImportNode(objRoot, false)));
		}

		private void AnswerLock(XmlElement objData)
		{
			XmlElement objOperation = FirstElement(objData);
			string strRID = objOperation.SelectSingleNode("*[local-name()='RID']")?.InnerText ?? "";
			string strKey = objOperation.SelectSingleNode("*[local-name()='LKey']")?.InnerText ?? "";
			string strHolder = (string)m_objLocks[strRID];
			if (objOperation.LocalName == "Lock")
			{
				if (strHolder != null && strHolder != strKey)
					throw new ServerException(10, "The record '" + strRID + "' is locked under another key.");
				m_objLocks[strRID] = strKey;
			}
			else
			{
				if (strHolder != null && strKey.Length > 0 && strHolder != strKey)
					throw new ServerException(11, "The record '" + strRID + "' is locked under another key.");
				m_objLocks.Remove(strRID);
			}
		}
		#endregion

		#region Generic query
		private void AnswerQuery(XmlElement objReq, XmlElement objData, XmlElement objDta)
		{
			XmlNamespaceManager objNs = Namespaces(objReq.OwnerDocument);
			XmlElement objQuery = (XmlElement)objData.SelectSingleNode("gqr:Query", objNs);
			string strName = objQuery == null ? "" : objQuery.InnerText;
			string strFile = Path.Combine(m_strDataFolder, "queries", strName + ".xml");
			if (!File.Exists(strFile))
				throw new ServerException(20, "No query named '" + strName + "'.");
			XmlDocument objResult = new XmlDocument();
			objResult.Load(strFile);
			XmlElement objRoot = (XmlElement)objDta.AppendChild(objDta.OwnerDocument.ImportNode(objResult.DocumentElement, false));
			ArrayList objRows = new ArrayList();
			foreach (XmlNode objChild in objResult.DocumentElement.ChildNodes)
			{
				if (!(objChild is XmlElement))
					continue;
				if (objChild.LocalName != "Row")
					objRoot.AppendChild(objRoot.OwnerDocument.ImportNode(objChild, true));
				else if (objQuery.GetAttribute("structureOnly") == "true")
				{
					if (objRows.Count == 0)
					{
						foreach (XmlElement objField in objChild.ChildNodes)
							objField.InnerText = "";
						objRows.Add(objChild);
					}
				}
				else if (Fits((XmlElement)objChild, objData.SelectNodes("gqr:Filter/gqr:Condition", objNs), objNs))
					objRows.Add(objChild);
			}
			AddPage(objReq, objRows, objRoot);
		}

		/// <summary>
		/// Whether the row's fields fit every condition of the filter.
		/// </summary>
		private static bool Fits(XmlElement objRow, XmlNodeList objConditions, XmlNamespaceManager objNs)
		{
			foreach (XmlElement objCondition in objConditions)
			{
				string strField = objCondition.GetAttribute("fieldID");
				XmlElement objField = (XmlElement)objRow.SelectSingleNode("*[@ID='" + strField + "' or @Name='" + strField + "']");
				string strValue = objField == null ? "" : objField.InnerText;
				ArrayList objValues = new ArrayList();
				foreach (XmlNode objValue in objCondition.SelectNodes("gqr:Value", objNs))
					objValues.Add(objValue.InnerText);
				bool blnFits;
				switch (objCondition.GetAttribute("operator"))
				{
					case "contains":
						blnFits = objValues.Contains(strValue);
						break;
					case "not_contain":
						blnFits = !objValues.Contains(strValue);
						break;
					case "between":
						blnFits = Compare(strValue, (string)objValues[0]) >= 0 && Compare(strValue, (string)objValues[1]) <= 0;
						break;
					case "exists":
						blnFits = strValue.Length > 0;
						break;
					case "not_exist":
						blnFits = strValue.Length == 0;
						break;
					default:
						blnFits = objValues.Count > 0 && strValue == (string)objValues[0];
						break;
				}
				if (!blnFits)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Compares as numbers when both are numbers, else as text.
		/// </summary>
		private static int Compare(string strFirst, string strSecond)
		{
			double dblFirst, dblSecond;
			if (double.TryParse(strFirst, NumberStyles.Float, CultureInfo.InvariantCulture, out dblFirst) &&
				double.TryParse(strSecond, NumberStyles.Float, CultureInfo.InvariantCulture, out dblSecond))
				return dblFirst.CompareTo(dblSecond);
			return string.CompareOrdinal(strFirst, strSecond);
		}
		#endregion

		#region Print sessions
		private void AnswerPrint(XmlElement objReq, XmlElement objData, XmlElement objCtx, XmlElement objDta)
		{
			XmlNamespaceManager objNs = Namespaces(objReq.OwnerDocument);
			XmlElement objOperation = FirstElement(objData);
			XmlElement objDetails = Add(Add(objDta, "dta:PrintManagerResponse", PrintRespNs), "dta:SessStateDetails", PrintRespNs);
			string strID;
			PrintSession objSession;
			if (objOperation.LocalName == "PrintByCriteria")
			{
				XmlElement objCriteria = (XmlElement)objOperation.SelectSingleNode("prq:CriteriaMsg/msg:msg/msg:req", objNs);
				objSession = new PrintSession();
				objSession.Total = Select(objCriteria.GetAttribute("tag"), FirstElement(objCriteria.SelectSingleNode("msg:dta", objNs))).Count;
				objSession.BatchSize = Math.Max(1, int.Parse(objOperation.SelectSingleNode("prq:BatchSize", objNs).InnerText));
				objSession.Document = objReq.SelectSingleNode("msg:ctx/RepExecPlanSet", objNs)?.InnerText ?? "";
				objSession.ExportFormat = ((XmlElement)objReq.SelectSingleNode("msg:ctx/PrintDestination/Export", objNs))?.GetAttribute("exportFormat");
				strID = "P" + (++m_intLastID);
				m_objPrintSessions[strID] = objSession;
			}
			else
			{
				strID = objReq.SelectSingleNode("msg:ctx/PrintSession/ID", objNs)?.InnerText ?? "";
				objSession = (PrintSession)m_objPrintSessions[strID];
				if (objSession == null)
				{
					Add(objDetails, "dta:SessNotFoundState", PrintRespNs);
					return;
				}
				if (objOperation.LocalName == "CancelSession")
					objSession.Stage = -1;
				else if (objSession.Stage >= 0 && objSession.Ready < objSession.Total)
					objSession.Ready = Math.Min(objSession.Total, objSession.Ready + objSession.BatchSize);
				else if (objSession.Stage >= 0)
					objSession.Stage = Math.Min(2, objSession.Stage + 1);
			}
			Add(Add(objCtx, "PrintSession", ""), "ID", "", strID);

			string strFolder = m_strBaseUrl + "print/" + strID + "/";
			if (objSession.Stage < 0)
				Add(objDetails, "dta:CancelledState", PrintRespNs);
			else if (objSession.Stage == 0)
			{
				XmlElement objState = Add(objDetails, "dta:DataRetrievingState", PrintRespNs);
				Add(objState, "dta:ReadyRecCount", PrintRespNs, objSession.Ready.ToString());
				Add(objState, "dta:TotalRecCount", PrintRespNs, objSession.Total.ToString());
			}
			else if (objSession.Stage == 1)
			{
				XmlElement objState = Add(objDetails, "dta:RepDataReadyState", PrintRespNs);
				XmlElement objRepData = Add(objState, "dta:RepData", PrintRespNs);
				objRepData.SetAttribute("codebase", strFolder);
				Add(objRepData, "dta:FileUrl", PrintRespNs, strFolder + objSession.Document + ".xml");
				Add(objState, "dta:SentRecCount", PrintRespNs, objSession.Total.ToString());
			}
			else
			{
				XmlElement objState = Add(objDetails, "dta:PrintReadyState", PrintRespNs);
				if (!string.IsNullOrEmpty(objSession.ExportFormat))
				{
					XmlElement objExports = Add(objState, "dta:Exports", PrintRespNs);
					objExports.SetAttribute("codebase", strFolder);
					Add(objExports, "dta:FileUrl", PrintRespNs, strFolder + objSession.Document + "." + objSession.ExportFormat.ToLowerInvariant());
				}
			}
		}
		#endregion
	}
}
