/*
 * Internal error codes for call results, and the two call types as public values.
 */
namespace Brironix.UISigma.Behaviour {
	internal enum ScaCallErrCodes {
		Source = 16,
		Description = 17,
		ErrorNumber = 18,
		SeverityLevel = 19,
		NativeError = 26
	} // ScaCallErrCodes

	public enum CallType {
		ScaReq = 00,
		ScaDES = 01
	} // CallType
} // namespace
