/*
 * Tests the form model through OrderForm: looking items and row lists up by name, walking and
 * dumping the model, keeping it in a Models collection, choosing a row by position, the
 * placeholder row of the lines list, and a launched sub-form's outputs and close calls. Each test
 * builds its own form with empty parameters, so no test shares state with another.
 */
using System.Collections;
using System.Collections.Specialized;
using Brironix.UISigma.Behaviour;
using Xunit;

namespace Brironix.UISigma.Tests
{
	public class ModelTests
	{
		private static OrderForm NewForm()
		{
			// An empty parameter collection is enough here, because these tests only touch the
			// model in memory.
			return new OrderForm(new NameValueCollection());
		}

		// J1: build a form model and find in it.
		[Fact]
		public void BuildsAModelAndFindsInIt()
		{
			OrderForm objForm = NewForm();
			IModel objModel = objForm;
			objForm.Item("Number").Value = "A1";
			Assert.Equal("OrderForm", objModel.Name);
			Assert.Same(objForm.GetItem("Customer"), objModel.FindItem("Customer"));
			Assert.Same(objForm.GetItemSetList("Lines"), objModel.FindItemSetList("Lines"));
			// Items of the first row can be reached from the form itself, and the form returns the
			// very same object as the row does.
			Assert.Same(objForm.ItemSetList("Lines")[0].GetItem("Qty"), objForm.GetItem("Qty"));
			// With an empty position, Find called from a row still reaches the form by the model's
			// name.
			Assert.Same(objForm, objForm.ItemSetList("Lines")[0].Find("OrderForm", new SortedList()));
			Assert.Throws<ItemNotFoundException>(() => objForm.Item("Nothing"));
			Assert.Throws<ItemSetNotFoundException>(() => objForm.ItemSetList("Nothing"));

			ArrayList objNames = new ArrayList();
			foreach (IItem objItem in new ModelItems(objForm))
				objNames.Add(objItem.Name);
			// Six is the four order items plus the seed row's Product and Qty. The Lines list
			// itself is not counted as an item.
			Assert.Equal(6, objNames.Count);
			Assert.True(objNames.Contains("Qty"));

			string strDump = objModel.Dump();
			Assert.StartsWith("OrderForm\n", strDump);
			// The dump shows each item's value in quotes, here the value set above.
			Assert.Contains("Number[   ] = 'A1'", strDump);
			Assert.Contains("Lines\n0\n", strDump);

			IModels objModels = new Models();
			objModels.Insert(objForm, null);
			Assert.Same(objForm, objModels["OrderForm"]);
			Assert.True(objModels.Contains(objForm));
			// A second form with the same name is not contained, so Contains is expected to
			// compare instances rather than names.
			Assert.False(objModels.Contains(NewForm()));
		}

		[Fact]
		public void FindDescendsTheRowThatThePositionNames()
		{
			OrderForm objForm = NewForm();
			ItemSetList objLines = objForm.ItemSetList("Lines");
			objLines.Append();
			SortedList objPosition = new SortedList();
			objPosition["Lines"] = 1;
			// Position 1 under the key "Lines" selects the appended second row.
			Assert.Same(objLines[1].GetItem("Qty"), objForm.Find("Qty", objPosition));
			objPosition["Lines"] = 7;
			// Position 7 is past both rows, and the test expects Find to fall back to row 0.
			Assert.Same(objLines[0].GetItem("Qty"), objForm.Find("Qty", objPosition));
		}

		[Fact]
		public void TheListKeepsAPlaceholderRow()
		{
			OrderForm objForm = NewForm();
			ItemSetList objLines = objForm.ItemSetList("Lines");
			IItemSetList objList = objLines;
			// The list holds one seed row from the start, yet seen as IItemSetList it reports zero
			// rows and refuses index 0.
			Assert.Equal(0, objList.Count);
			Assert.Throws<System.IndexOutOfRangeException>(() => objList[0]);

			objLines.Append();
			objLines.Insert(1);
			// One seed row, plus the appended row, plus the inserted row, gives 3, so the concrete
			// Count includes the placeholder.
			Assert.Equal(3, objLines.Count);
			Assert.IsType<LineSet>(objLines[1]);
			objLines[2].GetItem("Product").Value = "P3";

			objLines.Remove(0);
			objLines.Remove(0);
			// After two removals at index 0, the third row has moved to index 0.
			Assert.Equal("P3", objLines[0].GetItem("Product").Value);
			objLines.Remove(0);
			// Removing the last real row still leaves one row behind: a fresh placeholder with an
			// empty Product, while the interface count drops back to 0.
			Assert.Single(objLines);
			Assert.Equal(0, objList.Count);
			Assert.Equal("", objLines[0].GetItem("Product").Value);
			Assert.True(objForm.IsChangingState);
		}

		// J12: launch a sub-form and take its results.
		[Fact]
		public void LaunchesASubFormAndTakesItsResults()
		{
			OrderForm objForm = NewForm();
			TestLayout objLayout = new TestLayout();
			objForm.LayoutContainer = objLayout;
			Item objCustomer = objForm.Item("Customer");
			ItemSet objRow = objForm.ItemSetList("Lines")[0];
			int intUserChanges = 0;
			ItemValidateEventHandler objHandler = delegate(object sender, ItemValidateEventArgs e) { intUserChanges++; };
			objCustomer.UserChange += objHandler;
			// One handler is attached to both events, so the count below shows that closing raised
			// only one of them.
			objCustomer.DefaultUserChange += objHandler;

			LaunchForm objLaunch = new LaunchForm("CustomerSearch", "SY", objCustomer, true, false);
			objLaunch.Outputs["CustomerCode"] = objCustomer;
			objRow.CurrentLaunchForm = objLaunch;
			objRow.LaunchForms.Add(objLaunch);
			// A launch form set on a row is also seen through the form.
			Assert.Same(objLaunch, objForm.CurrentLaunchForm);
			Assert.Single(objForm.LaunchForms);

			NameValueCollection objResults = new NameValueCollection();
			objResults["CustomerCode"] = "C042";
			// ApplyOutput copies each result key found in Outputs into its mapped item and returns
			// true.
			Assert.True(objLaunch.ApplyOutput(objResults));
			Assert.Equal("C042", objCustomer.Value);
			// An empty result set applies nothing and returns false.
			Assert.False(objLaunch.ApplyOutput(new Hashtable()));

			Assert.True(objLaunch.OnCloseForm(true));
			Assert.Equal(1, intUserChanges);
			Assert.False(objLaunch.OnCloseForm(false));
			// A launch built with the other flag pair returns false on close even when closing
			// with true.
			Assert.False(new LaunchForm("X", "SY", objCustomer, false, true).OnCloseForm(true));

			// CloseOk and CloseCancel on a row reach the layout container set on the form.
			objRow.CloseOk();
			Assert.Equal("ok", objLayout.Closed);
			objRow.CloseCancel();
			Assert.Equal("cancel", objLayout.Closed);
		}
	}
}
