/*
 * Stores sub-transactions in a list backed by ArrayList and defines a composite transaction that
 * commits them in insertion order. Begin must come before sub-transactions are registered, because
 * it empties the list. Commit stops at the first failure and reports the outcome through
 * EndCommit, and Clear resets every child before resetting itself.
 */
#region Using directives
using System;
using System.Collections;
#endregion

namespace Brironix.UISigma {
	public class Transactions : ArrayList, ITransactions {
		#region ITransactions Members

		bool ITransactions.Contains(ITransaction val) {
			return Contains(val);
		}

		void ITransactions.Insert(ITransaction val) {
			// Null is rejected, but duplicates are not checked, so a transaction added twice is
			// committed twice.
			if (val == null) throw new ArgumentNullException("val");
			
			Add(val);
		}

		void ITransactions.Clear() {
			Clear();
		}

		#endregion
	} // Transactions

    public class TransactionException : Exception {
        public TransactionException(string message) : base(message) {
        }
	} // TransactionException

    public class CommitException : TransactionException {
        public CommitException(string message) : base(message) {
        }
    } // CommitException

    public class TransactionStateException : TransactionException {
        public TransactionStateException(string message) : base(message) {
        }
    } // TransactionStateException

    #region ComplexTransaction
    /// <summary>
    /// Represents a transaction that contains several independent atomic (sub)transactions
    /// </summary>
    public class ComplexTransaction : Transaction, ITransaction {
        #region Member variables
        /// <summary>
        /// Begin and Clear are declared with new, so calls through a Transaction-typed reference
        /// run the base versions, while calls through ITransaction reach these because the class
        /// lists ITransaction again.
        /// </summary>
        private ITransactions _transactions = new Transactions();
        #endregion

        #region Constructors
        public ComplexTransaction(IObject owner) : base(owner) {
        }
        #endregion

        #region Methods

        #region Begin
        /// <summary>
        /// Initiates the transaction.
        /// </summary>
        public new void Begin() {
            base.Begin();
            _transactions.Clear();
        } // Begin
        #endregion
	
        #region Commit
        /// <summary>
        /// Commits the transaction
        /// </summary>
		public void Commit() {
            BeginCommit();            
			// With no sub-transactions the loop is skipped and EndCommit(true) runs at once.
			foreach (ITransaction transaction in _transactions) {
				try {
					transaction.Commit();
                    // A child that reports Error without throwing counts as a failure, just like
                    // an exception; the children before it have already committed.
                    if (transaction.State == TransactionState.Error) {
                        EndCommit(false);
                        return;
                    }
				}
				catch (Exception e) {
					Tracer.Write(e);
					EndCommit(false);
                    return;
				}
			} // foreach

            EndCommit(true);
		} // Commit
        #endregion

	    #region Clear
		/// <summary>
		/// Clears the transaction.
		/// </summary>
		public new void Clear() {
			// Children are cleared first, while they are still reachable through the list.
			foreach (ITransaction transaction in _transactions) transaction.Clear();
			_transactions.Clear();
			base.Clear();
		} // Clear
		#endregion

		#endregion
	
		#region Properties

		#region Transactions
        /// <summary>
        /// Gets Sub transactions list.
        /// </summary>
		public ITransactions Transactions {
			get {return _transactions;}
		}
	    #endregion

		#endregion
	} // ComplexTransaction
    #endregion
} // namespace
