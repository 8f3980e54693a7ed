// Stand-in for the Resto.Data library, which can't be had.
using System;
using System.Collections.Generic;

namespace Resto.Data
{
	public enum ExternalDocumentType
	{
		INCOMING_INVOICE,
		OUTGOING_INVOICE
	}

	public abstract class ExternalDocument
	{
		public string Number { get; set; }
		public DateTime? Date { get; set; }
		public List<ExternalDocumentItem> Items { get; } = new List<ExternalDocumentItem>();
		public string StoreCode { get; set; }
		public string ConceptionCode { get; set; }
		public bool? Process { get; set; }
		public abstract ExternalDocumentType DocumentType { get; }
	}

	public abstract class ExternalDocumentItem
	{
		public string ProductCode { get; set; }
		public decimal? Amount { get; set; }
	}

	/// <summary>
	/// Incoming invoice.
	/// </summary>
	public class ExternalInvoice : ExternalDocument
	{
		public string SupplierCode { get; set; }
		public override ExternalDocumentType DocumentType => ExternalDocumentType.INCOMING_INVOICE;
	}

	public class ExternalInvoiceItem : ExternalDocumentItem
	{
		public decimal? Sum { get; set; }
	}

	public class ExternalOutgoingInvoice : ExternalDocument
	{
		public string CustomerCode { get; set; }
		public string RevenueAccountCode { get; set; }
		public string WriteoffAccountCode { get; set; }
		public override ExternalDocumentType DocumentType => ExternalDocumentType.OUTGOING_INVOICE;
	}

	public class ExternalOutgoingInvoiceItem : ExternalDocumentItem
	{
		public decimal? SumWithNds { get; set; }
	}
}
