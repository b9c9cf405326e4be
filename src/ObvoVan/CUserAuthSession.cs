/*
 * Authentication result holding the user and a session token; Destroy clears only the user.
 */
namespace ObvoVan
{
    public class CUserAuthSession : CDTOBase
    {
        public ICUser User;
        public string SessionToken;

        public CUserAuthSession() { ServerClassName = "com.obvovan.catapult.server.auth.UserAuthSession"; }

        public override void Destroy()
        {
            User = null;
        }
    }
}
