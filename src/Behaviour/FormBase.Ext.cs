/*
 * Supports form behaviour in several loosely linked parts. XmlData creates entries on first
 * lookup. RscData caches localized string arrays that it fetches from a server with hand-built
 * SOAP POSTs, and LanRsc reads strings from it by index with defaults and formatting. LaunchForm
 * carries the input and output maps of a form opened from an Item and writes returned values back
 * into Items. ModelItemsEnumerator walks a tree of ItemSets and ItemSetLists depth-first and
 * yields only Items. Models is a Hashtable of models keyed by model name that exposes IModels.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// A sorted list keyed by data ID whose string indexer never returns null, because a missing ID
	/// gets a new XmlDataInfo stored before it is returned.
	/// </summary>
	public class XmlData : SortedList
	{
		/// <summary>
		/// Reading an absent ID adds it, so Count can grow through lookups alone.
		/// </summary>
		public XmlDataInfo this[string strDataID]
		{
			get
			{
				if (!Contains (strDataID))
				{
					base[strDataID] = new XmlDataInfo (strDataID);
				}
				return (XmlDataInfo) base[strDataID];
			}
		}

		/// <summary>
		/// Goes through the creating indexer, so asking for the paging info of an unknown ID also
		/// creates its entry.
		/// </summary>
		public PagingInfo GetPagingInfo (string strDataID)
		{
			return this[strDataID].PagingInfo;
		}
	}

	/// <summary>
	/// The cache key is "module:prefix:id:language". For example, module "M", type LNG, id "12" and
	/// language "en" give "M:LNG:12:en". Each value is the string[] built from one server answer.
	/// </summary>
	public class RscData : SortedList
	{
		/// <summary>
		/// MultiLoad and Load index this collection directly. If it is null, the throw happens
		/// inside their outer try and is returned as a ServerError.
		/// </summary>
		public System.Collections.Specialized.NameValueCollection Params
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

		private string strLNG = "LNG";
		private string strUAH = "UAH";
		private System.Collections.Specialized.NameValueCollection m_objParams = null;

		public RscData ()
		{
		}

		public RscData (System.Collections.Specialized.NameValueCollection objParams)
		{
			m_objParams = objParams;
		}
		/// <summary>
		/// Any RscType other than LNG or UAH yields an empty prefix, so the resource part of the
		/// key becomes ":" plus the ID.
		/// </summary>
		private string GetPrefix(RscType rsctype)
		{
			string strPrefix = "";
			switch (rsctype)
			{
				case RscType.LNG:
					strPrefix = strLNG;
					break;
				case RscType.UAH:
					strPrefix = strUAH;
					break;
			}
			return strPrefix;
		}

		/// <summary>
		/// Sends one request for every uncached resource and never throws. It returns null when
		/// nothing was missing or the load worked, and a ServerError otherwise. Every element of
		/// enmRscs must be a TypedRsc, because a failed foreach cast is caught and reported as a
		/// ServerError.
		/// </summary>
		public Brironix.UISigma.Behaviour.ServerError MultiLoad(System.Collections.IEnumerable enmRscs)
		{
			try
			{
				string strRsc, strKey;
				System.Collections.Specialized.StringCollection colKeys = new System.Collections.Specialized.StringCollection();
				// Values placed in the envelope pass through SecurityElement.Escape, so quotes and
				// angle brackets in module, file or language stay inside their attribute values.
				string strSoap = "<?xml version='1.0' encoding='UTF-8'?>";
				strSoap += "<soapenv:Envelope xmlns:soapenv='http://schemas.xmlsoap.org/soap/envelope/'>";

				string strLogonHandle = m_objParams["lh"];
				//// it is vitally important to check for null otherwise it will fetch the 
				//// Resources using Anonymous - this happens in some peculiar circumstances
				//// when the BinarySecurityToken is not supplied and port 81 IIS is used
				//// IIS seems to ignore the unsupplied credentials and uses the one set 
				//// in the config files - lan is a much better way to prevent this type of fault
				//// the lh should not be missing under normal running conditions
				if (strLogonHandle != null)
				{
					strSoap += "<soapenv:Header>";
					strSoap += "<scasec:Security soapenv:mustUnderstand=\"1\"";
					strSoap += " xmlns:scasec=\"urn:syrarel-com:ws-security\">";
					strSoap += "<scasec:BinarySecurityToken LogonServer=\"" + System.Security.SecurityElement.Escape (strLogonHandle) + "\"";
					strSoap += " ValueType=\"scasec:OnlyLogonServer\"";
					strSoap += " EncodingType=\"scasec:XMLEncodedText\">";
					strSoap += "</scasec:BinarySecurityToken>";
					strSoap += "</scasec:Security></soapenv:Header>";
				}

				strSoap += "<soapenv:Body>";
				strSoap += "<sca:MultipleModuleStringRequest xmlns:sca='urn:syrarel-com:wsdl-soap-doc-literal'>";

				foreach (TypedRsc rsc in enmRscs)
				{
					strRsc = GetPrefix (rsc.Type) + ":" + rsc.ID;
					// Example: Mdl "M", type UAH, ID "7" and Lng "fr" give strRsc "UAH:7" and key
					// "M:UAH:7:fr".
					strKey = rsc.Mdl + ":" + strRsc + ":" + rsc.Lng;
					// Already cached resources, and entries repeated in enmRscs, are left out of
					// the request.
					if (ContainsKey (strKey) || colKeys.Contains (strKey)) continue;

					// colKeys keeps the request order; response units are matched to keys by
					// position, so the server must answer one unit per requested unit in the same
					// order.
					colKeys.Add (strKey);
					strSoap += "<sca:unit module='" + System.Security.SecurityElement.Escape (rsc.Mdl) +
						"' file='" + System.Security.SecurityElement.Escape (strRsc) + "' lan='" + System.Security.SecurityElement.Escape (rsc.Lng) + "'/>";
				}
				// Returns before any network work when enmRscs is empty or everything is already
				// cached.
				if (colKeys.Count == 0)
					return null; // No missing resources
				strSoap += "</sca:MultipleModuleStringRequest>";
				strSoap += "</soapenv:Body>";
				strSoap += "</soapenv:Envelope>";

				// A trailing slash is added only when missing, so "srv/app" becomes "srv/app/". An
				// empty value stays empty, which leaves only a relative URL for Create.
				string strMWServer = m_objParams["svr"];
				if (strMWServer == null) return new ServerError ("Server is not specified - 'svr' parameter is missing.");
				int iLength = strMWServer.Length;
				if (iLength > 0 && strMWServer[iLength - 1] != '/') {
					strMWServer += "/";
				}

				System.Net.HttpWebRequest request;
				try
				{
					// Any exception here is reported with the credentials message. That includes a
					// malformed or relative URI, or a non-HTTP scheme whose request fails the
					// cast.
					request = (System.Net.HttpWebRequest) System.Net.WebRequest.Create (strMWServer + "scawww.dll?func=31");
				}
				catch
				{
					return new ServerError ("Your logon credentials are not defined.");
				}
				// The process's default Windows credentials are attached whether or not a logon
				// handle went into the header.
				request.Credentials = System.Net.CredentialCache.DefaultCredentials;
				request.Method = "POST";
				request.ContentType = "text/xml";
				// ContentLength counts the UTF-8 bytes that the writer sends.
				request.ContentLength = System.Text.Encoding.UTF8.GetByteCount (strSoap);
				request.UserAgent = m_objParams["useragent"];
				try
				{
					// Closing the writer flushes and closes the request stream, which has to
					// happen before GetResponse can send the request.
					System.IO.StreamWriter streamout = new System.IO.StreamWriter (request.GetRequestStream ());
					streamout.Write (strSoap);
					streamout.Close ();
				}
				catch (System.Net.WebException e)
				{
					return new ServerError("Web server error (limit of connections may be exceeded): " + e.Message);
				}

				bool blnFault = false;
				System.Net.HttpWebResponse response;
				try
				{
					// GetResponse also throws WebException for non-success HTTP statuses. In that
					// case the catch reads the error body, for example a SOAP fault, into the
					// message.
					response = (System.Net.HttpWebResponse) request.GetResponse ();
				}
				catch (System.Net.WebException e)
				{
					// e.Response is null when no HTTP answer arrived (DNS or connection failure);
					// reading it then throws, and the outer catch reports that error instead.
					System.IO.StreamReader responseReaderErr = new System.IO.StreamReader(((System.Net.HttpWebResponse)e.Response).GetResponseStream());
					string strResponceErr = responseReaderErr.ReadToEnd();
					responseReaderErr.Close();
					return new ServerError("Web server error: " + e.ToString() + "Responce: " + strResponceErr);
				}

				System.IO.StreamReader streamin = new System.IO.StreamReader (response.GetResponseStream ());
				strSoap = streamin.ReadToEnd ();
				streamin.Close ();

				System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
				// A body that is not well-formed XML throws here and reaches the outer catch.
				xmldoc.LoadXml(strSoap);
				System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(xmldoc.NameTable); 
				nsmgr.AddNamespace("soapenv", "http://schemas.xmlsoap.org/soap/envelope/");
				nsmgr.AddNamespace("sca", "urn:syrarel-com:wsdl-soap-doc-literal");
				// blnFault is never set, so this branch does not run.
				if (blnFault)
				{
					return new ServerError(xmldoc,nsmgr);
				}
				// Each child node's InnerText becomes one array entry, so a unit with three
				// children stores a three-element array. A unit with no children stores nothing,
				// and its key is requested again on a later call. If the response holds more units
				// than were requested, colKeys[i] throws and is caught as a ServerError, with
				// earlier units already cached.
				System.Xml.XmlNodeList nodes = xmldoc.SelectNodes("/soapenv:Envelope/soapenv:Body/sca:MultipleModuleStringResponse/sca:unit" ,nsmgr);
				for (int i = 0; i < nodes.Count; i++)
				{
					System.Xml.XmlNodeList items = nodes[i].ChildNodes;
					if (items.Count > 0)
					{
						string[] itms = new string[items.Count];
						for (int j = 0; j < items.Count; j++)
						{
							itms[j] = items[j].InnerText;
						}
						Add (colKeys[i], itms);
					}
				}
			}
			catch (System.Exception e)
			{
				return new ServerError(e.Message + ":\n" + e.StackTrace);
			}
			return null;
		}


		/// <summary>
		/// Single-resource form of MultiLoad. It puts module, file and lan directly on
		/// ModuleStringRequest and reads str elements straight under ModuleStringResponse.
		/// </summary>
		public Brironix.UISigma.Behaviour.ServerError Load (string strMdl,RscType rsctype, string strRscID,string strLng)
		{
			try
			{
				string strRsc = GetPrefix(rsctype) + ":" + strRscID;
				string strKey = strMdl + ":" + strRsc + ":" + strLng;
				// A cache hit returns before Params is touched, so cached lookups work even
				// without parameters.
				if (ContainsKey (strKey)) return null;

				string strSoap = "<?xml version='1.0' encoding='UTF-8'?>";
				strSoap += "<soapenv:Envelope xmlns:soapenv='http://schemas.xmlsoap.org/soap/envelope/'>";

				string strLogonHandle = m_objParams["lh"];
				//// it is vitally important to check for null otherwise it will fetch the 
				//// Resources using Anonymous - this happens in some peculiar circumstances
				//// when the BinarySecurityToken is not supplied and port 81 IIS is used
				//// IIS seems to ignore the unsupplied credentials and uses the one set 
				//// in the config files - lan is a much better way to prevent this type of fault
				//// the lh should not be missing under normal running conditions
				if (strLogonHandle != null)
				{
					strSoap += "<soapenv:Header>";
					strSoap += "<scasec:Security soapenv:mustUnderstand=\"1\"";
					strSoap += " xmlns:scasec=\"urn:syrarel-com:ws-security\">";
					strSoap += "<scasec:BinarySecurityToken LogonServer=\"" + System.Security.SecurityElement.Escape (strLogonHandle) + "\"";
					strSoap += " ValueType=\"scasec:OnlyLogonServer\"";
					strSoap += " EncodingType=\"scasec:XMLEncodedText\">";
					strSoap += "</scasec:BinarySecurityToken>";
					strSoap += "</scasec:Security></soapenv:Header>";
				}

				strSoap += "<soapenv:Body>";
				strSoap += "<sca:ModuleStringRequest xmlns:sca='urn:syrarel-com:wsdl-soap-doc-literal' module='" + System.Security.SecurityElement.Escape (strMdl) +
					"' file='" + System.Security.SecurityElement.Escape (strRsc) + "' lan='" + System.Security.SecurityElement.Escape (strLng) + "'/>";
				strSoap += "</soapenv:Body>";
				strSoap += "</soapenv:Envelope>";

				string strMWServer = m_objParams["svr"];
				if (strMWServer == null) return new ServerError ("Server is not specified - 'svr' parameter is missing.");
				int iLength = strMWServer.Length;
				if (iLength > 0 && strMWServer[iLength - 1] != '/') {
					strMWServer += "/";
				}

				System.Net.HttpWebRequest request;
				try
				{
					request = (System.Net.HttpWebRequest) System.Net.WebRequest.Create (strMWServer + "scawww.dll?func=31");
				}
				catch
				{
					return new ServerError ("Your logon credentials are not defined.");
				}
				request.Credentials = System.Net.CredentialCache.DefaultCredentials;
				request.Method = "POST";
				request.ContentType = "text/xml";
				request.ContentLength = System.Text.Encoding.UTF8.GetByteCount (strSoap);
				request.UserAgent = m_objParams["useragent"];
				try
				{
					System.IO.StreamWriter streamout = new System.IO.StreamWriter (request.GetRequestStream ());
					streamout.Write (strSoap);
					streamout.Close ();
				}
				catch (System.Net.WebException e)
				{
					return new ServerError("Web server error (limit of connections may be exceeded): " + e.Message);
				}

				bool blnFault = false;
				System.Net.HttpWebResponse response;
				try
				{
					response = (System.Net.HttpWebResponse) request.GetResponse ();
				}
				catch (System.Net.WebException e)
				{
					System.IO.StreamReader responseReaderErr = new System.IO.StreamReader(((System.Net.HttpWebResponse)e.Response).GetResponseStream());
					string strResponceErr = responseReaderErr.ReadToEnd();
					responseReaderErr.Close();
					return new ServerError("Web server error: " + e.ToString() + "Responce: " + strResponceErr);
				}

				System.IO.StreamReader streamin = new System.IO.StreamReader (response.GetResponseStream ());
				strSoap = streamin.ReadToEnd ();
				streamin.Close ();

				System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
				xmldoc.LoadXml(strSoap);
				System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(xmldoc.NameTable); 
				nsmgr.AddNamespace("soapenv", "http://schemas.xmlsoap.org/soap/envelope/");
				nsmgr.AddNamespace("sca", "urn:syrarel-com:wsdl-soap-doc-literal");
				if (blnFault)
				{
					return new ServerError(xmldoc,nsmgr);
				}
				// When the response has no str elements, nothing is cached but null is still
				// returned. The caller then sees success while the key stays absent.
				System.Xml.XmlNodeList nodes = xmldoc.SelectNodes("/soapenv:Envelope/soapenv:Body/sca:ModuleStringResponse/sca:str" ,nsmgr);
				if (nodes.Count > 0)
				{
					string[] itms = new string[nodes.Count];
					for (int i = 0; i < nodes.Count; i++)
					{
						itms[i] = nodes[i].InnerText;
					}
					Add (strKey, itms);
				}
			}
			catch (System.Exception e)
			{
				return new ServerError(e.Message + ":\n" + e.StackTrace);
			}
			return null;
		}

		/// <summary>
		/// Loads the resource if needed, then returns entry intRef of its array. It returns "" when
		/// the load fails, when nothing was cached, or when intRef is at or past the end: an array
		/// of 3 with intRef 3 gives "". A negative intRef passes the bound check, and GetValue then
		/// throws.
		/// </summary>
		public string GetByRef (string strMdl,RscType rsctype, string strRscID, string strLng, int intRef)
		{
			if (null != Load (strMdl, rsctype, strRscID, strLng))
			return "";
			// Must match the key format built in Load, or the freshly loaded entry would not be
			// found.
			string strKey = strMdl + ":" + GetPrefix(rsctype) + ":" + strRscID + ":" + strLng;
			string strRef = "";
			if (ContainsKey (strKey))
			{
				System.Array objRef = (System.Array) this[strKey];
				if (intRef < objRef.Length) strRef = (string) objRef.GetValue (intRef);
			}
			return strRef;
		}
	}

	/// <summary>
	/// Binds an RscData to one module, resource ID and language, so callers pass only the string
	/// index. The resource type is always LNG.
	/// </summary>
	public class LanRsc
	{
		private RscData _rsc;
		private string _rscModule;
		private string _rscId;
		private string _rscLang;

		public LanRsc(RscData rsc, string module, string rscsId, string Lang)
		{
			_rsc = rsc;
			_rscModule = module;
			_rscId = rscsId;
			_rscLang = Lang;
		}

		public string GetString(int id)
		{
			if (_rsc != null)
			{
				return _rsc.GetByRef(_rscModule,RscType.LNG,_rscId,_rscLang,id);
			}
			else
			{
				// no RscData available, return a null
				return null;
			}
		}

		/// <summary>
		/// GetByRef returns "" on load failure or a missing index. That empty result and any
		/// exception both fall back to def.
		/// </summary>
		public string GetString(int id, string def)
		{
			string strResult = null;
			// if there is no RscData, GetString returns null
			try 
			{
				strResult = GetString(id);
			}
			catch
			{
				// if we catch an exception, just return the default
				strResult = null;
			}

			// if we got a null or an empty back from the RscData, use the default
			if(strResult == null || strResult.Length == 0)
			{
				return def;
			}
			else
			{
				return strResult;
			}
		}
		// formats an error message
		public string FormatString(int id, string def, params object[] pr)
		{
			string str = GetString(id, def);
			string strResult;
			try 
			{
				strResult = string.Format(str,pr);
			}
			catch
			{
				strResult = string.Format(def,pr);
			}
			return strResult;
		}
	}


	/// <summary>
	/// Holds what is needed to open a form from a source Item. Outputs maps a returned parameter
	/// name to the Item that receives its value.
	/// </summary>
	public class LaunchForm
	{
		private string name_;
		private string module_;
		private bool modal_;

		private Item SourceItem_;
		private bool ProcessOnCancel_;			// false = on ne traite pas OnClose si Cancel

		public LaunchForm(string name, string module, Item item, bool modal,
			bool processOnCancel)
		{
			name_ = name;
			module_ = module;
			modal_ = modal;
			SourceItem_ = item;
			ProcessOnCancel_ = processOnCancel;
		}

		public string Name
		{
			get
			{
				return name_;
			}
		}

		public string Module
		{
			get
			{
				return module_;
			}
		}

		public IDictionary Inputs
		{
			get
			{
				return inputs_;
			}
		}

		public IDictionary Outputs
		{
			get
			{
				return outputs_;
			}
		}

		public bool Modal
		{
			get
			{
				return modal_;
			}
		}

		public bool ProcessOnCancel
		{
			get
			{
				return ProcessOnCancel_;
			}
		}

		private IDictionary inputs_ = new Hashtable();
		private IDictionary outputs_ = new Hashtable();
		/// <summary>
		/// A new GUID per instance. The "B" format gives 38 characters: 32 hex digits with hyphens
		/// inside braces.
		/// </summary>
		private Guid id_ = Guid.NewGuid();

		public string ID
		{
			get
			{
				return id_.ToString("B");
			}
		}

		/// <summary>
		/// Accepts an IDictionary or a NameValueCollection. Any other object, or null, yields null.
		/// </summary>
		private object GetValueByName(object objParams, string strName)
		{
			IDictionary dctParams = objParams as IDictionary;
			if (dctParams != null)
			{
				return dctParams[strName];
			}
			else
			{
				NameValueCollection nvcParams = objParams as NameValueCollection;
				if (nvcParams != null)
				{
					return nvcParams[strName];
				}
			}
			return null;
		}

		/// <summary>
		/// Writes each output whose name has a string value in objParams into its mapped Item
		/// through that item's parent. Non-string values and map values that are not Items are
		/// skipped. Output keys must be strings, or the cast throws. Returns true when at least one
		/// value was written.
		/// </summary>
		public bool ApplyOutput(object objParams)
		{
			bool blnHandled = false;
			foreach (DictionaryEntry dctOutput in Outputs)
			{
				string strValue = GetValueByName(objParams, (string) dctOutput.Key) as string;
				if (strValue != null)
				{
					Item item = dctOutput.Value as Item;
					if (item != null)
					{
						item.Parent.PutValue(item, strValue, true);
						blnHandled = true;
					}
				}
			}
			return blnHandled;
		}


		/// <summary>
		/// Non-modal launches do nothing and return false. On OK, or on cancel with
		/// ProcessOnCancel, the source item is validated with this launch as sender and true is
		/// returned. Any other cancel restores the item's default handlers and returns false.
		/// </summary>
		public bool OnCloseForm(bool CloseOk)
		{
			if (!modal_) return false ;

			if (CloseOk || ProcessOnCancel)
			{
				SourceItem_.OnValidate(this, new ItemValidateEventArgs(true)) ;
				return true;
			}

			SourceItem_.RestoreDefaultHandlers();
			return false;
			
		}
	}

	/// <summary>
	/// The _position stack holds one index per open level. A set level starts at -1, meaning before
	/// its first member, and a list level holds the index of the set currently open in it.
	/// </summary>
	public class ModelItemsEnumerator : IEnumerator
	{
		public ModelItemsEnumerator(ItemSet root)
		{
			_root = root;
			// Running Reset here puts a new enumerator before the first item of the root.
			Reset();
		}

		public object Current
		{
			get
			{
				// Reading Current before the first MoveNext or after the end throws, as
				// IEnumerator requires.
				if (_item == null || _isEnd)
				{
					throw new InvalidOperationException();
				}
				return _item;
			}
		}

		public void Reset()
		{
			_position.Clear();
			_item = null;
			_isEnd = false;

			BeginItemSet(_root);
		}

		private int Position
		{
			get
			{
				return (int) _position.Peek();
			}
		}

		/// <summary>
		/// Pops the top index, pushes it plus one and returns the new value, so -1 becomes 0.
		/// </summary>
		private int IncrementPosition()
		{
			int result = (int) _position.Pop();
			_position.Push(result += 1);
			return result;
		}

		private void BeginItemSet(ItemSet set)
		{
			_set = set;
			_position.Push(-1);
		}

		/// <summary>
		/// Closes the current set's level and returns the list holding it. The top of the stack is
		/// then that list's index.
		/// </summary>
		private ItemSetList EndItemSet()
		{
			_position.Pop();
			return _set.Parent;
		}

		/// <summary>
		/// Pushes index 0 for the list and opens its first set, so it assumes the list holds at
		/// least one set.
		/// </summary>
		private void BeginItemSetList(ItemSetList list)
		{
			_position.Push(0);
			BeginItemSet(list[0]);
		}

		/// <summary>
		/// Drops the list's index and returns to the set containing the list, whose index is again
		/// on top.
		/// </summary>
		private void EndItemSetList(ItemSetList list)
		{
			_position.Pop();
			_set = list.Parent;
		}

		/// <summary>
		/// Trace with root [A, L, B], where list L holds S1=[C] and S2=[D]. It yields A, then meets
		/// L, pushes 0, opens S1 and yields C. S1 ends, list index 0+1 &lt; 2 opens S2, and D is
		/// yielded. S2 and L then end, control returns to root, and B is yielded. The root ends,
		/// and null is returned.
		/// </summary>
		private Item GetNext()
		{
			if (Position + 1 < _set.Count)
			{
				object next = _set.GetByIndex(IncrementPosition());
				Item item = next as Item ;

				if (item != null)
				{
					return item;
				}
				else
				{
					BeginItemSetList((ItemSetList) next);
					return GetNext();
				}
			}
			else if (_set == _root)
			{
				return null;
			}
			else
			{
				ItemSetList list = EndItemSet();
				if (Position + 1 < list.Count)
				{
					BeginItemSet(list[IncrementPosition()]);
					return GetNext();
				}
				else
				{
					EndItemSetList(list);
					return GetNext();
				}
			}
		}

		/// <summary>
		/// Once the end is reached, it stays reached until Reset.
		/// </summary>
		public bool MoveNext()
		{
			if (_isEnd)
			{
				return false;
			}
			_item = GetNext();
			_isEnd = _item == null;
			return !_isEnd;
		}

		private ItemSet _root;
		private ItemSet _set;
		private Item _item;
		private bool _isEnd;
		private Stack _position = new Stack();
	}

	public class ModelItems : IEnumerable
	{
		public ModelItems(ModelBase model)
		{
			_model = model;
		}

		/// <summary>
		/// Each call returns a fresh enumerator that uses the model itself as the root ItemSet.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new ModelItemsEnumerator(_model);
		}

		private ModelBase _model;
	}

	/// <summary>
	/// Enumeration and ICollection calls made through those interfaces yield the model objects. A
	/// foreach on a Models-typed variable uses Hashtable's public GetEnumerator and yields
	/// DictionaryEntry pairs instead.
	/// </summary>
	public class Models : Hashtable, IModels
	{
		#region System.Collections.IEnumerable Members

		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		#endregion

		#region System.Collections.ICollection Members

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

		#endregion

		#region IModels Members

		IModel IModels.this[string name]
		{
			get
			{
				// A missing name, or a stored value that is not an IModel, gives null.
				return this[name] as IModel;
			}
		}

		bool IModels.Contains(IModel model)
		{
			// ContainsValue scans every value, so this check takes time linear in the number of
			// models.
			return ContainsValue(model);
		}

		/// <summary>
		/// A model is added when its name is not yet present. The table keeps no order, so before
		/// places nothing.
		/// </summary>
		void IModels.Insert(IModel model, IModel before)
		{
			if (model == null) throw new ArgumentNullException("model should not be null");

			if (!Contains(model.Name))
			{
				Add(model.Name, model);
			}
		}

		#endregion
  }
}
