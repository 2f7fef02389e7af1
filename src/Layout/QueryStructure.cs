#region Using directives
using System;
using System.Collections;
using System.Xml;
#endregion

namespace Brironix.UISigma.Layout {
	public class QueryStructure : IEnumerable {
	
		#region Member variables
		private ArrayList m_arr = new ArrayList();
		#endregion
	
		#region Methods
		#region indexer
		/// <summary>
		/// Gets or sets an array element at a specified index
		/// </summary>
		public virtual QueryFieldDescription this[int index]
		{
			get	{return (QueryFieldDescription)m_arr[index];}
			set	{m_arr[index] = value;}
		}
		#endregion
	
		#region Count
		/// <summary>
		/// Gets number of elements in the array
		/// </summary>
		public virtual int Count{
			get {return m_arr.Count;}
		}
		#endregion
	
		#region Add
		/// <summary>
		/// Adds an element to the array and returns its index
		/// </summary>
		/// <param name="field">The element to be added to the array</param>
		/// <returns>The new element's index</returns>
		public virtual int Add(QueryFieldDescription field) {
			return m_arr.Add(field);
		}	
		#endregion
	
		#region RemoveAt
		/// <summary>
		/// Removes an element from the array at a specified index
		/// </summary>
		public virtual void RemoveAt(int i) {
			m_arr.RemoveAt(i);
		}	
		#endregion
	
		#region GetEnumerator
		/// <summary>
		/// Gets an IEnumerator for the array
		/// </summary>
		public virtual IEnumerator GetEnumerator() {
			return m_arr.GetEnumerator();
		}	

		#endregion
	
		#region ApplyResponse
		/// <summary>
		/// Establishes this query structure from a GenericQuery response
		/// </summary>
		/// <param name="objRowNode">The row element containing this information</param>
		/// <param name="nsMngr">The appropriate namespacemanager ('dta')</param>
		public void ApplyResponse(XmlElement objRowNode, XmlNamespaceManager nsMngr) {
			// Replaces any previous contents, so an empty response leaves the structure empty.
			m_arr.Clear();
			
			// Only direct "dta:Field" children are read; nsMngr must map the "dta" prefix.
			XmlNodeList lstFieldDefNodes = objRowNode.SelectNodes("dta:Field", nsMngr);
			QueryFieldDescription objFieldDef;
			XmlAttribute propAttr;
			
			foreach (XmlNode fieldNode in lstFieldDefNodes) {
				objFieldDef = new QueryFieldDescription();
				// Missing attributes keep the empty-string defaults.
				propAttr = fieldNode.Attributes["Name"];
				if (propAttr != null) {
					objFieldDef.Name = propAttr.Value;
				}
				// The Description property is filled from the "ColumnDesc" attribute.
				propAttr = fieldNode.Attributes["ColumnDesc"];
				if (propAttr != null) {
					objFieldDef.Description = propAttr.Value;
				}
				propAttr = fieldNode.Attributes["ID"];
				if (propAttr != null) {
					objFieldDef.ID = propAttr.Value;
				}
				propAttr = fieldNode.Attributes["Type"];
				if (propAttr != null) {
					objFieldDef.Type = propAttr.Value;
				}
		
				this.Add(objFieldDef);
			}
		}
		#endregion
		#endregion
	}
}
