// Stand-in for the host's ScaAppLogon COM interop assembly: the user context and company info
// interfaces that the library calls, and plain objects of the host that implement them.
using System.Collections;

namespace ScaAppLogon
{
	/// <summary>
	/// The logged-on user's context.
	/// </summary>
	public interface IScaUserContext
	{
		object get_InstallationProperty(int intProperty);
		string UserFullName { get; }
		ICompanyInfo CompanyInfo { get; }
	}

	/// <summary>
	/// The current company.
	/// </summary>
	public interface ICompanyInfo
	{
		ADODB.Recordset GetDimension(string strLanguage);
	}

	/// <summary>
	/// Stand-in of the host's user context: installation properties by number, full name and
	/// company info, as the host sets them.
	/// </summary>
	public class ScaUserContext : IScaUserContext
	{
		private Hashtable m_objInstallationProperties = new Hashtable();
		private string m_strUserFullName;
		private ICompanyInfo m_objCompanyInfo;

		public ScaUserContext(string strUserFullName, ICompanyInfo objCompanyInfo)
		{
			m_strUserFullName = strUserFullName;
			m_objCompanyInfo = objCompanyInfo;
		}

		/// <summary>
		/// Gets the installation properties by number.
		/// </summary>
		public Hashtable InstallationProperties
		{
			get
			{
				return m_objInstallationProperties;
			}
		}

		public object get_InstallationProperty(int intProperty)
		{
			return m_objInstallationProperties[intProperty];
		}

		public string UserFullName
		{
			get
			{
				return m_strUserFullName;
			}
		}

		public ICompanyInfo CompanyInfo
		{
			get
			{
				return m_objCompanyInfo;
			}
		}
	}

	/// <summary>
	/// Stand-in of the host's company info: GetDimension returns the accounting dimensions it holds.
	/// </summary>
	public class CompanyInfo : ICompanyInfo
	{
		private IDictionary[] m_objDimensions;

		/// <param name="objDimensions">The dimensions, each with its Name and ShortName.</param>
		public CompanyInfo(params IDictionary[] objDimensions)
		{
			m_objDimensions = objDimensions;
		}

		public ADODB.Recordset GetDimension(string strLanguage)
		{
			return new ADODB.Recordset(m_objDimensions);
		}
	}
}
