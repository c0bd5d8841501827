using System;

namespace GARRETRA.EG.DataAccess.Credentials
{
    /// <summary>What a set of credentials opens.</summary>
    public enum ResourceType
    {
        GARRETRA,
        File,
        DataSet
    }

    /// <summary>How long credentials given at a prompt are kept: not at all, for this session, or in the user's table.</summary>
    public enum CredentialPersistMode
    {
        NONE,
        SESSION,
        PRIVATE
    }

    /// <summary>A server, file or data set that credentials open.</summary>
    public class Resource
    {
        private readonly string m_ResourceId;
        private readonly string m_ResourceName;
        private readonly ResourceType m_ResourceType;
        private readonly bool m_SessionOnly;

        /// <param name="sessionOnly">credentials of this resource are never written to the user's table</param>
        public Resource(string resourceId, string resourceName, ResourceType resourceType, bool sessionOnly)
        {
            m_ResourceId = resourceId;
            m_ResourceName = resourceName;
            m_ResourceType = resourceType;
            m_SessionOnly = sessionOnly;
        }

        public string ResourceId
        {
            get { return m_ResourceId; }
        }

        public string ResourceName
        {
            get { return m_ResourceName; }
        }

        public ResourceType ResourceType
        {
            get { return m_ResourceType; }
        }

        public bool SessionOnly
        {
            get { return m_SessionOnly; }
        }

        internal string Key
        {
            get { return m_ResourceType + ":" + m_ResourceName; }
        }
    }

    /// <summary>Credentials of a resource.</summary>
    public abstract class Credentials
    {
    }

    /// <summary>A user name and password (servers).</summary>
    public class UserPassCredentials : Credentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>A password alone (project files).</summary>
    public class PassCredentials : Credentials
    {
        public string Password { get; set; }
    }

    /// <summary>The alter, read and write passwords of a data set.</summary>
    public class DataSetCredentials : Credentials
    {
        public string Alter { get; set; }
        public string Read { get; set; }
        public string Write { get; set; }
    }

    /// <summary>No credentials could be had for a resource.</summary>
    public class CredentialException : Exception
    {
        public CredentialException(string message) : base(message)
        {
        }
    }

    /// <summary>A request for the credentials of a resource; the handler sets Credentials, or null to refuse.</summary>
    public class PromptEventArgs : EventArgs
    {
        public PromptEventArgs(Resource resource, Credentials credentials, bool retry)
        {
            Resource = resource;
            Credentials = credentials;
            Retry = retry;
        }

        public Resource Resource { get; private set; }
        public Credentials Credentials { get; set; }
        /// <summary>True when credentials given before were refused.</summary>
        public bool Retry { get; private set; }
    }

    /// <summary>A request for the passwords of a data set.</summary>
    public class DataSetPromptEventArgs : PromptEventArgs
    {
        public DataSetPromptEventArgs(Resource resource, DataSetCredentials credentials, bool retry)
            : base(resource, credentials, retry)
        {
        }
    }

    public delegate void PromptEventHandler(object reserved, PromptEventArgs e);
    public delegate void DataSetPromptEventHandler(object reserved, DataSetPromptEventArgs e);
}
