/*
 * How strongly a value is demanded, from unconstrained to business-required.
 */
namespace Brironix.UISigma.Behaviour {
	#region RequiredLevel
	public enum RequiredLevel{NoConstraint = 0, BusinessRecommended = 1, BusinessRequired = 2}
	#endregion
} // namespace
