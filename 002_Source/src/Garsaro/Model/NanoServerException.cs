/*
 * Serializable exception that carries a message and an ErrorKey defaulting to "error_generic".
 * Both are written by GetObjectData and read back by the serialization constructor under "message"
 * and "errorKey".
 */
using System;
using System.Runtime.Serialization;

namespace Garsaro.Model
{
    [Serializable]
    public class NanoServerException : Exception
    {
        /// <summary>
        /// This getter-only override is assigned only in the serialization constructor. The base
        /// message is not used.
        /// </summary>
        public override String Message { get; }
        public Exception Exception;
        public String ErrorKey = "error_generic";

        public NanoServerException(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                Message = info.GetString("message");
                ErrorKey = info.GetString("errorKey");
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            if (info != null)
            {
                info.AddValue("message", Message);
                info.AddValue("errorKey", ErrorKey);
            }
        }
    }
}
