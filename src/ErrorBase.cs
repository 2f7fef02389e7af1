using System;
using System.Collections;

namespace Brironix.UISigma
{
	namespace Behaviour
	{
		/// <summary>
		/// Summary description for ErrorBase.
		/// </summary>
		public class Error : IError, IDisposable
		{
			private IObject _object;
			private SevLevel _level;
			private string _message;
			
			/// <summary>
			/// Holds the object in error, its severity and message; nothing is validated, so any
			/// may be null.
			/// </summary>
			public Error(IObject obj, SevLevel level, string message)
			{
				_object = obj;
				_level = level;
				_message = message;
			}

			// IDisposable
			void IDisposable.Dispose()
			{
			}

			IObject IError.Object
			{
				get
				{
					return _object;
				}
			}

			SevLevel IError.Level
			{
				get
				{
					return _level;
				}
			}
			
			/// <summary>
			/// The message is exposed only through ToString.
			/// </summary>
			public override string ToString()
			{
				return _message;
			}
		}

		/// <summary>
		/// A collection of individual errors.
		/// </summary>
		public class Errors : ArrayList, IErrors
		{
			/// <summary>
			/// Clear all the errors from the collection.
			/// </summary>
			void IErrors.Clear()
			{
				this.Clear();
			}

			/// <summary>
			/// Insert a new error to the collection.
			/// </summary>
			/// <param name="val">New error object.</param>
			void IErrors.Insert(IError val)
			{
				if (val == null)
					throw new ArgumentNullException("val");

				this.Add(val);
			}
		}
	}
}
