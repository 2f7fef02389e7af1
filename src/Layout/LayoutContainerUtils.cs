/*
 * Static helpers for a layout container. They clear or set its error text at SevLevel.Empty, build
 * a localized error from a model's resource data, and add an http scheme to bare URLs.
 */
using System;
using Brironix.UISigma.Behaviour;

namespace Brironix.UISigma.Layout {
	/// <summary>
	/// Summary description for LayoutContainerUtils.
	/// </summary>
	public class LayoutContainerUtils {
		public LayoutContainerUtils() {
		}

		public static void CleanError(ILayoutContainer objLC) {
			objLC.SetError("", SevLevel.Empty);
		}

		public static void SetError(ILayoutContainer objLC, string strDescription) {
			objLC.SetError(strDescription, SevLevel.Empty);
		}

		public static void SetLayoutError(ILayoutContainer objLC, ItemSet objModel, string strMdl, 
String strRscID, 
			int iNumber, 
			object[] objParams) {		
			RscData rscData = objModel.FindRscData();

			// The text is looked up by module, resource ID and number in the user's language,
			// which is taken from the model's usrlan parameter.
			string strDescription = rscData.GetByRef(strMdl, RscType.LNG, strRscID, objModel.Params["usrlan"], iNumber);
			try {
				strDescription = String.Format(strDescription, objParams);
			}catch{} //In case of a wrong number of parameters, we simply use the raw description
			
			objLC.SetError(strDescription, SevLevel.Empty);
		}

		public static string MakeAbsoluteUrl(string strUrl) {
			// The scheme test ignores case, so a value starting with HTTPS is kept as is, while a
			// bare host name gets the http prefix; strUrl must not be null, because StartsWith is
			// called on it.
			if(!strUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !strUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
				strUrl = "http://" + strUrl;
			}
			return(strUrl);
		}  //MakeAbsoluteUrl
	}
}
