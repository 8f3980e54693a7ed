// Stand-in for the RMS server, which can't be had: it keeps in memory, for each server address,
// the documents it received, for as long as the program runs.
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Resto.Data;

namespace Resto.Transfer
{
	internal static class RmsServerStandIn
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(RmsServerStandIn));
		private static readonly Dictionary<string, Dictionary<Tuple<ExternalDocumentType, string>, ExternalDocument>> Servers =
			new Dictionary<string, Dictionary<Tuple<ExternalDocumentType, string>, ExternalDocument>>();

		/// <summary>
		/// Keeps the document by its type and number, so a later import of it replaces the earlier one.
		/// </summary>
		public static void Receive(string serverUrl, string login, ExternalDocument document, string mappingConceptionCode)
		{
			var outgoing = document as ExternalOutgoingInvoice;
			Log.Info($"{serverUrl} ({login}) received {document.DocumentType} {document.Number}: store={document.StoreCode}, conception={document.ConceptionCode}, process={document.Process}"
				+ (outgoing == null ? "" : $", revenue account={outgoing.RevenueAccountCode}, write-off account={outgoing.WriteoffAccountCode}")
				+ $", mapping conception={mappingConceptionCode}");
			lock (Servers)
			{
				Dictionary<Tuple<ExternalDocumentType, string>, ExternalDocument> documents;
				if (!Servers.TryGetValue(serverUrl, out documents))
				{
					Servers[serverUrl] = documents = new Dictionary<Tuple<ExternalDocumentType, string>, ExternalDocument>();
				}
				documents[Tuple.Create(document.DocumentType, document.Number)] = document;
			}
		}

		public static List<ExternalDocument> Documents(string serverUrl)
		{
			lock (Servers)
			{
				Dictionary<Tuple<ExternalDocumentType, string>, ExternalDocument> documents;
				return Servers.TryGetValue(serverUrl, out documents) ? documents.Values.ToList() : new List<ExternalDocument>();
			}
		}
	}
}
