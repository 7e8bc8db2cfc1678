/*
 * A separate exception type that callers can catch on its own, with the usual empty, message and
 * message-plus-inner constructors.
 */
using System;

namespace CalnoVia.Properties
{
    public class PropertiesXmlException : Exception
    {
        public PropertiesXmlException()
        {
        }

        public PropertiesXmlException(string message)
            : base(message)
        {
        }

        public PropertiesXmlException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
