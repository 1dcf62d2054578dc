/*
 * The form takes all the export's inputs in its constructor and starts the work from OnShown, so
 * the dialog is already on screen when CustomExporter.Export runs over the view. The exporter is
 * fed a JsonContext built from the dialog's chosen file name, isRvt and the two parameter flags.
 * The element list only sizes the label and the bar; the export reads the view itself.
 * ClearFileName stands apart as a static helper that builds a file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace Rvt2Json.App.UI.View
{
    /// <summary>
    /// Runs the export when shown, with a progress bar over the element count, and closes when it
    /// is done.
    /// </summary>
    public class ProgressBarForm : Form
    {
        private readonly SaveFileDialog dialog;
        private readonly Autodesk.Revit.DB.View view;
        private readonly Document doc;
        private readonly bool isRvt;
        private readonly bool instChecked;
        private readonly bool typeChecked;
        private readonly ProgressBar progressBar;

        public ProgressBarForm(SaveFileDialog dialog, Autodesk.Revit.DB.View view, Document doc, bool isRvt, bool instChecked, bool typeChecked, List<Element> elems)
        {
            this.dialog = dialog;
            this.view = view;
            this.doc = doc;
            this.isRvt = isRvt;
            this.instChecked = instChecked;
            this.typeChecked = typeChecked;

            Text = "Экспорт в JSON";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(360, 70);
            Controls.Add(new Label { Text = "Элементов: " + elems.Count, Left = 12, Top = 10, Width = 336 });
            progressBar = new ProgressBar { Left = 12, Top = 34, Width = 336, Maximum = elems.Count };
            Controls.Add(progressBar);
        }

        /// <summary>
        /// Joins the title and the user name with "_" and drops what a Windows file name cannot hold.
        /// </summary>
        public static string ClearFileName(string title, string userName)
        {
            string name = title + "_" + userName;
            // Keeps characters from space upward and drops the nine reserved ones, so "Дом: этап
            // 1/2" and "DOMAIN\Иванов" give "Дом этап 12_DOMAINИванов".
            return new string(name.Where(c => c >= ' ' && "\\/:*?\"<>|".IndexOf(c) < 0).ToArray());
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The export runs on the UI thread and blocks repainting until it returns, so the form
            // is painted once here beforehand.
            Refresh();
            new CustomExporter(doc, new JsonContext(doc, dialog.FileName, isRvt, instChecked, typeChecked)).Export(view);
            // The bar gets no updates during the export; it jumps to full only after Export
            // returns.
            progressBar.Value = progressBar.Maximum;
            progressBar.Refresh();
            Close();
        }
    }
}
