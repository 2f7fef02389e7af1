/*
 * Supplies one shared ValueChangedEventArgs, built once with two null arguments, which Empty
 * returns on every read.
 */
using System;

namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// Summary description for ValueChangedEventArgs.
	/// </summary>
	public partial class ValueChangedEventArgs : EventArgs
	{
		#region Static

		private static ValueChangedEventArgs _empty = new ValueChangedEventArgs(null, null);

		public static ValueChangedEventArgs Empty
		{
			get
			{
				return _empty;
			}
		}
		#endregion
	}
}
