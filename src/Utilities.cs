namespace Brironix.UISigma
{
	namespace Behaviour
	{
		/// <summary>
		/// Summary description for Utils.
		/// </summary>
		public class Utilities
		{
			/// <summary>
			/// Returns a string representation of an item's internal state.
			/// </summary>
			/// <param name="item"></param>
			/// <returns></returns>
			public static string Dump(IItem item)
			{
				string result = item.PathName;
				result += "[";
				if (item.ReadOnly)
					result += "r";
				else
					result += " ";
				if (item.Visible)
					result += "v";
				else
					result += " ";
				if (item.Enabled)
					result += "e";
				else
					result += " ";
				result += "] = '";
				result += item.Value;
				result += "'";
				return result;
			}
		}
	}
}
