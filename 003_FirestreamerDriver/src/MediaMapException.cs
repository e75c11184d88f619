using System;
using System.Runtime.Serialization;

namespace Firestreamer.Driver
{
    /// <summary>
    /// The exception that is thrown when an error relating to a media map occurs.
    /// </summary>
    [Serializable()]
    public sealed class MediaMapException : Exception
    {
        /// <summary>
        /// Needed for deserialization; the class adds no fields, so the base state is enough.
        /// </summary>
        private MediaMapException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Creates and initializes a new instance of the MediaMapException class.
        /// </summary>
        public MediaMapException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates and initializes a new instance of the MediaMapException class.
        /// </summary>
        public MediaMapException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Creates and initializes a new instance of the MediaMapException class.
        /// </summary>
        public MediaMapException()
        {
        }
    };
};
