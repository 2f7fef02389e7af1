// An order-entry form program on the library: it reads orders from the ERP server (here the
// stand-in, started on a free 127.0.0.1 port), validates a value, locks and prints an order.
using System;
using System.Collections.Specialized;
using System.IO;
using Brironix.UISigma.Behaviour;
using Brironix.UISigma.Stubs;

namespace Brironix.UISigma.Examples
{
	/// <summary>
	/// The order-entry form: a customer filter and the list of the customer's orders.
	/// </summary>
	public class OrderEntryForm : ModelBase
	{
		/// <summary>
		/// Both members read the document with data id "Orders": Customer at /Orders/Customer and
		/// the list at /Orders/Order, whose OrderLine items read Number and Status relative to each
		/// order.
		/// </summary>
		public OrderEntryForm(NameValueCollection objParams) : base(objParams)
		{
			Add("Customer", new Item("Customer"), "Orders", "/Orders/Customer", true);
			ItemSetList objOrders = new ItemSetList("Orders");
			objOrders.Add(new OrderLine(objParams, this));
			Add("Orders", objOrders, "Orders", "/Orders/Order", true);
			// Binding is passed on to ScaBind, and the list's handler also passes which operation
			// and which row index the event is for.
			objOrders.DataBinding += delegate(object sender, ItemSetListEventArgs e) { objOrders.ScaBind(e.OperType, e.Index); };
			Item objCustomer = Item("Customer");
			objCustomer.DataBinding += delegate(object sender, EventArgs e) { ScaBind(objCustomer); };
		}

		/// <summary>
		/// ModelBase keeps the collection it is given, so the clone shares this form's parameter
		/// object and does not get a copy of it.
		/// </summary>
		public override ItemSet CloneItemSet()
		{
			return new OrderEntryForm(Params);
		}
	}

	/// <summary>
	/// One order of the list.
	/// </summary>
	public class OrderLine : ItemSet
	{
		public OrderLine(NameValueCollection objParams, ModelBase objModel) : base(objModel)
		{
			Params = objParams;
			Add("Number", new Item("Number"), "Orders", "Number", true);
			Add("Status", new Item("Status"), "Orders", "Status", true);
			Item objNumber = Item("Number");
			objNumber.DataBinding += delegate(object sender, EventArgs e) { ScaBind(objNumber); };
		}

		public override ItemSet CloneItemSet()
		{
			// GetModel keeps the clone attached to the same form model as this line.
			return new OrderLine(Params, GetModel());
		}
	}

	public class Program
	{
		public static void Main(string[] args)
		{
			ScaServer objServer = new ScaServer(Path.Combine(AppContext.BaseDirectory, "data"));
			string strSvr = objServer.Start(0);
			Console.WriteLine("ERP server (stand-in): " + strSvr);

			bool blnRegistered = DocumentSchemas.RegisterSchemaEx("Orders", "http://scshost/Schemas/Brironix/1.1/Order.xsd", new Uri(strSvr).Authority);
			Console.WriteLine("Order schema registered: " + blnRegistered);

			NameValueCollection objParams = new NameValueCollection();
			objParams["svr"] = strSvr;
			// ModelBase passes usrlan on as the language of the server's error texts.
			objParams["usrlan"] = "ENG";
			objParams["usr"] = "jdoe";
			OrderEntryForm objForm = new OrderEntryForm(objParams);
			Item objCustomer = objForm.Item("Customer");
			// These use the same layout as ModelBase's lock request: the root name with its
			// namespace, then a Customer element with text ACME inside Orders. The server's data
			// manager keeps only the records whose child of each filled element's name has the
			// same text, which here means Customer equals ACME.
			string[] objRoot = { "Orders", "xmlns=http://www.brironix.com/Order/1.1", "" };
			string[] objAcme = { "Orders", "Tag", "Customer", "ACME" };

			SevLevel objSev = objForm.ScaCall(null, objCustomer, "Orders", "Orders", CallType.ScaDES, "Order Manager", 2, 1, null, objRoot, objAcme);
			// This runs after the call so that the items take the data the call returned, and the
			// paging is read only after that.
			objForm.ScaBind(objForm, "Orders");
			PagingInfo objPaging = objForm.FindXmlDataInfo("Orders").PagingInfo;
			Console.WriteLine("Orders of ACME, page " + objPaging.CurrentPage + " of " + objPaging.PageCount + " (" + objPaging.RecCount + " orders), errors: " + (objSev.IsEmpty() ? "none" : objCustomer.ErrSumDescr));
			ItemSetList objOrders = objForm.ItemSetList("Orders");
			for (int i = 0; i < objOrders.Count; i++)
				Console.WriteLine("  " + objOrders[i].Item("Number").Value + "  " + objOrders[i].Item("Status").Value);

			Item objNumber = objOrders[0].Item("Number");
			objNumber.AddRestrictions("Orders", "/Order/Number");
			objForm.PutValue(objNumber, "A12", true);
			// The document value is read back only when the check left no error. The path goes
			// through the msg:msg/msg:req/msg:dta envelope to the Number of the first Order.
			Console.WriteLine("Number 'A12': " + (objNumber.ErrSumSev.IsEmpty() ? "accepted, the document holds " + objForm.FindXmlDataInfo("Orders").GetValue("/msg:msg/msg:req/msg:dta/_:Orders/_:Order[1]/_:Number") : objNumber.ErrSumDescr));
			objForm.PutValue(objNumber, "12a", true);
			Console.WriteLine("Number '12a': refused: " + objNumber.ErrSumDescr.Replace("\n", " / "));

			// The server keeps one key per record. The second request asks for A1 under K2 while
			// K1 holds it, so the server refuses it and the error text lands on objOther.
			Console.WriteLine("Lock A1 under K1: " + objForm.ScaLock(objCustomer, "A1", "K1"));
			Item objOther = objOrders[1].Item("Number");
			Console.WriteLine("Lock A1 under K2: " + objForm.ScaLock(objOther, "A1", "K2") + " " + objOther.ErrSumDescr.Trim().Replace("\r\n", " / "));

			objForm.RestrictionErrors.Clear();
			objForm.ScaPrint(objCustomer, "Orders", "Order Manager", "Print Manager", "SO/Reports/OrderList", 60, 2, "PDF", null, null, objRoot, objAcme);
			PrintMonitor objMonitor = objForm.PrintMonitor;
			Console.WriteLine("Print session " + objMonitor.PrintSessionID + ": " + objMonitor.State + ", " + objMonitor.TotalRecCount + " records");
			// Each status request moves the session on. The ready records grow by the batch size
			// up to the total, and then the state passes through report data ready to print ready.
			// With 3 records and a batch of 2, the counts read 0/3, 2/3 and 3/3 before the two
			// later states.
			while (objMonitor.State != PrintingState.PrintReady)
			{
				objMonitor = PrintStatusPolling.GetSessState(objForm.PrintMonitor, objParams);
				Console.WriteLine("  " + objMonitor.State + ": " + objMonitor.ReadyRecCount + "/" + objMonitor.TotalRecCount + (objMonitor.FileUrls.Count > 0 ? " " + objMonitor.FileUrls[0] : ""));
			}
			// Closing the listener makes the server thread's wait for a request fail, and that
			// ends its loop.
			objServer.Stop();
		}
	}
}
