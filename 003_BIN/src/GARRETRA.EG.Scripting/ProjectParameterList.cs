/*
 * COM list of the project parameters. Besides index access, it builds a modal WinForms dialog on
 * the fly with one label and text box per parameter. It copies the entered texts back into the
 * parameters only when the user confirms.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using po = GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    /// <summary>The project parameters.</summary>
    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C012"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class ProjectParameterList : ElementCollection, ISASEGProjectParameterList
    {
        private po.ProjectParameterCollection _parameterCollection;

        internal ProjectParameterList(object parent) : base(parent)
        {
        }

        internal po.ProjectParameterCollection ParameterCollection
        {
            get { return _parameterCollection; }
            set { _parameterCollection = value; }
        }

        public ISASEGProjectParameter this[object lIndex]
        {
            get { return (ISASEGProjectParameter)GetItem(lIndex); }
        }

        /// <summary>
        /// Shows a dialog (owned by the window parent) asking a value for each parameter, filled with
        /// the current values; OK sets the values entered and returns true, Cancel changes nothing.
        /// </summary>
        public bool PromptForValues(IntPtr parent)
        {
            using (Form form = new Form())
            {
                form.Text = "Project Parameters";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                // The table has two columns, with the label on the left and the box on the right.
                // Row i of the table matches index i of Items and of boxes, which the write-back
                // loop relies on.
                TableLayoutPanel table = new TableLayoutPanel();
                table.ColumnCount = 2;
                table.AutoSize = true;
                table.Dock = DockStyle.Top;
                // With no parameters, the dialog holds only the OK and Cancel buttons.
                TextBox[] boxes = new TextBox[Count];
                for (int i = 0; i < Count; i++)
                {
                    ProjectParameter p = (ProjectParameter)Items[i];
                    table.Controls.Add(new Label() { Text = p.Prompt, AutoSize = true }, 0, i);
                    // Each box starts with the parameter's current value, so confirming without
                    // edits writes the same texts back.
                    boxes[i] = new TextBox() { Text = p.Value, Width = 200 };
                    table.Controls.Add(boxes[i], 1, i);
                }
                Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK };
                Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
                FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                form.Controls.Add(table);
                form.Controls.Add(buttons);
                // Through these buttons' dialog results, Enter triggers OK and Escape triggers
                // Cancel.
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.AutoSize = true;
                form.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                // A zero handle shows the dialog without an explicit owner. Any other handle is
                // wrapped so that the foreign window owns the dialog and the dialog centres over
                // it.
                DialogResult result = parent == IntPtr.Zero ? form.ShowDialog() : form.ShowDialog(new Win32WindowHelper(parent));
                // Cancel, closing the window, or any result other than OK leaves every parameter
                // unchanged.
                if (result != DialogResult.OK)
                {
                    return false;
                }
                for (int i = 0; i < Count; i++)
                {
                    ((ProjectParameter)Items[i]).Value = boxes[i].Text;
                }
                return true;
            }
        }
    }
}
