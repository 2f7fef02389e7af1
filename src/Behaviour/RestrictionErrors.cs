using System.Collections;
using System.Collections.Specialized;

namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// Summary description for RestrictionErrors.
	/// </summary>
	public class RestrictionErrors
	{
		/// <summary>
		/// Maps data ID to a NameValueCollection of item name to description; a data ID is present
		/// only while it holds at least one error.
		/// </summary>
		private SortedList m_colErrorsByDataID = new SortedList();

		/// <summary>
		/// Adds errors to the collection.
		/// </summary>
		/// <param name="colDataIDs">The IDs of the data that are affected by error.</param>
		/// <param name="strItemName">The name of the item in error.</param>
		/// <param name="strDescription">The description of the error. If empty description, removes the error.</param>
		public void Add(System.Collections.IEnumerable colDataIDs, string strItemName, string strDescription)
		{
			NameValueCollection collErrorsPerItem;
			// Every element of colDataIDs must be a string, otherwise the foreach cast throws.
			foreach(string strDataID in colDataIDs)
			{
				// An empty description means remove. Only "" counts; a null description is stored
				// like any other value.
				if(strDescription == "")
				{
					if(m_colErrorsByDataID.ContainsKey(strDataID))
					{
						collErrorsPerItem = m_colErrorsByDataID[strDataID] as NameValueCollection;
						collErrorsPerItem.Remove(strItemName);
						// Dropping the emptied entry keeps IsEmpty true for data with no remaining
						// errors.
						if(collErrorsPerItem.Count == 0)
						{
							m_colErrorsByDataID.Remove(strDataID);
						}
					}
				}
				else
				{
					if(!m_colErrorsByDataID.ContainsKey(strDataID))
					{
						m_colErrorsByDataID.Add(strDataID, new NameValueCollection());
					}
					collErrorsPerItem = m_colErrorsByDataID[strDataID] as NameValueCollection;
					// The indexer replaces, so one item keeps at most one description per data ID.
					collErrorsPerItem[strItemName] = strDescription;
				}
			}
		}

		/// <summary>
		/// Is there an error related the data?
		/// </summary>
		/// <param name="strDataID">The ID of the data.</param>
		/// <returns>True if the data has no error associated with it, false otherwise.</returns>
		public bool IsEmpty(string strDataID)
		{
			return !m_colErrorsByDataID.ContainsKey(strDataID);
		}

		/// <summary>
		/// Returns the description of error associated to the data.
		/// </summary>
		/// <param name="strDataID">The ID of the data.</param>
		/// <returns></returns>
		public string GetDescription(string strDataID)
		{
			// SortedList returns null for a missing key, which the next check turns into "".
			NameValueCollection collErrorsPerItem = m_colErrorsByDataID[strDataID] as NameValueCollection;
			if(collErrorsPerItem == null)
			{
				return "";
			}
			string strResult = "";
			for(int i = 0; i < collErrorsPerItem.Count; i++)
			{
				// Each description is followed by two newlines, e.g. "A" and "B" give
				// "A\n\nB\n\n".
				strResult += collErrorsPerItem[i] + "\n\n";
			}
			return strResult;
		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			m_colErrorsByDataID.Clear();
		}
	}
}
