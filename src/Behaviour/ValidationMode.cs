#region Using directives
#endregion

namespace Brironix.UISigma.Behaviour {
	#region ValidationMode
	/// <summary>
	/// The two kinds of validation that an item's validate events tell apart.
	/// </summary>
	public enum ValidationMode {Validate, UserChange}
	#endregion
} // namespace
