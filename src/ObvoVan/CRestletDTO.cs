namespace ObvoVan
{
    /// <summary>
    /// The result of a CRestlet call, handed to its callback.
    /// </summary>
    public class CRestletDTO
    {
        public bool Success;
        public string URL;
        /// <summary>
        /// 0 when the response carried no status.
        /// </summary>
        public int HTTPStatusCode;
        /// <summary>
        /// The response body parsed as JSON; null on failure or an empty body.
        /// </summary>
        public object Data;

        public CRestletDTO()
        {
        }
    }
}
