/*
 * Covers an order form's jobs: registering schemas and WSDL and reading field restrictions from
 * them, validating item values, binding items into the XML data document, security and licence
 * checks, and loading language resources. Each test builds a fresh OrderForm from the shared
 * server fixture's parameters and checks results through the form's items, its error lists and the
 * nodes of its Order data. The registration tests use their own data IDs, so they do not replace
 * the Order registration that the validation tests use.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Brironix.UISigma.Behaviour;
using Brironix.UISigma.Layout;
using Xunit;

namespace Brironix.UISigma.Tests
{
	/// <summary>
	/// Shares the server fixture with the other server tests, which run one at a time within the
	/// collection.
	/// </summary>
	[Collection("server")]
	public class FormJobTests
	{
		/// <summary>
		/// The Order element inside the request envelope's data, matched with the _ prefix used for
		/// the order namespace.
		/// </summary>
		private const string OrderPath = "/msg:msg/msg:req/msg:dta/_:Order";
		private ServerFixture m_objServer;

		public FormJobTests(ServerFixture objServer)
		{
			m_objServer = objServer;
		}

		private OrderForm NewForm()
		{
			return new OrderForm(m_objServer.Params());
		}

		private static XmlNode OrderNode(OrderForm objForm)
		{
			// Reads the node straight from the form's Order data, so tests can inspect the XML
			// that the bindings wrote.
			return objForm.FindXmlDataInfo("Order").SelectSingleNode(OrderPath);
		}

		// J2: register schemas and take restrictions from them.
		[Fact]
		public void RegistersSchemasAndTakesRestrictions()
		{
			// The order schema includes its types from scshost; the registration compiles only
			// when the include was fetched from the stand-in.
			Assert.True(DocumentSchemas.RegisterSchemaEx("J2Order", ServerFixture.OrderSchema, m_objServer.Host));
			// Each item reads the facets of the element at its path. Number gets lengths, a
			// pattern and required, while Discount gets numeric facets and is not required when
			// empty.
			Item objNumber = new Item("Number");
			Assert.True(objNumber.AddRestrictions("J2Order", "/Order/Number"));
			Assert.Equal(2, objNumber.MinLength);
			Assert.Equal(8, objNumber.MaxLength);
			Assert.Equal("[A-Z][0-9]+", objNumber.Patterns[0]);
			Assert.True(objNumber.RequiredWhenEmpty);
			Item objDiscount = new Item("Discount");
			objDiscount.AddRestrictions("J2Order", "/Order/Discount");
			Assert.Equal(50, objDiscount.MaxInclusive);
			Assert.Equal(4, objDiscount.TotalDigits);
			Assert.Equal(2, objDiscount.FractionDigits);
			Assert.False(objDiscount.RequiredWhenEmpty);
			Item objCustomer = new Item("Customer");
			Assert.True(objCustomer.AddRestrictions("J2Order", "/Order/Customer"));
			Assert.Equal(4, objCustomer.Length);
			Item objStatus = new Item("Status");
			objStatus.AddRestrictions("J2Order", "/Order/Status");
			// Enumeration keeps the schema's order of values.
			Assert.Equal(new object[] { "Open", "Closed" }, objStatus.Enumeration.ToArray());
			Item objCurrency = new Item("Currency");
			// A third argument picks an attribute of the element at the path instead of a child
			// element.
			Assert.True(objCurrency.AddRestrictions("J2Order", "/Order", "currency"));
			Assert.Equal(3, objCurrency.Length);
			Assert.True(objCurrency.RequiredWhenEmpty);

			ItemSetList objLines = new ItemSetList("Lines");
			// For a list, AddRestrictions reads the element's occurrence bounds instead of value
			// facets.
			Assert.True(objLines.AddRestrictions("J2Order", "/Order/Line"));
			Assert.Equal(1, objLines.MinOccurs);
			Assert.Equal(10, objLines.MaxOccurs);

			OrderForm objForm = NewForm();
			// The root spec carries the data ID, the namespace, the schema location and the host.
			// The specs after it follow the request's shape, and the items they name receive the
			// matching restrictions.
			objForm.AddScaReqDataRestrictions(new string[] { "Order", "xmlns=http://www.brironix.com/Order/1.1", ServerFixture.OrderSchema, m_objServer.Host },
				new string[] { "Order", "Tag", "Number", "Number" }, new string[] { "Order", "Tag", "Line" }, new string[] { "Line", "Attribute", "No", "Qty" },
				new string[] { "Order", "Attribute", "currency", "Currency" });
			Assert.Equal(8, objForm.Item("Number").MaxLength);
			Assert.Equal(3, objForm.Item("Currency").Length);
			Assert.True(objForm.Item("Qty").RequiredWhenEmpty);
			OrderForm objListForm = NewForm();
			// Under an Orders root the Line spec still resolves, and Qty still becomes required.
			objListForm.AddScaReqDataRestrictions(new string[] { "Orders", "xmlns=http://www.brironix.com/Order/1.1", ServerFixture.OrderSchema, m_objServer.Host },
				new string[] { "Order", "Tag", "Line" }, new string[] { "Line", "Attribute", "No", "Qty" });
			Assert.True(objListForm.Item("Qty").RequiredWhenEmpty);

			// The invoice schema and its types include each other; the invoice has an attribute group.
			Assert.True(DocumentSchemas.RegisterSchemaEx("J2Invoice", "http://scshost/Schemas/Brironix/1.1/Invoice.xsd", m_objServer.Host));
			Item objAmount = new Item("Amount");
			Assert.True(objAmount.AddRestrictions("J2Invoice", "/Invoice/Amount"));
			Assert.Equal(9, objAmount.TotalDigits);
			Assert.True(new Item("InvoiceCurrency").AddRestrictions("J2Invoice", "/Invoice", "currency"));
			// The types schema registers on its own as well and yields a schema manager.
			Assert.True(DocumentSchemas.RegisterSchemaEx("J2Types", "http://scshost/Schemas/Brironix/1.1/OrderTypes.xsd", m_objServer.Host));
			Assert.NotNull(DocumentSchemas.GetSlManager("J2Types"));

			// Both data IDs share the WSDL's types, so a restriction read under EchoOut is found.
			// A namespace registered on EchoIn shows up through EchoOut's namespace manager.
			Assert.True(DocumentSchemas.RegisterWSDLEx(new StringCollection { "EchoIn", "EchoOut" }, "http://scshost/wsdl/Echo.wsdl", null, m_objServer.Host));
			Item objText = new Item("Text");
			Assert.True(objText.AddRestrictions("EchoOut", "/EchoRequest/Text"));
			Assert.Equal(20, objText.MaxLength);
			DocumentSchemas.RegisterNamespace("EchoIn", "e", "urn:brironix-com:echo");
			Assert.Equal("urn:brironix-com:echo", DocumentSchemas.GetNsManager("EchoOut").LookupNamespace("e"));
		}

		[Fact]
		public void AnUnknownSchemaOrDataIDGivesFalse()
		{
			// Unknown data IDs and a schema that cannot be loaded give false, while
			// RegisterNamespace on an unknown ID throws.
			Assert.False(new Item("X").AddRestrictions("NoSuchData", "/Order/Number"));
			Assert.False(new ItemSetList("X").AddRestrictions("NoSuchData", "/Order/Line"));
			Assert.False(DocumentSchemas.RegisterSchemaEx("Missing", "http://scshost/Schemas/None.xsd", m_objServer.Host));
			Assert.Throws<System.Exception>(() => DocumentSchemas.RegisterNamespace("NoSuchData", "e", "urn:x"));
		}

		// J3: validate an item's value.
		[Fact]
		public void ValidatesAnItemsValue()
		{
			OrderForm objForm = NewForm();
			Item objNumber = objForm.Item("Number");
			objNumber.AddRestrictions("Order", "/Order/Number");
			// A value that fails the pattern gives FatalError with two lines: the facet's message,
			// then the item's refusal. The item joins the form's error items, and the Order data
			// gets a restriction error.
			objForm.PutValue(objNumber, "xA12", true);
			Assert.Same(SevLevel.FatalError, objNumber.ErrSumSev);
			Assert.Equal("The value does not match the pattern '[A-Z][0-9]+'.\nItem 'Number': the value 'xA12' is not accepted.", objNumber.ErrSumDescr);
			Assert.True(((IModel)objForm).ErrorItems.Contains(objNumber));
			Assert.False(objForm.RestrictionErrors.IsEmpty("Order"));
			// With that restriction error pending, a call on the Order data throws CustomException
			// and flags the item.
			CustomException objRefused = Assert.Throws<CustomException>(() => objForm.ScaCall(null, objNumber, "Order", "Order", CallType.ScaDES, "Order Manager", 0, 0, null, new string[0][]));
			Assert.True(objNumber.IsRestrictionOnRequestError);

			Item objCustomer = objForm.Item("Customer");
			ArrayList objSeen = new ArrayList();
			// The first handler sets NextDelegate, and the log shows it running right after that
			// handler.
			ItemValidateEventHandler objFirst = delegate(object sender, ItemValidateEventArgs e) { objSeen.Add("first"); e.NextDelegate = delegate(object s, ItemValidateEventArgs a) { objSeen.Add("next"); }; };
			ItemValidateEventHandler objValidate = delegate(object sender, ItemValidateEventArgs e) { objSeen.Add("validate"); };
			objCustomer.UserChange += objFirst;
			objCustomer.DefaultUserChange += objFirst;
			objCustomer.Validate += objValidate;
			objCustomer.DefaultValidate += objValidate;
			// Across the PutValue and the two OnValidate calls the log holds four entries, so not
			// every subscribed handler runs on every call. The valid value leaves no error and is
			// written under the Customer element.
			objForm.PutValue(objCustomer, "ACME", true);
			objCustomer.OnValidate(this, new ItemValidateEventArgs(true));
			objCustomer.OnValidate(this, new ItemValidateEventArgs(true));
			Assert.Equal(new object[] { "validate", "first", "next", "validate" }, objSeen.ToArray());
			Assert.True(objCustomer.ErrSumSev.IsEmpty());
			Assert.Equal("ACME", objForm.FindXmlDataInfo("Order").GetValue(OrderPath + "/_:Customer"));
		}

		[Fact]
		public void AnEmptyValueForAnIntItemIsATypeError()
		{
			OrderForm objForm = NewForm();
			Item objQty = objForm.Item("Qty");
			// With the type set to int, an empty string is still checked and fails as a type
			// error.
			objQty.Type = "int";
			objQty.Value = "5";
			objForm.PutValue(objQty, "", true);
			Assert.Same(SevLevel.FatalError, objQty.ErrSumSev);
			Assert.StartsWith("The value is not of the type 'int'.", objQty.ErrSumDescr);
		}

		[Fact]
		public void UpdateValidatesEveryItemAndWaitsForTheActionTransaction()
		{
			OrderForm objForm = NewForm();
			Item objNumber = objForm.Item("Number");
			objNumber.AddRestrictions("Order", "/Order/Number");
			objNumber.Value = "lower";
			((IModel)objForm).Update();
			Assert.Same(SevLevel.FatalError, objNumber.ErrSumSev);

			Item objCustomer = objForm.Item("Customer");
			objCustomer.Type = "int";
			objCustomer.Value = "abc";
			// While the item's action transaction is in progress, Update leaves no error. The type
			// error shows up only at Commit, after which the transaction is back to Initial.
			ComplexTransaction objAction = (ComplexTransaction)((IObject)objCustomer).ActionTransaction;
			objAction.Begin();
			((IMyItem)objCustomer).Update();
			Assert.True(objCustomer.ErrSumSev.IsEmpty());
			objAction.Commit();
			Assert.Same(SevLevel.FatalError, objCustomer.ErrSumSev);
			Assert.Equal(TransactionState.Initial, objAction.State);
		}

		// J4: bind items to the XML data document.
		[Fact]
		public void BindsItemsToTheDataDocument()
		{
			OrderForm objForm = NewForm();
			// The items are written out of order, yet Number ends first and OrderDate last, so
			// element order does not follow write order. Currency becomes an attribute.
			objForm.PutValue(objForm.Item("OrderDate"), "2026-12-14", true);
			objForm.PutValue(objForm.Item("Number"), "A9", true);
			objForm.PutValue(objForm.Item("Currency"), "EUR", true);
			XmlNode objOrder = OrderNode(objForm);
			Assert.Equal("Number", objOrder.FirstChild.LocalName);
			Assert.Equal("OrderDate", objOrder.LastChild.LocalName);
			Assert.Equal("EUR", objOrder.Attributes["currency"].Value);
			Assert.True(objForm.IsXmlTagPresent(objForm.Item("OrderDate")));

			// Putting an empty value removes the element, and DeleteXmlTag removes one directly.
			objForm.PutValue(objForm.Item("OrderDate"), "", true);
			Assert.False(objForm.IsXmlTagPresent(objForm.Item("OrderDate")));
			objForm.DeleteXmlTag(objForm.Item("Number"));
			Assert.False(objForm.IsXmlTagPresent(objForm.Item("Number")));

			ItemSetList objLines = objForm.ItemSetList("Lines");
			// Each Line row binds to its own Line element, and Append and Insert add elements.
			// Removing all three rows still leaves one Line element in the data.
			objForm.PutValue(objLines[0].Item("Product"), "Bolt", true);
			objLines.Append();
			objForm.PutValue(objLines[1].Item("Product"), "Nut", true);
			objLines.Insert(1);
			Assert.Equal(3, objOrder.SelectNodes("*[local-name()='Line']").Count);
			objLines.Remove(2);
			objLines.Remove(1);
			objLines.Remove(0);
			Assert.Single(objOrder.SelectNodes("*[local-name()='Line']"));

			// ScaBind brings the list back to the single Line in the data, which still holds Bolt.
			// UnBind then clears the bound values to empty strings.
			objLines.Append(false);
			objLines.Append(false);
			objForm.ScaBind(objForm, "Order");
			Assert.Single(objLines);
			Assert.Equal("Bolt", objLines[0].Item("Product").Value);
			Assert.Equal("EUR", objForm.Item("Currency").Value);
			objForm.UnBind("Order");
			Assert.Equal("", objForm.Item("Currency").Value);
			Assert.Equal("", objLines[0].Item("Product").Value);
		}

		[Fact]
		public void AValueThatFailsTheXsdTypeCheckIsAnError()
		{
			OrderForm objForm = NewForm();
			Item objDate = objForm.Item("OrderDate");
			// An invalid date is a LogicError rather than a FatalError, and the message quotes the
			// value.
			objForm.PutValue(objDate, "2026-13-45", true);
			Assert.Same(SevLevel.LogicError, objDate.ErrSumSev);
			Assert.Equal("Not an XML date (yyyy-MM-dd): \"2026-13-45\".", objDate.ErrSumDescr);

			OrderForm objWinForm = NewForm();
			TestLayout objLayout = new TestLayout();
			// With a WinForm layout, the error goes to the layout's Error and the item stays free
			// of errors.
			objLayout.WinForm = true;
			objWinForm.LayoutContainer = objLayout;
			objWinForm.PutValue(objWinForm.Item("OrderDate"), "soon", true);
			Assert.Equal("Not an XML date (yyyy-MM-dd): \"soon\".", objLayout.Error);
			Assert.True(objWinForm.Item("OrderDate").ErrSumSev.IsEmpty());
		}

		// J9: apply security and the licence.
		[Fact]
		public void AppliesSecurityAndTheLicence()
		{
			OrderForm objForm = NewForm();
			Item objNumber = objForm.Item("Number");
			Item objCustomer = objForm.Item("Customer");
			// BindSecurity fetches permissions for the items' read and modify IDs and returns null
			// on success. An unknown ID has no entry.
			objNumber.ReadID = "R-NUMBER";
			objNumber.ModifyID = "M-NUMBER";
			objCustomer.ModifyID = "M-CUSTOMER";
			Assert.Null(objForm.BindSecurity());
			Assert.Equal("2", objForm.Permissions["R-NUMBER"]);
			Assert.Null(objForm.Permissions["UNKNOWN"]);
			// Permissions act only once SecurityEnabled is true: Number stays editable and
			// Customer becomes read-only.
			objForm.SecurityEnabled = true;
			Assert.False(objNumber.ReadOnly);
			Assert.True(objCustomer.ReadOnly);
			// CheckLicense returns null, yet the licence is invalid, and the items end up hidden;
			// Customer stays hidden after security is switched off.
			Assert.Null(objForm.CheckLicense("ORDERS"));
			Assert.False(objForm.IsLicenseValid);
			Assert.False(objNumber.Visible);
			objForm.SecurityEnabled = false;
			Assert.False(objCustomer.Visible);
		}

		[Fact]
		public void SecurityAndLicenceNeedTheServer()
		{
			OrderForm objForm = new OrderForm(new NameValueCollection());
			// Without svr, both calls return an error object naming the missing parameter instead
			// of throwing.
			Assert.Equal("Server is not specified - 'svr' parameter is missing.", objForm.BindSecurity().ToString());
			Assert.Equal("Server is not specified - 'svr' parameter is missing.", objForm.CheckLicense("ORDERS").ToString());
			// Starts a loopback listener to get a free port and stops it again, so svr points at a
			// port with nothing listening and BindSecurity reports a web server error.
			TcpListener objClosed = new TcpListener(IPAddress.Loopback, 0);
			objClosed.Start();
			objForm.Params["svr"] = "http://127.0.0.1:" + ((IPEndPoint)objClosed.LocalEndpoint).Port + "/";
			objClosed.Stop();
			Assert.StartsWith("Web server error: ", objForm.BindSecurity().ToString());
		}

		// J10: load language resources.
		[Fact]
		public void LoadsLanguageResources()
		{
			OrderForm objForm = NewForm();
			RscData objRsc = objForm.RscDataStorage;
			// Load returns null on success. GetByRef returns the string for a number, or an empty
			// string for an unknown number.
			Assert.Null(objRsc.Load("SO", RscType.LNG, "ORDERFORM", "ENG"));
			Assert.Equal("Order number", objRsc.GetByRef("SO", RscType.LNG, "ORDERFORM", "ENG", 1));
			Assert.Equal("", objRsc.GetByRef("SO", RscType.LNG, "ORDERFORM", "ENG", 99));
			Assert.Single(objRsc);
			// MultiLoad adds two more resources, which brings the storage to three.
			Assert.Null(objRsc.MultiLoad(new TypedRsc[] { new TypedRsc(RscType.UAH, "SO", "ORDERFORM", "ENG"), new TypedRsc(RscType.LNG, "SY", "UIBEHAVIOUR", "ENG") }));
			Assert.Equal(3, objRsc.Count);
			Assert.Equal("Source: ", objRsc.GetByRef("SY", RscType.LNG, "UIBEHAVIOUR", "ENG", 16));

			LanRsc objLan = new LanRsc(objRsc, "SO", "ORDERFORM", "ENG");
			// FormatString fills the placeholders of the resource string at that number, and uses
			// the given default when the number has no string.
			Assert.Equal("The order A1 is locked by jdoe.", objLan.FormatString(4, "default {0}", "A1", "jdoe"));
			Assert.Equal("default A1", objLan.FormatString(40, "default {0}", "A1"));

			// The item's entries leave some fields empty, and RscBinding still resolves them into
			// a value and a help text, so the missing parts come from the form's entries.
			objForm.Rsc[0] = new Rsc("SO", "ORDERFORM", "ENG");
			objForm.Rsc[1] = new Rsc("SO", "ORDERFORM", "ENG");
			Item objQty = objForm.ItemSetList("Lines")[0].Item("Qty");
			objQty.Rsc[0] = new Rsc("", "", "", 3);
			objQty.Rsc[1] = new Rsc("SO", "", "", 2);
			objQty.RscBinding();
			Assert.Equal("Quantity", objQty.Value);
			Assert.Equal("The customer's four-letter code.", objQty.Help);

			TestLayout objLayout = new TestLayout();
			// Formats resource string 4 with the two arguments and hands the result to the
			// layout's Error.
			LayoutContainerUtils.SetLayoutError(objLayout, objForm, "SO", "ORDERFORM", 4, new object[] { "B7", "ann" });
			Assert.Equal("The order B7 is locked by ann.", objLayout.Error);
			// Adds an http scheme only when the URL has none, and recognises a scheme in any
			// letter case.
			Assert.Equal("http://scs/a", LayoutContainerUtils.MakeAbsoluteUrl("scs/a"));
			Assert.Equal("https://scs/a", LayoutContainerUtils.MakeAbsoluteUrl("https://scs/a"));
			Assert.Equal("HTTP://scs/a", LayoutContainerUtils.MakeAbsoluteUrl("HTTP://scs/a"));
		}
	}
}
