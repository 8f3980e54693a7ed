/*
 * Drives MainForm end to end through the Ui helpers over a temporary DocumentFolder of csv
 * invoices, pressing buttons and reading back grid rows, message box texts and what the in-memory
 * server holds. Each DocumentFolder.Settings call gives a fresh server address, so every test
 * starts against an empty server, and Ui.Open hands the settings to Settings.Update before the
 * form is built.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Resto.Data;
using Resto.Integration;
using Xunit;

namespace ImportDocumentsTool.Tests
{
	public class MainFormTests
	{
		/// <summary>
		/// GetRmsHeaders returns only the types asked for, so both are passed to see everything the
		/// server holds.
		/// </summary>
		private static readonly HashSet<ExternalDocumentType> BothTypes = new HashSet<ExternalDocumentType> { ExternalDocumentType.INCOMING_INVOICE, ExternalDocumentType.OUTGOING_INVOICE };

		[Fact]
		public void ListsDocumentsNewestFirstThenByNumber()
		{
			using (var folder = new DocumentFolder())
			using (var form = Ui.Open(folder.Settings()))
			{
				var rows = Ui.Rows(form);
				// Invoice 3 is dated a day later than 5 and 7, so it comes first; 5 and 7 share a
				// date and follow by number.
				Assert.Equal(new[] { "3", "5", "7" }, rows.Select(r => r.Number));
				Assert.Equal(new[] { "ExternalInvoice", "ExternalOutgoingInvoice", "ExternalOutgoingInvoice" }, rows.Select(r => r.Type));
				Assert.Equal(new[] { null, "C2", "C1" }, rows.Select(r => r.CustomerCode));
				// Invoice 7 sums its items, 10.50 + 2.25 = 12.75, and the blank line between them
				// does not split it; the incoming invoice shows 0 although its line carries 100.
				Assert.Equal(new[] { 0m, 4m, 12.75m }, rows.Select(r => r.FullSum));
				Assert.Equal(new[] { 1, 1, 2 }, rows.Select(r => r.Items));
				Assert.Equal(new[] { "b.in.csv", "a.out.csv", "a.out.csv" }, rows.Select(r => r.FileName));
			}
		}

		[Fact]
		public void BrowseListsTheDocumentsOfThePickedFolder()
		{
			using (var folder = new DocumentFolder())
			using (var picked = new DocumentFolder())
			using (var form = Ui.Open(folder.Settings()))
			{
				// The picked folder keeps its own b.in.csv with invoice 3, while a.out.csv now
				// holds only invoice 9, so the rows tell it from the first folder.
				picked.Write("a.out.csv", "9;01.03.2024;C1;P1;1;1\n");
				form.Controls["textBoxPath"].Text = picked.Path;
				// The browse dialog is accepted as it opens, taking the path typed into
				// textBoxPath.
				Ui.WithDialogs(((Button)form.Controls["buttonBrowse"]).PerformClick, dialog => dialog.AcceptButton.PerformClick());
				Assert.Equal(picked.Path, Settings.Instance.ImportPath);
				Assert.Equal(new[] { "3", "9" }, Ui.Rows(form).Select(r => r.Number));
			}
		}

		[Fact]
		public void ListingSkipsAnEmptyMaskAndAMissingFolderAndShowsABadLine()
		{
			using (var folder = new DocumentFolder())
			{
				var settings = folder.Settings();
				settings.IncomingInvoicesMask = "";
				using (var form = Ui.Open(settings))
				{
					// An empty incoming mask lists no incoming file.
					Assert.Equal(new[] { "5", "7" }, Ui.Rows(form).Select(r => r.Number));
				}

				settings.ImportPath = Path.Combine(folder.Path, "missing");
				MainForm missing = null;
				Assert.Empty(Ui.Messages(() => missing = Ui.Open(settings)));
				Assert.Null(Ui.Grid(missing).DataSource);
				missing.Dispose();

				folder.Write("c.in.csv", "4;02.03.2024;S1;P1;5;100\n4;31.02.2024;S1;P2;1;1\n");
				MainForm broken = null;
				var messages = Ui.Messages(() => broken = Ui.Open(folder.Settings()));
				Assert.Contains("c.in.csv, line 2", Assert.Single(messages));
				Assert.Null(Ui.Grid(broken).DataSource);
				broken.Dispose();
			}
		}

		[Fact]
		public void ImportButtonsSendTheDocumentOrItsWholeFileWithTheSettingsCodes()
		{
			using (var folder = new DocumentFolder())
			using (var form = Ui.Open(folder.Settings()))
			{
				Ui.Select(form, "7");
				// The single-document button sends only the selected invoice, with both its items
				// and every code from the settings.
				Assert.Equal(new[] { "Успешно загружены накладные: 7" }, Ui.Click(form, "buttonImportDoc"));
				var outgoing = (ExternalOutgoingInvoice)Assert.Single(BaseIntegrationTool.GetRmsHeaders(BothTypes).Values);
				Assert.Equal(new object[] { "7", 2, "store", "conception", true, "revenue", "writeoff" },
					new object[] { outgoing.Number, outgoing.Items.Count, outgoing.StoreCode, outgoing.ConceptionCode, outgoing.Process, outgoing.RevenueAccountCode, outgoing.WriteoffAccountCode });

				Ui.Select(form, "5");
				// The whole-file button sends every invoice of the selected row's file in file
				// order; 7 goes again, and the server still holds it once.
				Assert.Equal(new[] { "Успешно загружены накладные: 7, 5" }, Ui.Click(form, "buttonImport"));
				Ui.Select(form, "3");
				Assert.Equal(new[] { "Успешно загружены накладные: 3" }, Ui.Click(form, "buttonImport"));
				var held = BaseIntegrationTool.GetRmsHeaders(BothTypes);
				Assert.Equal(new[] { "3", "5", "7" }, held.Keys.OrderBy(k => k));
				var incoming = (ExternalInvoice)held["3"];
				Assert.Equal(new object[] { "S1", "store", "conception", true }, new object[] { incoming.SupplierCode, incoming.StoreCode, incoming.ConceptionCode, incoming.Process });
			}
		}

		[Fact]
		public void ImportOfAFileBrokenSinceTheListingShowsTheErrorAndSendsNothing()
		{
			using (var folder = new DocumentFolder())
			using (var form = Ui.Open(folder.Settings()))
			{
				// The file breaks after the grid was filled, so the import rereads it and the
				// parse error stops it before anything is sent.
				folder.Write("a.out.csv", "7;01.03.2024;C1;P1;one;10\n");
				Ui.Select(form, "7");
				Assert.StartsWith("Ошибка: System.FormatException", Assert.Single(Ui.Click(form, "buttonImport")));
				Assert.Empty(BaseIntegrationTool.GetRmsHeaders(BothTypes));
			}
		}

		[Fact]
		public void CheckFlagsTheRowsOfOutgoingInvoicesThatTheServerHolds()
		{
			using (var folder = new DocumentFolder())
			using (var form = Ui.Open(folder.Settings()))
			{
				Ui.Select(form, "7");
				Ui.Click(form, "buttonImportDoc");
				Ui.Select(form, "3");
				Ui.Click(form, "buttonImportDoc");
				Assert.Equal(new[] { "Тест завершен" }, Ui.Click(form, "buttonTest"));
				// Rows run 3, 5, 7: only the held outgoing invoice 7 is flagged, while the held
				// incoming invoice 3 is not.
				Assert.Equal(new[] { false, false, true }, Ui.Rows(form).Select(r => r.Imported));
			}
		}

		[Fact]
		public void SettingsDialogKeepsEditsOnOkAndDropsThemOnCancel()
		{
			using (var folder = new DocumentFolder())
			using (var form = Ui.Open(folder.Settings()))
			{
				// Edits in the dialog reach Settings.Instance on OK; on Cancel the earlier value
				// stays.
				Ui.WithDialogs(((Button)form.Controls["buttonSettings"]).PerformClick, dialog =>
				{
					((Settings)((PropertySettingsForm)dialog).SelectedObject).StoreCode = "kept";
					dialog.AcceptButton.PerformClick();
				});
				Assert.Equal("kept", Settings.Instance.StoreCode);

				Ui.WithDialogs(((Button)form.Controls["buttonSettings"]).PerformClick, dialog =>
				{
					((Settings)((PropertySettingsForm)dialog).SelectedObject).StoreCode = "dropped";
					dialog.CancelButton.PerformClick();
				});
				Assert.Equal("kept", Settings.Instance.StoreCode);
			}
		}
	}
}
