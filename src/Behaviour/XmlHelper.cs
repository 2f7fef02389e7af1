/*
 * Shared XML constants and helpers: namespace prefixes, URIs and schema locations for each message
 * kind, and XPath strings built from them. The routines split a qualified name, prefix each step
 * of an XPath, and load namespace declarations from a string into an XmlNamespaceManager.
 */
using System;
using System.Xml;
using System.Text;
using System.IO;

namespace Brironix.UISigma.Behaviour
{
	public class XmlHelper
	{
		public const string MsgPrefix = "msg";
		public const string MsgNamespaceUri = "http://Brironix.com/InternalMessage/1.1";
		public const string MsgSchemaLocation = "http://scshost/schemas/brironix/ScaInternalMsg.xsd";

		public const string SOAPNamespaceUri = "http://schemas.xmlsoap.org/soap/envelope/";

		public const string XsiPrefix = "xsi";
		public const string XsiNamespaceUri = "http://www.w3.org/2001/XMLSchema-instance";

		// PrintManager
		public const string PrintReqPrefix = "dta";
		public const string PrintReqNamespaceUri = "http://www.syrarel.net/PrintManagerRequest/1.1";
		public const string PrintReqSchemaLocation = "http://scshost/Schemas/Syrarel/1.1/PrintManagerRequest.xsd";

		/// <summary>
		/// Every request and response here uses the prefix dta, so a manager evaluating these paths
		/// must bind dta to the URI of the message actually being read.
		/// </summary>
		public const string PrintRespPrefix = "dta";
		public const string PrintRespNamespaceUri = "http://www.syrarel.net/PrintManagerResponse/1.1";

		// GenericQuery
		public const string GenericQueryReqPrefix = "dta";
		public const string GenericQueryReqNamespaceUri = "http://www.syrarel.net/GenericQueryRequest/1.1";

		public const string GenericQueryRespPrefix = "dta";
		public const string GenericQueryRespNamespaceUri = "http://www.syrarel.net/GenericQueryResponse/1.1";

		// SessContext
		public const string SessContextPrefix = "dta";
		public const string SessContextNamespaceUri = "http://www.syrarel.net/SessionContext/1.1";
		public const string SessContextSchemaLocation = "http://scshost/Schemas/Syrarel/1.1/SessionContext.xsd";

		//Path Constants
		public const string ReqXPath = "/"+MsgPrefix+":msg/"+MsgPrefix+":req";
		/// <summary>
		/// Paths nest by concatenation: ReqXPath expands to /msg:msg/msg:req, so DtaXPath is
		/// /msg:msg/msg:req/msg:dta.
		/// </summary>
		public const string DtaXPath = ReqXPath+"/"+MsgPrefix+":dta";
		public const string WflXPath = ReqXPath+"/"+MsgPrefix+":wfl";
		public const string CtxXPath = ReqXPath+"/"+MsgPrefix+":ctx";

		public const string CriteriaMsgXPath = DtaXPath+"/"+PrintReqPrefix+":PrintManagerRequest"+"/"+PrintReqPrefix+":PrintByCriteria/"+PrintReqPrefix+":CriteriaMsg";
		public const string PrintStateXPath = DtaXPath+"/"+PrintRespPrefix+":PrintManagerResponse"+"/"+PrintRespPrefix+":SessStateDetails";
		/// <summary>
		/// These trailing steps carry no prefix, so they match only elements in no namespace.
		/// </summary>
		public const string PrintIDXPath = CtxXPath+"/PrintSession/ID";

		public const string QueryReqXPath = DtaXPath+"/"+GenericQueryReqPrefix+":GenericQueryRequest";
		public const string QueryXPath = QueryReqXPath+"/"+GenericQueryReqPrefix+":Query";
		public const string QueryRespRowXPath = DtaXPath+"/"+GenericQueryRespPrefix+":GenericQueryResponse"+"/"+GenericQueryRespPrefix+":Row";
		public const string QueryField = GenericQueryReqPrefix+":Field";


