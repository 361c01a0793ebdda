using System;
using System.Runtime.Serialization;

namespace MiteTec.Model.Exceptions
{
    /// <summary>
    /// Thrown when a domain object fails its validation rules; ValidationErrors holds the broken
    /// rules' descriptions. Serializable so the service can send it as a fault detail.
    /// </summary>
    [Serializable]
    public class DataValidationException : Exception
    {
        public DataValidationException()
        {
        }

        protected DataValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ValidationErrors = info.GetString("ValidationErrors");
        }

        public string ValidationErrors { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ValidationErrors", ValidationErrors);
        }
    }
}
