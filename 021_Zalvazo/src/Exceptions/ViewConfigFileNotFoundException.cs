/*
 * A serializable exception with no data beyond a message and an optional inner exception; the
 * protected constructor rebuilds it from stored serialization data.
 */
using System;

namespace Zalvazo.Exceptions
{
    /// <summary>
    /// Profile exceptions to throw and handle
    /// </summary>
    [global::System.Serializable]
    public class ViewConfigFileNotFoundException : Exception
    {
        public ViewConfigFileNotFoundException() { }
        public ViewConfigFileNotFoundException( string message ) : base( message ) { }
        public ViewConfigFileNotFoundException( string message, Exception innerException ) : base( message, innerException ) { }
        protected ViewConfigFileNotFoundException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
    }
}
