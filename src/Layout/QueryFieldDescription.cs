/*
 * Holds the name, ID, description and type of one queryable field as plain settable strings.
 */
#region Using directives
using System;
#endregion

namespace Brironix.UISigma.Layout {
	public class QueryFieldDescription {

		#region Constructors & Destructors
		/// <summary>
		/// Chains to the four-argument constructor with empty strings, so a default instance has no
		/// null fields until a setter assigns one.
		/// </summary>
		public QueryFieldDescription() : this("", "", "", "") { }
		public QueryFieldDescription(string strName, string strID, string strDescription, string strType) {
			Name		= strName;
			ID			= strID;
			Description = strDescription;
			Type		= strType;
		}
		#endregion


		#region Member variables
		private string m_strName;
		private string m_strID;
		private string m_strDescription;
		private string m_strType;
		#endregion

		#region Properties: Name
		public string Name {
			get { return m_strName; }
			set { m_strName = value; }
		} // Name
		#endregion

		#region Properties: Description
		public string Description {
			get { return m_strDescription; }
			set { m_strDescription = value; }
		} // Description
		#endregion

		#region Properties: ID
		public string ID {
			get { return m_strID; }
			set { m_strID = value; }
		} // ID
		#endregion

		#region Properties: Type
		public string Type {
			get { return m_strType; }
			set { m_strType = value; }
		} // Type
		#endregion

	} // QueryFieldDescription
}
