/*
 * Declares a named value attached to an owner object, with an event that reports the sender, the
 * old value and the new one.
 */
#region Using directives
#endregion

namespace Brironix.UISigma {
	#region Delegates
	public delegate void PropertyValueChangedEventHandler(IProperty sender, object oldVal, object newVal);
	#endregion

	#region IProperty
	public interface IProperty : IObject {
		IObject Owner {get;}
		object Value {get; set;}
		event PropertyValueChangedEventHandler ValueChanged;
	} // IProperty
	#endregion


} // namespace
