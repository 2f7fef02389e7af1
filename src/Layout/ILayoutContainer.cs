/*
 * Declares the host surface that forms use for error display, printing, query parameters, filters
 * and field metadata, closing, and starting actions. It also reports whether it runs as a Windows
 * form or a web form.
 */
#region Using directives
using System.Collections.Specialized;
using Brironix.UISigma.Behaviour;
#endregion

namespace Brironix.UISigma.Layout {
	#region ILayoutContainer
	public interface ILayoutContainer {
		void SetError(string strDescription);
		void SetError(string strDescription, SevLevel sevLevel);
		void SetError(object objControl, string strDescription, SevLevel objSevLevel);
		string PrintExportFormat {get;}
        void Print(PrintMonitor monitor, ScaPrintObject obj);
		NameValueCollection Params {get;}
		GenericQueryMode QueryMode {get;}
		QueryFilter QueryFilter {get;}
		void SetFieldInfo(QueryStructure objQueryStructure);
		void LayoutActiveForm();
		void CloseOk();
		void CloseCancel();
		string DumpControlSets();
		bool ScaStartAction(bool NoAction,string sCode,string sMenuParam,int nType,string[] param,string sName,bool bRunInNewSession);
		bool IsWinForm();
		bool IsWebForm();
	} // ILayoutContainer
	#endregion
} // namespace
