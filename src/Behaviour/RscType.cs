/*
 * Resource kinds that can be selected when resource data is looked up.
 */
#region Using directives
#endregion

namespace Brironix.UISigma.Behaviour {
	#region RscType
	public enum RscType {LNG = 0, UAH = 1}
	#endregion
} // namespace
