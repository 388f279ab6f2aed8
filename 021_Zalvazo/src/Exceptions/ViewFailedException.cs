/*
 * A serializable exception that adds nothing to Exception; its four constructors cover the empty,
 * message, message-with-inner and deserialization cases.
 */
using System;

namespace Zalvazo.Exceptions
{
    /// <summary>
    /// Profile exceptions to throw and handle
    /// </summary>
    [global::System.Serializable]
    public class ViewFailedException : Exception
    {
        public ViewFailedException() { }
        public ViewFailedException( string message ) : base( message ) { }
        public ViewFailedException( string message, Exception innerException ) : base( message, innerException ) { }
        protected ViewFailedException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
    }
}
