/*
 * Implements a named property whose path hangs under its owner's path and whose value changes are
 * reported to subscribers.
 */
#region Using directives
using System;
using System.Runtime.CompilerServices;
#endregion

namespace Brironix.UISigma {
	#region Property
	/// <summary>
	/// Named value owned by an object; setting Value raises ValueChanged when the value changes.
	/// </summary>
	public class Property : Object, IProperty {
		#region Member variables
        private string _name;
		private IObject _owner;
		private PropertyValueChangedEventHandler PropertyValueChanged;
		private object _value = null;
		#endregion

		#region Constructors
		public Property(string name, IObject owner) {
			_name = name;
			_owner = owner;
		}
		#endregion
	
		#region Methods
		#region IDisposable.Dispose
		void IDisposable.Dispose() {
		} // Dispose
		#endregion
	    #endregion
	
		#region Properties
		#region IObject.Name
		string IObject.Name {
			get {return _name;}
		} // IObject.Name
		#endregion

		#region IObject.PathName
		string IObject.PathName {
			// The owner must not be null; an owner whose path is A, with a property named B, gives
			// A/B.
			get {return _owner.PathName + "/" + _name;}
		} // IObject.PathName
		#endregion

		#region IProperty members

		#region IProperty.Owner
		IObject IProperty.Owner {
			get {return _owner;}
		} // IProperty.Owner
		#endregion

		#region IProperty.Value
		object IProperty.Value {
			get {return _value;}
			set {
				object oldValue = _value;
				_value = value;
				// The field is updated before handlers run, so they read the new value. Assigning
				// a value that Equals reports as equal to the current one, such as null over null,
				// raises nothing.
				if (!Equals(oldValue, value)) RaiseValueChanged(oldValue, value);
			}
		} // IProperty.Value
		#endregion

		#region ValueChanged
		public event PropertyValueChangedEventHandler ValueChanged {
			// The synchronized accessors lock the instance, so concurrent subscribe and
			// unsubscribe calls don't lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {PropertyValueChanged += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {PropertyValueChanged -= value;}
		} // ValueChanged
		#endregion

		#endregion
		#endregion
	
		#region Private methods
		private void RaiseValueChanged(object oldVal, object newVal)  {
			if (PropertyValueChanged != null) {
				// Handler exceptions are caught and passed to Tracer, so a failing subscriber does
				// not make the Value setter throw.
				try {
					PropertyValueChanged(this, oldVal, newVal);
				} 
				catch (Exception e) {Tracer.Write(e);}
			}
		} // RaiseValueChanged
	    #endregion
	} // Property
	#endregion
} // namespace
