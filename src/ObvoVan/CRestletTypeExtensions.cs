/*
 * Maps each restlet type to the URL path segment placed after host and port, and to the fallback
 * port used when no port above 1024 is given.
 */
namespace ObvoVan
{
    public static class CRestletTypeExtensions
    {
        public static string GetURLStub(this CRestletType type) {
            switch (type) {
            case CRestletType.SERVICE: return "/service/";
            case CRestletType.LOG: return "/logs/Catapult/add/";
            }
            return string.Empty;
        }

        public static int GetDefaultPort(this CRestletType type) {
            switch (type) {
            case CRestletType.LOG: return 8183;
            }
            return 8182;
        }
    }
}
