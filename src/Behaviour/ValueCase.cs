/*
 * Case conversion applied to a value: none, upper or lower.
 */
namespace Brironix.UISigma.Behaviour {
	#region ValueCase
	public enum ValueCase {NoConversion = 0, Upper, Lower}
	#endregion
} // namespace
