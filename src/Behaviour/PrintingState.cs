/*
 * Print job stages, from an empty state through data retrieval and printing to completion,
 * cancellation or abort.
 */
#region Using directives
#endregion

namespace Brironix.UISigma.Behaviour {
	#region PrintingState
	public enum PrintingState {Empty = 0, SessNotFound, NotStarted, DataRetrieving, RepDataReady, Printing, PrintReady, Cancelled, Aborted}
	#endregion
} // namespace
