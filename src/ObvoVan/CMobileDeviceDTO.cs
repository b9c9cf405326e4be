/*
 * Mobile device record for the server: token, platform and type, under the server's
 * MobileDeviceDTO class name.
 */
namespace ObvoVan
{
    public class CMobileDeviceDTO : CDTOBase
    {
        // SERVER KEYS!
        public string Token;
        public string Platform;
        public string Type;

        public CMobileDeviceDTO() { ServerClassName = "com.obvovan.catapult.server.push.MobileDeviceDTO"; }
    }
}
