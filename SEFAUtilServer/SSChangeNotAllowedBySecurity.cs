/*
 * Defines an exception type whose constructors pass any message, inner exception or serialization
 * data unchanged to the base Exception.
 */
using System;

namespace SEFAUtilServer
{
    public class SSChangeNotAllowedBySecurity : Exception
    {
        public SSChangeNotAllowedBySecurity() { }

        public SSChangeNotAllowedBySecurity(string message)
            : base(message) { }

        public SSChangeNotAllowedBySecurity(string message, Exception inner)
            : base(message, inner) { }

        /// <summary>
        /// Protected so that only serialization or subclasses can use it, rebuilding the exception
        /// from stored serialization data.
        /// </summary>
        protected SSChangeNotAllowedBySecurity(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
