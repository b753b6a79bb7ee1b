/*
 * A fixed-size dialog, centred on the screen, whose one label fills the window with Vietnamese
 * usage notes. The notes say the program runs in the system tray and that the e-invoice page calls
 * it to sign with a certificate chosen from a list. They also say it exits from the tray icon's
 * menu.
 */
using System;
using System.Windows.Forms;

namespace SignUSBToken
{
    public class Help : Form
    {
        private Label label_Help;
        private System.ComponentModel.IContainer components = null;

        public Help()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Help = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_Help
            // 
            this.label_Help.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_Help.Location = new System.Drawing.Point(0, 0);
            this.label_Help.Name = "label_Help";
            this.label_Help.Padding = new System.Windows.Forms.Padding(12);
            this.label_Help.Size = new System.Drawing.Size(384, 161);
            this.label_Help.TabIndex = 0;
            this.label_Help.Text = "Chương trình chạy ẩn dưới khay hệ thống (biểu tượng cạnh đồng hồ).\r\n\r\n1. Cắm USB Token chứa chứng thư số vào máy tính.\r\n2. Mở trang quản lý hóa đơn điện tử và chọn chức năng ký: trang sẽ gọi chương trình, chọn chứng thư số trong danh sách rồi bấm OK.\r\n3. Trang cũng dùng chương trình để tra cứu thông tin theo mã số thuế.\r\n\r\nĐể thoát, bấm chuột phải vào biểu tượng và chọn \"Thoát\".";
            // 
            // Help
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 161);
            this.Controls.Add(this.label_Help);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Help";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Trợ giúp";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
