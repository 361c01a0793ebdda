/*
 * Holds one HL7 message: its listener, direction, control id, application, type, date and raw
 * text. It also holds the accession, SSN, account and requisition the message refers to. Its
 * data-contract namespace differs from that of the other model types here.
 */
using System;
using System.Runtime.Serialization;

using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2009/06")]
	public class HL7Message : DomainObject
	{
		[DataMember]
		public int MessageId { get; set; }

		[DataMember]
		public string ListenerId { get; set; }

		[DataMember]
		public InterfaceDirection Direction { get; set; }

		[DataMember]
		public string ControlId { get; set; }

		[DataMember]
		public string Application { get; set; }

		[DataMember]
		public string MessageType { get; set; }

		[DataMember]
		public DateTime MessageDate { get; set; }

		[DataMember]
		public string Message { get; set; }

		[DataMember]
		public string AccessionNo { get; set; }

		/// <summary>
		/// Nullable, so a message with no accession carries no id instead of zero.
		/// </summary>
		[DataMember]
		public int? AccessionId { get; set; }

		[DataMember]
		public string Ssn { get; set; }

		[DataMember]
		public string AccountNo { get; set; }

		[DataMember]
		public string ReqId { get; set; }
	}
}
