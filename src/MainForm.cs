/*
 * A Windows Forms window lists invoices found in the configured import folder and sends the chosen
 * ones to a transfer service. LoadDocuments reads the files through DocumentLoader using the masks
 * in Settings.Instance, wraps each document in a DocumentStubHeader and binds the sorted list to
 * the grid. The import handlers use GetSelectedRow to find the row, then reload that row's file by
 * name before sending. Settings.Instance is shared state: browsing changes its ImportPath, and the
 * settings dialog replaces it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using log4net;
using Resto.Data;
using Resto.Export;
using Resto.Framework.Common;
using Resto.Integration;
using Resto.Transfer;

namespace ImportDocumentsTool
{
    public partial class MainForm : Form
    {
	    #region fields

	    private IContainer components;
	    private Label labelPath;
	    private TextBox textBoxPath;
	    private Button buttonBrowse;
	    private DataGridView gridViewInvoices;
	    private Button buttonImport;
	    private Button buttonImportDoc;
	    private Button buttonTest;
	    private Button buttonSettings;

	    private static readonly LogWrapper LogWrapper = new LogWrapper(typeof(MainForm));
	    private static ILog Log => LogWrapper.Log;

	    #endregion

	    public MainForm()
        {
            InitializeComponent();
            BaseIntegrationTool.Initialize("ImportDocumentsTool.log");
            textBoxPath.Text = Settings.Instance.ImportPath;
            LoadDocuments();
        }

        private void LoadDocuments()
        {
            Log.Info($"Load from: {Settings.Instance.ImportPath}");
            // A missing folder returns silently and shows no error, so any earlier list stays
            // bound to the grid.
            if (!Directory.Exists(Settings.Instance.ImportPath)) return;
            try
            {
                var docs = new List<DocumentStubHeader>();
                // A null or empty mask skips that kind of document. Each loader pair holds a file
                // path as Key and the documents read from that file as Value.
                if (!string.IsNullOrEmpty(Settings.Instance.OutgoingInvoicesMask))
                {
                    foreach (var pair in DocumentLoader.LoadOutgoingInvoices(Settings.Instance.ImportPath, Settings.Instance.OutgoingInvoicesMask))
                    {
                        docs.AddRange(pair.Value.Select(doc => new DocumentStubHeader(doc, pair.Key)));
                    }
                }
                if (!string.IsNullOrEmpty(Settings.Instance.IncomingInvoicesMask))
                {
                    foreach (var pair in DocumentLoader.LoadIncomingInvoices(Settings.Instance.ImportPath, Settings.Instance.IncomingInvoicesMask))
                    {
                        docs.AddRange(pair.Value.Select(doc => new DocumentStubHeader(doc, pair.Key)));
                    }
                }
                // Rows are ordered newest date first, then by number compared as strings. For
                // example, two rows on the same date numbered "12" and "3" appear as "12" before
                // "3".
                docs.Sort((i1, i2) =>
                {
                    var result = i1.Date.CompareTo(i2.Date);
                    return result != 0 ? -result : i1.Number.CompareTo(i2.Number);
                });
                // The List itself is bound here because GetSelectedRow and ButtonTestClick cast
                // DataSource back to List<DocumentStubHeader>.
                gridViewInvoices.DataSource = docs;
                gridViewInvoices.Refresh();
                gridViewInvoices.Update();
            }
            catch (Exception error)
            {
                Log.Error("LoadDocuments exception", error);
                MessageBox.Show(this, $"Ошибка: {error}", "Загрузка документов");
            }
        }

	    private void ButtonImportClick(object sender, EventArgs e)
	    {
		    Import(true);
	    }

	    private void ButtonImportDocClick(object sender, EventArgs e)
	    {
		    Import();
	    }

	    /// <summary>
	    /// When allFile is true, every document in the selected row's file is imported. When it is
	    /// false, only documents whose Number equals the row's number are imported, which can still
	    /// be several if numbers repeat within the file.
	    /// </summary>
	    private void Import(bool allFile = false)
	    {
		    try
		    {
			    var row = GetSelectedRow();
			    if (row == null)
			    {
				    return;
			    }

			    // The connection is built from the current Settings.Instance, so changes made in
			    // the settings dialog apply to the next import.
			    BaseIntegrationTool.InitConnection(Settings.Instance);
			    var documents = new List<ExternalDocument>();
			    // The type name stored in the row picks the loader. The row's FileName is used as
			    // the mask, so the file is read from disk again instead of reusing the grid data.
			    if (row.Type == typeof(ExternalInvoice).Name)
			    {
				    foreach (var pair in DocumentLoader.LoadIncomingInvoices(Settings.Instance.ImportPath, row.FileName))
				    {
					    documents.AddRange(allFile ? pair.Value : pair.Value.Where(i => i.Number == row.Number));
				    }

				    // The list is cast to the concrete type to reach the InitDocumentsBeforImport
				    // overload for it, which receives the settings before sending.
				    documents
					    .Cast<ExternalInvoice>()
					    .ToList()
					    .InitDocumentsBeforImport(Settings.Instance);
			    }
			    else if (row.Type == typeof(ExternalOutgoingInvoice).Name)
			    {
				    foreach (var pair in DocumentLoader.LoadOutgoingInvoices(Settings.Instance.ImportPath, row.FileName))
				    {
					    documents.AddRange(allFile ? pair.Value : pair.Value.Where(i => i.Number == row.Number));
				    }

				    documents
					    .Cast<ExternalOutgoingInvoice>()
					    .ToList()
					    .InitDocumentsBeforImport(Settings.Instance);
			    }
			    else
			    {
				    throw new NotImplementedException($"Unknown type={row.Type}");
			    }

			    // All collected documents go out in one call, even when no number matched and the
			    // list is empty. Any exception up to this point is caught below, logged and shown
			    // to the user.
			    TransferServiceClientFactory
				    .ImportService
				    .ImportDocumentsForConception(documents, Settings.Instance.MappingConceptionCode)
				    .CallSync();

			    MessageBox.Show($"Успешно загружены накладные: {string.Join(", ", documents.Select(i => i.Number))}");
		    }
		    catch (Exception error)
		    {
			    Log.Error("Import exception", error);
			    MessageBox.Show($"Ошибка: {error}");
		    }
	    }

	    private void ButtonBrowseClick(object sender, EventArgs e)
	    {
		    var dialog = new FolderBrowserDialog
		    {
			    SelectedPath = textBoxPath.Text
		    };
		    if (dialog.ShowDialog(this) == DialogResult.OK)
		    {
				textBoxPath.Text = Settings.Instance.ImportPath = dialog.SelectedPath;
                LoadDocuments();
            }
	    }

        /// <summary>
        /// The grid's current row index maps straight into the bound list because the grid shows
        /// that list in its sorted order. It returns null when nothing is selected, when the
        /// new-row placeholder is current, or when DataSource is not that list.
        /// </summary>
        private DocumentStubHeader GetSelectedRow()
        {
			var list = gridViewInvoices.DataSource as List<DocumentStubHeader>;
            if (gridViewInvoices.CurrentRow == null || gridViewInvoices.CurrentRow.IsNewRow || list == null)
            {
                return null;
            }
			return list[gridViewInvoices.CurrentRow.Index];
        }

        private void ButtonTestClick(object sender, EventArgs e)
        {
            try
            {
                BaseIntegrationTool.InitConnection(Settings.Instance);
                // Headers are requested for outgoing invoices only, but rows are matched by Number
                // alone, so an incoming-invoice row with the same number is marked too. Rows are
                // set to Imported here but never reset to false.
                var dict = BaseIntegrationTool.GetRmsHeaders(new HashSet<ExternalDocumentType>() { ExternalDocumentType.OUTGOING_INVOICE });
                foreach (var row in gridViewInvoices.DataSource as List<DocumentStubHeader>)
                {
                    if (dict.ContainsKey(row.Number))
                    {
                        row.Imported = true;
                    }
                }
                gridViewInvoices.Refresh();
                gridViewInvoices.Update();
                MessageBox.Show("Тест завершен");
            }
            catch (Exception error)
            {
                Log.Error("Import exception", error);
                MessageBox.Show($"Ошибка: {error}");
            }
        }

        private void ButtonSettingsClick(object sender, EventArgs e)
        {
	        // The dialog edits a shallow copy, so Cancel leaves Settings.Instance untouched. OK
	        // replaces the instance but does not reload the grid or change the path text box.
	        using (var dlg = new PropertySettingsForm(Settings.Instance.GetCopy()))
	        {
		        if (dlg.ShowDialog() != DialogResult.OK) return;
		        Settings.Update((Settings)dlg.SelectedObject);
	        }
        }

        protected override void Dispose(bool disposing)
        {
	        if (disposing && (components != null)) components.Dispose();
	        base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
	        this.labelPath = new System.Windows.Forms.Label();
	        this.textBoxPath = new System.Windows.Forms.TextBox();
	        this.buttonBrowse = new System.Windows.Forms.Button();
	        this.gridViewInvoices = new System.Windows.Forms.DataGridView();
	        this.buttonImport = new System.Windows.Forms.Button();
	        this.buttonImportDoc = new System.Windows.Forms.Button();
	        this.buttonTest = new System.Windows.Forms.Button();
	        this.buttonSettings = new System.Windows.Forms.Button();
	        ((System.ComponentModel.ISupportInitialize)(this.gridViewInvoices)).BeginInit();
	        this.SuspendLayout();
	        // 
	        // labelPath
	        // 
	        this.labelPath.AutoSize = true;
	        this.labelPath.Location = new System.Drawing.Point(12, 12);
	        this.labelPath.Name = "labelPath";
	        this.labelPath.Size = new System.Drawing.Size(108, 13);
	        this.labelPath.TabIndex = 0;
	        this.labelPath.Text = "Путь к документам:";
	        // 
	        // textBoxPath
	        // 
	        this.textBoxPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
	                    | System.Windows.Forms.AnchorStyles.Right)));
	        this.textBoxPath.Location = new System.Drawing.Point(131, 9);
	        this.textBoxPath.Name = "textBoxPath";
	        this.textBoxPath.Size = new System.Drawing.Size(490, 20);
	        this.textBoxPath.TabIndex = 1;
	        // 
	        // buttonBrowse
	        // 
	        this.buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	        this.buttonBrowse.Location = new System.Drawing.Point(627, 7);
	        this.buttonBrowse.Name = "buttonBrowse";
	        this.buttonBrowse.Size = new System.Drawing.Size(28, 23);
	        this.buttonBrowse.TabIndex = 2;
	        this.buttonBrowse.Text = "...";
	        this.buttonBrowse.UseVisualStyleBackColor = true;
	        this.buttonBrowse.Click += new System.EventHandler(this.ButtonBrowseClick);
	        // 
	        // gridViewInvoices
	        // 
	        this.gridViewInvoices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
	                    | System.Windows.Forms.AnchorStyles.Left) 
	                    | System.Windows.Forms.AnchorStyles.Right)));
	        this.gridViewInvoices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
	        this.gridViewInvoices.Location = new System.Drawing.Point(12, 61);
	        this.gridViewInvoices.Name = "gridViewInvoices";
	        this.gridViewInvoices.ReadOnly = true;
	        this.gridViewInvoices.Size = new System.Drawing.Size(643, 347);
	        this.gridViewInvoices.TabIndex = 3;
	        // 
	        // buttonImport
	        // 
	        this.buttonImport.Location = new System.Drawing.Point(12, 32);
	        this.buttonImport.Name = "buttonImport";
	        this.buttonImport.Size = new System.Drawing.Size(104, 23);
	        this.buttonImport.TabIndex = 4;
	        this.buttonImport.Text = "Загрузить файл";
	        this.buttonImport.UseVisualStyleBackColor = true;
	        this.buttonImport.Click += new System.EventHandler(this.ButtonImportClick);
	        // 
	        // buttonImportDoc
	        // 
	        this.buttonImportDoc.Location = new System.Drawing.Point(122, 32);
	        this.buttonImportDoc.Name = "buttonImportDoc";
	        this.buttonImportDoc.Size = new System.Drawing.Size(104, 23);
	        this.buttonImportDoc.TabIndex = 6;
	        this.buttonImportDoc.Text = "Загрузить д-т";
	        this.buttonImportDoc.UseVisualStyleBackColor = true;
	        this.buttonImportDoc.Click += new System.EventHandler(this.ButtonImportDocClick);
	        // 
	        // buttonTest
	        // 
	        this.buttonTest.Location = new System.Drawing.Point(232, 32);
	        this.buttonTest.Name = "buttonTest";
	        this.buttonTest.Size = new System.Drawing.Size(75, 23);
	        this.buttonTest.TabIndex = 8;
	        this.buttonTest.Text = "Проверить";
	        this.buttonTest.UseVisualStyleBackColor = true;
	        this.buttonTest.Click += new System.EventHandler(this.ButtonTestClick);
	        // 
	        // buttonSettings
	        // 
	        this.buttonSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	        this.buttonSettings.Location = new System.Drawing.Point(575, 32);
	        this.buttonSettings.Name = "buttonSettings";
	        this.buttonSettings.Size = new System.Drawing.Size(75, 23);
	        this.buttonSettings.TabIndex = 9;
	        this.buttonSettings.Text = "Настройки";
	        this.buttonSettings.UseVisualStyleBackColor = true;
	        this.buttonSettings.Click += new System.EventHandler(this.ButtonSettingsClick);
	        // 
	        // MainForm
	        // 
	        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	        this.ClientSize = new System.Drawing.Size(662, 420);
	        this.Controls.Add(this.buttonSettings);
	        this.Controls.Add(this.buttonTest);
	        this.Controls.Add(this.buttonImportDoc);
	        this.Controls.Add(this.buttonImport);
	        this.Controls.Add(this.gridViewInvoices);
	        this.Controls.Add(this.buttonBrowse);
	        this.Controls.Add(this.textBoxPath);
	        this.Controls.Add(this.labelPath);
	        this.Name = "MainForm";
	        this.Text = "Импорт документов в braratro";
	        ((System.ComponentModel.ISupportInitialize)(this.gridViewInvoices)).EndInit();
	        this.ResumeLayout(false);
	        this.PerformLayout();
        }
    }
}
