using System;

namespace GARRETRA.EC.Utilities
{
    /// <summary>
    /// Marks a class that logs through log4net (the Compass log).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CompassLoggerAttribute : Attribute
    {
    }
}
