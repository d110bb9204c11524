/*
 * Small helpers for the service: a Turkish-to-ASCII letter map, a plate-code-to-province lookup
 * and a mail sender. EpostaYandex takes an eposta model, builds a MailMessage with one or more
 * recipients and an optional attachment, and sends it through an SmtpClient whose host and port
 * come from configuration. It reports the outcome as a string instead of throwing, so callers
 * compare the result with "ok".
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using KantarWinService.models.epostaService;

namespace KantarWinService.Tools
{
    public static class tools
    {
        /// <summary>
        /// The index is the plate code, so slot 0 is an empty placeholder and Iller[34] is
        /// İstanbul; the 82 entries cover codes 1 to 81.
        /// </summary>
        private static readonly string[] Iller = { "", "Adana", "Adıyaman", "Afyonkarahisar", "Ağrı", "Amasya", "Ankara", "Antalya", "Artvin", "Aydın",
            "Balıkesir", "Bilecik", "Bingöl", "Bitlis", "Bolu", "Burdur", "Bursa", "Çanakkale", "Çankırı", "Çorum", "Denizli", "Diyarbakır", "Edirne",
            "Elazığ", "Erzincan", "Erzurum", "Eskişehir", "Gaziantep", "Giresun", "Gümüşhane", "Hakkari", "Hatay", "Isparta", "Mersin", "İstanbul",
            "İzmir", "Kars", "Kastamonu", "Kayseri", "Kırklareli", "Kırşehir", "Kocaeli", "Konya", "Kütahya", "Malatya", "Manisa", "Kahramanmaraş",
            "Mardin", "Muğla", "Muş", "Nevşehir", "Niğde", "Ordu", "Rize", "Sakarya", "Samsun", "Siirt", "Sinop", "Sivas", "Tekirdağ", "Tokat",
            "Trabzon", "Tunceli", "Şanlıurfa", "Uşak", "Van", "Yozgat", "Zonguldak", "Aksaray", "Bayburt", "Karaman", "Kırıkkale", "Batman", "Şırnak",
            "Bartın", "Ardahan", "Iğdır", "Yalova", "Karabük", "Kilis", "Osmaniye", "Düzce" };

        /// <summary>Turns the Turkish letters into their ASCII look-alikes.</summary>
        public static string ConvertTurkishChar(string text)
        {
            // Each Replace maps one letter, so "Şırnak" becomes "Sirnak" and "İzmir" becomes
            // "Izmir"; a null text throws NullReferenceException.
            return text.Replace('ç', 'c').Replace('ğ', 'g').Replace('ı', 'i').Replace('İ', 'I').Replace('ö', 'o').Replace('ş', 's').Replace('ü', 'u')
                .Replace('Ç', 'C').Replace('Ğ', 'G').Replace('Ö', 'O').Replace('Ş', 'S').Replace('Ü', 'U');
        }

        /// <summary>The province of a plate code (1..81), "" for any other number.</summary>
        public static string GetCityName(int plakaKodu)
        {
            // The bounds check returns "" for 0, negative codes and 82 or more instead of throwing
            // IndexOutOfRangeException.
            return plakaKodu > 0 && plakaKodu < Iller.Length ? Iller[plakaKodu] : "";
        }

        /// <summary>
        /// Sends the mail through the SMTP server of App.config's system.net/mailSettings; "ok" or the error's message.
        /// </summary>
        public static string EpostaYandex(eposta mail)
        {
            // Every failure, from a malformed address or a missing attachment file to an SMTP
            // error, is caught and its message returned.
            try
            {
                using (var message = new MailMessage())
                using (var smtp = new SmtpClient())
                {
                    message.From = new MailAddress(mail._address);
                    foreach (var kime in mail._kime.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x != ""))
                        message.To.Add(kime);
                    message.Subject = mail._subject;
                    message.Body = mail._header + Environment.NewLine + mail._body;
                    // _fileName is a file path that the Attachment opens; disposing the message at
                    // the end of the using block releases the file.
                    if (mail._fileName != "") message.Attachments.Add(new Attachment(mail._fileName));
                    smtp.UseDefaultCredentials = false;
                    // Only the user name and password come from the model; host, port and other
                    // settings stay those the parameterless SmtpClient read from configuration.
                    smtp.Credentials = new NetworkCredential(mail._username, mail._password);
                    smtp.Send(message);
                }
                return "ok";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
