namespace ObvoVan
{
    /// <summary>
    /// The server's error types, numbered as CError maps them (0 to 12); any other number is kept
    /// by CError as a custom code. TCPSocket sets 8 for a closed connection and 12 for a refused
    /// one, which CClient reads back through these names. Numbers no caller names stay unnamed.
    /// </summary>
    public enum CErrorType
    {
        NONE = 0,
        CATAPULT_GENERIC_ERROR = 1,
        AUTH_ERROR_INVALID_CREDENTIALS = 2,
        AUTH_ERROR_USER_ALREADY_EXISTS = 3,
        AUTH_ERROR_USER_DOES_NOT_EXIST = 4,
        MAINTENANCE = 5,
        GAME_RESYNCED_NO_OTHER_PLAYER_PRESENT = 6,
        CLIENT_ERROR_CONNECTION_CLOSED = 8,
        CATAPULT_INIT_ERROR_BAD_CLIENT_VERSION = 12
    }
}
