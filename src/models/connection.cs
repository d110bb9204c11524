namespace KantarWinService.models
{
    /// <summary>
    /// Connection settings as helper reads them from the registry or a UDL file.
    /// </summary>
    public class connection
    {
        public string txtBaglantiAdi { get; set; } = "";
        public bool txtSifresiz { get; set; } = false;
        public string txtSunucuAdi { get; set; } = "";
        public string txtUserName { get; set; } = "";
        public string txtPassword { get; set; } = "";
        public string txtVeritabaniAdi { get; set; } = "";
        public string connectionString { get; set; } = "";
    }
}
