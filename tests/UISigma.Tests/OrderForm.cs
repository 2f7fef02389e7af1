/*
 * Builds the model that the tests run against. OrderForm adds four order items and a Lines list
 * seeded with one LineSet row. Each is added with the group name "Order" and a path into the order
 * document: absolute paths for the form, and paths relative to the line for each row. BindItems
 * makes each item's DataBinding event call the owning OrderForm's Bind, which passes the item to
 * ScaBind. The list passes each row operation and its index to ScaBind. TestLayout stands in for
 * the host container: it records close calls and errors and hands back query settings that a test
 * can set.
 */
using System.Collections;
using System.Collections.Specialized;
using Brironix.UISigma.Behaviour;
using Brironix.UISigma.Layout;

namespace Brironix.UISigma.Tests
{
	/// <summary>
	/// A small form as the library's caller writes it: order items and a list of line rows.
	/// </summary>
	[UniqueId("ORDER-FORM")]
	public class OrderForm : ModelBase
	{
		public OrderForm(NameValueCollection objParams) : base(objParams)
		{
			// "Order" is also the name under which the server fixture registers the order schema.
			Add("Number", new Item("Number"), "Order", "/Order/Number", true);
			Add("Customer", new Item("Customer"), "Order", "/Order/Customer", true);
			Add("OrderDate", new Item("OrderDate"), "Order", "/Order/OrderDate", true);
			// Currency is mapped to an attribute of the order element, not to a child element.
			Add("Currency", new Item("Currency"), "Order", "/Order/@currency", true);
			ItemSetList objLines = new ItemSetList("Lines");
			// The seed row gets the same parameters and this form as its model, and the list keeps
			// it as its placeholder row.
			objLines.Add(new LineSet(objParams, this));
			Add("Lines", objLines, "Order", "/Order/Line", true);
			objLines.DataBinding += delegate(object sender, ItemSetListEventArgs e) { objLines.ScaBind(e.OperType, e.Index); };
			// BindItems only hooks the items already in the set, so it runs after every Add.
			BindItems(this);
		}

		/// <summary>
		/// Writes each item's value into the data document when it changes.
		/// </summary>
		public static void BindItems(ItemSet objSet)
		{
			// Children that are not Item, such as the Lines list, fall out at the as-cast and are
			// skipped.
			foreach (object objChild in (System.Collections.IEnumerable)objSet)
			{
				Item objItem = objChild as Item;
				// The model is looked up when the event fires, and it is cast to OrderForm, so a
				// set that belongs to any other model would throw InvalidCastException.
				if (objItem != null)
					objItem.DataBinding += delegate(object sender, System.EventArgs e) { ((OrderForm)objSet.GetModel()).Bind(objItem); };
			}
		}

		public void Bind(Item objItem)
		{
			ScaBind(objItem);
		}

		public void UnBind(string strDataID)
		{
			ScaUnBind(this, strDataID);
		}

		public override ItemSet CloneItemSet()
		{
			// The clone is a new, empty form built from the same parameters. No values are copied.
			return new OrderForm(Params);
		}
	}

	/// <summary>
	/// One row of the order's lines.
	/// </summary>
	public class LineSet : ItemSet
	{
		/// <summary>
		/// The base constructor takes only the model, so the parameters are assigned next.
		/// </summary>
		public LineSet(NameValueCollection objParams, ModelBase objModel) : base(objModel)
		{
			Params = objParams;
			Add("Product", new Item("Product"), "Order", "Product", true);
			Add("Qty", new Item("Qty"), "Order", "Qty", true);
			// Row items bind through the same path, so their changes also reach the form's Bind.
			OrderForm.BindItems(this);
		}

		public override ItemSet CloneItemSet()
		{
			return new LineSet(Params, GetModel());
		}
	}

	/// <summary>
	/// The host's layout container as a test sees it: it records what the library hands it.
	/// </summary>
	public class TestLayout : ILayoutContainer
	{
		/// <summary>
		/// Closed stays empty until CloseOk or CloseCancel is called, and then holds "ok" or
		/// "cancel".
		/// </summary>
		public string Closed = "";
		public string Error = "";
		public bool WinForm = false;
		public GenericQueryMode Mode = GenericQueryMode.Query;
		public QueryFilter Filter = null;
		public QueryStructure FieldInfo = null;

		public void SetError(string strDescription) { Error = strDescription; }
		/// <summary>
		/// Every SetError overload keeps only the description, and each call overwrites the last
		/// one.
		/// </summary>
		public void SetError(string strDescription, SevLevel sevLevel) { Error = strDescription; }
		public void SetError(object objControl, string strDescription, SevLevel objSevLevel) { Error = strDescription; }
		public string PrintExportFormat { get { return ""; } }
		public void Print(PrintMonitor monitor, ScaPrintObject obj) { }
		public NameValueCollection Params { get { return null; } }
		public GenericQueryMode QueryMode { get { return Mode; } }
		public QueryFilter QueryFilter { get { return Filter; } }
		public void SetFieldInfo(QueryStructure objQueryStructure) { FieldInfo = objQueryStructure; }
		public void LayoutActiveForm() { }
		public void CloseOk() { Closed = "ok"; }
		public void CloseCancel() { Closed = "cancel"; }
		public string DumpControlSets() { return ""; }
		/// <summary>
		/// Starting an action does nothing here and reports false.
		/// </summary>
		public bool ScaStartAction(bool NoAction, string sCode, string sMenuParam, int nType, string[] param, string sName, bool bRunInNewSession) { return false; }
		public bool IsWinForm() { return WinForm; }
		/// <summary>
		/// Web and Win are opposites, both driven by the single WinForm flag.
		/// </summary>
		public bool IsWebForm() { return !WinForm; }
	}
}
