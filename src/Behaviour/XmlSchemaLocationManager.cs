/*
 * Maps namespace URIs to schema locations and can return a URI paired with its location in the
 * space-separated form that xsi:schemaLocation uses.
 */
using System.Collections;

namespace Brironix.UISigma.Behaviour
{
	public class XmlSchemaLocationManager
	{
		IDictionary _map;
		public XmlSchemaLocationManager()
		{
			_map = new Hashtable();
		}

		public void AddSchemaLocation(string uri, string schemaLocation)
		{
			// Hashtable.Add throws on a duplicate or null URI.
			_map.Add(uri,schemaLocation);
		}
		
		public string LookupSchemaLocation(string uri)
		{
			object obj = _map[uri];
			if(obj != null)
				return (string)obj;
			else
				return null;
		}

		public string LookupUriSchemaLocation(string uri)
		{
			string strSchemaLocation = LookupSchemaLocation(uri);
			if(strSchemaLocation == null)
			{
				return null;
			}
			else
			{
				return uri + " " + strSchemaLocation;
			}
		}
	}
}
