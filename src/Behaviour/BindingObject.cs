namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// Summary description for BindingObject.
	/// </summary>
	public class BindingObject
	{
		private string m_strItemName = null;
		private string m_strDataID = null;
		private string m_strRef = null;

		/// <summary>
		/// Constructor used for item binding case.
		/// </summary>
		/// <param name="strItemName">The name of the item conected to this binding.</param>
		public BindingObject(string strItemName)
		{
			m_strItemName = strItemName;
		}

		/// <summary>
		/// Constructor used for ID binding case.
		/// </summary>
		/// <param name="strDataID">The ID of the XML file that stores the data required for the binding.</param>
		/// <param name="strRef">The value of the XML element.</param>
		public BindingObject(string strDataID, string strRef)
		{
			m_strDataID = strDataID;
			m_strRef = strRef;
		}

		/// <summary>
		/// Is it an item binding?
		/// </summary>
		public bool IsItemBinding
		{
			get
			{
				// Decided only by the item name, never by DataID or Ref.
				return m_strItemName != null;
			}
		}

		/// <summary>
		/// The item name in the case of item binding.
		/// </summary>
		public string ItemName
		{
			get
			{
				return m_strItemName;
			}
		}

		/// <summary>
		/// The ID of the XML file used for ID binding.
		/// </summary>
		public string DataID
		{
			get
			{
				return m_strDataID;
			}
		}

		/// <summary>
		/// The XML element value.
		/// </summary>
		public string Ref
		{
			get
			{
				return m_strRef;
			}
		}
	}
}
