/*
 * Declares the core item: its parent set and model, an untyped value, its errors, a ValueChanged
 * event that reports the old and new values, and update, validate and dump operations.
 */
#region Using directives
using System;
#endregion

namespace Brironix.UISigma.Behaviour {
	#region ValueChangedEventHandler
	public delegate void ValueChangedEventHandler(IItem item, ValueChangedEventArgs e);
	#endregion

	#region IMyItem
	public interface IMyItem : IObject, ICloneable {
		IItemSet Parent {get;}
		IModel Model {get;}
		object Val {get; set;}
		IErrors Errors {get;}
		event ValueChangedEventHandler ValueChanged;
		void Update();
		void Validate();
		string Dump();
	} // IMyItem
	#endregion
} // namespace
