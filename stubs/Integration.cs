// Stand-in for the Resto.Integration library, which can't be had. The server it asks is RmsServerStandIn.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Resto.Data;
using Resto.Framework.Common;
using Resto.Transfer;

namespace Resto.Integration
{
	public static class BaseIntegrationTool
	{
		internal static string ServerUrl { get; private set; }
		internal static string ServerLogin { get; private set; }

		/// <summary>
		/// Sends the log into logFileName, in place of any earlier setup.
		/// </summary>
		public static void Initialize(string logFileName)
		{
			LogManager.ResetConfiguration();
			var appender = new FileAppender
			{
				File = logFileName,
				Encoding = Encoding.UTF8,
				Layout = new PatternLayout("%date %-5level %logger - %message%newline")
			};
			appender.ActivateOptions();
			BasicConfigurator.Configure(appender);
		}

		public static void InitConnection(IBaseSettings settings)
		{
			ServerUrl = settings.ServerRmsUrl;
			ServerLogin = settings.ServerRmsLogin;
		}

		/// <summary>
		/// The documents of the given types that the server holds, keyed by number.
		/// </summary>
		public static Dictionary<string, ExternalDocument> GetRmsHeaders(HashSet<ExternalDocumentType> types)
		{
			var result = new Dictionary<string, ExternalDocument>();
			foreach (var document in RmsServerStandIn.Documents(ServerUrl).Where(d => types.Contains(d.DocumentType)))
			{
				result[document.Number] = document;
			}
			return result;
		}
	}
}
