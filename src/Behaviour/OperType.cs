/*
 * Kinds of list operation: append at the end, insert, or remove.
 */
#region Using directives
#endregion

namespace Brironix.UISigma.Behaviour {
	#region OperType
	public enum OperType {Append = 0, Insert = 1, Remove = 2}
	#endregion
} // namespace
