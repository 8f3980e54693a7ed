/*
 * Checks that Settings.Load reads the plugins of IntegrationServerSettings.xml beside the
 * assembly: the shipped file gives one set of values, and a rewritten file shows which plugins are
 * taken and which are skipped.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace ImportDocumentsTool.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void ShippedFileGivesItsValues()
		{
			var settings = Assert.Single(Settings.Load());
			Assert.Equal(new object[] { "http://localhost:8080/resto", "admin", "admin", "documents", "1", "4.01", "5.01", "1", "*.out.csv", "*.in.csv", true, "1" },
				new object[] { settings.ServerRmsUrl, settings.ServerRmsLogin, settings.ServerRmsPassword, settings.ImportPath, settings.StoreCode, settings.RevenueAccountCode,
					settings.WriteoffAccountCode, settings.ConceptionCode, settings.OutgoingInvoicesMask, settings.IncomingInvoicesMask, settings.Process, settings.MappingConceptionCode });
		}

		[Fact]
		public void LoadSkipsIncompletePluginsAndStopsAtOneWithoutServer()
		{
			// This test overwrites the shared file and restores it in the finally block, so
			// ShippedFileGivesItsValues still sees the shipped content.
			var file = Path.Combine(Path.GetDirectoryName(typeof(Settings).Assembly.Location), "IntegrationServerSettings.xml");
			var shipped = File.ReadAllText(file);
			try
			{
				File.WriteAllText(file, "<httpServerSettings><plugins>"
					+ "<plugin><settings><server serverAddress='a' /></settings></plugin>"
					+ "<plugin><settings><server /><documentImport /></settings></plugin>"
					+ "<plugin><settings><server serverAddress='c' serverPassword='a&amp;b&lt;&quot;' /><documentImport process='True' importPath='x &amp; y' /></settings></plugin>"
					+ "<plugin><settings><server serverAddress='d' /><documentImport process='yes' /></settings></plugin>"
					+ "<plugin><settings><server serverAddress='e' /><documentImport process='' /></settings></plugin>"
					+ "<plugin><settings><documentImport /></settings></plugin>"
					+ "<plugin><settings><server serverAddress='g' /><documentImport /></settings></plugin>"
					+ "</plugins></httpServerSettings>");
				var loaded = Settings.Load();
				// Plugin a lacks documentImport and the second plugin lacks serverAddress, so both
				// are skipped; the sixth has no server element, so loading stops there and g is
				// never read.
				Assert.Equal(new[] { "c", "d", "e" }, loaded.Select(s => s.ServerRmsUrl));
				// A process of 'True' gives true, 'yes' gives false and an empty value gives null.
				Assert.Equal(new bool?[] { true, false, null }, loaded.Select(s => s.Process));
				// XML entities in the attributes come back decoded.
				Assert.Equal(new[] { "a&b<\"", "x & y" }, new[] { loaded[0].ServerRmsPassword, loaded[0].ImportPath });
			}
			finally
			{
				File.WriteAllText(file, shipped);
			}
		}
	}
}
