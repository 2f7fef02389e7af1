/*
 * Defines the full item contract layered over IMyItem: display and editing flags, validation
 * limits, error summary fields and filling a generic query table. It also holds the codes for
 * restriction failures and the whitespace handling modes.
 */
#region Using directives
using System;
using System.Collections.Specialized;
using System.Data;
#endregion

namespace Brironix.UISigma.Behaviour {
	#region IItem
	public interface IItem : IMyItem {
		#region Properties
		object this[string propertyName] {get; set;}
		string Type {get; set;}
		string Value {get; set;}
		string Help {get; set;}
		bool Visible {get; set;}
		bool Enabled {get; set;}
		bool AlwaysEnabled {get; set;}
		bool ReadOnly {get; set;}
		RequiredLevel RequiredLevel {get;set;}
		ValueCase ValueCase {get; set;}
		string ReadID{get; set;}
		string ModifyID{get; set;}
		string ErrSumDescr {get; set;}
		SevLevel ErrSumSev{get; set;}
		/// <summary>
		/// Only a getter is declared, so callers change the set through the returned collection
		/// rather than replacing it.
		/// </summary>
		StringCollection ErrNumSet {get;}
		double MinInclusive {get; set;}           
		double MaxInclusive {get; set;}           
		int MaxLength {get; set;}              
		int MinLength {get; set;}
		bool IsRestrictionOnRequestError {get; set;}
		#endregion
		#region Methods
		void FillGenericQueryTable(DataTable dtGenericQuery);
		#endregion
	} // IItem
	#endregion

	#region ItemRestrictErrCodes
	/// <summary>
	/// The code names mirror the XML Schema restriction facets, and NotMatchType covers a value
	/// that fails its declared type; numbering starts at 1, not 0.
	/// </summary>
	public enum ItemRestrictErrCodes {
		Enumeration = 1,
		FractionDigits = 2,
		Length = 3,
		MaxExclusive = 4,
		MaxInclusive = 5,
		MaxLength = 6,
		MinExclusive = 7,
		MinInclusive = 8,
		MinLength = 9,
		Pattern = 10,
		TotalDigits = 11,
		WhiteSpace = 12,
		NotMatchType = 13
	} // ItemRestrictErrCodes
	#endregion

	#region WhiteSpaceType
	public enum WhiteSpaceType {
		None,
		Preserve,
		Replace,
		Collapse
	} //WhiteSpaceType
	#endregion
} // namespace
