// Stand-in for the host's ScaPCtxBase COM interop assembly: the business-object context
// interfaces that the library calls, and a plain context object of the host that implements them.
namespace ScaPCtxBase
{
	public enum BOScaLogonSupportEnum
	{
		boScaLogon,
		scaUserCtx
	}

	public enum BOCCompanyTypes
	{
		cctCompany
	}

	/// <summary>
	/// The business-object context that the host hands in.
	/// </summary>
	public interface IBOContext2
	{
		object GetSupportInterface(BOScaLogonSupportEnum enSupport, object objParam);
		string get_CompanyCode(BOCCompanyTypes enType);
		string get_SyrarelYear(bool blnCurrent);
		string UserID { get; }
		string Username { get; }
		string LanCode { get; }
	}

	/// <summary>
	/// An object that saves an image of itself to a string.
	/// </summary>
	public interface IScaPersistStr
	{
		void Save(ref string strImage);
	}

	/// <summary>
	/// Stand-in of the host's business-object context: company, year, user and the user context
	/// that serves as its logon support interface.
	/// </summary>
	public class BOContext : IBOContext2, IScaPersistStr
	{
		private string m_strCompanyCode;
		private string m_strYear;
		private string m_strUserID;
		private string m_strUsername;
		private string m_strLanCode;
		private ScaAppLogon.IScaUserContext m_objUserContext;

		public BOContext(string strCompanyCode, string strYear, string strUserID, string strUsername, string strLanCode, ScaAppLogon.IScaUserContext objUserContext)
		{
			m_strCompanyCode = strCompanyCode;
			m_strYear = strYear;
			m_strUserID = strUserID;
			m_strUsername = strUsername;
			m_strLanCode = strLanCode;
			m_objUserContext = objUserContext;
		}

		/// <summary>
		/// Both logon support kinds are answered by the user context.
		/// </summary>
		public object GetSupportInterface(BOScaLogonSupportEnum enSupport, object objParam)
		{
			return m_objUserContext;
		}

		public string get_CompanyCode(BOCCompanyTypes enType)
		{
			return m_strCompanyCode;
		}

		public string get_SyrarelYear(bool blnCurrent)
		{
			return m_strYear;
		}

		public string UserID
		{
			get
			{
				return m_strUserID;
			}
		}

		public string Username
		{
			get
			{
				return m_strUsername;
			}
		}

		public string LanCode
		{
			get
			{
				return m_strLanCode;
			}
		}

		/// <summary>
		/// Writes an image of the context's values: company, year, user and language.
		/// </summary>
		public void Save(ref string strImage)
		{
			strImage = string.Join(";", new string[] { m_strCompanyCode, m_strYear, m_strUserID, m_strLanCode });
		}
	}
}
