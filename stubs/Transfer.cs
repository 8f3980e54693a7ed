// Stand-in for the Resto.Transfer library, which can't be had. Its service sends to RmsServerStandIn.
using System;
using System.Collections.Generic;
using Resto.Data;
using Resto.Integration;

namespace Resto.Transfer
{
	/// <summary>
	/// The codes that every document gets before it is imported.
	/// </summary>
	public interface IImportDocument
	{
		string StoreCode { get; }
		string RevenueAccountCode { get; }
		string WriteoffAccountCode { get; }
		string ConceptionCode { get; }
		bool? Process { get; }
	}

	public static class ImportDocumentExtensions
	{
		public static void InitDocumentsBeforImport(this List<ExternalInvoice> documents, IImportDocument settings)
		{
			documents.ForEach(document => InitDocument(document, settings));
		}

		public static void InitDocumentsBeforImport(this List<ExternalOutgoingInvoice> documents, IImportDocument settings)
		{
			foreach (var document in documents)
			{
				InitDocument(document, settings);
				document.RevenueAccountCode = settings.RevenueAccountCode;
				document.WriteoffAccountCode = settings.WriteoffAccountCode;
			}
		}

		private static void InitDocument(ExternalDocument document, IImportDocument settings)
		{
			document.StoreCode = settings.StoreCode;
			document.ConceptionCode = settings.ConceptionCode;
			document.Process = settings.Process;
		}
	}

	public static class TransferServiceClientFactory
	{
		/// <summary>
		/// A client of the server that BaseIntegrationTool.InitConnection named last.
		/// </summary>
		public static ImportService ImportService => new ImportService(BaseIntegrationTool.ServerUrl, BaseIntegrationTool.ServerLogin);
	}

	public class ImportService
	{
		private readonly string serverUrl;
		private readonly string login;

		public ImportService(string serverUrl, string login)
		{
			this.serverUrl = serverUrl;
			this.login = login;
		}

		public ServiceCall ImportDocumentsForConception(List<ExternalDocument> documents, string mappingConceptionCode)
		{
			return new ServiceCall(() => documents.ForEach(document => RmsServerStandIn.Receive(serverUrl, login, document, mappingConceptionCode)));
		}
	}

	/// <summary>
	/// A request to the server; nothing is sent until CallSync.
	/// </summary>
	public class ServiceCall
	{
		private readonly Action work;

		public ServiceCall(Action work)
		{
			this.work = work;
		}

		public void CallSync()
		{
			work();
		}
	}
}
