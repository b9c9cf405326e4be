/// <summary>
/// Extension that tells whether a connect response is one of five authentication failure values;
/// any other value returns false.
/// </summary>
public static class CConnectResponseExtension
{
    public static bool IsAuthError(this CConnectResponse error)
    {
        return error == CConnectResponse.FAIL_BAD_USER ||
               error == CConnectResponse.FAIL_USER_COULDNT_AUTH ||
               error == CConnectResponse.FAIL_USER_COULDNT_AUTH_ALREADY_EXISTS ||
               error == CConnectResponse.FAIL_USER_COULDNT_AUTH_DOESNT_EXIST ||
               error == CConnectResponse.FAIL_USER_COULDNT_AUTH_INVALID_CREDS;
    }
}
