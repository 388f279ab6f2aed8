/*
 * A serializable exception that carries only a message and an optional inner exception; its
 * protected constructor lets the runtime rebuild it from a SerializationInfo when deserializing.
 */
using System;

namespace Zalvazo.Exceptions
{
    /// <summary>
    /// Profile exceptions to throw and handle
    /// </summary>
    [global::System.Serializable]
    public class GeneralException : Exception
    {
        public GeneralException() { }
        public GeneralException( string message ) : base( message ) { }
        public GeneralException( string message, Exception innerException ) : base( message, innerException ) { }
        protected GeneralException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
    }
}
