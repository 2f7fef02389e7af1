/*
 * Internal codes for values that fail to read as an expected type, with separate overflow codes
 * paired with double, int and long.
 */
namespace Brironix.UISigma.Behaviour {
	#region ValidationErrCodes
	internal enum ValidationErrCodes {
		ExpectBoolean = 66,
		ExpectDate = 67,
		ExpectDateTime = 68,
		ExpectDouble = 69,
		OverflowDouble = 70,
		ExpectInt = 71,
		OverflowInt = 72,
		ExpectInteger = 73,
		ExpectLong = 74,
		OverflowLong = 75,
		ExpectNonNegativeInteger = 76,
		ExpectPositiveInteger = 77
	} // ValidationErrCodes
	#endregion
} // namespace
