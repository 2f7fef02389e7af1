/*
 * A property list tied to an owning object, searchable by name.
 */
#region Using directives
using System.Collections;
#endregion

namespace Brironix.UISigma {
	#region Properties
	public class Properties : ArrayList, IProperties {
		private IObject _owner;

		public Properties(IObject owner) {
			_owner = owner;
		}

		#region IProperties Members

		/// <summary>
		/// A linear scan returns the first property whose Name equals name, or null if none
		/// matches. It can only be reached through an IProperties reference, and every element must
		/// be an IProperty or the loop throws.
		/// </summary>
		IProperty IProperties.this[string name] {
			get {
				foreach (IProperty prop in this) {
					if (prop.Name == name) return prop;
				}
				return null;
			}			
		}
		#endregion
	} // Properties
	#endregion
} // namespace
