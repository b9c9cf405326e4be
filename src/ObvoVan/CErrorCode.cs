namespace ObvoVan
{
    /// <summary>
    /// Error numbers HTTPSocket puts in the int CError.Type. They are CErrorType values, so CClient
    /// handles an HTTP failure like the TCP one: a failed connect or a refused version goes the
    /// connect-error way (as TCPSocket's refused connection, 12).
    /// </summary>
    public static class CErrorCode
    {
        public const int UNKNOWN = (int)CErrorType.CATAPULT_GENERIC_ERROR;
        public const int CONNECTION_FAILED = (int)CErrorType.CATAPULT_INIT_ERROR_BAD_CLIENT_VERSION;
        public const int VERSION_MISMATCH = (int)CErrorType.CATAPULT_INIT_ERROR_BAD_CLIENT_VERSION;
        public const int AUTH_FAILED = (int)CErrorType.AUTH_ERROR_INVALID_CREDENTIALS;
    }
}
