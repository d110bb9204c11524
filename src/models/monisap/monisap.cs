namespace KantarWinService.Models.monisap
{
    /// <summary>
    /// One row of the SAP delivery query; Dapper fills it by the query's column aliases.
    /// </summary>
    public class monisap
    {
        public string fisno { get; set; } = "";
        public string trucknumber { get; set; } = "";
        public string ddate { get; set; } = "";
        public string dtime { get; set; } = "";
        public string product { get; set; } = "";
        public string customer { get; set; } = "";
        public string productno { get; set; } = "";
        public string customerno { get; set; } = "";
        public string ordernumber { get; set; } = "";
        public decimal kg1 { get; set; } = 0;
        public decimal kg2 { get; set; } = 0;
        public decimal netkg { get; set; } = 0;
        public string guidstr { get; set; } = "";
        public string sozno { get; set; } = "";
    }
}
