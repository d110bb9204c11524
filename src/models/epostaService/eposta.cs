namespace KantarWinService.models.epostaService
{
    /// <summary>
    /// Mail settings read from eposta.txt, and the mail being sent.
    /// </summary>
    public class eposta
    {
        public string _firma { get; set; } = "";
        public string _username { get; set; } = "";
        public string _password { get; set; } = "";
        public string _address { get; set; } = "";
        public string _subject { get; set; } = "";
        public string _header { get; set; } = "";
        public string _body { get; set; } = "";
        public string _fileName { get; set; } = "";
        public string _kime { get; set; } = "";
    }
}
