/*
 * Captures a server failure in one of two forms. From a SOAP 1.1 fault envelope it copies the
 * standard fault elements and the generic fault detail into public string fields; otherwise it
 * holds plain text. Whichever Fill overload ran last decides which form ToString reports.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Brironix.UISigma.Behaviour
{
	public class ServerError
	{
		private string m_strText;

		public string FaultCode;

		public string FaultString;

		public string FaultActor;

		public string Win32Error;

		public string hResult;

		public string Source;

		public string Description;
		
		private bool m_blnPlainText = false;

		public ServerError (XmlDocument objXmlDoc, XmlNamespaceManager objXmlNSMgr) 
		{
			Fill (objXmlDoc, objXmlNSMgr);
		}

		public ServerError (XmlDocument objXmlDoc)
		{
			Fill (objXmlDoc);
		}

		public ServerError (string strText)
		{
			Fill (strText);
		}

		public void Fill (XmlDocument objXmlDoc)
		{
			m_blnPlainText = false;	
			// Binds the soapenv and sca prefixes that the XPath queries in the two-argument
			// overload depend on.
			XmlNamespaceManager objXmlNSMgr = new XmlNamespaceManager (objXmlDoc.NameTable);
			objXmlNSMgr.AddNamespace ("soapenv", "http://schemas.xmlsoap.org/soap/envelope/");
			objXmlNSMgr.AddNamespace( "sca", "urn:syrarel-com:wsdl-soap-doc-literal");
			Fill (objXmlDoc, objXmlNSMgr);
		}

		/// <summary>
		/// A caller-supplied manager must bind soapenv and sca to the same namespaces as the
		/// one-argument overload, or the fields come out empty.
		/// </summary>
		public void Fill (XmlDocument objXmlDoc, XmlNamespaceManager objXmlNSMgr)
		{
			m_blnPlainText = false;	

			XmlNodeList objNodeList;

			// faultcode and its siblings are unqualified, as SOAP 1.1 places them. Each field
			// takes the text of the first match, or "" when there is none.
			objNodeList = objXmlDoc.SelectNodes ("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", objXmlNSMgr);
			FaultCode = (objNodeList.Count > 0) ? objNodeList[0].InnerText : "";

			objNodeList = objXmlDoc.SelectNodes ("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", objXmlNSMgr);
			FaultString = (objNodeList.Count > 0) ? objNodeList[0].InnerText : "";

			objNodeList = objXmlDoc.SelectNodes ("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultactor", objXmlNSMgr);
			FaultActor = (objNodeList.Count > 0) ? objNodeList[0].InnerText : "";

			// Detail values are read from the genericFault element under detail.
			objNodeList = objXmlDoc.SelectNodes ("/soapenv:Envelope/soapenv:Body/soapenv:Fault/detail/sca:genericFault/sca:Win32Error", objXmlNSMgr);
			Win32Error = (objNodeList.Count > 0) ? objNodeList[0].InnerText : "";

			objNodeList = objXmlDoc.SelectNodes ("/soapenv:Envelope/soapenv:Body/soapenv:Fault/detail/sca:genericFault/sca:HRESULT", objXmlNSMgr);
			hResult = (objNodeList.Count > 0) ? objNodeList[0].InnerText : "";

			objNodeList = objXmlDoc.SelectNodes ("/soapenv:Envelope/soapenv:Body/soapenv:Fault/detail/sca:genericFault/sca:Source", objXmlNSMgr);
			Source = (objNodeList.Count > 0) ? objNodeList[0].InnerText : "";

			objNodeList = objXmlDoc.SelectNodes ("/soapenv:Envelope/soapenv:Body/soapenv:Fault/detail/sca:genericFault/sca:Description", objXmlNSMgr);
			Description = (objNodeList.Count > 0) ? objNodeList[0].InnerText : "";
		}

		public void Fill (string strText)
		{
			// The fault fields keep whatever an earlier Fill set, but ToString ignores them while
			// this flag is set.
			m_blnPlainText = true;	
			m_strText = strText;	
		}

		public override string ToString()
		{
			if (m_blnPlainText)
			{
				return m_strText;
			}
			else
			{
				// Builds one labelled line per field, with a tab between label and value and
				// newlines between lines.
				string strRet = "Fault code:\t" + FaultCode + 
					"\nFault:\t" + FaultString + 
					"\nFault actor:\t" + FaultActor + 
					"\nWin32Error:\t" + Win32Error + 
					"\nHRESULT:\t" + hResult + 
					"\nSource:\t" + Source + 
					"\nDescription:\t" + Description;
				return strRet;
			}
		}
	}
}
