// Stand-in for the SASOMI type library (the metadata server's IOMI, ISecurity_1_1 and IServer interfaces).
// The metadata server can't be had: MetadataServer.Connect opens a small working repository instead,
// loaded from the XML file that the SASOMI_REPOSITORY environment setting names (see Repository.cs); the connections
// of one process share it and take turns on it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace SASOMI
{
    public interface IOMI
    {
        int GetRepositories(out string repositories, int flags, string options);
        int GetMetadataObjects(string reposId, string type, out string objects, string ns, int flags, string options);
        int GetMetadata(string inMetadata, out string outMetadata, string ns, int flags, string options);
        int AddMetadata(string inMetadata, string reposId, out string outMetadata, string ns, int flags, string options);
        int UpdateMetadata(string inMetadata, out string outMetadata, string ns, int flags, string options);
        int DeleteMetadata(string inMetadata, out string outMetadata, string ns, int flags, string options);
        int DoRequest(string inRequest, out string outResponse);
    }

    public interface ISecurity_1_1
    {
        void IsAuthorized(string context, string objectIdentifier, string permission, out string role, out bool authorized);
    }

    public interface ISecurityAdmin
    {
    }

    public interface IServer
    {
        int Status(string inStatus, out string outStatus, string options);
    }

    /// <summary>Opens connections to the repository stand-in and keeps the one-time passwords it issued.</summary>
    public static class MetadataServer
    {
        /// <summary>Class identifier of the metadata server, as the client's ServerDef names it.</summary>
        public const string ClassIdentifier = "0217E202-B560-11DB-AD91-001083FF6836";
        /// <summary>Environment setting holding the repository file path.</summary>
        public const string RepositorySetting = "SASOMI_REPOSITORY";

        private static readonly Dictionary<string, string> s_OneTimePasswords = new Dictionary<string, string>();

        public static object Connect(string host, int port, string userid, string password)
        {
            string path = Environment.GetEnvironmentVariable(RepositorySetting);
            if (String.IsNullOrEmpty(path))
            {
                throw new COMException("No metadata repository configured (" + RepositorySetting + ")", unchecked((int)0x800706BA));
            }
            Repository repository = Repository.Open(path);
            lock (repository)
            {
                if (!repository.Serves(host, port))
                {
                    throw new COMException(String.Format("The metadata server is unavailable at {0}:{1}", host, port), unchecked((int)0x800706BA));
                }
                bool iwa = String.IsNullOrEmpty(userid);
                string user = iwa ? Environment.UserName : userid;
                XElement login = repository.FindLogin(user);
                // Here the password is compared with the Password attribute of the user's Login,
                // or redeemed as a one-time password. The metadata server instead has its host's
                // authentication provider check it.
                if (!iwa && !RedeemOneTimePassword(user, password) && (login == null || (string)login.Attribute("Password") != password))
                {
                    throw new COMException("Logon failure: unknown user name or bad password", unchecked((int)0x8007052E));
                }
                return new Connection(repository, user, repository.PersonOf(login));
            }
        }

        internal static string IssueOneTimePassword(string user)
        {
            string password = "otp" + Guid.NewGuid().ToString("N");
            lock (s_OneTimePasswords)
                s_OneTimePasswords[password] = user;
            return password;
        }

        /// <summary>True once for each password issued to user; used by the connection and the token service.</summary>
        public static bool RedeemOneTimePassword(string user, string password)
        {
            lock (s_OneTimePasswords)
            {
                string owner;
                return password != null && s_OneTimePasswords.TryGetValue(password, out owner)
                    && String.Equals(owner, user, StringComparison.OrdinalIgnoreCase) && s_OneTimePasswords.Remove(password);
            }
        }
    }

    /// <summary>One client connection: a user on the repository.</summary>
    internal sealed class Connection : IOMI, ISecurity_1_1, ISecurityAdmin, IServer, GARRETRACombridge.ICombridgeConnection
    {
        private readonly Repository m_Repository;
        private readonly string m_User;
        private readonly string m_PersonId;

        internal Connection(Repository repository, string user, string personId)
        {
            m_Repository = repository;
            m_User = user;
            m_PersonId = personId;
        }

        public int GetRepositories(out string repositories, int flags, string options)
        {
            lock (m_Repository)
            {
                repositories = new XElement("Repositories", new XElement("Repository", new XAttribute("Id", m_Repository.Id),
                    new XAttribute("Name", m_Repository.Name))).ToString(SaveOptions.DisableFormatting);
                return 0;
            }
        }

        /// <summary>
        /// reposId and ns are not used here: the single repository is searched whatever reposId
        /// holds. The metadata server searches only the repository that reposId identifies.
        /// </summary>
        public int GetMetadataObjects(string reposId, string type, out string objects, string ns, int flags, string options)
        {
            lock (m_Repository)
            {
                objects = m_Repository.GetMetadataObjects(type, flags, options).ToString(SaveOptions.DisableFormatting);
                return 0;
            }
        }

        public int GetMetadata(string inMetadata, out string outMetadata, string ns, int flags, string options)
        {
            lock (m_Repository)
            {
                outMetadata = m_Repository.GetMetadata(XElement.Parse(inMetadata), flags, options).ToString(SaveOptions.DisableFormatting);
                return 0;
            }
        }

        public int AddMetadata(string inMetadata, string reposId, out string outMetadata, string ns, int flags, string options)
        {
            lock (m_Repository)
            {
                outMetadata = m_Repository.Write(XElement.Parse(inMetadata), reposId, false).ToString(SaveOptions.DisableFormatting);
                return 0;
            }
        }

        public int UpdateMetadata(string inMetadata, out string outMetadata, string ns, int flags, string options)
        {
            lock (m_Repository)
            {
                outMetadata = m_Repository.Write(XElement.Parse(inMetadata), null, true).ToString(SaveOptions.DisableFormatting);
                return 0;
            }
        }

        public int DeleteMetadata(string inMetadata, out string outMetadata, string ns, int flags, string options)
        {
            lock (m_Repository)
            {
                XElement input = XElement.Parse(inMetadata);
                m_Repository.Delete(Repository.IdOf(input));
                outMetadata = inMetadata;
                return 0;
            }
        }

        public int DoRequest(string inRequest, out string outResponse)
        {
            lock (m_Repository)
            {
                outResponse = m_Repository.DoRequest(XElement.Parse(inRequest), m_PersonId).ToString(SaveOptions.DisableFormatting);
                return 0;
            }
        }

        public void IsAuthorized(string context, string objectIdentifier, string permission, out string role, out bool authorized)
        {
            lock (m_Repository)
            {
                // objectIdentifier is "OMSOBJ:Class/Id"
                string id = objectIdentifier.Substring(objectIdentifier.IndexOf('/') + 1);
                role = String.Empty;
                authorized = m_Repository.IsAuthorized(id, permission, m_PersonId);
            }
        }

        public int Status(string inStatus, out string outStatus, string options)
        {
            lock (m_Repository)
            {
                outStatus = new XElement("Status", new XAttribute("State", "ONLINE"), new XAttribute("Repository", m_Repository.Name),
                    new XAttribute("Objects", m_Repository.Count), new XAttribute("User", m_User)).ToString(SaveOptions.DisableFormatting);
                return 0;
            }
        }

        public void GetNewID(string userid, out string newUserID, out string newEncodedPassword)
        {
            newUserID = String.IsNullOrEmpty(userid) ? m_User : userid;
            newEncodedPassword = MetadataServer.IssueOneTimePassword(newUserID);
        }
    }
}
