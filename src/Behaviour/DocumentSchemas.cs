/*
 * Loads XSD schemas, either from a URL or from the first schema in a WSDL's types section, and
 * resolves each xs:include by hand after swapping the "//scshost/" host token. It compiles each
 * schema and caches it by location, then binds data IDs to that schema, a namespace manager,
 * credentials and, for plain XSD, a schema-location manager. Lookups walk a slash-separated path
 * through the compiled element tree to reach an element declaration or one of its attributes. All
 * caches are static and shared by every caller. A data ID must be registered before
 * RegisterNamespace or any lookup by data ID can find anything.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;

using System.Xml;
using System.Xml.Schema;

namespace Brironix.UISigma.Behaviour
{
	public class DocumentSchemas
		{
		#region Private Class declaration for XmlSchemaElements enumeration
		  /// <summary>
		  /// Flattens nested model groups into one stream of element declarations, depth first and
		  /// in document order. For example, sequence(a, choice(b, c), d) yields a, b, c, d.
		  /// </summary>
		  private class XmlSchemaElementsEnumerator : IEnumerator
			{
			/// <summary>
			/// The bottom entry is the enumerator of the collection passed in and is never popped,
			/// so CurrentEnumerator always has something to peek at.
			/// </summary>
			private Stack _groupEnumerators = new Stack();

			private IEnumerator CurrentEnumerator
				{
				get { return (IEnumerator) _groupEnumerators.Peek();}
				}

			/// <summary>
			/// Returns the items of an xs:sequence, xs:choice or xs:all, or of the group a compiled
			/// xs:group reference points at. It returns null for anything else, such as an element,
			/// xs:any or an unresolved group reference.
			/// </summary>
			public static XmlSchemaObjectCollection GetGroupElements(object particle)
				{
				XmlSchemaGroupBase group;
				if((group=particle as XmlSchemaGroupBase)!=null)
					{
					return group.Items;
					}
				XmlSchemaGroupRef groupRef;
				if((groupRef=particle as XmlSchemaGroupRef)!=null && groupRef.Particle!=null)
					{
					return groupRef.Particle.Items;
					}
				return null;
				}

			public XmlSchemaElementsEnumerator(XmlSchemaObjectCollection elements)
				{
				_groupEnumerators.Push(elements.GetEnumerator());
				}

			#region IEnumerator members

			public object Current
				{
				get { return CurrentEnumerator.Current;}
				}

			/// <summary>
			/// Drops every nested level and rewinds the root collection, so enumeration restarts at
			/// the first top-level item.
			/// </summary>
			public void Reset()
				{
				while(_groupEnumerators.Count>1)
					{
					_groupEnumerators.Pop();
					}
				CurrentEnumerator.Reset();
				}

			/// <summary>
			/// An element ends the step with true. A group is pushed and entered, and any other
			/// particle is skipped by calling again. When a nested level runs out, it is popped and
			/// the walk continues with the parent's next item; only the root running out returns
			/// false.
			/// </summary>
			public bool MoveNext()
				{
				if(CurrentEnumerator.MoveNext())
					{
					if(CurrentEnumerator.Current as XmlSchemaElement!=null)
						{
						return true;
						}
					XmlSchemaObjectCollection nextGroup = GetGroupElements(CurrentEnumerator.Current);
					if(nextGroup!=null)
						{
						_groupEnumerators.Push(nextGroup.GetEnumerator());
						return MoveNext();
						}
					return MoveNext();
					}
				if(_groupEnumerators.Count>1)
					{
					_groupEnumerators.Pop();
					return MoveNext();
					}
				return false;
				}

			#endregion
			}

		  /// <summary>
		  /// Lets GetElement use foreach over the flattened elements; each GetEnumerator call
		  /// starts a fresh walk.
		  /// </summary>
		  private class XmlSchemaElementsCollection : IEnumerable
			{
			private XmlSchemaObjectCollection _elements;

			public XmlSchemaElementsCollection(XmlSchemaObjectCollection elements)
				{
				_elements = elements;
				}

			#region IEnumerable members

			public IEnumerator GetEnumerator()
				{
				return new XmlSchemaElementsEnumerator(_elements);
				}

			#endregion
			}
		#endregion

		#region Private Class Declaration SchemaHelper
		  private class SchemaHelper
			{
			/// <summary>
			/// The schemas still being normalized up the chain of includes, by location.
			/// </summary>
			private static Hashtable objIncluding = new Hashtable();

			/// <summary>
			/// Keeps the schema in objIncluding under its absolute source URI while its includes
			/// are processed, so a nested include that points back at it reuses the object instead
			/// of loading it again. A schema with no source URI is keyed by the empty string. Only
			/// XmlSchemaInclude entries are handled; imports and redefines are left as they are.
			/// </summary>
			public static void NormalizeIncludesEx(XmlSchema objSchema, string strSchemaHost)
				{
				string strTargetNs = objSchema.TargetNamespace;
				string strSourceUri = string.IsNullOrEmpty(objSchema.SourceUri) ? string.Empty : new Uri(objSchema.SourceUri).AbsoluteUri;
				objIncluding[strSourceUri] = objSchema;
				try
					{
					foreach(XmlSchemaObject objItem in objSchema.Includes)
						{
						XmlSchemaInclude incItem = objItem as XmlSchemaInclude;
						if(incItem!=null)
							{
							// Included schemas are loaded by hand instead of through a resolver, so
							// that the host token can be replaced and a missing target namespace can
							// be filled in from the including schema. A relative location is taken
							// from the including schema's, and a schema that includes one of its
							// includers back gets that includer as it is, so that a cycle ends.
							string strUrl = incItem.SchemaLocation.Replace("//scshost/", "//" + strSchemaHost + "/");
							if(strSourceUri!=string.Empty)
								strUrl = new Uri(new Uri(strSourceUri), strUrl).AbsoluteUri;
							incItem.Schema = objIncluding.ContainsKey(strUrl) ? (XmlSchema)objIncluding[strUrl] : GetNormalizedSchema(strUrl, strTargetNs, strSchemaHost);
							}
						}
					}
				finally
					{
					// Removed in finally so that a load that throws leaves no entry behind to be
					// mistaken for a schema still in progress.
					objIncluding.Remove(strSourceUri);
					}
				}

			/// <summary>
			/// Loads an included schema as a DOM so that it can be edited before it is parsed, then
			/// normalises its own includes with the same host.
			/// </summary>
			private static XmlSchema GetNormalizedSchema(string strUrl, string strTargetNamespace, string strSchemaHost)
				{
				XmlDocument docSchema = new XmlDocument();
				docSchema.Load(strUrl.Replace("//scshost/", "//" + strSchemaHost + "/"));
				XmlElement xeSchema = docSchema.DocumentElement;
				if(xeSchema!=null)
					{
					// An included schema without a targetNamespace takes the includer's namespace,
					// and it also becomes the default namespace so that unprefixed type references
					// resolve into it.
					if(xeSchema.Attributes.GetNamedItem("targetNamespace")==null)
						{
						XmlAttribute attTns = docSchema.CreateAttribute("targetNamespace");
						attTns.Value = strTargetNamespace;
						xeSchema.Attributes.Append(attTns);
						XmlAttribute attXmlns = docSchema.CreateAttribute("xmlns");
						attXmlns.Value = strTargetNamespace;
						xeSchema.Attributes.Append(attXmlns);
						}
					}

				XmlSchema incSchema = XmlSchema.Read(new XmlNodeReader(docSchema), null);
				// Normalising recursively lets nested includes get the same host and namespace
				// treatment.
				NormalizeIncludesEx(incSchema, strSchemaHost);
				return incSchema;
				}
			}
		#endregion
	
	/// <summary>
	/// With the default token the later Replace maps "//scshost/" onto itself, leaving the URL
	/// unchanged.
	/// </summary>
	static string SubstituteDefHostIfEmpty(string strSchemaHost)
		{
		if(string.IsNullOrEmpty(strSchemaHost))
			{
			strSchemaHost = "scshost";
			}
		return strSchemaHost;
		}

		#region private Class varibles
		/// <summary>
		/// Keyed by the location string as passed in, before the host token is replaced.
		/// </summary>
		private static SortedList objSchemaCache = new SortedList();
		/// <summary>
		/// These four lists are keyed by data ID and are filled together by the register methods.
		/// </summary>
		private static SortedList objDataIDSchemaCache = new SortedList();
		private static SortedList objDataIDNsManagersCache = new SortedList();
		private static SortedList objDataIDSlManagersCache = new SortedList();
		private static SortedList objDataIDCredsCache = new SortedList();
		#endregion

		#region Public Class Methods
		public static bool RegisterSchema(string strDataID, string strLocation)
			{
			return RegisterSchemaEx(strDataID, strLocation, "");
			}

		/// <summary>
		/// An already registered data ID returns true at once and keeps its earlier binding, even
		/// if strLocation differs. Otherwise the schema is loaded or taken from objSchemaCache
		/// first. A failed load adds nothing for the data ID and returns false.
		/// </summary>
		public static bool RegisterSchemaEx(string strDataID, string strLocation, string strSchemaHost)
			{
			if(!objDataIDSchemaCache.ContainsKey(strDataID))
				{
				if(RegisterSchemaEx(strLocation, strSchemaHost))
					{
					XmlSchema objSchema = (XmlSchema) objSchemaCache[strLocation];
					objDataIDSchemaCache.Add(strDataID, objSchema);
					XmlNamespaceManager objNsManager = new XmlNamespaceManager(new NameTable());
					objDataIDNsManagersCache.Add(strDataID, objNsManager);
					//Default identifier specified in WSDL file 
					//But by the standard must be specified by @xmlns
					//A schema without targetNamespace has the empty namespace
					objNsManager.AddNamespace(string.Empty, 
						objSchema.TargetNamespace ?? string.Empty);
					//XML namspace identifier as a activity in Activity Diagram
					objNsManager.AddNamespace("_", objNsManager.DefaultNamespace);
					//Messaging infrastructure namespace 
					objNsManager.AddNamespace("msg", "http://Brironix.com/InternalMessage/1.1");
					
					// Maps the schema's target namespace to the location as passed in, not the
					// host-substituted one.
					XmlSchemaLocationManager objSlManager = new XmlSchemaLocationManager();
					objDataIDSlManagersCache.Add(strDataID, objSlManager);
					objSlManager.AddSchemaLocation(objNsManager.DefaultNamespace, 
						strLocation);
					objDataIDCredsCache.Add(strDataID, CredentialCache.DefaultCredentials);
					}
				else
					{
					return false;
					}
				}
			return true;
			}

		public static bool RegisterWSDL(StringCollection colDataIDs, string strLocation, ICredentials objCred)
			{
			return RegisterWSDLEx(colDataIDs, strLocation, objCred, "");
			}

		/// <summary>
		/// One namespace manager is shared by every listed data ID, so RegisterNamespace on one of
		/// them affects them all. Entries are overwritten by indexer, so re-registering replaces
		/// earlier bindings. No schema-location manager is stored, so GetSlManager returns null for
		/// these IDs. An empty collection caches the schema but binds nothing, and still returns
		/// true.
		/// </summary>
		public static bool RegisterWSDLEx(StringCollection colDataIDs, string strLocation, ICredentials objCred, string strSchemaHost)
			{
			if(RegisterWSDLSchemaEx(strLocation, objCred, strSchemaHost))
				{
				XmlSchema objSchema = (XmlSchema) objSchemaCache[strLocation];
				XmlNamespaceManager objNsManager = new XmlNamespaceManager(new NameTable());
				//Default identifier specified in WSDL file 
				//But by the standard must be specified by @xmlns
				objNsManager.AddNamespace(string.Empty, 
					objSchema.TargetNamespace ?? string.Empty);
				//XML namspace identifier as a activity in Activity Diagram
				objNsManager.AddNamespace("_", objNsManager.DefaultNamespace);
				//Messaging infrastructure namespace 
				objNsManager.AddNamespace("msg", "http://Brironix.com/InternalMessage/1.1");
				
				foreach(string DataID in colDataIDs)
					{
					objDataIDNsManagersCache[DataID] = objNsManager;
					objDataIDSchemaCache[DataID] = objSchema;
					objDataIDCredsCache[DataID] = objCred;
					}
				}
			else
				{
				return false;
				}
			return true;
			}

		public static bool RegisterSchema(string strLocation)
			{
			return RegisterSchemaEx(strLocation, "");
			}

		/// <summary>
		/// Returns true for a cached location without reloading. Compiling through XmlSchemaSet
		/// fills in post-compile data such as ElementSchemaType and resolved group references,
		/// which the lookups depend on. Any exception returns false and caches nothing, so a later
		/// call retries.
		/// </summary>
		public static bool RegisterSchemaEx(string strLocation, string strSchemaHost)
			{
			if(!objSchemaCache.ContainsKey(strLocation))
      		{
				try
					{
					strSchemaHost = SubstituteDefHostIfEmpty(strSchemaHost);
					//Load and compile XmlSchema as XSD 
					XmlUrlResolver res = new XmlUrlResolver();
					res.Credentials = CredentialCache.DefaultCredentials;
					string strLocationUpdated = strLocation.Replace("//scshost/", "//" + strSchemaHost + "/");
					Uri uri = new Uri(strLocationUpdated);
					Stream objStream = (Stream) res.GetEntity(uri, null, typeof (Stream));
					XmlSchema objSchema;
					using(objStream)
						{
						// The base URL gives the schema a SourceUri that NormalizeIncludesEx uses
						// to resolve relative includes. With the reader's resolver set to null,
						// includes are not fetched here but by SchemaHelper.
						objSchema = XmlSchema.Read(new XmlTextReader(strLocationUpdated, objStream) { XmlResolver = null }, null);
						}
					SchemaHelper.NormalizeIncludesEx(objSchema, strSchemaHost);
					XmlSchemaSet schemaSet = new XmlSchemaSet();
					schemaSet.Add(objSchema);
					schemaSet.Compile();
					objSchemaCache[strLocation] = objSchema;
					}
				catch(Exception)
					{
					return false;
					}
				}
			return true;
			}

		public static bool RegisterWSDLSchema(string strLocation, ICredentials objCred)
			{
			return RegisterWSDLSchemaEx(strLocation, objCred, "");
			}

		/// <summary>
		/// Fetches the WSDL over HTTP with the caller's credentials and treats the first child of
		/// wsdl:types as the schema. A missing types element makes SelectSingleNode return null;
		/// the resulting exception is caught and reported as false.
		/// </summary>
		public static bool RegisterWSDLSchemaEx(string strLocation, ICredentials objCred, string strSchemaHost)
			{
			if(!objSchemaCache.ContainsKey(strLocation))
				{
				try
					{
					strSchemaHost = SubstituteDefHostIfEmpty(strSchemaHost);
					string strLocationUpdated = strLocation.Replace("//scshost/", "//" + strSchemaHost + "/");
					HttpWebRequest objReq = (HttpWebRequest) WebRequest.Create(strLocationUpdated);
					objReq.Credentials = objCred;
					HttpWebResponse objResp = (HttpWebResponse) objReq.GetResponse();
					StreamReader objStreamReader = new StreamReader(objResp.GetResponseStream());						
					string strWSDL = objStreamReader.ReadToEnd();
					objStreamReader.Close();
					XmlDocument objXmlDocWSDL = new XmlDocument();
					objXmlDocWSDL.XmlResolver = null;
					objXmlDocWSDL.LoadXml(strWSDL);
					XmlNamespaceManager objNsManager = new XmlNamespaceManager(objXmlDocWSDL.NameTable);
					objNsManager.AddNamespace("_", "http://schemas.xmlsoap.org/wsdl/");
					XmlNode objNodeSchema = objXmlDocWSDL.SelectSingleNode(@"/_:definitions/_:types", objNsManager).FirstChild;
					// Declares the targetNamespace as the default namespace; Append replaces an
					// xmlns attribute already on the node.
					foreach(XmlAttribute objAttr in objNodeSchema.Attributes)
						{
						if(objAttr.LocalName == "targetNamespace")
							{
							XmlAttribute objXmlAtt = objXmlDocWSDL.CreateAttribute("xmlns");
							objXmlAtt.Value = objAttr.Value;
							objNodeSchema.Attributes.Append(objXmlAtt);
							break;
							}
						}
					// Prefixes declared on wsdl:definitions are in scope for the embedded schema
					// only inside the WSDL. They are copied onto the schema node so that they
					// still resolve once the node is read on its own, unless the schema declares
					// the prefix itself.
					foreach(XmlAttribute objAttr in objXmlDocWSDL.DocumentElement.Attributes)
						{
						if(objAttr.Prefix == "xmlns" && objNodeSchema.Attributes[objAttr.Name] == null) objNodeSchema.Attributes.Append((XmlAttribute)objAttr.Clone());
						}
					//Load and compile XmlSchema as XSD 
					XmlSchema objSchema = XmlSchema.Read(new XmlNodeReader(objNodeSchema), null);
					// A node reader over a document loaded from a string has no base URI, so the
					// substituted URL is set by hand to anchor relative includes.
					objSchema.SourceUri = strLocationUpdated;
					SchemaHelper.NormalizeIncludesEx(objSchema, strSchemaHost);
					// With no validation handler, a compile error throws and ends up as a false
					// return.
					objSchema.Compile(null);
					objSchemaCache[strLocation] = objSchema;
					}
				catch(Exception)
					{
					return false;
					}
				}
			return true;
			}

		/// <summary>
		/// Adds a prefix to the data ID's namespace manager, which later path lookups for that ID
		/// use; throws if the data ID has not been registered.
		/// </summary>
		public static void RegisterNamespace(String strDataID, String strNsPrefix, String strNsUri)
			{
			XmlNamespaceManager objNsManager = (XmlNamespaceManager) objDataIDNsManagersCache[strDataID];
			if(objNsManager==null)
				{
				throw new Exception(string.Format("Can't get NamespaceManager object. XmlSchema object for DataID {0} schould be registered before", strDataID));
				}
			objNsManager.AddNamespace(strNsPrefix, strNsUri);
			}
		#endregion
		
		/// <summary>
		/// These getters return null for a data ID or location that was never registered, since the
		/// SortedList indexer returns null for a missing key.
		/// </summary>
		public static XmlNamespaceManager GetNsManager(string strDataID)
			{
			return (XmlNamespaceManager)objDataIDNsManagersCache[strDataID];
			}

		public static XmlSchemaLocationManager GetSlManager(string dataID)
			{
			return (XmlSchemaLocationManager)objDataIDSlManagersCache[dataID];
			}

		public static XmlSchema GetSchema(string strDataID)
			{
			return (XmlSchema)objDataIDSchemaCache[strDataID];
			}

		public static ICredentials GetCredentials(string strDataID)
			{
			return (ICredentials)objDataIDCredsCache[strDataID];
			}
		
		public static XmlSchema SchemaByLocation(string strSchemaLocation)
			{
			return (XmlSchema)objSchemaCache[strSchemaLocation];
			}

		#region internal GetSchemaElement
		private static string RemoveIndexesFromXPath(string xPath)
			{
			int indexOpenBracket = xPath.IndexOf("[");
			while(indexOpenBracket!=-1)
				{
				int indexClosedBracket = xPath.IndexOf("]", indexOpenBracket+1);
				if(indexClosedBracket!=-1)
					{
					xPath = xPath.Remove(indexOpenBracket, indexClosedBracket-indexOpenBracket+1);
					indexOpenBracket = xPath.IndexOf("[", indexOpenBracket);
					}
				else
					{
					indexOpenBracket = -1;
					}
				}
			return xPath;
			}
		#region GetElement
		/// <summary>
		/// Returns the first flattened element whose qualified name matches. Every element after it
		/// is queued in nextElements, but elements before it are not. The queue is not cleared
		/// here, so entries add to whatever the caller already holds.
		/// </summary>
		private static XmlSchemaElement GetElement(XmlSchemaObjectCollection elements, XmlQualifiedName qualifiedName, Queue nextElements)
			{
			XmlSchemaElement found = null;
			if(elements!=null)
				{
				IEnumerable groupItems = new XmlSchemaElementsCollection(elements);
				foreach(XmlSchemaElement element in groupItems)
					{
					if(found==null)
						{
						if(element.QualifiedName== qualifiedName)
							{
							found = element;
							}
						}
					else
						{
						nextElements.Enqueue(element);
						}
					}
				}
			return found;
			}
		#endregion
		/// <summary>
		/// Empty segments, such as those from a leading "/" or "//", are skipped. A step that
		/// matches nothing sets the result to null and leaves the scope unchanged, so for "a/x/b"
		/// with no x, b is looked for among a's children. A step that matches an element without a
		/// complex type also keeps the current scope.
		/// </summary>
		internal static XmlSchemaElement GetSchemaElement(XmlSchema schema, XmlNamespaceManager namespaceManager, string xPath, out Queue nextElements)
			{
			XmlSchemaObjectCollection visibleElements = schema.Items;
			nextElements = new Queue();
			XmlSchemaElement currentElement = null;
			xPath = RemoveIndexesFromXPath(xPath);
			string[] names = xPath.Split('/');
			for(int i=0; i<names.Length; i++)
				{
				string currentName = names[i].Trim();
				// The last step's children are never read, so nextElements keeps that step's
				// following siblings.
				bool readChildren = i<names.Length-1;
				if(currentName!=string.Empty)
					{
					XmlQualifiedName qualifiedNameToFind = XmlHelper.UnqualifyName(currentName, namespaceManager);
					currentElement = GetElement(visibleElements, qualifiedNameToFind, nextElements);
					if(currentElement!=null)
						{
						XmlSchemaComplexType complexType = currentElement.ElementSchemaType as XmlSchemaComplexType;	
						if(complexType!=null && readChildren)
							{
							// Cleared on entering a child scope, so nextElements holds only
							// elements from the deepest matched level.
							nextElements.Clear();
							// Particle is the declared content; ContentTypeParticle is the
							// compiled content, used for a type that declares none directly, such
							// as one derived by complexContent. A null result leaves later steps
							// with nothing to match.
							visibleElements = XmlSchemaElementsEnumerator.GetGroupElements(complexType.Particle!=null?complexType.Particle:complexType.ContentTypeParticle);
							}
						}
					else
						{
						continue;
						}
					}
				}
			return currentElement;
			}

		internal static XmlSchemaElement GetSchemaElement(XmlSchema objSchema, XmlNamespaceManager objNsManager, string strXPath)
			{
			Queue nextElements;
			return GetSchemaElement(objSchema, objNsManager, strXPath, out nextElements);
			}

		/// <summary>
		/// An unknown data ID gives null and an empty queue rather than throwing.
		/// </summary>
		internal static XmlSchemaElement GetSchemaElement(string dataId, string xPath, out Queue nextElements)
			{
			XmlSchema objSchema = (XmlSchema)objDataIDSchemaCache[dataId];
			if(objSchema==null)
				{
				nextElements = new Queue();
				return null;
				}
			XmlNamespaceManager objNsManager = (XmlNamespaceManager)objDataIDNsManagersCache[dataId];
			return GetSchemaElement(objSchema, objNsManager, xPath, out nextElements);
			}

		internal static XmlSchemaElement GetSchemaElement(string dataId, string xPath)
			{
			Queue nextElements;
			return GetSchemaElement(dataId, xPath, out nextElements);
			}
		#endregion

		/// <summary>
		/// Only attributes listed directly in the complex type's Attributes are searched, matched
		/// by local Name. Attributes inherited by derivation or brought in through an attribute
		/// group are not found, and neither are xs:attribute references, whose Name is null.
		/// </summary>
		internal static XmlSchemaAttribute GetSchemaAttribute(XmlSchema objSchema, XmlNamespaceManager objNsManager, string strXPath, string strAttributeName)
			{
			XmlSchemaElement objSchemaElement = GetSchemaElement(objSchema, objNsManager, strXPath);
			if(objSchemaElement==null)
				return null;
			XmlSchemaComplexType objSchemaComplexType = objSchemaElement.ElementSchemaType as XmlSchemaComplexType;
			if(objSchemaComplexType==null)
				return null;
			foreach(XmlSchemaObject objSchemaObject in objSchemaComplexType.Attributes)
				{
				// An XmlSchemaAttributeGroupRef listed among the attributes is passed over.
				XmlSchemaAttribute objSchemaAttribute = objSchemaObject as XmlSchemaAttribute;
				if(objSchemaAttribute!=null && objSchemaAttribute.Name==strAttributeName)
					return objSchemaAttribute;
				}
			return null;
			}

		/// <summary>
		/// An unknown data ID returns null; otherwise the data ID's own namespace manager resolves
		/// the path prefixes.
		/// </summary>
		internal static XmlSchemaAttribute GetSchemaAttribute(string strDataID, string strXPath, string strAttributeName)
			{
			XmlSchema objSchema = (XmlSchema)objDataIDSchemaCache[strDataID];
			if(objSchema==null)
				{
				return null;
				}
			XmlNamespaceManager objNsManager = (XmlNamespaceManager)objDataIDNsManagersCache[strDataID];
			return GetSchemaAttribute(objSchema, objNsManager, strXPath, strAttributeName);
			}
		}
}
