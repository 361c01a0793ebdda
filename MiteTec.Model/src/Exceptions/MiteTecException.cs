using System;
using System.Runtime.Serialization;

namespace MiteTec.Model.Exceptions
{
    /// <summary>
    /// An error raised by the lab's own code.
    /// </summary>
    [Serializable]
    public class MiteTecException : Exception
    {
        public MiteTecException(string message)
            : base(message)
        {
        }

        protected MiteTecException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
