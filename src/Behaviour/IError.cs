/*
 * Declares a clearable, insertable error collection and a disposable error that carries its source
 * object and a severity level.
 */
using System;
using System.Collections;

namespace Brironix.UISigma.Behaviour {
	#region IErrors
	public interface IErrors : ICollection {
		void Clear();
		void Insert(IError val);
	} // IErrors
	#endregion

	#region IError
	public interface IError : IDisposable {
		IObject Object {get;}
		SevLevel Level {get;}

		string ToString();
	} // IError
	#endregion
} // namespace
