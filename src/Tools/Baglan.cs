using KantarWinService.Tools;

namespace KantarWinService
{
    public static class Baglan
    {
        /// <summary>The weighbridge program's database (BAGLAN.UDL).</summary>
        public static string connectionString()
        {
            return new helper().LoadSettings("KantarBaglan").connectionString;
        }

        /// <summary>The partner program's database (EKBAGLAN.UDL).</summary>
        public static string EkBaglanti()
        {
            return new helper().LoadSettings("KantarEkBaglan").connectionString;
        }
    }
}
