/*
 * Declares a transaction bound to an owner, with begin, commit, rollback and clear steps, and a
 * state that moves among initial, in-progress, committing, rolling-back and error values.
 */
#region Using directives
#endregion

namespace Brironix.UISigma {
	#region ITransaction
	public interface ITransaction {
		IObject Owner {get;}
		void Begin();
		void Commit();
		void Rollback();
        void Clear();
		TransactionState State {get;}
	} // ITransaction

    public enum TransactionState {
        Initial = 1,
        InProgress= 2,
        Committing= 3,
        RollingBack = 4,
        Error = 5
    }
    #endregion
} // namespace
