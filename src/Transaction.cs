using System.Reflection;
using System.Threading;

namespace Brironix.UISigma
{
	/// <summary>
	/// Runs one state machine over an int field: Initial -&gt; InProgress -&gt; Committing or
	/// RollingBack -&gt; Initial on success, Error on failure. Clear forces Initial from any
	/// state, including Error.
	/// </summary>
	public class Transaction: ITransaction
	{
		protected IObject _owner;
		#region Constructors
		public Transaction(IObject owner)
		{
			_owner = owner;
		}
		#endregion
		#region ITransaction Members
		IObject ITransaction.Owner
		{
			get
			{
				return _owner;
			}
		}
		/// <summary>
		/// Only succeeds from Initial, so a second Begin without a Commit, Rollback or Clear
		/// throws.
		/// </summary>
		void ITransaction.Begin()
		{
			Begin();
		}
		/// <summary>
		/// The base commit has no work of its own; it only walks InProgress -&gt; Committing -&gt;
		/// Initial, so Begin must have been called first.
		/// </summary>
		void ITransaction.Commit()
		{
			BeginCommit();
			EndCommit(true);
		}
		void ITransaction.Rollback()
		{
			BeginRollback();
			EndRollback(true);
		}
		void ITransaction.Clear()
		{
			Clear();
		}
		#endregion
		#region State
		public TransactionState State
		{
			get
			{
				return (TransactionState)_state;
			}
		}
		/// <summary>
		/// Kept as int rather than the enum so Interlocked.CompareExchange can swap it atomically.
		/// </summary>
		protected int _state = (int)TransactionState.Initial;
		#endregion
		#region Protected Methods
		protected void Begin()
		{
			// The exchange both checks and moves the state in one step, so two threads racing to
			// Begin cannot both pass.
			if (Interlocked.CompareExchange(ref _state, (int)TransactionState.InProgress, (int)TransactionState.Initial) != (int)TransactionState.Initial)
				throw new TransactionStateException("Begin() could be called only for Transaction in Initial state");
		}
		protected void BeginCommit()
		{
			if (Interlocked.CompareExchange(ref _state, (int)TransactionState.Committing, (int)TransactionState.InProgress) != (int)TransactionState.InProgress)
				throw new TransactionStateException("Commit() could be called only for Transaction in InProgress state");
		}

		protected void EndCommit(bool success)
		{
			if (success)
			{
				if (Interlocked.CompareExchange(ref _state, (int)TransactionState.Initial, (int)TransactionState.Committing) != (int)TransactionState.Committing)
					throw new TransactionStateException("EndCommit() could be called only for Transaction in Committing state");
			}
			else
			{
				if (Interlocked.CompareExchange(ref _state, (int)TransactionState.Error, (int)TransactionState.Committing) != (int)TransactionState.Committing)
					throw new TransactionStateException("EndCommit() could be called only for Transaction in Committing state");
			}
		}

		protected void BeginRollback()
		{
			if (Interlocked.CompareExchange(ref _state, (int)TransactionState.RollingBack, (int)TransactionState.InProgress) != (int)TransactionState.InProgress)
				throw new TransactionStateException("Rollback() could be called only for Transaction in InProgress state");
		}
		protected void EndRollback(bool success)
		{
			if (success)
			{
				if (Interlocked.CompareExchange(ref _state, (int)TransactionState.Initial, (int)TransactionState.RollingBack) != (int)TransactionState.RollingBack)
					throw new TransactionStateException("EndRollback() could be called only for Transaction in RollingBack state");
			}
			else
			{
				if (Interlocked.CompareExchange(ref _state, (int)TransactionState.Error, (int)TransactionState.RollingBack) != (int)TransactionState.RollingBack)
					throw new TransactionStateException("EndRollback() could be called only for Transaction in RollingBack state");
			}
		}
		/// <summary>
		/// Unconditional reset; it is the only way out of Error.
		/// </summary>
		protected void Clear()
		{
			Interlocked.Exchange(ref _state, (int)TransactionState.Initial);
		}
		#endregion
	}
	/// <summary>
	/// Commit invokes the stored method on the owner between BeginCommit and EndCommit.
	/// </summary>
	public class MethodCallTransaction:Transaction, ITransaction
	{
		#region Constructors
		public MethodCallTransaction(IObject obj, MethodInfo method, object[] parameters):base(obj)
		{
			_method = method;
			_parameters = parameters;
		}
		#endregion
		#region Fields
		protected MethodInfo _method;
		protected object[] _parameters;
		#endregion
		#region ITransaction Members

		void ITransaction.Commit()
		{
			BeginCommit();
			try
			{
				// The method's own exception is not wrapped, so a TransactionException it throws
				// reaches this catch; any other exception escapes with the state left at
				// Committing.
				_method.Invoke(_owner, BindingFlags.DoNotWrapExceptions, null, _parameters, null);
			}
			catch(TransactionException ex)
			{
				Tracer.Write(ex);
				// The failure is traced and the state moves to Error instead of Initial; only
				// Clear makes this transaction usable again.
				EndCommit(false);
				return;
			}
			EndCommit(true);
		}
		#endregion
	}
}
