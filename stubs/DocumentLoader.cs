// Stand-in for the Resto.Export library, which can't be had.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Resto.Data;

namespace Resto.Export
{
	/// <summary>
	/// Reads invoices from csv files, a line an item: number;dd.MM.yyyy;counteragent code;product code;amount;sum.
	/// The lines of a file that share a number make one document.
	/// </summary>
	public static class DocumentLoader
	{
		public static Dictionary<string, List<ExternalOutgoingInvoice>> LoadOutgoingInvoices(string path, string mask)
		{
			return Load(path, mask,
				code => new ExternalOutgoingInvoice { CustomerCode = code },
				sum => new ExternalOutgoingInvoiceItem { SumWithNds = sum });
		}

		public static Dictionary<string, List<ExternalInvoice>> LoadIncomingInvoices(string path, string mask)
		{
			return Load(path, mask,
				code => new ExternalInvoice { SupplierCode = code },
				sum => new ExternalInvoiceItem { Sum = sum });
		}

		/// <summary>
		/// The documents of each file in path that matches mask, keyed by the file's path.
		/// </summary>
		private static Dictionary<string, List<T>> Load<T>(string path, string mask, Func<string, T> newDocument, Func<decimal, ExternalDocumentItem> newItem)
			where T : ExternalDocument
		{
			var result = new Dictionary<string, List<T>>();
			foreach (var file in Directory.GetFiles(path, mask).OrderBy(f => f, StringComparer.Ordinal))
			{
				var documents = new List<T>();
				var lines = File.ReadAllLines(file);
				for (var i = 0; i < lines.Length; i++)
				{
					if (string.IsNullOrWhiteSpace(lines[i]))
					{
						continue;
					}
					var fields = lines[i].Split(';');
					DateTime date;
					decimal amount;
					decimal sum;
					if (fields.Length != 6
						|| !DateTime.TryParseExact(fields[1], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
						|| !decimal.TryParse(fields[4], NumberStyles.Float, CultureInfo.InvariantCulture, out amount)
						|| !decimal.TryParse(fields[5], NumberStyles.Float, CultureInfo.InvariantCulture, out sum))
					{
						throw new FormatException($"{file}, line {i + 1}: cannot parse \"{lines[i]}\"");
					}
					var document = documents.FirstOrDefault(d => d.Number == fields[0]);
					if (document == null)
					{
						document = newDocument(fields[2]);
						document.Number = fields[0];
						document.Date = date;
						documents.Add(document);
					}
					var item = newItem(sum);
					item.ProductCode = fields[3];
					item.Amount = amount;
					document.Items.Add(item);
				}
				result.Add(file, documents);
			}
			return result;
		}
	}
}
