/*
 * Exception for mail sender server errors. The protected constructor lets it survive binary
 * serialization, such as the serialized exception carried in SendResult.
 */
using System;
using System.Runtime.Serialization;

namespace Rendario.Mail {
    [Serializable]
    public class SenderServerException : ApplicationException {
        public SenderServerException() { }
        public SenderServerException(string message) : base(message) { }
        public SenderServerException(string message, Exception innerException) : base(message, innerException) { }
        protected SenderServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
