/*
 * An about dialog laid out like the help window, in a fixed centred box. Its label states the
 * version and says the program signs e-invoices, registration forms, messages, tax withholding
 * documents and PDF invoices with a USB token certificate. It also says the program looks up
 * businesses and individuals by tax code.
 */
using System;
using System.Windows.Forms;

namespace SignUSBToken
{
    public class Introduce : Form
    {
        private Label label_Introduce;
        private System.ComponentModel.IContainer components = null;

        public Introduce()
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
            this.label_Introduce = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_Introduce
            // 
            this.label_Introduce.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_Introduce.Location = new System.Drawing.Point(0, 0);
            this.label_Introduce.Name = "label_Introduce";
            this.label_Introduce.Padding = new System.Windows.Forms.Padding(12);
            this.label_Introduce.Size = new System.Drawing.Size(384, 161);
            this.label_Introduce.TabIndex = 0;
            this.label_Introduce.Text = "Sign Invoice - phiên bản 2.6.8\r\n\r\nChương trình ký số hóa đơn điện tử bằng chứng thư số trên USB Token: ký hóa đơn, tờ khai đăng ký, thông điệp, chứng từ khấu trừ thuế và hóa đơn PDF, và tra cứu thông tin doanh nghiệp, cá nhân theo mã số thuế.";
            // 
            // Introduce
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 161);
            this.Controls.Add(this.label_Introduce);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Introduce";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Giới thiệu";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
