/*
 * Turns one loaded external document into a flat grid row: date, number, runtime type name, file
 * name without its folder, and item count. Customer code and a total of each item's SumWithNds are
 * filled only for outgoing invoices.
 */
using System;
using System.IO;
using System.Linq;
using Resto.Common.Extensions;
using Resto.Data;

namespace ImportDocumentsTool
{
	public class DocumentStubHeader
	{
		public DateTime Date { get; private set; }
		public string Number { get; private set; }
		public bool Imported { get; set; }
		public string CustomerCode { get; private set; }
		public decimal FullSum { get; private set; }
		public int Items { get; private set; }
		public string Type { get; private set; }
		public string FileName { get; private set; }

		public DocumentStubHeader(ExternalDocument doc, string fileName)
		{
			Date = doc.Date.GetValueOrFakeDefault();
			Number = doc.Number;
			Type = doc.GetType().Name;
			// MainForm later passes this bare name back to the loader as the file mask, so the
			// selected row's file can be read again.
			FileName = new FileInfo(fileName).Name;
			Items = doc.Items.Count;

			// For any other document type, CustomerCode stays null and FullSum stays zero.
			var invoice = doc as ExternalOutgoingInvoice;
			if (invoice != null)
			{
				CustomerCode = invoice.CustomerCode;
				FullSum = invoice.Items.Cast<ExternalOutgoingInvoiceItem>().Sum(i => i.SumWithNds.GetValueOrFakeDefault());
			}
		}
	}
}
