/*
 * Carries the outcome of a send as a data contract: a result code, an optional error message and,
 * when it is built from an exception, that exception serialized with BinaryFormatter into a Base64
 * string. Only the string is a data member. The Exception property rebuilds the object on first
 * read and caches it, using a binder that admits exception types and a few core-library helper
 * types. ResultString and Succeeded derive readable text and a pass or fail flag from the code.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Rendario.Mail {
    [DataContract]
    public class SendResult {
        [DataMember]
        public OperationResult Result { get; private set; }

        /// <summary>
        /// Known codes map to lower-case text. NotImplemented and any undefined value fall back to
        /// the enum's own name, so they give "NotImplemented" or, for an undefined 99, "99".
        /// </summary>
        public string ResultString {
            get { 
                switch(Result) {
                    case OperationResult.Success:
                        return "success";
                    case OperationResult.InProgress:
                        return "in progress";
                    case OperationResult.GeneralFailure:
                        return "general failure";
                    case OperationResult.SenderConfigurationError:
                        return "sender configuration error";
                    case OperationResult.SenderIsBusy:
                        return "sender is busy";
                    case OperationResult.Canceled:
                        return "canceled";
                    default:
                        return Result.ToString();
                }
            }
        }

        [DataMember]
        public string ErrorMessage { get; private set; }
        /// <summary>
        /// The Base64 form of the exception. As a data member it travels with the contract while
        /// the exception field does not, so the object is rebuilt from this text on demand.
        /// </summary>
        [DataMember]
        private string serializedException;
        
        /// <summary>
        /// Cache for the rebuilt exception; it stays null until Exception is first read.
        /// </summary>
        private Exception exception;

        public SendResult(OperationResult result, Exception e) {
            Result = result;
            if(e != null) {
                ErrorMessage = e.Message;
                // If serialization fails, the result is still built. The failure's text is
                // appended to ErrorMessage and serializedException stays null, so Exception later
                // returns null.
                try {
                    BinaryFormatter bf = new BinaryFormatter();
                    MemoryStream ms = new MemoryStream();
                    bf.Serialize(ms, e);
                    serializedException = Convert.ToBase64String(ms.ToArray());
                } catch(Exception e2) {
                    ErrorMessage += " Couldn't serialize the exception. ";
                    ErrorMessage += e2.Message;
                }
            }
        }

        public SendResult(OperationResult result) {
            Result = result;
        }

        public SendResult(OperationResult result, string message) {
            Result = result;
            ErrorMessage = message;
        }

        /// <summary>
        /// InProgress counts as success, so a send that has only started passes this check.
        /// </summary>
        public bool Succeeded {
            get {
                switch(Result) {
                    case OperationResult.Success:
                    case OperationResult.InProgress:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public static SendResult Success() {
            return new SendResult(OperationResult.Success); 
        }

        public static SendResult GeneralFailure() {
            return new SendResult(OperationResult.GeneralFailure);
        }

        public static SendResult Canceled() {
            return new SendResult(OperationResult.Canceled);
        }

        public Exception Exception {
            get {
                // Once the field is set, later reads skip deserialization. A payload that
                // deserializes to something other than an Exception leaves the field null, so the
                // attempt repeats on each read.
                if(exception == null && !string.IsNullOrEmpty(serializedException)) {
                    try {
                        MemoryStream ms = new MemoryStream(Convert.FromBase64String(serializedException));
                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Binder = new ExceptionOnlyBinder();
                        exception = bf.Deserialize(ms) as Exception;
                    } catch(Exception e) {
                        // A failed deserialization returns the error itself, such as the binder's
                        // SerializationException, in place of the original exception.
                        exception = e;
                    }
                }
                
                return exception;
            }
            
        }

        /// <summary>
        /// Limits deserialization to types assignable to Exception, plus the core-library
        /// ListDictionaryInternal types and SafeSerializationManager that serialized exceptions
        /// carry for their data and state. Any other type, or a type that cannot be resolved,
        /// throws.
        /// </summary>
        private sealed class ExceptionOnlyBinder : SerializationBinder {
            public override Type BindToType(string assemblyName, string typeName) {
                // Passing false makes an unknown type come back as null instead of throwing, so it
                // reaches the SerializationException below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null) {
                    if (typeof(Exception).IsAssignableFrom(type)) {
                        return type;
                    }
                    // StartsWith also admits nested types such as
                    // ListDictionaryInternal+DictionaryNode, which holds the entries of an
                    // exception's Data.
                    if (type.Assembly == typeof(object).Assembly
                        && type.FullName != null
                        && (type.FullName.StartsWith("System.Collections.ListDictionaryInternal", StringComparison.Ordinal)
                            || type.FullName == "System.Runtime.Serialization.SafeSerializationManager")) {
                        return type;
                    }
                }
                throw new SerializationException("Type not allowed in a serialized exception: " + typeName);
            }
        }
    }
}
