/*
 * Tracks whether a patient release form was signed, who obtained the signature and when. Each
 * setter raises a change notification only when the value differs.
 */
using System;
using System.Runtime.Serialization;
using MiteTec.Model.Reflex;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class PatientReleaseFormSignature : DomainObject
    {
        private bool _isSigned = false;
        [DataMember]
        public bool IsSigned
        {
            get
            {
                return _isSigned;
            }
            set
            {
                if (value != _isSigned)
                {
                    _isSigned = value;
                    NotifyPropertyChanged("IsSigned");    
                }
            }
        }
        
        private string _signatureObtainedBy="";
        [DataMember]
        public string SignatureObtainedBy
        {
            get
            {
                return _signatureObtainedBy;
            }
            set
            {
                if (value != _signatureObtainedBy)
                {
                    _signatureObtainedBy = value;
                    NotifyPropertyChanged("SignatureObtainedBy");    
                }
            }
        }
        
        /// <summary>
        /// Nullable so an unsigned form can carry no date at all.
        /// </summary>
        private DateTime? _signatureDate = null;
        [DataMember]
        public DateTime? SignatureDate
        {
            get
            {
                return _signatureDate;
            }
            set
            {
                if (value != _signatureDate)
                {
                    _signatureDate = value;
                    NotifyPropertyChanged("SignatureDate");    
                }
            }
        }
        
        /// <summary>
        /// When isSigned is false the passed signer and date are ignored and cleared, so false with
        /// a name and a date yields an unsigned form with empty text and no date. Only values that
        /// differ from the field initializers notify, so passing true fires IsSigned once.
        /// </summary>
        public PatientReleaseFormSignature(bool isSigned, string signatureObtainedBy, DateTime? signatureDate)
        {
            IsSigned = isSigned;
            if (!isSigned)
            {
                SignatureObtainedBy = "";
                SignatureDate = null;
                return;
            }
            SignatureObtainedBy = signatureObtainedBy;
            SignatureDate = signatureDate;
        }

        /// <summary>
        /// Assigns the values the field initializers already hold, so no notification fires.
        /// </summary>
        public PatientReleaseFormSignature()
        {
            IsSigned = false;
            SignatureObtainedBy = "";
            SignatureDate = null;
        }

    }
}
