using System;
using System.Windows.Forms;

namespace SignUSBToken
{
    static class Program
    {
        /// <summary>
        /// Đây là điểm bắt đầu chính của ứng dụng.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles must be enabled before any form is created, so this runs first.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Sign());
        }
    }
}
