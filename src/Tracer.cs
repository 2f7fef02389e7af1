/*
 * Static trace helpers that format entry and exit markers around a name and pass every message,
 * including exception text, to Write(string).
 */
#region Using directives
using System;
#endregion

namespace Brironix.UISigma {
	#region Tracer
	public class Tracer {

		#region static members
		private static string prefix = "[DEBUG] ";
		#endregion

		#region static methods

		#region Write
		public static void Write(string val) {
		} // Write

		/// <summary>
		/// ex must not be null, since its ToString is called directly.
		/// </summary>
		public static void Write(Exception ex) {
			Write(ex.ToString());
		}
		#endregion

		#region WriteStack
		public static void WriteStack() {
		} // WriteStack
		#endregion

		#region Begin
		public static void Begin(string name) {
			Write(name + "() >>>");
		} // Begin

		/// <summary>
		/// Null arguments print as null, so Begin("Load", 3, null) passes "Load (3, null)
		/// &gt;&gt;&gt;".
		/// </summary>
		public static void Begin(string name, object p1, object p2) {
			string s1 = "null", s2 = "null";
			if (p1 != null) s1 = p1.ToString();
			if (p2 != null) s2 = p2.ToString();
			Write(name + " (" + s1 + ", " + s2 + ") >>>");
		} // Begin

		public static void Begin(string name, object p1) {
			string s1 = "null";
			if (p1 != null) s1 = p1.ToString();
			Write(name + " (" + s1 + ") >>>");
		} // Begin
		#endregion

		#region End
		/// <summary>
		/// Pairs with Begin: exit markers end in &lt;&lt;&lt; where entry markers end in
		/// &gt;&gt;&gt;.
		/// </summary>
		public static void End(string name) {
			Write(name + " <<<");
		} // End
		#endregion

		#endregion
	} // Tracer
	#endregion
} // namespace
