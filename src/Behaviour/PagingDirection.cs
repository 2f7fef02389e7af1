/*
 * Paging direction, with None meaning no movement.
 */
#region Using directives
#endregion

namespace Brironix.UISigma.Behaviour {
	#region PagingDirection
	public enum PagingDirection {None, Forward, Backward}
	#endregion
} // namespace
