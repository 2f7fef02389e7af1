using System;
using System.Net;

namespace Brironix.UISigma.Behaviour
{
	/// <summary>
	/// Custom Exception.
	/// </summary>
	public class CustomException : Exception
	{
		/// <summary>
		/// The private constructor leaves an item as the only public way to build this exception.
		/// </summary>
		private CustomException()
		{
		}

		/// <summary>
		/// Building the exception writes the severity and description into the item at once, even
		/// if it is never thrown; item must not be null. The exception message is empty.
		/// </summary>
		public CustomException(Item item, SevLevel level, string description) : base("")
		{
			item.ErrSumSev = level;
			item.ErrSumDescr = description;
		}
	}

	/// <summary>
	/// Restriction Web Exception.
	/// </summary>
	public class RestrictionWebException : WebException
	{
		public RestrictionWebException(string strMessage) : base(strMessage)
		{
		}
	}

	/// <summary>
	/// Item Not Found Exception.
	/// </summary>
	public class ItemNotFoundException : NotFoundException
	{
		public ItemNotFoundException(string name) : base(name)
		{
		}

		public override string ToString()
		{
			return "Item not found: " + name;
		}
	}

	/// <summary>
	/// ItemSet Not Found Exception.
	/// </summary>
	public class ItemSetNotFoundException : NotFoundException
	{
		public ItemSetNotFoundException(string name) : base(name)
		{
		}

		public override string ToString()
		{
			return "ItemSet not found: " + name;
		}
	}
}
