using System;

namespace KantarWinService.Entegre_eirsaliyeler
{
    public class SovosForiba
    {
        /// <summary>
        /// Outcome of a despatch send. status is "ok" when the service accepted the document; then
        /// ID, UUID, EnvUUID and CustDesID hold the service's answer and message is empty unless the
        /// PDF could not be saved.
        /// </summary>
        public class ResponseModel
        {
            public string status { get; set; } = "";
            public string message { get; set; } = "";
            public string ID { get; set; } = "";
            public string UUID { get; set; } = "";
            public string EnvUUID { get; set; } = "";
            public string CustDesID { get; set; } = "";
        }

        /// <summary>
        /// Thrown before any call when a connection setting (URL, user, password, VKN) is empty.
        /// </summary>
        public class CheckConnParamException : Exception
        {
            public CheckConnParamException(string message) : base(message) { }
        }
    }
}
