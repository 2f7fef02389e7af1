/*
 * Runs without a server and covers the behaviour layer's transactions, its installation-property
 * lookups and its basic objects. The nested Counter records its calls, so method-call transactions
 * show whether their work took effect, whether run alone or grouped in a complex transaction.
 * Transactions expect Begin before Commit or Rollback. A failing member leaves both itself and its
 * group in the Error state until Clear is called. The object test sends a property's and an item's
 * ValueChanged events into one shared log string, so the expected text depends on the order of the
 * assignments.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Brironix.UISigma.Behaviour;
using Xunit;

namespace Brironix.UISigma.Tests
{
	public class BasicObjectTests
	{
		/// <summary>
		/// The owner of a method call transaction.
		/// </summary>
		public class Counter : Object
		{
			/// <summary>
			/// Counts the runs of Count. The tests read it to see whether a committed call really
			/// ran.
			/// </summary>
			public int Calls = 0;

			public void Count()
			{
				Calls++;
			}

			public void Fail()
			{
				// Throws a CommitException, so a method-call transaction built on Fail ends in the
				// Error state when it is committed.
				throw new CommitException("fails");
			}
		}

		private static ITransaction Call(Counter objCounter, string strMethod)
		{
			// Finds the method by name through reflection on Counter and passes an empty argument
			// array, because Count and Fail take no parameters.
			return new MethodCallTransaction(objCounter, typeof(Counter).GetMethod(strMethod), new object[0]);
		}

		// J13: run transactions.
		[Fact]
		public void RunsTransactions()
		{
			Counter objCounter = new Counter();
			ITransaction objSimple = new Transaction(objCounter);
			objSimple.Begin();
			Assert.Equal(TransactionState.InProgress, objSimple.State);
			// A second Begin while the transaction is InProgress must throw. After Commit the
			// state is back to Initial, so a Rollback with nothing begun throws as well.
			Assert.Throws<TransactionStateException>(() => objSimple.Begin());
			objSimple.Commit();
			Assert.Equal(TransactionState.Initial, objSimple.State);
			Assert.Throws<TransactionStateException>(() => objSimple.Rollback());

			ComplexTransaction objComplex = new ComplexTransaction(objCounter);
			objComplex.Begin();
			for (int i = 0; i < 2; i++)
			{
				ITransaction objCall = Call(objCounter, "Count");
				// Each call is begun before it goes into the group, so the group's Commit runs
				// both calls and the counter reaches 2.
				objCall.Begin();
				objComplex.Transactions.Insert(objCall);
			}
			objComplex.Commit();
			Assert.Equal(2, objCounter.Calls);
			Assert.Equal(TransactionState.Initial, objComplex.State);
		}

		[Fact]
		public void ASubTransactionsFailureFailsTheWhole()
		{
			Counter objCounter = new Counter();
			ComplexTransaction objComplex = new ComplexTransaction(objCounter);
			objComplex.Begin();
			ITransaction objFail = Call(objCounter, "Fail");
			// The failing call is queued first. The counter must still be 0 afterwards, even
			// though a Count call was queued too.
			foreach (ITransaction objCall in new ITransaction[] { objFail, Call(objCounter, "Count") })
			{
				objCall.Begin();
				objComplex.Transactions.Insert(objCall);
			}
			objComplex.Commit();
			Assert.Equal(TransactionState.Error, objFail.State);
			Assert.Equal(TransactionState.Error, objComplex.State);
			Assert.Equal(0, objCounter.Calls);
			// Clear returns the failed group to Initial and empties its Transactions list.
			objComplex.Clear();
			Assert.Equal(TransactionState.Initial, objComplex.State);
			Assert.Empty(objComplex.Transactions);
		}

		private static ScaPCtxBase.BOContext NewContext(ScaAppLogon.ScaUserContext objUserContext)
		{
			// Wraps the given user context in a BO context built from fixed codes; the lookups
			// below only receive it.
			return new ScaPCtxBase.BOContext("C1", "2026", "U7", "jdoe", "ENG", objUserContext);
		}

		// J14: read installation properties.
		[Fact]
		public void ReadsInstallationProperties()
		{
			ScaAppLogon.ScaUserContext objUserContext = new ScaAppLogon.ScaUserContext("John Doe", null);
			// Indices 22 and 21 get different hosts, so the asserts show which index each lookup
			// reads.
			objUserContext.InstallationProperties[22] = "schemas.local";
			objUserContext.InstallationProperties[21] = "monitor.local";
			Assert.Equal("schemas.local", InstallPropUtilities.GetTaskMonitorSchemaHost(NewContext(objUserContext)));
			// The web DS reference puts the host between an http scheme and a trailing webds path.
			Assert.Equal("http://monitor.local/webds/", InstallPropUtilities.GetTaskMonitorWebDSReference(objUserContext));
		}

		[Fact]
		public void AMissingInstallationPropertyFallsBackToTheDefaultHost()
		{
			// The default host is used for an empty user context, for an argument that is not a BO
			// context at all, and for a null user context.
			Assert.Equal("scshost", InstallPropUtilities.GetTaskMonitorSchemaHost(NewContext(new ScaAppLogon.ScaUserContext("", null))));
			Assert.Equal("scshost", InstallPropUtilities.GetTaskMonitorSchemaHost(new object()));
			Assert.Equal("http://scshost/webds/", InstallPropUtilities.GetTaskMonitorWebDSReference(null));
		}

		// J15: use the basic objects.
		[Fact]
		public void UsesTheBasicObjects()
		{
			OrderForm objForm = new OrderForm(new NameValueCollection());
			IProperty objProperty = new Property("Colour", objForm);
			string strChanges = "";
			((Property)objProperty).ValueChanged += delegate(IProperty objSender, object objOld, object objNew) { strChanges += objOld + ">" + objNew + ";"; };
			// Setting the same value twice raises ValueChanged only once. The new property's old
			// value is empty, so the log starts with ">red;".
			objProperty.Value = "red";
			objProperty.Value = "red";
			Assert.Equal(">red;", strChanges);
			IProperties objProperties = new Properties(objForm);
			((Properties)objProperties).Add(objProperty);
			Assert.Equal("red", objProperties["Colour"].Value);
			// PathName joins the owner form's name and the property's name with a slash.
			Assert.Equal("OrderForm/Colour", objProperties["Colour"].PathName);
			Assert.Null(objProperties["Size"]);

			IItems objItems = new Items();
			IItem objFirst = objItems.Create("First");
			IItem objSecond = new Item("Second");
			// Insert with a second argument places Second before First. Second lands at index 0
			// while First can still be found by name, and an unknown name gives null.
			objItems.Insert(objSecond, objFirst);
			Assert.Same(objSecond, ((Items)objItems)[0]);
			Assert.Same(objFirst, objItems["First"]);
			Assert.Null(objItems["Third"]);

			IMyItem objBase = new ItemBase("Base");
			objBase.Val = 5;
			// While the item's action transaction is in progress, the new Val is held back. Reads
			// still give 5 until Commit applies 6.
			objBase.ActionTransaction.Begin();
			objBase.Val = 6;
			Assert.Equal(5, objBase.Val);
			objBase.ActionTransaction.Commit();
			Assert.Equal(6, objBase.Val);

			Item objNumber = objForm.Item("Number");
			objNumber.Value = "A1";
			// This handler writes to the same log as the property handler. A1 was set before
			// subscribing, so only the change from A1 to A2 is added.
			objNumber.ValueChanged += delegate(IItem objItem, ValueChangedEventArgs e) { strChanges += e.Old + ">" + e.New + ";"; };
			objNumber.Value = "A2";
			Assert.Equal(">red;A1>A2;", strChanges);
			// OnValidate does not pass on the handler's exception. It becomes one FatalError on
			// the item, carrying the exception's message, and the form lists the item among its
			// error items.
			objNumber.Validate += delegate(object sender, ItemValidateEventArgs e) { throw new System.Exception("handler broke"); };
			objNumber.OnValidate(null, new ItemValidateEventArgs(false));
			IError objError = (IError)((IMyItem)objNumber).Errors.Cast<object>().Single();
			Assert.Equal("handler broke", objError.ToString());
			Assert.Same(SevLevel.FatalError, objError.Level);
			Assert.True(((IModel)objForm).ErrorItems.Contains(objNumber));
		}
	}
}
