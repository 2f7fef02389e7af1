#region Using directives
#endregion

/// <summary>
/// Provides an implementation for the SearchCondition object
/// </summary>
namespace Brironix.UISigma.Layout {
	/// <summary>
	/// One filter term: field, operator, and one or two values; SecondValue is used only by
	/// "between".
	/// </summary>
	public class SearchCondition {
		#region Field
		private string	m_strFieldID;
		#endregion
	
		#region Operator
		private string	m_strOp;
		#endregion

		#region Value
		private string	m_strValue;
		#endregion
	
		#region SecondValue
		private string	m_strSecondValue;
		#endregion
	
		#region Properties
		
		/// <summary>
		/// Gets / sets Field
		/// </summary>
		public string FieldID {	
			get {return(m_strFieldID);} 
			set {m_strFieldID = value;}
		}	//FieldID
	
		/// <summary>
		/// Gets / sets Operator
		/// </summary>
		public string Operator {	
			get {return(m_strOp);} 
			set {m_strOp = value;}
		}	//Operator
	
		/// <summary>
		/// Gets / sets Value
		/// </summary>
		public string Value {	
			get {return(m_strValue);} 
			set {m_strValue = value;}
		}	//Value
	
		/// <summary>
		/// Gets / sets SecondValue
		/// </summary>
		public string SecondValue {	
			get {return(m_strSecondValue);} 
			set {m_strSecondValue = value;}
		}	//SecondValue
	
		#endregion
	
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the SearchCondition class.
		/// </summary>
		public SearchCondition() : this("") {}

		/// <summary>
		/// Initializes a new instance of the SearchCondition class.
		/// </summary>
		public SearchCondition(string strValue) : this("", "contains", strValue){}

		/// <summary>
		/// Initializes a new instance of the SearchCondition class.
		/// </summary>
		public SearchCondition(string strFieldID, string strOp, string strValue) : this(strFieldID, strOp, strValue, string.Empty){}

		/// <summary>
		/// Initializes a new instance of the SearchCondition class.
		/// </summary>
		public SearchCondition(string strFieldID, string strOp, string strValue, string strSecondValue) {
			FieldID		= strFieldID;
			Operator	= strOp;
			Value		= strValue;
			SecondValue = strSecondValue;
		}	
		#endregion

		#region IsEqual
		/// <summary>
		/// Gets if two seach conditions are equal
		/// </summary>
		public bool IsEqual(SearchCondition objCond) {
			// Ordinal string comparison of all four parts; a null argument throws.
			return (FieldID == objCond.FieldID && Operator == objCond.Operator && Value == objCond.Value && SecondValue == objCond.SecondValue);
		}	//IsEqual
		#endregion
	}
}
