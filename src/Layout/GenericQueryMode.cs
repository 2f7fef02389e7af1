/*
 * Selects whether a generic query runs plain, runs filtered, or only requests field information.
 */
#region Using directives
#endregion

namespace Brironix.UISigma.Layout {
	#region GenericQueryMode
	public enum GenericQueryMode {
		Query = 0,
		FieldInfoRequest = 1,
		QueryWithFilter = 2
	}
	#endregion
} // namespace
