/*
 * Keeps items in list order, with lookup, insertion and removal exposed through IItems over the
 * ArrayList.
 */
using System;
using System.Collections;

namespace Brironix.UISigma
{
	namespace Behaviour
	{
		/// <summary>
		/// A collection of Item objects.
		/// </summary>
		public class Items : ArrayList, IItems
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public Items()
			{
			}

			// IItems
			
			IItem IItems.this[string name]
			{   
				get 
				{  
					// Linear scan returning the first item whose Name matches, or null when none
					// does; with duplicate names the later ones are never found.
					foreach (IItem i in this)
						if (i.Name == name)
							return i;
					
					return null; 
				}
			}

			bool IItems.Contains(IItem val)
			{
				return this.Contains(val);
			}
			
			IItem IItems.Create(string name)
			{
				IItem val = new Item(name);
				this.Add(val);
				return val;
			}

			void IItems.Insert(IItem val, IItem before)
			{
				if (val == null)
					throw new ArgumentNullException("val should not be null");

				if (before == null)
					this.Add(val);
				else
				{
					// When before is not in the list, IndexOf gives -1 and the item is appended
					// instead.
					int idx = this.IndexOf(before);
					if (idx != -1)
						this.Insert(idx, val);
					else
						this.Add(val);
				}
			}

			void IItems.Remove(IItem val)
			{
				if (val == null)
					throw new ArgumentNullException("val");

				this.Remove(val);
			}
			
			void IItems.Clear()
			{
				this.Clear();
			}
		}
	}
}
