using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ImportDocumentsTool.Tests
{
	/// <summary>
	/// A temporary folder with an outgoing file (invoices 7 and 5 of one date, 7 with two items)
	/// and an incoming file (invoice 3, a day later).
	/// </summary>
	internal sealed class DocumentFolder : IDisposable
	{
		public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());

		public DocumentFolder()
		{
			Directory.CreateDirectory(Path);
			Write("a.out.csv", "7;01.03.2024;C1;P1;1;10.50\n5;01.03.2024;C2;P1;2;4\n\n7;01.03.2024;C1;P2;1;2.25\n");
			Write("b.in.csv", "3;02.03.2024;S1;P1;5;100\n");
		}

		public void Write(string name, string text)
		{
			File.WriteAllText(System.IO.Path.Combine(Path, name), text);
		}

		public Settings Settings()
		{
			return new Settings
			{
				ServerRmsUrl = "http://localhost/" + Guid.NewGuid(),
				ImportPath = Path,
				OutgoingInvoicesMask = "*.out.csv",
				IncomingInvoicesMask = "*.in.csv",
				StoreCode = "store",
				RevenueAccountCode = "revenue",
				WriteoffAccountCode = "writeoff",
				ConceptionCode = "conception",
				Process = true,
				MappingConceptionCode = "mapping"
			};
		}

		public void Dispose()
		{
			Directory.Delete(Path, true);
		}
	}

	internal static class Ui
	{
		public static MainForm Open(Settings settings)
		{
			Settings.Update(settings);
			var form = new MainForm();
			form.Show();
			return form;
		}

		public static DataGridView Grid(Form form)
		{
			return (DataGridView)form.Controls["gridViewInvoices"];
		}

		public static List<DocumentStubHeader> Rows(Form form)
		{
			return Grid(form).Rows.Cast<DataGridViewRow>().Select(r => (DocumentStubHeader)r.DataBoundItem).ToList();
		}

		public static void Select(Form form, string number)
		{
			var grid = Grid(form);
			grid.CurrentCell = grid.Rows[Rows(form).FindIndex(r => r.Number == number)].Cells[0];
		}

		/// <summary>
		/// Presses the button and gives the texts of the message boxes it showed.
		/// </summary>
		public static List<string> Click(Form form, string button)
		{
			return Messages(() => ((Button)form.Controls[button]).PerformClick());
		}

		/// <summary>
		/// Runs act, closing each message box it shows (a Form under Mono), and gives their texts.
		/// </summary>
		public static List<string> Messages(Action act)
		{
			var texts = new List<string>();
			var textField = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			WithDialogs(act, dialog =>
			{
				texts.Add((string)textField.GetValue(dialog));
				dialog.Close();
			});
			return texts;
		}

		/// <summary>
		/// Runs act while a timer hands every modal window that it opens to handle, which must close it.
		/// </summary>
		public static void WithDialogs(Action act, Action<Form> handle)
		{
			var handled = new HashSet<Form>();
			using (var timer = new Timer { Interval = 50 })
			{
				timer.Tick += (sender, e) =>
				{
					foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && handled.Add(f)).ToList())
					{
						handle(dialog);
					}
				};
				timer.Start();
				act();
			}
		}
	}
}
