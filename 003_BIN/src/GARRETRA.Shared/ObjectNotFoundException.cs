using System;

namespace GARRETRA.Shared.Exceptions
{
    /// <summary>A named object (a style, an element) that could not be found.</summary>
    public class ObjectNotFoundException : Exception
    {
        public ObjectNotFoundException(string message) : base(message)
        {
        }
    }
}
