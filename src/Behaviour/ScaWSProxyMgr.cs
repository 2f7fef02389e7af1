/*
 * Small configuration and metadata types: a class-level id attribute, a report-mode holder, and a
 * named tree of name/value parameters. WebServiceConfig searches that tree for UserName, Password
 * and Domain entries to build network credentials.
 */
using System;

namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// A class can carry at most one of these, and subclasses do not inherit it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited=false, AllowMultiple=false)]
	public class UniqueIdAttribute : Attribute
	{
		private string id;  
		public UniqueIdAttribute (string id) 
		{
			this.id = id;
		}

		public string ID 
		{
			get {return id;}
		}
	}

	public class ReportOptions
	{
		private string reportMode;
		public ReportOptions(string reportMode_)
		{
			reportMode = reportMode_;
		}

		public ReportOptions()
		{
			reportMode = null;
		}

		public string ReportMode 
		{
			get {return reportMode;}
		}
	}

	public class ManagerConfig
	{
		public class Param
		{
			public string Name;
			public string Value;
			public Param[] Params;
			public Param(string name, string val, params Param[] parms)
			{
				Name = name;
				Params = parms;
				Value = val;
			}

			public Param(string name, params Param[] parms)
			{
				Name = name;
				Params = parms;
				Value = null;
			}

			public Param()
			{
				Name = null;
				Params = null;
				Value = null;
			}

			/// <summary>
			/// Searches depth-first, checking this node before its children in array order, and the
			/// first non-null Value wins. A matching entry whose Value is null does not stop the
			/// search.
			/// </summary>
			internal string GetNamedValue(string SearchName)
			{
				if (Name == SearchName)
					return Value;
				foreach (Param p in Params)
				{
					string ret = p.GetNamedValue(SearchName);
					if (ret != null)
						return ret;
				}
				return null;
			}
		}

		public string Name;
		public Param[] Params;

		public ManagerConfig(string name, params Param[] parms)
		{
			Name = name;
			Params = parms;
		}
		
		public ManagerConfig()
		{
			Name = null;
			Params = new Param[0];
		}
	}

	public class WebServiceConfig : ManagerConfig
	{
		public WebServiceConfig(string name, params Param[] parms)
			: base(name, parms)
		{}

		public WebServiceConfig()
			: base()
		{}

		/// <summary>
		/// Searches each top-level parameter tree in order and returns the first non-null match, or
		/// null.
		/// </summary>
		private string GetNamedValue(string SearchName)
		{
			foreach (Param p in Params)
			{
				string ret = p.GetNamedValue(SearchName);
				if (ret != null)
					return ret;
			}
			return null;
		}

		public System.Net.ICredentials GetCredentials()
		{
			string UserName = GetNamedValue("UserName");
			// Without a UserName no credential is built.
			if (UserName == null)
				return null;

			string Password = GetNamedValue("Password");
			string Domain = GetNamedValue("Domain");
			// A missing or empty Domain selects the two-argument credential, and Password is null
			// when it is absent.
			if (Domain == null || Domain.Length == 0)
				return new System.Net.NetworkCredential(UserName, Password);
			else
				return new System.Net.NetworkCredential(UserName, Password, Domain);
		}
	}

}
