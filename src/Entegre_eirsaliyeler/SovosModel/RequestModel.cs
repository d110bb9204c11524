/*
 * Carries three string values, all null until set, with no behaviour of its own.
 */
namespace KantarWinService.Entegre_eirsaliyeler.SovosModel
{
    public class RequestModel
    {
        public string Identifier { get; set; }
        public string DocType { get; set; }
        public string DespatchType { get; set; }
    }
}
