/*
 * Looks up the logins recorded in metadata for a named person and returns each login's user ID
 * paired with its authentication domain name. GetLoginsForUser builds a Person search through
 * BuildPersonSearch, embeds it in an XMLSelect template, asks the provider for Person objects, and
 * reads the Logins association of the first one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Security;

using log4net;

using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Metadata.Utilities;
using GARRETRA.EC.Utilities.Misc;
using GARRETRA.EC.Utilities.RMP;

namespace GARRETRA.EC.Directory.Metadata
{
    public static class HelperClasses
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns an empty read-only list when the name cannot be quoted or no Person matches;
        /// when several match, only the first is used. A login with no Domain association gets an
        /// empty domain string.
        /// </summary>
        public static ReadOnlyCollection<Tuple<string, string>> GetLoginsForUser(
            OMSProvider provider, string userName)
        {
            List<Tuple<string, string>> logins = new List<Tuple<string, string>>();
            var search = BuildPersonSearch(userName);
            if (search == null)
            {
                s_Logger.DebugFormat("Called GetLoginsForUser but user name {0} cannot be expressed in a metadata search.", userName);
                return logins.AsReadOnly();
            }
            const string template = @"<XMLSelect search=""{0}""/>" +
                @"<Templates>" +
                  @"<Person Name="""" Desc="""" DisplayName="""" UsageVersion="""">" +
                    @"<Logins/>" +
                  @"</Person>" +
                  @"<Login Id="""" Name="""" UserID="""">" +
                    @"<Domain/>" +
                  @"</Login>" +
                  @"<AuthenticationDomain Name="""" />" +
                @"</Templates>";
            // The search goes inside the search attribute, so it is XML-escaped; for example, a
            // double quote chosen by BuildPersonSearch becomes &quot; here.
            var parms = string.Format(template, SecurityElement.Escape(search));
            IOMSObject factory = provider;
            var objs = factory.GetObjects("Person", parms);
            if (objs.Count == 0)
            {
                s_Logger.DebugFormat("Called GetLoginsForUser but user named {0} not found in metadata.", userName);
            }
            else
            {
                if (objs.Count > 1)
                {
                    s_Logger.DebugFormat("Called GetLoginsForUser, but multiple Person objects found for user named {0}. First being used."
                        , userName);
                }
                var person = objs[0];
                foreach (var login in person.Associations.ContainsKey("Logins") ? person.Associations["Logins"].Objects : new Collection<OMSObject>())
                {
                    var uid = login.Attributes["UserID"];
                    var domain = "";
                    if (login.Associations.ContainsKey("Domain") &&
                        login.Associations["Domain"].Objects.Count > 0)
                    {
                        domain = login.Associations["Domain"].Objects[0].Name;
                    }
                    logins.Add(new Tuple<string, string>(uid, domain));
                }
            }
            return logins.AsReadOnly();
        }

        private static string BuildPersonSearch(string userName)
        {
            // A null name is treated as empty, so it searches for Person[@Name=''].
            var name = userName ?? string.Empty;
            bool hasSingle = name.IndexOf('\'') >= 0;
            bool hasDouble = name.IndexOf('"') >= 0;
            // Uses whichever quote the name lacks: Smith becomes Person[@Name='Smith'] and O'Brien
            // becomes Person[@Name="O'Brien"]. A name containing both kinds of quote cannot be
            // written this way, so null is returned.
            if (hasSingle && hasDouble)
            {
                return null;
            }
            string quote = hasSingle ? "\"" : "'";
            return "Person[@Name=" + quote + name + quote + "]";
        }
    }
}
