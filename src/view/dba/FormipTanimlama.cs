/*
 * A modal dialog the caller fills by setting xxIP and xxyetkiID, shows, and reads back after it
 * closes. Shown copies both values into the text boxes and FormClosed copies the trimmed text
 * back.
 */
using System.Drawing;
using System.Windows.Forms;

namespace KantarWinService.view.dba
{
    /// <summary>
    /// Asks for the IP address and the authority (yetki) id to define at the DBA service.
    /// Cancel leaves xxIP empty.
    /// </summary>
    public class FormipTanimlama : Form
    {
        public string xxIP { get; set; } = "";
        public string xxyetkiID { get; set; } = "";
        private readonly TextBox txtIP = new TextBox { Location = new Point(110, 15), Width = 160, Name = "txtIP" };
        private readonly TextBox txtYetkiID = new TextBox { Location = new Point(110, 45), Width = 160, Name = "txtYetkiID" };

        public FormipTanimlama()
        {
            Text = "DBA IP Tanımlama";
            ClientSize = new Size(290, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            var btnTamam = new Button { Text = "Tamam", Location = new Point(110, 75), Name = "btnTamam", DialogResult = DialogResult.OK };
            var btnIptal = new Button { Text = "İptal", Location = new Point(195, 75), Name = "btnIptal", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { new Label { Text = "IP", Location = new Point(10, 18) }, txtIP,
                new Label { Text = "Yetki ID", Location = new Point(10, 48) }, txtYetkiID, btnTamam, btnIptal });
            // Enter presses Tamam and Esc presses İptal, each closing the dialog with its
            // DialogResult.
            AcceptButton = btnTamam;
            CancelButton = btnIptal;
            // Filling on Shown rather than in the constructor lets values set after construction
            // but before ShowDialog appear in the boxes.
            Shown += (s, e) => { txtIP.Text = xxIP; txtYetkiID.Text = xxyetkiID; };
            FormClosed += (s, e) =>
            {
                // Only OK keeps the IP; İptal, Esc or the window's close button give "", while
                // xxyetkiID is kept trimmed whatever the result.
                xxIP = DialogResult == DialogResult.OK ? txtIP.Text.Trim() : "";
                xxyetkiID = txtYetkiID.Text.Trim();
            };
        }
    }
}
