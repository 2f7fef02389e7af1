/*
 * Tests the model's server calls: paged data requests, server errors, session-context requests,
 * generic queries, outside web services, printing with status polling, and record locks.
 * OrderListForm and OrderRow declare the bindings; each Add names an item, a data ID and the XPath
 * it binds to. Every test builds a fresh form through NewForm, which takes its parameters from the
 * shared server fixture and attaches a BO context. Calls read that context when they fill their
 * parameters and requests. The constructor registers the schemas and the WSDL the calls rely on,
 * fetched through the fixture's host.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using Brironix.UISigma.Behaviour;
using Brironix.UISigma.Layout;
using Xunit;

namespace Brironix.UISigma.Tests
{
	/// <summary>
	/// A form that lists orders: the manager's records fill its rows.
	/// </summary>
	public class OrderListForm : ModelBase
	{
		public OrderListForm(NameValueCollection objParams) : base(objParams)
		{
			Add("Filter", new Item("Filter"));
			// Filter has no data binding. Result is bound to the Customer element of the Orders
			// data and Query to the generic query response root, so calls have an item to report
			// their errors on.
			Add("Result", new Item("Result"), "Orders", "/Orders/Customer");
			Add("Query", new Item("Query"), "Query", "/GenericQueryResponse");
			// The list starts with a single OrderRow and is bound to every Order element of the
			// Orders data.
			ItemSetList objOrders = new ItemSetList("Orders");
			objOrders.Add(new OrderRow(objParams, this));
			Add("Orders", objOrders, "Orders", "/Orders/Order");
		}

		public override ItemSet CloneItemSet()
		{
			// A clone rebuilds the whole form from the same parameters, so it gets fresh items
			// with the same bindings.
			return new OrderListForm(Params);
		}
	}

	public class OrderRow : ItemSet
	{
		public OrderRow(NameValueCollection objParams, ModelBase objModel) : base(objModel)
		{
			// Params is set here because the base constructor takes only the model. Number's path
			// is relative, read inside each Order element.
			Params = objParams;
			Add("Number", new Item("Number"), "Orders", "Number");
		}

		public override ItemSet CloneItemSet()
		{
			// The clone joins the same model as the row it was made from.
			return new OrderRow(Params, GetModel());
		}
	}

	/// <summary>
	/// The server collection shares one ServerFixture, and xUnit runs the tests of one collection
	/// one at a time, so they do not interleave on the server's state.
	/// </summary>
	[Collection("server")]
	public class DataCallTests
	{
		/// <summary>
		/// Root specs for requests: the element name, then its namespace, then an empty third
		/// field. The Orders root writes its namespace as an xmlns= pair, while the query root
		/// gives the bare URI.
		/// </summary>
		private static readonly string[] OrdersRoot = { "Orders", "xmlns=http://www.brironix.com/Order/1.1", "" };
		private static readonly string[] QueryRoot = { "GenericQueryRequest", "http://www.syrarel.net/GenericQueryRequest/1.1", "" };
		private ServerFixture m_objServer;

		public DataCallTests(ServerFixture objServer)
		{
			m_objServer = objServer;
			// Registers by data ID: Orders uses the fixture's order schema, Session and Query use
			// schema paths on the default host, and the Echo WSDL serves both web-service data
			// IDs.
			DocumentSchemas.RegisterSchemaEx("Orders", ServerFixture.OrderSchema, objServer.Host);
			DocumentSchemas.RegisterSchemaEx("Session", "http://scshost/Schemas/Syrarel/1.1/SessionContext.xsd", objServer.Host);
			DocumentSchemas.RegisterSchemaEx("Query", "http://scshost/Schemas/Syrarel/1.1/GenericQueryResponse.xsd", objServer.Host);
			DocumentSchemas.RegisterWSDLEx(new StringCollection { "EchoIn", "EchoOut" }, "http://scshost/wsdl/Echo.wsdl", null, objServer.Host);
		}

		private OrderListForm NewForm()
		{
			OrderListForm objForm = new OrderListForm(m_objServer.Params());
			// The two hashtables become the company's accounting dimensions. The session test
			// reads index 1 and gets the second one's short name.
			ScaAppLogon.CompanyInfo objCompany = new ScaAppLogon.CompanyInfo(
				new Hashtable { { "Name", "Cost centre" }, { "ShortName", "CC" } }, new Hashtable { { "Name", "Project" }, { "ShortName", "PRJ" } });
			objForm.BOContext = new ScaPCtxBase.BOContext("C1", "2026", "U7", "jdoe", "ENG", new ScaAppLogon.ScaUserContext("John Doe", objCompany));
			return objForm;
		}

		private static string Numbers(ItemSetList objList)
		{
			// Joins each row's Number with spaces and trims the trailing one, so rows A1 and A2
			// give "A1 A2" and an empty list gives "".
			string strNumbers = "";
			for (int i = 0; i < objList.Count; i++)
				strNumbers += objList[i].Item("Number").Value + " ";
			return strNumbers.Trim();
		}

		// J5: call the server for data.
		[Fact]
		public void CallsTheServerForData()
		{
			OrderListForm objForm = NewForm();
			Item objResult = objForm.Item("Result");
			string[] objAcme = { "Orders", "Tag", "Customer", "ACME" };
			// Asks for page 1 at two records per page with a customer filter. Three orders match,
			// so PageCount is 2 and the first page holds A1 and A2.
			Assert.True(objForm.ScaCall(null, objResult, "Orders", "Orders", CallType.ScaDES, "Order Manager", 2, 1, null, OrdersRoot, objAcme).IsEmpty());
			// The call writes the BO context's codes and its language into BCtxImg, separated by
			// semicolons, leaving out the user name.
			Assert.Equal("C1;2026;U7;ENG", objForm.Params["BCtxImg"]);
			// The rows are checked only after ScaBind has copied the response into the Orders
			// list.
			objForm.ScaBind(objForm, "Orders");
			Assert.Equal("A1 A2", Numbers(objForm.ItemSetList("Orders")));
			PagingInfo objPaging = objForm.FindXmlDataInfo("Orders").PagingInfo;
			Assert.Equal(3, objPaging.RecCount);
			Assert.Equal(2, objPaging.PageCount);
			Assert.Equal(1, objPaging.CurrentPage);
			Assert.False(objPaging.IsEof);
			string strQueryID = objPaging.QueryID;

			// Page 2 returns the remaining order and sets IsEof. The same PagingInfo object is
			// updated, and the query ID stays the same across pages.
			objForm.ScaCall(null, objResult, "Orders", "Orders", CallType.ScaDES, "Order Manager", 2, 2, null, OrdersRoot, objAcme);
			objForm.ScaBind(objForm, "Orders");
			Assert.Equal("A3", Numbers(objForm.ItemSetList("Orders")));
			Assert.Equal(2, objPaging.CurrentPage);
			Assert.True(objPaging.IsEof);
			Assert.Equal(strQueryID, objPaging.QueryID);

			objForm.Item("Filter").Value = "GLOB";
			// The bindings line up with the two request arrays. The null entry faces the root, and
			// the Filter binding fills the null Customer value, so the request asks for GLOB.
			ScaCallObject objCall = new ScaCallObject("Orders", CallType.ScaDES, "Order Manager",
				new BindingObject[] { null, new BindingObject("Filter") }, 0, 0, OrdersRoot, new string[] { "Orders", "Tag", "Customer", null });
			Assert.True(objCall.Execute(null, objForm, objResult).IsEmpty());
			objForm.ScaBind(objForm, "Orders");
			Assert.Equal("B7", Numbers(objForm.ItemSetList("Orders")));
			// This binding reads the Customer of the first Order in the current Orders data. After
			// the GLOB call that customer is GLOB, so B7 comes back again.
			objCall = new ScaCallObject("Orders", CallType.ScaDES, "Order Manager",
				new BindingObject[] { null, new BindingObject("Orders", "/Orders/Order[1]/Customer") }, 0, 0, OrdersRoot, new string[] { "Orders", "Tag", "Customer", null });
			objCall.Execute(null, objForm, objResult);
			objForm.ScaBind(objForm, "Orders");
			Assert.Equal("B7", Numbers(objForm.ItemSetList("Orders")));
		}

		[Fact]
		public void TheServersErrorsLandOnTheItem()
		{
			OrderListForm objForm = NewForm();
			Item objResult = objForm.Item("Result");
			// An unknown manager tag gives FatalError. The server's error lands on the item as
			// number, severity, description and source lines, each ending in CRLF with a blank
			// line after them, and its number goes into ErrNumSet.
			Assert.Same(SevLevel.FatalError, objForm.ScaCall(null, objResult, "Orders", "Orders", CallType.ScaDES, "Nobody", 0, 0, null, OrdersRoot));
			Assert.Equal("Error number: 1\r\nSeverity: FatalError\r\nDescription: No manager answers the tag 'Nobody'.\r\nSource: ScaServer\r\n\r\n", objResult.ErrSumDescr);
			Assert.Equal("1", objResult.ErrNumSet[0]);

			// Without the language parameter the call throws CustomException instead of returning
			// a severity, yet the message still reaches the item.
			objForm.Params.Remove("usrlan");
			CustomException objError = Assert.Throws<CustomException>(() => objForm.ScaCall(null, objResult, "Orders", "Orders", CallType.ScaDES, "Order Manager", 0, 0, null, OrdersRoot));
			Assert.StartsWith("Parameter 'usrlan' is missing.", objResult.ErrSumDescr);
		}

		[Fact]
		public void ASessionContextRequestIsBuiltFromTheBOContext()
		{
			OrderListForm objForm = NewForm();
			// The ScaReq call succeeds even without svr. The request data it builds carries the BO
			// context's company code, the user's full name and the dimensions.
			objForm.Params.Remove("svr");
			Assert.True(objForm.ScaCall(null, objForm.Item("Result"), "Session", "Session", CallType.ScaReq, null, 0, 0, null, new string[0][]).IsEmpty());
			XmlDataInfo objSession = objForm.FindXmlDataInfo("Session");
			// The paths use the msg prefix for the envelope and the _ prefix for the schema's
			// namespace. The Note data below has no namespace and is addressed without a prefix.
			string strInfo = "/msg:msg/msg:req/msg:dta/_:SessionContext/";
			Assert.Equal("C1", objSession.GetValue(strInfo + "_:CompanyInfo/_:Code"));
			Assert.Equal("John Doe", objSession.GetValue(strInfo + "_:UserInfo/_:FullName"));
			Assert.Equal("PRJ", objSession.GetValue(strInfo + "_:CompanyInfo/_:AccDims/_:AccDim[@index='1']/_:ShortName"));

			// Request data with no namespace, for a data ID with no schema.
			Assert.True(objForm.ScaCall(null, objForm.Item("Filter"), "Note", "Note", CallType.ScaReq, "Notes", 0, 0, null,
				new string[] { "Note", "", "" }, new string[] { "Note", "Tag", "Text", "hi" }).IsEmpty());
			Assert.Equal("hi", objForm.FindXmlDataInfo("Note").GetValue("/msg:msg/msg:req/msg:dta/Note/Text"));
		}

		// J6: run a generic query.
		[Fact]
		public void RunsAGenericQuery()
		{
			OrderListForm objForm = NewForm();
			Item objQuery = objForm.Item("Query");
			// TestLayout receives the query's results. In FieldInfoRequest mode the call fills
			// FieldInfo, and in QueryWithFilter mode it sends the layout's Filter.
			TestLayout objLayout = new TestLayout();
			string[] objCustomers = { "GenericQueryRequest", "Tag", "Query", "Customers" };
			objLayout.Mode = GenericQueryMode.FieldInfoRequest;
			// The query is chosen by the name in the request element. Four fields come back, and
			// the first is described as the customer code.
			Assert.True(objForm.ScaCall(objLayout, objQuery, "Query", "Query", CallType.ScaDES, "UI Generic Query", 1, 0, null, QueryRoot, objCustomers).IsEmpty());
			Assert.Equal(4, objLayout.FieldInfo.Count);
			Assert.Equal("Customer code", objLayout.FieldInfo[0].Description);

			objLayout.Mode = GenericQueryMode.QueryWithFilter;
			objLayout.Filter = new QueryFilter();
			// The field is addressed by its number here and by its name (Credit) below. Page 2 at
			// one row per page is the last page, so IsEOF is true.
			objLayout.Filter.Add(new SearchCondition("3", "contains", "Lyon"));
			objForm.ScaCall(objLayout, objQuery, "Query", "Query", CallType.ScaDES, "UI Generic Query", 1, 2, null, QueryRoot, objCustomers);
			DataTable objTable = new DataTable();
			// Fills the table's columns and rows and puts the query description into its extended
			// properties. The item's value also becomes that description.
			objQuery.FillGenericQueryTable(objTable);
			Assert.Equal(4, objTable.Columns.Count);
			Assert.Equal("INIT", objTable.Rows[0]["Code"]);
			Assert.Single(objTable.Rows);
			Assert.Equal("Customers", objTable.ExtendedProperties["QueryDescription"]);
			Assert.Equal("Customers", objQuery.Value);
			Assert.Equal(true, objTable.ExtendedProperties["IsEOF"]);

			objLayout.Filter = new QueryFilter();
			objLayout.Filter.Add(new SearchCondition("Credit", "between", "1000", "20000"));
			// Page 0 with a between filter puts ACME first and leaves more rows to come, so IsEOF
			// is false. The same table is reused.
			objForm.ScaCall(objLayout, objQuery, "Query", "Query", CallType.ScaDES, "UI Generic Query", 1, 0, null, QueryRoot, objCustomers);
			objQuery.FillGenericQueryTable(objTable);
			Assert.Equal("ACME", objTable.Rows[0]["Code"]);
			Assert.Equal(false, objTable.ExtendedProperties["IsEOF"]);
		}

		[Fact]
		public void AQueryTheServerLacksIsAnError()
		{
			OrderListForm objForm = NewForm();
			TestLayout objLayout = new TestLayout();
			objLayout.Mode = GenericQueryMode.FieldInfoRequest;
			Item objQuery = objForm.Item("Query");
			// An unknown query name gives FatalError with the server's message on the item, and
			// the layout's FieldInfo stays null.
			Assert.Same(SevLevel.FatalError, objForm.ScaCall(objLayout, objQuery, "Query", "Query", CallType.ScaDES, "UI Generic Query", 0, 0, null, QueryRoot,
				new string[] { "GenericQueryRequest", "Tag", "Query", "Suppliers" }));
			Assert.Contains("No query named 'Suppliers'.", objQuery.ErrSumDescr);
			Assert.Null(objLayout.FieldInfo);
		}

		// J7: call an outside web service.
		[Fact]
		public void CallsAnOutsideWebService()
		{
			OrderListForm objForm = NewForm();
			Item objResult = objForm.Item("Result");
			// The credentials reach the service as named parameters of the web-service config.
			WebServiceConfig objConfig = new WebServiceConfig("Echo", new ManagerConfig.Param("UserName", "jdoe"), new ManagerConfig.Param("Password", "secret"));
			// The request is a root element with its namespace, then a Text element. The echo
			// service returns the text, which is read back from the EchoOut data.
			string[][] objRequest = { new string[] { "EchoRequest", "urn:brironix-com:echo", "" }, new string[] { "EchoRequest", "Tag", "Text", "hello" } };
			Assert.True(objResult.ScaCallWS("EchoIn", "EchoOut", m_objServer.Server.BaseUrl + "services/echo", "urn:echo", objConfig, objRequest).IsEmpty());
			Assert.Equal("hello", objForm.FindXmlDataInfo("EchoOut").GetValue("/msg:msg/msg:req/msg:dta/_:EchoRequest/_:Text"));

			// A restriction error registered for EchoIn makes the next call throw CustomException,
			// even without the config, and sets IsRestrictionOnRequestError on the item.
			objForm.RestrictionErrors.Add(new string[] { "EchoIn" }, "Text", "Too long.");
			Assert.Throws<CustomException>(() => objResult.ScaCallWS("EchoIn", "EchoOut", m_objServer.Server.BaseUrl + "services/echo", "urn:echo", objRequest));
			Assert.True(objResult.IsRestrictionOnRequestError);
		}

		// J8: print and follow the print session.
		[Fact]
		public void PrintsAndFollowsThePrintSession()
		{
			OrderListForm objForm = NewForm();
			Item objResult = objForm.Item("Result");
			// An unknown data manager tag gives FatalError. The call below, with a customer
			// element and RTF output, starts a session whose monitor reports DataRetrieving and
			// three records.
			Assert.Same(SevLevel.FatalError, objForm.ScaPrint(objResult, "Orders", "Nobody", "Print Manager", "SO/Reports/OrderList", 60, 2, "PDF", "Archive", null, OrdersRoot));
			Assert.True(objForm.ScaPrint(objResult, "Orders", "Order Manager", "Print Manager", "SO/Reports/OrderList", 60, 2, "RTF", "Archive", null,
				OrdersRoot, new string[] { "Orders", "Tag", "Customer", "ACME" }).IsEmpty());
			ModelPrintMonitor objMonitor = objForm.PrintMonitor;
			Assert.Equal(PrintingState.DataRetrieving, objMonitor.State);
			Assert.Equal(3, objMonitor.TotalRecCount);
			ArrayList objStates = new ArrayList();
			PrintMonitor objState;
			// Polls until PrintReady, stopping after 10 polls so a session that never gets ready
			// cannot hang the test. Each poll logs the state, the ready record count and the file
			// count.
			do
			{
				objState = PrintStatusPolling.GetSessState(objMonitor, objForm.Params);
				objStates.Add(objState.State + ":" + objState.ReadyRecCount + ":" + objState.FileUrls.Count);
			}
			while (objState.State != PrintingState.PrintReady && objStates.Count < 10);
			// Expected: two polls while data is retrieved (2 then 3 records ready), then report
			// data ready with one file, then print ready.
			Assert.Equal(new object[] { "DataRetrieving:2:0", "DataRetrieving:3:0", "RepDataReady:0:1", "PrintReady:0:1" }, objStates.ToArray());
			Assert.EndsWith("/OrderList.rtf", objState.FileUrls[0]);
			Assert.Equal(PrintingState.Cancelled, PrintStatusPolling.CancelSession(objMonitor, objForm.Params).State);

			// The parameter-only overload reads the print ID from prnid, and an unknown ID gives
			// SessNotFound.
			objForm.Params["prnid"] = "P-unknown";
			Assert.Equal(PrintingState.SessNotFound, PrintStatusPolling.GetSessState(objForm.Params).State);

			// Wraps the same kind of print call. Without the customer element all four orders are
			// counted, and the report path SO/Reports/OrderList splits into the module, the
			// subdirectory and the document name.
			ScaPrintObject objPrint = new ScaPrintObject(objForm, objResult, "Orders", "Order Manager", "Print Manager", "SO/Reports/OrderList", 60, 5, "", OrdersRoot);
			Assert.True(objPrint.Execute().IsEmpty());
			Assert.Equal(4, objForm.PrintMonitor.TotalRecCount);
			Assert.Equal("OrderList", objPrint.DocName);
			Assert.Equal("SO", objPrint.ModuleName);
			Assert.Equal("Reports", objPrint.DocSubdir);
		}

		// J11: lock and unlock a record.
		[Fact]
		public void LocksAndUnlocksARecord()
		{
			OrderListForm objForm = NewForm();
			Item objFirst = objForm.Item("Result");
			Item objSecond = objForm.Item("Filter");
			// ScaLock returns 0 on success and -1 on refusal. A second key is refused while the
			// first key holds the record, and the reason lands on the item.
			Assert.Equal(0, objForm.ScaLock(objFirst, "ORD-A1", "K1"));
			Assert.Equal(-1, objForm.ScaLock(objSecond, "ORD-A1", "K2"));
			Assert.Contains("The record 'ORD-A1' is locked under another key.", objSecond.ErrSumDescr);
			// After unlocking with K1 the record can be locked under K2, and an unlock with no key
			// also returns 0.
			Assert.Equal(0, objForm.ScaUnlock(objFirst, "ORD-A1", "K1"));
			Assert.Equal(0, objForm.ScaLock(objSecond, "ORD-A1", "K2"));
			Assert.Equal(0, objForm.ScaUnlock(objFirst, "ORD-A1"));

			objForm.Params.Remove("svr");
			// Without svr the lock returns -1, and the item's message names the missing parameter.
			Assert.Equal(-1, objForm.ScaLock(objFirst, "ORD-A1"));
			Assert.Equal("Server is not specified - 'svr' parameter is missing.", objFirst.ErrSumDescr);
		}
	}
}
