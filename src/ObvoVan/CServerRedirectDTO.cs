/*
 * Server message carrying a single new server IP string.
 */
namespace ObvoVan
{
    public class CServerRedirectDTO : CDTOBase
    {
        public string NewServerIP;

        public CServerRedirectDTO() { ServerClassName = "com.obvovan.catapult.server.dtos.ServerRedirectDTO"; }
    }
}
