/*
 * Holds an object's identity as a type id plus an object id string, both set once in the
 * constructor, and compares two instances by both values.
 */
using System;
using System.Xml.XPath;
using GARRETRA.EC.Utilities;
using System.Globalization;

namespace GARRETRA.EC.Directory
{
    public class ObjectElement : IEquatable<ObjectElement>
    {
        private readonly string objectId;
        private readonly long objectTypeId;

        public ObjectElement(long objectTypeId, string objectId)
        {
            this.objectTypeId = objectTypeId;
            this.objectId = objectId;
        }

        #region Public properties

        /// <summary>
        ///     The object ID of the object.
        /// </summary>
        public string ObjectId
        {
            get { return objectId; }
        }

        /// <summary>
        ///     The object type ID of the object.
        /// </summary>
        public long ObjectTypeId
        {
            get { return objectTypeId; }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            // The invariant culture keeps the formatting of the type id the same on every machine.
            return string.Format(CultureInfo.InvariantCulture, "<ObjectElement: objectTypeId={0}, objectId={1}>", objectTypeId, objectId);
        }

        #endregion

        #region IEquatable<ObjectElement> Members

        public bool Equals(ObjectElement other)
        {
            // Object ids compare by ordinal string equality, so "A1" and "a1" differ, while two
            // null object ids count as equal; a null other returns false.
            return other != null && objectTypeId == other.objectTypeId && objectId == other.objectId;
        }

        #endregion
    }
}
