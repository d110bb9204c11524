using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Dapper;

namespace KantarWinService
{
    /// <summary>
    /// Asks for a KNT_BASF user: closeResult is true only for a row with ADI = user name,
    /// KODU = password and DELETED = 0.
    /// </summary>
    public class FormLogin : Form
    {
        public string BuildVersion { get; set; } = "";
        public bool closeResult { get; set; } = false;
        private readonly TextBox txtKullanici = new TextBox { Location = new Point(110, 15), Width = 160, Name = "txtKullanici" };
        private readonly TextBox txtSifre = new TextBox { Location = new Point(110, 45), Width = 160, Name = "txtSifre", PasswordChar = '*' };
        private readonly Label lblVersion = new Label { Location = new Point(10, 110), AutoSize = true, Name = "lblVersion" };

        public FormLogin()
        {
            Text = "Giriş";
            ClientSize = new Size(290, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            var btnTamam = new Button { Text = "Tamam", Location = new Point(110, 75), Name = "btnTamam" };
            var btnIptal = new Button { Text = "İptal", Location = new Point(195, 75), Name = "btnIptal", DialogResult = DialogResult.Cancel };
            btnTamam.Click += btnTamam_Click;
            Controls.AddRange(new Control[] { new Label { Text = "Kullanıcı", Location = new Point(10, 18) }, txtKullanici,
                new Label { Text = "Şifre", Location = new Point(10, 48) }, txtSifre, btnTamam, btnIptal, lblVersion });
            AcceptButton = btnTamam;
            CancelButton = btnIptal;
            Load += (s, e) => lblVersion.Text = "Versiyon: " + BuildVersion;
        }

        private void btnTamam_Click(object sender, EventArgs e)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(Baglan.connectionString()))
                {
                    closeResult = conn.ExecuteScalar<int>("SELECT COUNT(*) FROM KNT_BASF WHERE ADI=@adi AND KODU=@kodu AND DELETED=0",
                        new { adi = txtKullanici.Text.Trim(), kodu = txtSifre.Text.Trim() }) > 0;
                }
            }
            catch (Exception ex)
            {
                closeResult = false;
                MessageBox.Show(ex.Message);
            }
            if (closeResult) DialogResult = DialogResult.OK;
            else MessageBox.Show("Kullanıcı adı veya şifre hatalı.");
        }
    }
}
