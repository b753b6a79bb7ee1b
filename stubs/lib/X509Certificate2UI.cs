// Stand-in for the Windows certificate picker (X509Certificate2UI.SelectFromCollection throws
// NotImplementedException under Mono). Compiled into the program, so it takes precedence.
using System.Windows.Forms;

namespace System.Security.Cryptography.X509Certificates
{
    public static class X509Certificate2UI
    {
        /// <summary>Shows the certificates on the calling thread; OK gives the chosen one, Cancel none.</summary>
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag, IntPtr hwndParent)
        {
            // hwndParent is ignored here, so the form centres on the screen and stays on top,
            // while the Windows dialog takes that handle as its owner window.
            using (Form form = new Form { Text = title, Width = 640, Height = 320, StartPosition = FormStartPosition.CenterScreen, TopMost = true })
            {
                ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = selectionFlag == X509SelectionFlag.MultiSelection, Dock = DockStyle.Fill };
                foreach (string column in new[] { "Chủ thể", "Tổ chức cấp", "Hiệu lực từ", "Hiệu lực đến" })
                    list.Columns.Add(column, 150);
                foreach (X509Certificate2 cert in certificates)
                    list.Items.Add(new ListViewItem(new[] { cert.Subject, cert.Issuer, cert.NotBefore.ToString("dd/MM/yyyy"), cert.NotAfter.ToString("dd/MM/yyyy") }) { Tag = cert });
                if (list.Items.Count > 0)
                    list.Items[0].Selected = true;
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                Panel buttons = new Panel { Height = 30, Dock = DockStyle.Bottom };
                buttons.Controls.AddRange(new Control[] { ok, cancel });
                form.Controls.AddRange(new Control[] { list, buttons, new Label { Text = message, Dock = DockStyle.Top } });
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                X509Certificate2Collection chosen = new X509Certificate2Collection();
                if (form.ShowDialog() == DialogResult.OK)
                    foreach (ListViewItem item in list.SelectedItems)
                        chosen.Add((X509Certificate2)item.Tag);
                return chosen;
            }
        }
    }
}
