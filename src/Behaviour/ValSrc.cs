/*
 * Whether a value is taken from an item or from a node.
 */
namespace Brironix.UISigma.Behaviour {
	#region ValSrc
	public enum ValSrc {Item = 0, Node = 1}
	#endregion
} // namespace
