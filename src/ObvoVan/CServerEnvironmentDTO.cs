/*
 * Server environment report carrying the server's current time in milliseconds, read from the
 * currentTimeMs key.
 */
namespace ObvoVan
{
    public class CServerEnvironmentDTO : CDTOBase
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "currentTimeMs")]
        public long CurrentTimeMS;

        public CServerEnvironmentDTO() { ServerClassName = "com.obvovan.catapult.server.dtos.ServerEnvironmentDTO"; }
    }
}
