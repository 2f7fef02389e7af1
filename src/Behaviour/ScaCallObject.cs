namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// Represents a BOSet call.
	/// </summary>
	public class ScaCallObject
	{
		private string m_strDataID;
		private CallType m_calltype;
		private string m_strScaReqID;
		private BindingObject[] m_objBindingObjects;
		private int m_intPageSize;
		private int m_intPageNumber;
		private	ManagerConfig m_cfg;
		private string[][] m_strScaReqData;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="strDataID">The ID of the data that was returned by the call.</param>
		/// <param name="calltype">Call type (update, query, etc).</param>
		/// <param name="strScaReqID">The id of the BOSet property.</param>
		/// <param name="objBindingObjects">List of BindingObjects that are associated to columns of the parameters data.</param>
		/// <param name="intPageSize">The number of records to be retrived at a time.</param>
		/// <param name="intPageNumber">The page number.</param>
		/// <param name="strScaReqData">Data for the parameters.</param>
		public ScaCallObject(string strDataID, CallType calltype, string strScaReqID, BindingObject[] objBindingObjects, int intPageSize, int intPageNumber, params string[][] strScaReqData) : this(strDataID, calltype, strScaReqID, objBindingObjects, intPageSize, intPageNumber, null, strScaReqData)
		{
		}

		/// <summary>
		/// Constructor that includes the binding manager configuration.
		/// </summary>
		/// <param name="strDataID">The ID of the data that was returned by the call.</param>
		/// <param name="calltype">Call type (update, query, etc).</param>
		/// <param name="strScaReqID">The id of the BOSet property.</param>
		/// <param name="objBindingObjects">List of BindingObjects that are associated to columns of the parameters data.</param>
		/// <param name="intPageSize">The number of records to be retrived at a time.</param>
		/// <param name="intPageNumber">The page number.</param>
		/// <param name="cfg">The binding manager configuration.</param>
		/// <param name="strScaReqData">Data for the parameters.</param>
		public ScaCallObject(string strDataID, CallType calltype, string strScaReqID, BindingObject[] objBindingObjects, int intPageSize, int intPageNumber, ManagerConfig cfg, params string[][] strScaReqData)
		{
			m_strDataID = strDataID;
			m_calltype = calltype;
			m_strScaReqID = strScaReqID;
			m_objBindingObjects = objBindingObjects;
			m_intPageSize = intPageSize;
			m_intPageNumber = intPageNumber;
			m_cfg = cfg;
			m_strScaReqData = strScaReqData;
		}

		/// <summary>
		/// Executes the call.
		/// </summary>
		/// <param name="objLC"></param>
		/// <param name="itSet">The itemset that contains the item that requested the call.</param>
		/// <param name="objItem">The item that requested the call.</param>
		/// <returns>The level of severity given by the server.</returns>
		public SevLevel Execute(Brironix.UISigma.Layout.ILayoutContainer objLC, ItemSet itSet, Item objItem)
		{
			// copying all values given in the constructor to the appropriate place. We assume the first paramenter of the parameters data to be null because it belongs to the query id.
			int idx = 1;
			// m_strScaReqData must not be null. Rows are cloned so filled values never reach the
			// stored template and repeated calls start again from the same nulls.
			string[][] strThisData = new string[m_strScaReqData.Length][];
			for(int i = 0; i < m_strScaReqData.Length; i++)
			{
				strThisData[i] = (string[]) m_strScaReqData[i].Clone();
				// Filling stops once the bindings run out; any null cells left after that are sent
				// as null.
				for(int j = 0; idx < m_objBindingObjects.Length && j < m_strScaReqData[i].Length; j++)
				{
					if(m_strScaReqData[i][j] == null)
					{
						// if the data record was given as null we check binding objects to see if it is included there
						strThisData[i][j] = itSet.GetValue(m_objBindingObjects[idx], objItem);
						idx ++;
					}
				}
			}
			// finally the call
			return itSet.ScaCall(objLC, objItem, m_strDataID, m_strDataID, m_calltype, m_strScaReqID, m_intPageSize, m_intPageNumber, this.m_cfg, strThisData);
		}
	}
}
