/*
 * Declares the base object contract, made up of a name, a path name and separate state and action
 * transactions. It also declares a name-indexed collection that supports ordered insertion.
 */
#region Using directives
using System;
using System.Collections;
#endregion

namespace Brironix.UISigma {
	#region IObject
	public interface IObject : IDisposable {
		string Name {get;}
		string PathName {get;}
		ITransaction StateTransaction {get;}
		ITransaction ActionTransaction {get;}
	} // IObject
	#endregion

	#region IObjects
	public interface IObjects : ICollection {
		IObject this[string name] {get;}
		void Insert(IObject val, IObject before);
	} // IObjects
	#endregion
} // namespace
