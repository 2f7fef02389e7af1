/*
 * Base object whose name and path are empty and whose two transactions start null; subclasses such
 * as ItemBase fill the protected fields, and the IObject getters return them as set.
 */
using System;

namespace Brironix.UISigma
{
	/// <summary>
	/// Summary description for Object.
	/// </summary>
	public class Object : IObject, IDisposable
	{
		protected ITransaction _stateTransaction = null;
		protected ITransaction _actionTransaction = null;

		void IDisposable.Dispose()
		{
		}

		string IObject.Name
		{
			get
			{
				return string.Empty;
			}
		}

		string IObject.PathName
		{
			get
			{
				return string.Empty;
			}
		}

		ITransaction IObject.StateTransaction
		{
			get
			{
				return _stateTransaction;
			}
		}

		ITransaction IObject.ActionTransaction
		{
			get
			{
				return _actionTransaction;
			}
		}
	}
}
