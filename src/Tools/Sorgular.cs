using System;
using System.IO;

namespace KantarWinService
{
    public static class Sorgular
    {
        /// <summary>Appends a dated line to KantarLog.txt in the program folder.</summary>
        public static void logyaz(string yer, string mesaj)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KantarLog.txt"), DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " " + yer + ": " + mesaj + Environment.NewLine);
            }
            catch { }
        }
    }
}
