/*
 * Declares a collection of properties that can be looked up by name.
 */
#region Using directives
using System.Collections;
#endregion

namespace Brironix.UISigma {
	#region IProperties
	public interface IProperties : ICollection {
		IProperty this[string name] {get;}
	} // IProperties
	#endregion
} // namespace
