/*
 * Keeps the missing name in a protected field that ToString, and subclass overrides, append to a
 * fixed prefix.
 */
using System;

namespace Brironix.UISigma
{
	namespace Behaviour
	{
		/// <summary>
		/// Summary description for NotFound.
		/// </summary>
		public class NotFoundException : Exception
		{
			protected string name;

			public NotFoundException(string name)
			{
				this.name = name;
			}

			public override string ToString()
			{
				return "Not found: " + name;
			}
		}
	}
}
