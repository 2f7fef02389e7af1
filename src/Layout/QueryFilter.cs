using System;
using System.Collections;
using System.Xml;

/// <summary>
/// Provides an implementation for the QueryFilter object
/// </summary>
namespace Brironix.UISigma.Layout {
	/// <summary>
	/// Ordered list of conditions; order matters for IsEqual.
	/// </summary>
	public class QueryFilter : IEnumerable {
		private ArrayList m_arr = new ArrayList();
		/// <summary>
		/// Allow access to an element by index
		/// </summary>
		public virtual SearchCondition this[int index]
		{
			get	{return (SearchCondition)m_arr[index];}
			set	{m_arr[index] = value;}
		}
		/// <summary>
		/// Returns the number of elements in the array
		/// </summary>
		public virtual int Count
		{
			get {return m_arr.Count;}
		}

		/// <summary>
		/// Initializes a new instance of the QueryFilter class.
		/// </summary>
		public QueryFilter()	{
		}

		/// <summary>
		/// Initializes a new instance of the QueryFilter class.
		/// </summary>
		public QueryFilter(string strValue) {
			Add(new SearchCondition(strValue));
		}

		/// <summary>
		/// Adds an element to the collection and returns its index
		/// </summary>
		public virtual int Add(SearchCondition cond) {
			return m_arr.Add(cond);
		}	

		/// <summary>
		/// Removes an element from the collection at specified position
		/// </summary>
		public virtual void RemoveAt(int i) {
			m_arr.RemoveAt(i);
		}	

		/// <summary>
		/// Gets the enumerator for the collection
		/// </summary>
		public virtual IEnumerator GetEnumerator() {
			return m_arr.GetEnumerator();
		}	

		#region GenerateFilterContent
		/// <summary>
		/// Gets the XML to put in the intent
		/// </summary>
		public void GenerateFilterContent(XmlElement objFilterNode) {
			XmlDocument xmldoc = objFilterNode.OwnerDocument;

			foreach(SearchCondition cond in this) {
				// Every element is created in the GenericQueryRequest 1.1 namespace with prefix
				// "dta".
				XmlNode condNode = xmldoc.CreateElement("dta","Condition","http://www.syrarel.net/GenericQueryRequest/1.1");

				XmlAttribute attr = xmldoc.CreateAttribute("fieldID");
				attr.Value = cond.FieldID;
				condNode.Attributes.Append(attr);

				attr = xmldoc.CreateAttribute("operator");
				attr.Value = cond.Operator;
				condNode.Attributes.Append(attr);

				// List operators split Value on commas, so "a,b" becomes two Value elements and a
				// value cannot contain a comma; a null Value throws.
				if (cond.Operator == "contains" || cond.Operator == "not_contain") {
					string[] values = cond.Value.Split(new char[] {','});
					foreach (string strValueNodeContent in values) {
						XmlNode valueNode = xmldoc.CreateElement("dta","Value","http://www.syrarel.net/GenericQueryRequest/1.1");
						valueNode.InnerText = strValueNodeContent;
						condNode.AppendChild(valueNode);
					}
				} 
				else if (cond.Operator != "exists" && cond.Operator != "not_exist") {
					XmlNode valueNode = xmldoc.CreateElement("dta","Value","http://www.syrarel.net/GenericQueryRequest/1.1");
					valueNode.InnerText = cond.Value;
					condNode.AppendChild(valueNode);
					// "between" writes Value then SecondValue, in that order.
					if (cond.Operator == "between") {
						valueNode = xmldoc.CreateElement("dta","Value","http://www.syrarel.net/GenericQueryRequest/1.1");
						valueNode.InnerText = cond.SecondValue;
						condNode.AppendChild(valueNode);
					}
				}
			
				objFilterNode.AppendChild(condNode);
			}	//foreach
		} //GenerateFilterContent
		#endregion

		#region IsEqual
		/// <summary>
		/// Gets if two queryfilter are equal
		/// </summary>
		public bool IsEqual(QueryFilter objFilter) {
			// Equal only when same length and conditions match pairwise in the same order.
			if(objFilter == null || this.Count != objFilter.Count) {
				return false;
			} 
			else  {
				for (int i = 0; i < this.Count; i++) {
					SearchCondition cond1 =  (SearchCondition)m_arr[i];
					SearchCondition cond2 =  (SearchCondition)objFilter.m_arr[i];
					
					if (!(cond1.IsEqual(cond2))) {
						return(false);
					}	//if
				}	//for
		
				return (true);
			}	//if
		}	//IsEqual
		#endregion
	}
}
