namespace GARRETRA.EC.Directory
{
    /// <summary>
    /// This class defines the REST Service names as they appear in the XML directory.
    /// </summary>
    public static class RESTServiceNames
    {
        /// <summary>
        /// The alert registration service name is used to list, create and destroy all the alert registrations of a particular user.
        /// </summary>
        public static readonly string AlertRegistrationService = "AlertRegistrationService REST";

        /// <summary>
        /// The authentication service name is used to authenticate user.
        /// </summary>
        public static readonly string AuthenticationService = "AuthenticationService REST";

        /// <summary>
        /// The configuration service name is used to get the list of configurations available.
        /// </summary>
        public static readonly string ConfigurationService = "ConfigurationService REST";

        /// <summary>
        /// The comment service name is used to list, read, create, update and delete comments, as well as to list, read and add attachments.
        /// </summary>
        public static readonly string CommentService = "CommentService REST";

        /// <summary>
        /// The content alert registration service name is used to list, create and destroy alert registrations for a particular content.
        /// </summary>
        public static readonly string ContentAlertRegistrationService = "ContentAlertRegistrationService REST";

        /// <summary>
        /// This service uses the userid and password to logon and create a user session used by the other services in the system.
        /// </summary>
        public static readonly string LogonTicketService = "LogonTicketService REST";

        public static readonly string NotificationService = "NotificationService REST";

        /// <summary>
        /// The notification type service name is used to list all the notification types available.
        /// </summary>
        public static readonly string NotificationTypeService = "NotificationTypeService REST";

        /// <summary>
        /// The object type identifier service name is used to list all the object types available.
        /// </summary>
        public static readonly string ObjectTypeIdentifierService = "ObjectTypeIdentifierService REST";
    }
}
