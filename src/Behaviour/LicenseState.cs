/*
 * License check outcomes, with a separate value for a demo license.
 */
#region Using directives
#endregion

namespace Brironix.UISigma.Behaviour {
	#region LicenseState
	public enum LicenseState {Error = 0, Ok = 1, Warning = 2, OkDemo = 3}
	#endregion
} // namespace
