/*
 * Reads installation properties from a user context and turns them into task-monitor host values.
 * Both host getters fall back to a fixed host-name literal when the property is null or empty. The
 * object overload first pulls the user context out of a server-script business-object context, so
 * any missing link in that chain ends in the fallback host.
 */
namespace Brironix.UISigma
{
    public class InstallPropUtilities
    {
        public enum InstallationProperties
        {
            ipTaskMonitorHost = 21
            , ipTaskMonitorSchemaHost = 22
        }
        /// <summary>
        ///     Will return the string value of the installation property based on 
        ///     the integer passed as an ENUM
        /// </summary>
        public static string GetInstallationProperty(ScaAppLogon.IScaUserContext objUserContext, InstallationProperties ipProp)
        {
            // A null context yields null without a call; the enum value is cast to its int, so
            // ipTaskMonitorSchemaHost is passed as 22.
            object objPropVal = null != objUserContext ? objUserContext.get_InstallationProperty((int)ipProp) : null;
            string strPropVal = null;
            if (null != objPropVal)
                strPropVal = objPropVal.ToString();

            return strPropVal;
        }
        // Takes in the BOContext object from a Server Script and parses out the GetSupportInterface object 
        public static string GetTaskMonitorSchemaHost(object objBOContext)
        {
            // If the argument is not an IBOContext2, or its support interface is not an
            // IScaUserContext, the user context becomes null and GetInstallationProperty returns
            // null, which leads to the fallback host.
            ScaPCtxBase.IBOContext2 objBOContext2 = objBOContext as ScaPCtxBase.IBOContext2;
            ScaAppLogon.IScaUserContext objUserContext = null != objBOContext2 ? objBOContext2.GetSupportInterface(ScaPCtxBase.BOScaLogonSupportEnum.boScaLogon, null) as ScaAppLogon.IScaUserContext : null;
            return GetTaskMonitorSchemaHost(objUserContext);
        }

        public static string GetTaskMonitorSchemaHost(ScaAppLogon.IScaUserContext objUserContext)
        {
            string strHostFromIProp = GetInstallationProperty(objUserContext, InstallationProperties.ipTaskMonitorSchemaHost);
            if( string.IsNullOrEmpty(strHostFromIProp))
            {
                strHostFromIProp = "scshost";
            }
            return strHostFromIProp;
        }
        public static string GetTaskMonitorWebDSReference(ScaAppLogon.IScaUserContext objUserContext)
        {
            // This uses ipTaskMonitorHost, not the schema-host property that
            // GetTaskMonitorSchemaHost reads.
            string strHostFromIProp = GetInstallationProperty(objUserContext, InstallationProperties.ipTaskMonitorHost);
            if (string.IsNullOrEmpty(strHostFromIProp))
            {
                strHostFromIProp = "scshost";
            }
            // Wraps the host in an http URL that ends with a webds path segment and a trailing
            // slash.
            return string.Format("http://{0}/webds/", strHostFromIProp);
        }

    } // class InstallPropUtilities
} // namespace
