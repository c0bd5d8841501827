/*
 * Gives static, process-wide access to a REST comment service for commenting on broker objects:
 * adding, updating, replying to and deleting comments, counting them per object, and adding,
 * downloading and deleting attachments. The first constructor call checks the middle tier's WIP
 * and comment service versions, builds the endpoint, opens a session and reads refresh-rate
 * options. Later constructions repeat this only when the broker's provider name changes. Each
 * public method either hands its packed argument array to the base class's Execute or runs the
 * matching private worker. Every worker holds one shared write lock and updates static comment and
 * attachment caches keyed by service ID. On a 401 a worker reopens the session and retries once.
 * After a change it raises RefreshNeeded with the object's service ID.
 */
namespace GARRETRA.EC.Directory
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Net;
    using System.Threading;
    using System.Xml.Linq;
    using GARRETRA.EC.Utilities;
    using GARRETRA.EC.Directory.Model;
    using GARRETRA.EC.Directory.Metadata;
    using System.Globalization;
    using log4net;
    using System.Reflection;
    using System.IO;
using GARRETRA.EC.Utilities.RMP;
using CommentPriority = GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses.CommentPriority;

    /// <summary>
    /// Provides data access to the comments and attachments web service.
    /// </summary>
    public class CommentManager : GARRETRA.EC.Utilities.RMP.AsyncObject
    {
        #region Static Data Caches
        /// <summary>
        /// Guards construction and session creation so that only one thread rebuilds the static
        /// service state at a time.
        /// </summary>
        static object s_Sync = new object();
        /// <summary>
        /// Recursion is allowed so that a worker already holding the write lock can call another
        /// worker, or retry itself, and re-enter the lock. Examples are AddComment calling
        /// AddAttachment and a 401 retry from a catch block.
        /// </summary>
        static ReaderWriterLockSlim s_Lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Caches every comment seen from the service, keyed by comment ID. UpdateComment,
        /// ReplyToComment, AddAttachment and the delete methods look comments up here, so an ID
        /// must first come back from a create, update or GetComments call.
        /// </summary>
        static Dictionary<long, CommentElement> s_CommentMap = new Dictionary<long, CommentElement>();
        /// <summary>
        /// Caches attachment metadata by attachment ID, filled by AddAttachment and GetComments and
        /// read by GetAttachment and DeleteAttachment.
        /// </summary>
        static Dictionary<long, AttachmentItemMetadata> s_AttachmentMap = new Dictionary<long, AttachmentItemMetadata>();
        #endregion

        #region Fields
        /// <summary>
        /// Backing delegate for RefreshNeeded, swapped atomically by the custom add and remove
        /// accessors.
        /// </summary>
        private static EventHandler<CommentEventArgs> s_RefreshNeededHandlers;
        /// <summary>
        /// Backing delegate for CredentialsNeeded. GUIDProxy credential requests are forwarded to
        /// it.
        /// </summary>
        private static EventHandler<WebCredentialsEventArgs> s_CredentialsNeededHandlers;
        private static readonly ILog s_Logger =
         LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
         #endregion
         #region Settings Keys

         /// <summary>
         /// Application key looked up in the service's application list by GetOptions to find this
         /// client's settings.
         /// </summary>
         private static string c_AppID = "Add-In 6.1 for Microsoft Office";
         /// <summary>
         /// Setting keys whose values, if present, become CommentRefresh and GadgetRefresh.
         /// </summary>
         private static string c_CommentRefresh = "CommentPaneRefreshRate";
         private static string c_GadgetRefresh = "GadgetPaneRefreshRate";
         #endregion

         #region Options Variables
         /// <summary>
         /// Provider and broker from the last construction that reinitialized state. Every worker
         /// uses them to resolve objects and credentials.
         /// </summary>
         static OMSProvider s_Provider = null;
         static Broker s_Broker = null;
         static string s_Endpoint = null;
         static string s_CommentRefresh = null;
         static string s_GadgetRefresh = null;
         #endregion
         /// <summary>
         /// The authenticated service session. Null means no session: before the first
         /// construction, during a reset, or after a 401 until CreateSession runs again.
         /// </summary>
         static RESTCommentService s_CS = null;
         /// <summary>
         /// Settings of the matched application, kept from the last GetOptions call.
         /// </summary>
         static Dictionary<string, string> s_Settings;
        #region Ctors
        /// <summary>
        /// Default ctor.
        /// </summary>
        internal CommentManager(Broker broker)
        {
            // Double-checked test: s_CS is tested first so that s_Broker, still null before the
            // first construction, is dereferenced only once a session exists. A different provider
            // name forces a full reset.
            if (s_CS == null || (s_Broker.OMSProvider.ProviderName != broker.OMSProvider.ProviderName))
            {
                lock (s_Sync)
                {
                    // Re-tested under the lock because another thread may have finished
                    // initialization while this one waited.
                    if (s_CS == null || (s_Broker.OMSProvider.ProviderName != broker.OMSProvider.ProviderName))
                    {
                        // Reset any stored options
                        s_Broker = broker;
                        s_Provider = broker.OMSProvider;
                        s_CS = null;
                        // Both caches are cleared because comment and attachment IDs from the
                        // previous provider's service are meaningless for the new one.
                        s_CommentMap.Clear();
                        s_AttachmentMap.Clear();

                        // Do we have the necessary info
                        if (!s_Provider.HasWIP)
                        {
                            throw new InvalidOperationException("GARRETRA middle tier is required for Comment Service.");
                        }

                        // Check for proper WIP version (9.3M1)
                        bool hasRightWIP = true;
                        // The configuration version string is parsed below into major, minor and
                        // maintenance numbers. A missing group leaves its number at 0.
                        String configurationVersion = s_Provider.GetWIPConfigurationProperty(
                        "webinfpltfm.configobj.version");
                        // Groups are major, minor and an optional maintenance number after an
                        // optional "_", "M" and whitespace. "9.3M1" yields 9, 3 and 1, while "9.4"
                        // yields 9, 4 and an empty third group.
                        Regex wipVersionPattern = new Regex("(\\d+)\\.(\\d+)_?[M]?\\s?(\\d*)");
                        Match m = wipVersionPattern.Match(configurationVersion);
                        int wipMajor = 0;
                        if (m.Groups[1].Success && !string.IsNullOrWhiteSpace(m.Groups[1].Value))
                        {
                            wipMajor = int.Parse(m.Groups[1].Value);
                        }

                        int wipMinor = 0;
                        if (m.Groups[2].Success && !string.IsNullOrWhiteSpace(m.Groups[2].Value))
                        {
                            wipMinor = int.Parse(m.Groups[2].Value);
                        }

                        int wipMaint = 0;
                        if (m.Groups[3].Success && !string.IsNullOrWhiteSpace(m.Groups[3].Value))
                        {
                            wipMaint = int.Parse(m.Groups[3].Value);
                        }

                        // Check major version
                        if (wipMajor < 9)
                        {
                            hasRightWIP = false;
                        }
                        // Check for 9.3
                        if (wipMajor == 9 && wipMinor < 3)
                        {
                            hasRightWIP = false;
                        }
                        // Check for correct maintenance level.
                        if (wipMajor == 9 && wipMinor == 3 && wipMaint < 1)
                        {
                            hasRightWIP = false;
                        }

                        // The three tests reject anything below 9.3 with maintenance 1. For
                        // example, 9.3M0 fails the third test, while 9.4 passes all three even
                        // with maintenance 0, because only minor 3 checks maintenance.
                        if (!hasRightWIP)
                        {
                            throw new InvalidOperationException("GARRETRA middle tier requires version 9.3M1 or greater of the WIP");
                        }

                        // Calculate the service base URI off of the client access software component
                        Uri comments = s_Provider.GetSoftwareComponentURI("Web Infra Platfrm ClntAccss", true);
                        // A null URI stops initialization, leaving s_CS null so the next
                        // construction tries again.
                        if (comments == null)
                        {
                            throw new InvalidOperationException("GARRETRA middle tier client access software component is not configured.");
                        }
                        UriBuilder ub = new UriBuilder(comments);
                        // The REST service root is appended to the component's existing path, and
                        // the result becomes s_Endpoint for sessions and option lookups.
                        ub.Path += "/rest/services";

                        // Establish the endpoint consistent with Comments implementation
                        s_Endpoint = ub.ToString();

                        // Subscribes before the version query so that credential requests raised
                        // while talking to GUIDProxy reach this class's CredentialsNeeded
                        // subscribers.
                        GUIDProxy.CredentialsNeeded += GUIDProxy_CredentialsNeeded;
                        // A comment service below the required version throws before any session
                        // is created, so IsAvailable stays false.
                        if (GUIDProxy.GetVersion(broker) < 4.3101)
                        {
                            throw new InvalidOperationException("GARRETRA middle tier requires version 4.31M1 or greater of the Comment Service");
                        }

                        // Request a session from the server for subsequent queries
                        CreateSession();

                        // Retrieve any user settings
                        GetOptions();
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds a comment to a particular object. If the attachment is non-null, it will also be
        /// added when the comment is saved.
        /// </summary>
        /// <param name="sbip">Object identifier</param>
        /// <param name="subject">Subject of the comment</param>
        /// <param name="text">Comment text</param>
        /// <param name="attachmentPath">Local path to the attachment</param>
        /// <returns>Comment ID</returns>
        [Asynchronous]
        public String AddComment(String sbip, String subject, String text, String attachmentPath = null)
        {
            object[] args = { sbip, subject, text, attachmentPath };
            // When the base class reports that async work is needed, the same argument array goes
            // to Execute and null returns at once. Otherwise the private worker runs on this
            // thread and its comment ID is returned.
            if (AsyncNeeded)
            {
                // Binding the method group to Func<object[], object> selects the private object[]
                // overload, not this public method.
                Func<object[], object> func = AddComment;
                Execute(func, args);
                return null;
            }

            return AddComment(args);
        }

        /// <summary>
        /// Updates an existing comment with a new subject, text and optional parent.
        /// </summary>
        /// <param name="commentID">Comment identifier</param>
        /// <param name="subject">Comment Subject</param>
        /// <param name="text">Comment text</param>
        /// <param name="parentID">Identifier of the parent comment</param>
        /// <returns></returns>
        [Asynchronous]
        public String UpdateComment(String commentID, String subject, String text, String parentID = null)
        {
            object[] args = { commentID, subject, text, parentID };
            // Same dispatch as AddComment: null when handed to Execute, otherwise the updated
            // comment's ID.
            if (AsyncNeeded)
            {
                Func<object[], object> func = UpdateComment;
                Execute(func, args);
                return null;
            }

            return UpdateComment(args);
        }

        /// <summary>
        /// Adds a new comment as a response to an existing one on the same object.
        /// </summary>
        /// <param name="commentID">Identifier of the comment to respond to</param>
        /// <param name="text">Comment text</param>
        /// <returns>New comment identifier</returns>
        [Asynchronous]
        public String ReplyToComment(String commentID, String text)
        {
            object[] args = { commentID, text };
            if (AsyncNeeded)
            {
                Func<object[], object> func = ReplyToComment;
                Execute(func, args);
                return null;
            }

            return ReplyToComment(args);
        }

        /// <summary>
        /// Gets all comments on the corresponding object. Note that it will return comments that are subsumed into
        /// a parent comment as well as those that contain attachments.
        /// </summary>
        /// <param name="sbip">Object identifier</param>
        /// <returns>An XML document that describes the comments on the object</returns>
        [Asynchronous]
        public String GetComments(String sbip)
        {
            object[] args = { sbip };
            if (AsyncNeeded)
            {
                Func<object[], object> func = GetComments;
                Execute(func, args);
                return null;
            }

            return GetComments(args);
        }

        /// <summary>
        /// Gets a listing of comment counts for the specified objects.
        /// </summary>
        /// <param name="sbiplist">Object identifiers</param>
        /// <returns>String that represents an XML doc of comment counts</returns>
        [Asynchronous]
        public String GetCommentCount(String[] sbiplist)
        {
            // The whole array travels as a single element, so the worker's original argument count
            // is 1.
            object[] args = { sbiplist };
            if (AsyncNeeded)
            {
                Func<object[], object> func = GetCommentCount;
                Execute(func, args);
                return null;
            }

            return GetCommentCount(args);
        }

        /// <summary>
        /// Associates an attachment with a comment.
        /// </summary>
        /// <param name="commentID">Comment identifier</param>
        /// <param name="path">Path to the file that contains attachment</param>
        /// <param name="description">Attachment description</param>
        /// <returns>Attachment identifier</returns>
        [Asynchronous]
        public String AddAttachment(String commentID, String path, String description)
        {
            object[] args = { commentID, path, description };
            if (AsyncNeeded)
            {
                Func<object[], object> func = AddAttachment;
                Execute(func, args);
                return null;
            }

            return AddAttachment(args);
        }

        /// <summary>
        /// Gets a copy of the attachment locally.
        /// </summary>
        /// <param name="attachmentID">Attachment identifier</param>
        /// <returns>Path to locally downloaded attachment</returns>
        [Asynchronous]
        public String GetAttachment(String attachmentID)
        {
            object[] args = { attachmentID };
            if (AsyncNeeded)
            {
                Func<object[], object> func = GetAttachment;
                Execute(func, args);
                return null;
            }

            return GetAttachment(args);
        }

        /// <summary>
        /// Deletes an attachment from a comment.
        /// </summary>
        /// <param name="commentID"></param>
        /// <param name="attachmentID"></param>
        [Asynchronous]
        public void DeleteAttachment(String commentID, String attachmentID)
        {
            // The void methods discard the worker's result in both modes, since the workers return
            // null.
            object[] args = { commentID, attachmentID };
            if (AsyncNeeded)
            {
                Func<object[], object> func = DeleteAttachment;
                Execute(func, args);
                return;
            }

            DeleteAttachment(args);
        }

        /// <summary>
        /// Deletes a comment.
        /// </summary>
        /// <param name="commentID">Comment identifier</param>
        [Asynchronous]
        public void DeleteComment(String commentID)
        {
            object[] args = { commentID };
            if (AsyncNeeded)
            {
                Func<object[], object> func = DeleteComment;
                Execute(func, args);
                return;
            }

            DeleteComment(args);
        }

        /// <summary>
        /// Adds a comment to a particular object. If the attachment is non-null, it will also be
        /// added when the comment is saved.
        /// </summary>
        /// <param name="args">
        /// Array of [0]=sbip, [1]=subject, [2]=text, [3]=optional attachment path
        /// </param>
        /// <returns>Comment ID</returns>
        private String AddComment(object[] args)
        {
            String sbip = args[0] as String;
            String subject = args[1] as String;
            String text = args[2] as String;
            String attachmentPath = args[3] as String;

            // Rejected before the lock is taken. The object must also exist in the broker, or
            // ArgumentException is thrown.
            if (String.IsNullOrEmpty(sbip))
            {
                throw new ArgumentNullException("sbip");
            }

            // Map the input parameters to the service types
            bool needsRefresh = false;
            String csID = null;
            sbip = OMBase.NormalizeFileSBIP(sbip);
            OMBase omObj = s_Broker.GetObject(sbip) as OMBase;
            if (omObj == null)
            {
                throw new ArgumentException("Object does not exist", "sbip");
            }
            try
            {
                // The write lock is taken inside try, so the finally always releases it, even when
                // GUID lookup or service creation throws.
                s_Lock.EnterWriteLock();
                csID = omObj.GUID;
                // An object with no GUID has never been registered with the comment service. A
                // GUID is requested first and the broker refreshed, and a failure is wrapped in
                // MetadataException.
                if (String.IsNullOrEmpty(csID))
                {
                    try
                    {
                        csID = GUIDProxy.GetGUID(s_Broker, sbip);
                        s_Broker.Refresh();
                    }
                    catch (Exception e)
                    {
                        throw new MetadataException(Metadata.eErrorCode.ProviderCall, "Comment could not be added.", e);
                    }
                }
                long objType = OM2CSType(omObj);
                // Creates a top-level comment, since parent ID 0 is passed, with normal priority.
                // The result is cached so later updates, replies and attachments can find it.
                CommentElement cmt = s_CS.CreateComment(objType, csID, 0, CommentPriority.Normal, subject, text);
                s_CommentMap[cmt.CommentId] = cmt;
                String cmtID = cmt.CommentId.ToString(CultureInfo.InvariantCulture);
                // Set only after creation succeeds, so the finally raises RefreshNeeded only when
                // a comment was actually added.
                needsRefresh = true;

                // Add the attachment if needed...
                if (!String.IsNullOrEmpty(attachmentPath))
                {
                    // Runs while the write lock is still held, which works because the lock allows
                    // recursion. Its own RefreshNeeded fires before this method's.
                    AddAttachment(cmtID, attachmentPath, null);
                }
                return cmtID;
            }
            catch (WebException e)
            {
                // Retry guard: the first call has 4 args and the retry has a fifth marker element.
                // So after a 401 the session is rebuilt and the call repeated exactly once, and a
                // second 401 returns null.
                if (ProcessException(e) && args.Length == 4)
                {
                    CreateSession();
                    return AddComment(new object[] { args[0], args[1], args[2], args[3], true });
                }
                return null;
            }
            finally
            {
                // The lock is released before RefreshNeeded is raised, so handlers that call back
                // into this class do not run under the lock.
                s_Lock.ExitWriteLock();
                if (needsRefresh)
                {
                    FireRefreshNeeded(csID);
                }
            }
        }

        /// <summary>
        /// Updates an existing comment with a new subject, text and optional parent.
        /// </summary>
        /// <param name="args">
        /// An array of [0]=commentID, [1]=subject, [2]=text, [3]=optional parent ID
        /// </param>
        /// <returns>Comment identifier</returns>
        private String UpdateComment(object[] args)
        {
            String commentID = args[0] as String;
            String subject = args[1] as String;
            String text = args[2] as String;
            String parentID = args[3] as String;

            // Subject is required here, unlike AddComment, where it is passed through unchecked.
            if (String.IsNullOrEmpty(commentID))
            {
                throw new ArgumentNullException("commentID");
            }
            if (String.IsNullOrEmpty(subject))
            {
                throw new ArgumentNullException("subject");
            }

            bool needsRefresh = false;
            String csID = null;
            try
            {
                s_Lock.EnterWriteLock();
                // The ID must parse as a long and already be cached. An uncached ID makes the
                // indexer throw KeyNotFoundException, which the WebException handler does not
                // catch.
                long id = long.Parse(commentID, CultureInfo.InvariantCulture);
                CommentElement oldComment = s_CommentMap[id];
                // An empty parentID keeps the comment's current parent. For example, null leaves a
                // reply under its original comment, and "42" moves it under comment 42.
                long parentId = !String.IsNullOrEmpty(parentID) ? long.Parse(parentID, CultureInfo.InvariantCulture) : oldComment.ParentId;
                CommentElement comment = s_CS.UpdateComment(s_CommentMap[id], parentId, CommentPriority.Normal, subject, text);
                csID = comment.ObjectId;
                // The returned comment replaces the cached copy under its own ID, and that ID is
                // what the caller receives.
                s_CommentMap[comment.CommentId] = comment;
                String newCommentID = comment.CommentId.ToString(CultureInfo.InvariantCulture);
                needsRefresh = true;
                return newCommentID;
            }
            catch (WebException e)
            {
                // Same single-retry rule: 4 args on the first call and 5 on the retry.
                if (ProcessException(e) && args.Length == 4)
                {
                    CreateSession();
                    return UpdateComment(new object[] { args[0], args[1], args[2], args[3], true });
                }
                return null;
            }
            finally
            {
                s_Lock.ExitWriteLock();
                if (needsRefresh)
                {
                    FireRefreshNeeded(csID);
                }
            }
        }

        /// <summary>
        /// Adds a new comment as a response to an existing one on the same object.
        /// </summary>
        /// <param name="args">
        /// An array of [0]=commentID, [1]=text
        /// </param>
        /// <returns>New comment identifier</returns>
        private String ReplyToComment(object[] args)
        {
            String commentID = args[0] as String;
            String text = args[1] as String;

            bool needsRefresh = false;
            String count = null;

            if (String.IsNullOrEmpty(commentID))
            {
                throw new ArgumentNullException("commentID");
            }

            try
            {
                s_Lock.EnterWriteLock();
                // Unlike UpdateComment, a missing cache entry is reported as ArgumentException
                // before any service call.
                long id = long.Parse(commentID, CultureInfo.InvariantCulture);
                if (!s_CommentMap.ContainsKey(id))
                {
                    throw new ArgumentException("Comment not found.", "commentID");
                }
                CommentElement oldComment = s_CommentMap[id];
                // The reply reuses the original's object type, object and subject, with the
                // replied-to comment's ID as parent.
                CommentElement newComment = s_CS.CreateComment(oldComment.ObjectTypeId, oldComment.ObjectId, id,
                    CommentPriority.Normal, oldComment.Subject, text);
                s_CommentMap[newComment.CommentId] = newComment;
                // Holds the object's service ID for the refresh event, not a number.
                count = oldComment.ObjectId;
                needsRefresh = true;

                return newComment.CommentId.ToString(CultureInfo.InvariantCulture);
            }
            catch (WebException e)
            {
                // The original call has 2 args, so only that call retries after a 401.
                if (ProcessException(e) && args.Length == 2)
                {
                    CreateSession();
                    return ReplyToComment(new object[] { args[0], args[1], true });
                }
                return null;
            }
            finally
            {
                s_Lock.ExitWriteLock();
                if (needsRefresh)
                {
                    FireRefreshNeeded(count);
                }
            }
        }

                /// <summary>
        /// Retrieves the count of comments for the specified objects
        /// </summary>
        /// <param name="args">An array of [0]=object IDs</param>
        /// <returns>Comments data as an XML document</returns>
        private String GetCommentCount(object[] args)
        {
            // A null array throws, while an empty array reaches the service with no IDs.
            String[] sbiplist = args[0] as String[];
            if (sbiplist == null)
            {
                throw new ArgumentNullException("sbiplist");
            }

            // Map the input parameters to the service types
            long objType       = -1;
            // Each input object resolves to one entry here, and any unknown object throws before
            // the service is called.
            List<string> csIDs = new List<String>();
            foreach (String sbip in sbiplist)
            {
                String normSbip = OMBase.NormalizeFileSBIP(sbip);
                OMBase omObj    = s_Broker.GetObject(normSbip) as OMBase;
                if (omObj == null)
                {
                    throw new ArgumentException("Object does not exist", "sbip");
                }
                // An object without a GUID still adds one entry, so csIDs stays the same length
                // and order as sbiplist.
                csIDs.Add(String.IsNullOrEmpty(omObj.GUID) ? "has no comments" : omObj.GUID);
                // Only the first object's type is computed, and it is sent for the whole batch.
                if (objType < 0)
                {
                    objType = OM2CSType(omObj);
                }
            }
            try
            {
                s_Lock.EnterWriteLock();
                // A write lock is taken even though this only reads, so count queries also
                // serialize with all other comment calls.
                Dictionary<ObjectElement, CommentSummaryInfoElement> comments =
                    s_CS.RetrieveCommentSummaryInfoFor(objType, csIDs.ToArray());
                // Results are paired with sbiplist purely by position. The Nth dictionary entry is
                // labeled with the Nth input sbip, so this relies on the dictionary enumerating in
                // request order.
                int i = 0;
                XDocument doc = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XElement("CommentInfo",
                        from x in comments
                        select new XElement("Object",
                            new XAttribute("sbip", sbiplist[i++]),
                            new XAttribute("objectID", x.Value.ObjectId),
                            new XAttribute("count", x.Value.NumberOfComments))));
                // For two objects the result is a CommentInfo root with two Object children, each
                // carrying the caller's sbip, the service object ID and its comment count.
                return doc.ToString();
            }
            catch (WebException e)
            {
                // The original call has 1 arg, so one retry happens after a 401.
                if (ProcessException(e) && args.Length == 1)
                {
                    CreateSession();
                    return GetCommentCount(new object[] { args[0], true });
                }
                return null;
            }
            finally
            {
                s_Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns the object's comment tree as an XML string, or null when the object has no GUID,
        /// since it has no service identity yet. It also refreshes both caches from the result.
        /// </summary>
        private String GetComments(object[] args)
        {
            String sbip = args[0] as String;
            if (String.IsNullOrEmpty(sbip))
            {
                throw new ArgumentNullException("sbip");
            }

            // Map the input parameters to the service types
            sbip = OMBase.NormalizeFileSBIP(sbip);
            OMBase omObj = s_Broker.GetObject(sbip) as OMBase;
            if (omObj == null)
            {
                throw new ArgumentException("Object does not exist", "sbip");
            }
            try
            {
                s_Lock.EnterWriteLock();
                long objType = OM2CSType(omObj);
                String csID = omObj.GUID;
                // Returning inside try still runs the finally, so the lock is released.
                if (String.IsNullOrEmpty(csID))
                {
                    return null;
                }

                // The XML is built from the returned comments, and ExtractComments also records
                // every comment, reply and attachment in the caches.
                Dictionary<long, CommentElement> comments = s_CS.RetrieveComments(objType, csID);
                XDocument doc = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        ExtractComments(comments)
                    );
                return doc.ToString();
            }
            catch (WebException e)
            {
                if (ProcessException(e) && args.Length == 1)
                {
                    CreateSession();
                    return GetComments(new object[] { args[0], true });
                }
                return null;
            }
            finally
            {
                s_Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Associates an attachment with a comment.
        /// </summary>
        /// <param name="args">
        /// An array of [0]=commentID, [1]=path, [2]=description
        /// </param>
        /// <returns>Attachment identifier</returns>
        private String AddAttachment(object[] args)
        {
            String commentID = args[0] as String;
            String path = args[1] as String;
            String description = args[2] as String;

            if (String.IsNullOrEmpty(commentID))
            {
                throw new ArgumentNullException("commentID");
            }

            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            bool needsRefresh = false;
            String count = null;

            // Parsed and checked before the lock. A non-numeric ID throws FormatException, and an
            // uncached one throws ArgumentException.
            long id = long.Parse(commentID, CultureInfo.InvariantCulture);
            if (!s_CommentMap.ContainsKey(id))
            {
                throw new ArgumentException("Comment not found.", "commentID");
            }

            try
            {
                s_Lock.EnterWriteLock();
                CommentElement comment = s_CommentMap[id];
                // The service uploads the file at path for this comment. The returned metadata is
                // cached so the attachment can be downloaded or deleted later.
                AttachmentItemMetadata att = s_CS.CreateAttachmentFor(comment, path, description);
                s_AttachmentMap[att.AttachmentId] = att;
                count = comment.ObjectId;
                needsRefresh = true;

                return att.AttachmentId.ToString(CultureInfo.InvariantCulture);
            }
            catch (WebException e)
            {
                // The original call has 3 args, so one retry happens after a 401.
                if (ProcessException(e) && args.Length == 3)
                {
                    CreateSession();
                    return AddAttachment(new object[] { args[0], args[1], args[2], true });
                }
                return null;
            }
            finally
            {
                s_Lock.ExitWriteLock();
                if (needsRefresh)
                {
                    FireRefreshNeeded(count);
                }
            }
        }

        /// <summary>
        /// Downloads a copy of the attachment locally.
        /// </summary>
        /// <param name="args">
        /// An array of [0]=attachmentID
        /// </param>
        /// <returns>Path to locally downloaded attachment</returns>
        private String GetAttachment(object[] args)
        {
            String attID = args[0] as String;

            // Locate the attachment
            long id = long.Parse(attID, CultureInfo.InvariantCulture);
            // Only attachments cached by AddAttachment or GetComments can be downloaded. attID
            // must parse as a long or FormatException is thrown.
            if (!s_AttachmentMap.ContainsKey(id))
            {
                throw new ArgumentException("Attachment not found.", "attID");
            }
            try
            {
                s_Lock.EnterWriteLock();
                AttachmentItemMetadata att = s_AttachmentMap[id];
                ISession session = Model.Util.CurrentSession;
                // The file goes into the current session's temp folder under a generated unique
                // key, so repeated downloads do not overwrite each other.
                String path = Path.Combine(session.TempFolderPath, Model.Util.GetUniqueKey(8, true));
                // The document name's extension is applied to the key. For example, "plan.xlsx"
                // makes the file "<key>.xlsx", while a name without an extension leaves the key as
                // is.
                String extension = Path.GetExtension(att.DocumentName);
                if (!String.IsNullOrEmpty(extension))
                {
                    path = Path.ChangeExtension(path, extension);
                }

                // The content is written to the file before its path is returned to the caller.
                s_CS.SaveAttachmentContentTo(path, att);
                return path;
            }
            catch (WebException e)
            {
                if (ProcessException(e) && args.Length == 1)
                {
                    CreateSession();
                    return GetAttachment(new object[] { args[0], true });
                }
                return null;
            }
            finally
            {
                s_Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Deletes an attachment from a comment
        /// </summary>
        /// <param name="args">
        /// An array of [0]=commentID, [1]=attachmentID
        /// </param>
        private Object DeleteAttachment(object[] args)
        {
            String commentID = args[0] as String;
            String attachmentID = args[1] as String;

            String csID = null;
            bool needsRefresh = false;

            try
            {
                s_Lock.EnterWriteLock();
                // Both IDs must parse and be cached, or the method throws before contacting the
                // service.
                long cID = long.Parse(commentID, CultureInfo.InvariantCulture);
                if (!s_CommentMap.ContainsKey(cID))
                {
                    throw new ArgumentException("Comment not found.", "commentID");
                }
                long aID = long.Parse(attachmentID, CultureInfo.InvariantCulture);
                if (!s_AttachmentMap.ContainsKey(aID))
                {
                    throw new ArgumentException("Attachment not found.", "attachmentID");
                }

                CommentElement comment = s_CommentMap[cID];
                // The attachment is deleted on the server first and then dropped from the cache,
                // so a failed server call leaves the cache untouched.
                s_CS.DeleteAttachmentItemOnServer(comment, aID);
                s_AttachmentMap.Remove(aID);
                csID = comment.ObjectId;
                needsRefresh = true;
                return null;
            }
            catch (WebException e)
            {
                if (ProcessException(e) && args.Length == 2)
                {
                    CreateSession();
                    return DeleteAttachment(new object[] { args[0], args[1], true });
                }
                return null;
            }
            finally
            {
                s_Lock.ExitWriteLock();
                if (needsRefresh)
                {
                    FireRefreshNeeded(csID);
                }
            }
        }

        private Object DeleteComment(object[] args)
        {
            String commentID = args[0] as String;
            if (String.IsNullOrEmpty(commentID))
            {
                throw new ArgumentNullException("commentID");
            }

            String csID = null;
            bool needsRefresh = false;

            try
            {
                // Try to delete the comment
                s_Lock.EnterWriteLock();
                long id = long.Parse(commentID, CultureInfo.InvariantCulture);
                if (!s_CommentMap.ContainsKey(id))
                {
                    throw new ArgumentException("Comment not found.", "commentID");
                }
                CommentElement comment = s_CommentMap[id];
                // The server delete runs before the cache entry is removed. Replies and
                // attachments cached under this comment are not removed here.
                s_CS.DeleteCommentOnServer(comment);
                s_CommentMap.Remove(id);
                csID = comment.ObjectId;
                needsRefresh = true;
                return null;
            }
            catch (WebException e)
            {
                // The original call has 1 arg, so a 401 triggers one session rebuild and repeat.
                if (ProcessException(e) && args.Length == 1)
                {
                    CreateSession();
                    DeleteComment(new object[] { args[0], true });
                }
                return null;
            }
            finally
            {
                s_Lock.ExitWriteLock();
                if (needsRefresh)
                {
                    FireRefreshNeeded(csID);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the person's name maintained in the authentication session.
        /// </summary>
        public static string Author
        {
            // Returns the user name of the provider captured at the last reinitialization.
            get
            {
                return s_Provider.UserName;
            }
        }

        /// <summary>
        /// Is the service available?
        /// </summary>
        public static bool IsAvailable
        {
            // True once a session exists. A 401 clears it until CreateSession rebuilds it.
            get
            {
                return s_CS != null;
            }
        }

        /// <summary>
        /// Refresh rate of the comment queries when the comment pane is active.
        /// </summary>
        public static string CommentRefresh
        {
            get
            {
                // The raw setting string read by GetOptions. It is null if the setting was absent.
                return s_CommentRefresh;
            }
        }

        /// <summary>
        /// Refresh rate of the comment queries when the gadget pane is active.
        /// </summary>
        public static string GadgetRefresh
        {
            get
            {
                return s_GadgetRefresh;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// If the comment service determines that an object has a comment update, this
        /// event will be triggered, passing along the object id (sbip).
        /// </summary>
        public static event EventHandler<CommentEventArgs> RefreshNeeded
        {
            // Lock-free subscribe: combine with the current delegate and publish it with
            // CompareExchange. If another thread changed the field meanwhile, reread and try
            // again, so no concurrent subscription is lost.
            add { EventHandler<CommentEventArgs> current = s_RefreshNeededHandlers, previous; do { previous = current; EventHandler<CommentEventArgs> combined = (EventHandler<CommentEventArgs>)Delegate.Combine(previous, value); current = Interlocked.CompareExchange(ref s_RefreshNeededHandlers, combined, previous); } while (current != previous); }
            remove { EventHandler<CommentEventArgs> current = s_RefreshNeededHandlers, previous; do { previous = current; EventHandler<CommentEventArgs> combined = (EventHandler<CommentEventArgs>)Delegate.Remove(previous, value); current = Interlocked.CompareExchange(ref s_RefreshNeededHandlers, combined, previous); } while (current != previous); }
        }
        /// <summary>
        /// If credentials are needed, this event will be raised when doing a GetGUID function for metada
        /// objects that don't have an ID yet.
        /// </summary>
        public static event EventHandler<WebCredentialsEventArgs> CredentialsNeeded
        {
            // Same compare-and-swap loop as RefreshNeeded, applied to the credentials handlers.
            add { EventHandler<WebCredentialsEventArgs> current = s_CredentialsNeededHandlers, previous; do { previous = current; EventHandler<WebCredentialsEventArgs> combined = (EventHandler<WebCredentialsEventArgs>)Delegate.Combine(previous, value); current = Interlocked.CompareExchange(ref s_CredentialsNeededHandlers, combined, previous); } while (current != previous); }
            remove { EventHandler<WebCredentialsEventArgs> current = s_CredentialsNeededHandlers, previous; do { previous = current; EventHandler<WebCredentialsEventArgs> combined = (EventHandler<WebCredentialsEventArgs>)Delegate.Remove(previous, value); current = Interlocked.CompareExchange(ref s_CredentialsNeededHandlers, combined, previous); } while (current != previous); }
        }
        #endregion

        #region Private Utility Functions

        /// <summary>
        /// Converts an OM class to the equivalent service type.
        /// </summary>
        /// <param name="omObject">OM class that needs to be converted</param>
        /// <returns>Service value</returns>
        static long OM2CSType(OMBase omObject)
        {
            // The class name of the broker object selects the value. Every case, including the
            // default, yields 0.
            switch (omObject.GetType().Name)
            {
                case "Report":
                case "Dashboard":
                case "Indicator":
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts an exception into an application actionable exception.
        /// Returns true to indicate that the caller should retry the request.
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <returns>True to indicate a retry is needed.</returns>
        static internal bool ProcessException(WebException ex)
        {
            // Only HTTP protocol errors are inspected. Any other status, and any HTTP code other
            // than 401 or 404, becomes an SDSException thrown to the caller.
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                // Authorization failure so force re-authorization on next call...
                HttpStatusCode code = ((HttpWebResponse)ex.Response).StatusCode;
                switch (code)
                {
                    // Clearing s_CS makes CreateSession build a new session. Returning true tells
                    // the caller to retry once.
                    case HttpStatusCode.Unauthorized: // 401...
                        {
                            s_CS = null;
                            return true;
                        }
                    // A 404 returns false, so the caller gives up and returns null without
                    // throwing.
                    case HttpStatusCode.NotFound: // 404
                        {
                            // Comment Service not available
                            return false;
                        }
                }
            }

            throw new SDSException(Model.eErrorCode.GARRETRAOperation, ex);
        }

        /// <summary>
        /// Used to authenticate to the server and acquire a session.
        /// </summary>
        static void CreateSession()
        {
            // Double-checked under s_Sync, so concurrent callers after a 401 create only one new
            // session.
            if (s_CS == null)
            {
                lock (s_Sync)
                {
                    if (s_CS == null)
                    {
                        String user;
                        String password;
                        // With integrated Windows authentication, a one-time token from the
                        // broker's authentication manager supplies the user and password.
                        // Otherwise the provider's stored user ID and password are used.
                        if (s_Provider.AuthType == OMSProvider.eAuthType.IWA)
                        {
                            AuthToken token = s_Broker.AuthenticationManager.GetOTP(null);
                            user = token.User;
                            password = token.Password;
                        }
                        else
                        {
                            user = s_Provider.Userid;
                            password = s_Provider.Password;
                        }
                        // Replacing s_CS is also what makes IsAvailable true again.
                        s_CS = RESTCommentService.CreateSession(s_Endpoint, user, password, s_Provider.UserName);
                    }
                }
            }
        }

        /// <summary>
        /// Used to get user options.
        /// </summary>
        static void GetOptions()
        {
            // Get some options...
            Dictionary<String, ApplicationElement> apps = RESTCommentService.RetrieveAvailableApplications(new Uri(s_Endpoint));
            // If the application key is missing, both refresh rates keep their current values.
            if (apps.ContainsKey(c_AppID))
            {
                ApplicationElement app = apps[c_AppID];
                s_Settings = app.GetSettings();
                if (s_Settings.ContainsKey(c_CommentRefresh))
                {
                    s_CommentRefresh = s_Settings[c_CommentRefresh];
                }
                if (s_Settings.ContainsKey(c_GadgetRefresh))
                {
                    s_GadgetRefresh = s_Settings[c_GadgetRefresh];
                }
            }
        }

        /// <summary>
        /// Extracts the comments from a CommentElement Dictionary
        /// </summary>
        /// <param name="comments"></param>
        /// <returns></returns>
        XElement ExtractComments(Dictionary<long, CommentElement> comments)
        {
            // Builds one Comment element per top-level comment with id, author, priority, subject
            // and createdOn attributes, the body as text, and nested replies and attachments.
            // XElement ignores the null returned for empty children, so no empty Replies or
            // Attachments elements appear.
            XElement element = new XElement("Comments");
            foreach (CommentElement comment in comments.Values)
            {
                XElement e = new XElement("Comment",
                    new XAttribute("id", comment.CommentId),
                    new XAttribute("author", comment.Author),
                    new XAttribute("priority", comment.Priority),
                    new XAttribute("subject", comment.Subject),
                    new XAttribute("createdOn", comment.CreatedOn),
                    comment.CommentBody,
                    ExtractReplies(comment.Children),
                    ExtractAttachments(comment.AttachmentItemsMetadata));
                // Each comment is also cached, so IDs shown to the user can be passed to update,
                // reply and delete.
                element.Add(e);

                // Track these for later
                s_CommentMap[comment.CommentId] = comment;
            }

            return element;
        }
        /// <summary>
        /// Extracts the replies of a given comment
        /// </summary>
        /// <param name="replies"></param>
        /// <returns></returns>
        XElement ExtractReplies(Dictionary<long, CommentElement> replies)
        {
            // A comment without replies contributes nothing. Recursion through Children ends at
            // comments with no children, giving nested Replies elements of any depth.
            if (replies.Values.Count == 0)
            {
                return null;
            }

            XElement element = new XElement("Replies");
            foreach (CommentElement comment in replies.Values)
            {
                XElement e = new XElement("Comment",
                    new XAttribute("id", comment.CommentId),
                    new XAttribute("author", comment.Author),
                    new XAttribute("priority", comment.Priority),
                    new XAttribute("subject", comment.Subject),
                    new XAttribute("createdOn", comment.CreatedOn),
                    comment.CommentBody,
                    ExtractReplies(comment.Children),
                    ExtractAttachments(comment.AttachmentItemsMetadata));
                element.Add(e);
                // Replies are cached like top-level comments, so a reply can itself be updated,
                // replied to or deleted.
                s_CommentMap[comment.CommentId] = comment;
            }

            return element;
        }

        /// <summary>
        /// Extracts the attachments list for a given comment
        /// </summary>
        /// <param name="attachments"></param>
        /// <returns></returns>
        static XElement ExtractAttachments(Dictionary<long, AttachmentItemMetadata> attachments)
        {
            // Null here means the parent Comment element gets no Attachments child.
            if (attachments.Count == 0)
            {
                return null;
            }

            XElement element = new XElement("Attachments");
            foreach (AttachmentItemMetadata attachment in attachments.Values)
            {
                XElement e = new XElement("Attachment",
                    new XAttribute("id", attachment.AttachmentId),
                    new XAttribute("name", attachment.DocumentName),
                    attachment.Description);
                element.Add(e);
                // Caching here is what lets GetAttachment and DeleteAttachment accept attachment
                // IDs from the GetComments XML.
                s_AttachmentMap[attachment.AttachmentId] = attachment;
            }

            return element;
        }

        /// <summary>
        /// Raises RefreshNeeded with the object's service ID. Callers invoke this after releasing
        /// the write lock.
        /// </summary>
        void FireRefreshNeeded(string csID)
        {
            // Handlers are invoked synchronously on the worker's thread, with this instance as
            // sender.
            if (s_RefreshNeededHandlers != null)
            {
                s_RefreshNeededHandlers(this, new CommentEventArgs(csID));
            }
        }

        /// <summary>
        /// Relays GUIDProxy credential requests to this class's subscribers, passing the same event
        /// args so that credentials they set reach GUIDProxy.
        /// </summary>
        void GUIDProxy_CredentialsNeeded(object sender, WebCredentialsEventArgs e)
        {
            if (s_CredentialsNeededHandlers != null)
            {
                s_CredentialsNeededHandlers(this, e);
            }
        }
        #endregion
    }
}
