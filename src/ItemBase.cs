/*
 * Gives a minimal item with a name, an error list and a value whose writes are staged while its
 * action transaction is in progress. The constructor builds that ComplexTransaction, and the Val
 * setter either writes at once or queues a reflective call to CommitValue on it. Most IItem
 * members return fixed defaults and drop writes.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;

namespace Brironix.UISigma
{
	namespace Behaviour
	{
		/// <summary>
		/// A simple implementation of the IItem interface.
		/// </summary>
		public class ItemBase : Brironix.UISigma.Object, IItem, IMyItem
		{
			private string _name;
			private IErrors _errors;
			/// <summary>
			/// _oldValue is what every read of Val returns; _newValue only holds a write made
			/// during a transaction until CommitValue copies it over.
			/// </summary>
			private object _oldValue = null;
			private object _newValue = null;

			/// <summary>
			/// _actionTransaction, inherited from Object, gets its ComplexTransaction here; the Val
			/// setter reads its State, so it must be set before any write.
			/// </summary>
			public ItemBase(string name)
			{
				_actionTransaction = new ComplexTransaction(this);
				_name = name;
				_errors = new Errors();
			}

			/// <summary>
			/// Inserts the error into this item's list, then registers the item in the model's
			/// ErrorItems unless it is already there, so repeated errors list the item once.
			/// </summary>
			protected void CreateError(SevLevel sevLevel, string message)
			{
				IError error = new Error(this, sevLevel, message);
				((IMyItem)this).Errors.Insert(error);
				if (!((IMyItem)this).Model.ErrorItems.Contains(this))
					((IMyItem)this).Model.ErrorItems.Insert(this, null);
			}

			#region IObject

			string IObject.Name
			{
				get
				{
					return _name;
				}
			}

			string IObject.PathName
			{
				get
				{
					return _name;
				}
			}

			#endregion

			#region IItem

			#region Protected

			/// <summary>
			/// Typed view of the same object the constructor stored; the Val setter adds each
			/// queued commit step to its Transactions.
			/// </summary>
			protected ComplexTransaction ActionTransaction
			{
				get
				{
					return _actionTransaction as ComplexTransaction;
				}
			}

			#endregion

			#region Public

			object ICloneable.Clone()
			{
				return null;
			}

			#endregion

			#endregion

			#region IMyItem

			#region Public

			IItemSet IMyItem.Parent
			{
				get
				{
					return null;
				}
			}

			IModel IMyItem.Model
			{
				get
				{
					return ((IMyItem)this).Parent.Model;
				}
			}

			/// <summary>
			/// Reads always return the committed value; while the transaction is in progress a
			/// write goes to _newValue, which the transaction's commit copies back.
			/// </summary>
			object IMyItem.Val
			{
				get
				{
					return _oldValue;
				}
				set
				{
					// In progress, the write is staged and a commit step is begun and queued;
					// otherwise it replaces _oldValue at once. Example: writing 1 then 2
					// mid-transaction leaves _newValue at 2 and queues two steps that both copy 2.
					if (_actionTransaction.State == TransactionState.InProgress)
					{
						_newValue = value;
						// CommitValue is found by its name string with the NonPublic and Instance
						// flags, so renaming it or making it static leaves GetMethod returning
						// null.
						ITransaction transaction = new MethodCallTransaction(this, typeof(ItemBase).GetMethod("CommitValue", BindingFlags.NonPublic | BindingFlags.Instance), new object[0]);
						transaction.Begin();
						ActionTransaction.Transactions.Insert(transaction);
					}
					else
						_oldValue = value;
				}
			}

			private void CommitValue()
			{
				_oldValue = _newValue;
			}

			IErrors IMyItem.Errors
			{
				get
				{
					return _errors;
				}
			}

			void IMyItem.Update()
			{
			}
			
			void IMyItem.Validate()
			{
			}

			/// <summary>
			/// Utilities.Dump reads the fixed IItem values below, so an item named a prints as
			/// a[rve] = ''.
			/// </summary>
			string IMyItem.Dump()
			{
				return Utilities.Dump(this);
			}

			#endregion

			#region Event: ValueChanged

			/// <summary>
			/// Handler exceptions are caught and traced so a failing subscriber cannot break the
			/// caller.
			/// </summary>
			public event ValueChangedEventHandler ValueChanged;
			
			protected void RaiseValueChanged(object oldVal, object newVal)
			{
				if (ValueChanged != null)
				{
					try
					{
						ValueChanged(this, new ValueChangedEventArgs(oldVal, newVal));
					}
					catch (Exception ex)
					{
						Tracer.Write(ex);
					}
				}
			}

			#endregion 

			#endregion

			#region IItem

			#region Public

			#region Standard

			/// <summary>
			/// Each IItem member from here on returns a constant and its setter discards the value,
			/// so writing through IItem never changes what is read back.
			/// </summary>
			object IItem.this[string propertyName]
			{
				get
				{
					return null;
				}
				set
				{
				}
			}

			string IItem.Type
			{
				get
				{
					return string.Empty;
				}
				set
				{
				}
			}

			string IItem.Value
			{
				get
				{
					return string.Empty;
				}
				set
				{
				}
			}

			string IItem.Help
			{
				get
				{
					return string.Empty;
				}
				set
				{
				}
			}

			bool IItem.Visible
			{
				get
				{
					return true;
				}
				set
				{
				}
			}

			bool IItem.Enabled
			{
				get
				{
					return true;
				}
				set
				{
				}
			}

			bool IItem.AlwaysEnabled
			{
				get
				{
					return true;
				}
				set
				{
				}
			}

			bool IItem.ReadOnly
			{
				get
				{
					return true;
				}
				set
				{
				}
			}

			RequiredLevel IItem.RequiredLevel
			{
				get
				{
					return RequiredLevel.NoConstraint;
				}
				set
				{
				}
			}

			ValueCase IItem.ValueCase
			{
				get
				{
					return ValueCase.NoConversion;
				}
				set
				{
				}
			}

			string IItem.ReadID
			{
				get
				{
					Guid guid = Guid.Empty;
					return guid.ToString();
				}
				set
				{
				}
			}

			string IItem.ModifyID
			{
				get
				{
					Guid guid = Guid.Empty;
					return guid.ToString();
				}
				set
				{
				}
			}

			#endregion

			#region Errors

			SevLevel IItem.ErrSumSev
			{
				get
				{
					return SevLevel.Empty;
				}
				set
				{
				}
			}

			string IItem.ErrSumDescr
			{
				get
				{
					return string.Empty;
				}
				set
				{
				}
			}

			StringCollection IItem.ErrNumSet
			{
				get
				{
					return null;
				}
			}
			
			#endregion

			#region Restrictions & Documentation

			double IItem.MinInclusive
			{
				get
				{
					return double.MinValue;
				}
				set{}
			}
			
			double IItem.MaxInclusive
			{
				get
				{
					return double.MaxValue;
				}
				set{}
			}

			int IItem.MaxLength
			{
				get
				{
					return 10;
				}
				set{}
			}

			int IItem.MinLength
			{
				get
				{
					return 0;
				}
				set{}
			}

			bool IItem.IsRestrictionOnRequestError
			{
				get
				{
					return false;
				}
				set{}
			}

			#endregion

			#region Generic Query

			void IItem.FillGenericQueryTable(DataTable dtGenericQuery)
			{
			}

			#endregion

			#endregion

			#endregion
		}
	}
}
