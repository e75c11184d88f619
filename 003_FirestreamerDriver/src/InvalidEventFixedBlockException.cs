namespace Firestreamer.Driver
{
  using System;
  using System.Runtime.Serialization;
 
  /// <summary>
  /// The exception thrown when the fixed data block in a notification event is invalid.
  /// </summary>
  [Serializable]
  public sealed class InvalidEventFixedBlockException : Exception
  {
    /// <summary>
    /// Deserialization constructor required by the Serializable pattern. It is private because the
    /// class is sealed, and it restores the message and inner exception from the serialized data.
    /// </summary>
    private InvalidEventFixedBlockException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
 
    /// <summary>
    /// Creates a new <b>InvalidEventFixedBlockException</b> instance with a specified error message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public InvalidEventFixedBlockException(string message)
      : base( message )
    {
    }
 
    /// <summary>
    /// Initializes a new instance of the <b>InvalidEventFixedBlockException</b> class with a specified error message and
    /// a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="exception">The exception that is the cause of the current exception.</param>
    public InvalidEventFixedBlockException(string message, Exception exception)
      : base(message, exception)
    {
    }
 
    /// <summary>
    /// Initializes a new instance of the <b>InvalidEventFixedBlockException</b> class.
    /// </summary>
    public InvalidEventFixedBlockException()
      : base("The fixed data block in the notification event is invalid")
    {
    }
  } // class InvalidEventFixedBlockException
}
