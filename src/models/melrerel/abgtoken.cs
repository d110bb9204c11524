/*
 * Holds three strings, all null until set, with no logic.
 */
namespace KantarWinService.models.melrerel
{
    public class abgtoken
    {
        public string username { get; set; }
        public string password { get; set; }
        public string token { get; set; }
    }
}
