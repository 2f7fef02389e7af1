/*
 * Declares a transaction collection that supports a membership test, insertion and clearing.
 */
#region Using directives
using System.Collections;
#endregion

namespace Brironix.UISigma {
	public interface ITransactions : ICollection {
		bool Contains(ITransaction val);
        void Insert(ITransaction val);
        void Clear();
	} // ITransactions
} // namespace
