/*
 * Runs dbaEpostaGonder against the SmtpStub started once in Driver. Each accepted message is saved
 * as an .eml file in the Mail folder. Weighing inserts a KNT_CIKIS row with VERM_DK 0 and,
 * optionally, a PDF named plate-container.pdf. Assertions check the saved messages, VERM_DK and
 * the form's log. The password given to Driver decides whether the stub accepts the login.
 */
using System;
using System.IO;
using System.Linq;
using Dapper;
using Xunit;

namespace KantarWinService.Tests
{
    /// <summary>The DBA PDF mail (dbaEpostaGonder, tools.EpostaYandex) against the SMTP stand-in.</summary>
    public class MailTests
    {
        /// <summary>
        /// The stub accepts only this user and password;
        /// RefusedLoginLeavesRowPendingAndLogsServerAnswer passes a different password.
        /// </summary>
        private const string User = "kantar@yandex.com", Password = "Gizli123";
        private static readonly string Mail = Path.Combine(TestEnv.Work, "mail"), Pdf = Path.Combine(TestEnv.Work, "pdf");
        private static bool smtpUp;

        private static FormDriver Driver(string password)
        {
            if (!smtpUp)
            {
                // The mail server comes from the test host's App.config (system.net/mailSettings/smtp).
                int port = new System.Net.Mail.SmtpClient().Port;
                TestEnv.StartStub("SmtpServer", "SmtpStub", port, $"{port} \"{Mail}\" {User} {Password}");
                smtpUp = true;
            }
            Directory.CreateDirectory(Pdf);
            // The second object is written to eposta.txt and gives the job its account and sender
            // address.
            return new FormDriver(new { runfirmaKodu1 = "dba", diskvolumeinteger = "TMAIL", dba_pdf_konum = Pdf },
                new { _firma = "yandex", _username = User, _password = password, _address = User });
        }

        private static void Weighing(System.Data.SqlClient.SqlConnection conn, string plk, string mus, string ack, int hes, int daysAgo, bool pdf)
        {
            // VERM_DK 0 marks the row as not yet mailed, and TAR2 sets its age in days.
            conn.Execute("INSERT INTO KNT_CIKIS (PLK, MUS, ACK, HES, VERM_DK, TAR2) VALUES (@plk, @mus, @ack, @hes, 0, @tar2)",
                new { plk, mus, ack, hes, tar2 = DateTime.Now.AddDays(-daysAgo) });
            if (pdf) File.WriteAllText(Path.Combine(Pdf, plk + "-" + ack + ".pdf"), "%PDF-1.4 " + plk);
        }

        private static int Sent(System.Data.SqlClient.SqlConnection conn, string plk) => conn.ExecuteScalar<int>("SELECT VERM_DK FROM KNT_CIKIS WHERE PLK=@plk", new { plk });

        [Fact]
        public void PassMailsEligiblePdfToAllCustomerAddressesAndSkipsTheRest()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = Driver(Password))
            {
                conn.Execute("DELETE FROM KNT_CIKIS; DELETE FROM KNT_KOD");
                conn.Execute("INSERT INTO KNT_KOD (GRUP, ACK, OZELKOD1, OZELKOD2, OZELKOD3) VALUES (3, 'TM IKI ADRES', 'alim@tm.com', '0212 555 00 00', 'muhasebe@tm.com'), (1, 'TM GRUP1', 'g1@tm.com', '', '')");
                Weighing(conn, "34TM001", "TM IKI ADRES", "CNT1", 1, 0, true);   // mailed
                Weighing(conn, "34TM002", "TM IKI ADRES", "CNT2", 1, 0, false);  // no PDF
                Weighing(conn, "34TM003", "TM KAYITSIZ", "CNT3", 1, 0, true);    // no KNT_KOD row
                Weighing(conn, "34TM004", "TM GRUP1", "CNT4", 1, 0, true);       // KNT_KOD row of another group
                Weighing(conn, "34TM005", "TM IKI ADRES", "CNT5", 0, 0, true);   // PDF not from the ministry (HES=0)
                Weighing(conn, "34TM006", "TM IKI ADRES", "CNT6", 1, 6, true);   // older than five days
                // The mail folder keeps messages from earlier runs, so counts are compared with
                // this starting number.
                int before = Directory.GetFiles(Mail, "*.eml").Length;

                f.Call("dbaEpostaGonder");

                var mails = Directory.GetFiles(Mail, "*.eml").OrderBy(x => x).ToList();
                Assert.Equal(before + 1, mails.Count);
                string eml = File.ReadAllText(mails.Last());
                // Both addresses of the group-3 customer, OZELKOD1 and OZELKOD3, are used; the
                // phone number in OZELKOD2 is not.
                Assert.Contains("To: alim@tm.com, muhasebe@tm.com", eml);
                Assert.Contains("Subject: DBA Belgesi", eml);
                Assert.Contains("KonteynerNo.:CNT1", eml);
                Assert.Contains("filename=34TM001-CNT1.pdf", eml);
                // The attachment must be the PDF file's own bytes in base64.
                Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Pdf, "34TM001-CNT1.pdf"))), eml);
                // Only 34TM001 is set to VERM_DK 1; the five skipped rows stay at 0.
                Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, Enumerable.Range(1, 6).Select(i => Sent(conn, "34TM00" + i)).ToArray());
                Assert.Contains("PDF eposta:", f.Log);
            }
        }

        [Fact]
        public void RefusedLoginLeavesRowPendingAndLogsServerAnswer()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = Driver("Yanlis"))
            {
                conn.Execute("DELETE FROM KNT_CIKIS; DELETE FROM KNT_KOD");
                conn.Execute("INSERT INTO KNT_KOD (GRUP, ACK, OZELKOD1) VALUES (3, 'TM RED', 'red@tm.com')");
                Weighing(conn, "34TM101", "TM RED", "CNT101", 1, 0, true);
                int before = Directory.GetFiles(Mail, "*.eml").Length;

                f.Call("dbaEpostaGonder");

                Assert.Equal(0, Sent(conn, "34TM101"));
                Assert.Equal(before, Directory.GetFiles(Mail, "*.eml").Length);
                // 535 is the SMTP reply code for failed authentication, copied into the log.
                Assert.Contains("PDF epostaHata:535", f.Log);
                // The same error text is also stored in KNT_LOGO_HATA_LOG.
                Assert.NotEqual(0, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM KNT_LOGO_HATA_LOG WHERE HATA LIKE 'PDF epostaHata:535%'"));
            }
        }
    }
}