		/// <summary>
		/// The prefix is looked up in the name table first, and a prefix missing there throws. With
		/// no colon, or a colon at index 0, everything after it is the local name in the default
		/// namespace; "dta:Row" gives local name Row in dta's URI.
		/// </summary>
		static public XmlQualifiedName UnqualifyName (string strQName, XmlNamespaceManager objNsMngr)
		{
			int p = strQName.IndexOf (":");
			string ns;
			string prefix = string.Empty;
			if (p > 0)
			{
				prefix = strQName.Substring (0, p);
				prefix = objNsMngr.NameTable.Get (prefix);
				if (prefix == null)
				{
					throw new Exception (string.Format("no namespaceURI defined for prefix '{0}'", strQName.Substring(0, p)));
				}
				ns = objNsMngr.LookupNamespace (prefix);
			}
			else
			{
				ns = objNsMngr.DefaultNamespace;
			}
			return new XmlQualifiedName (strQName.Substring(p+1), ns);
		}

		static public string QualifyXPath (string strXPath, string strPrefix)
		{
			strPrefix += ":";
			StringBuilder objRet = new StringBuilder();

			string[] arrTokens = strXPath.Split ('/');
			foreach (string strToken in arrTokens)
			{
				if (strToken.Length > 0)
				{

					string[] arrParts = strToken.Split ('[');
					objRet.Append ("/");
					if ((arrParts[0].IndexOf (":") == -1) && (arrParts[0][0] != '@'))
					{
						objRet.Append (strPrefix);
					}
					objRet.Append (arrParts[0]);
					for (int i=1; i<arrParts.Length; i++)
					{
						objRet.Append ("[");
						// Only the first character of each predicate is checked, so [c=1] becomes
						// [p:c=1] while [1] and [@id] stay as they are.
						if (arrParts[i].IndexOf (":") == -1 && arrParts[i].Length > 0)
						{
							char ch = arrParts[i][0];
							if (!(ch == '@' || (ch >= '0' && ch <= '9')))
							{
								objRet.Append (strPrefix);
							}
						}
						objRet.Append (arrParts[i]);
					}
				}
			}
			return objRet.ToString();
		}

		/// <summary>
		/// Reads declarations written as xmlns:pfx=uri or xmlns=uri, each value running up to the
		/// next xmlns and then trimmed. "xmlns:a=urn:x xmlns=urn:y" binds a to urn:x and the
		/// default namespace to urn:y, and text with no xmlns at all becomes the default namespace.
		/// </summary>
		static public void ParceSelectionNamespaces (string str, XmlNamespaceManager objNsMngr)
		{
			str = str.Trim();
			string strPrefix, strNS;
			int i=0, i2 = 0;
			i = str.IndexOf ("xmlns", 0);
			if (i >= 0)
			{
				while (i>=0)
				{
					strPrefix = "";
					strNS = "";

					i += 5;
					if (str[i] == ':')
					{
						i++;
						i2 = str.IndexOf ('=', i);
						if (i2 >= 0)
						{
							strPrefix = str.Substring (i, i2-i).Trim();
							i = i2;
						}
					}
					if (str[i] == '=')
					{
						i++;
						i2 = str.IndexOf ("xmlns", i);
						if (i2 >= 0)
						{
							strNS = str.Substring (i, i2-i).Trim();
						}
						else
						{
							strNS = str.Substring (i).Trim();
						}
						objNsMngr.AddNamespace (strPrefix, strNS);
						i = i2;
					}
					else
					{
						// Anything other than = after xmlns or its prefix aborts, and the whole
						// string goes into the message.
						throw new Exception ("Can't parse: " + str);
					}
				}
			}
			else
			{
				// define default namespace
				objNsMngr.AddNamespace ("", str);
			}
		}

	}
}
