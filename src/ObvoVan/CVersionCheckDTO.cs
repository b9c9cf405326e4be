/// <summary>
/// Parses dotted version strings into integer parts and orders them with comparison operators,
/// while CVersionCheckDTO carries a version, platform and app name to the server. Comparison goes
/// part by part, and when one version matches the start of a longer one, the shorter is the
/// smaller. A version built from null, or a null reference, sorts above every version that has
/// parts.
/// </summary>
public class CVersion
{
    private int[] m_parts;
    
    public CVersion(string versionStr)
    {
        if (versionStr == null)
        {
            UnityEngine.Debug.LogError("[CVersion] Can't create a CVersion from a null string");
            return;
        }

        string[] parts = versionStr.Split('.');
        int numOfParts = parts.Length;
        m_parts = new int[numOfParts];

        // Parts that fail to parse become 0, so "1.x.3" gives 1.0.3.
        for (int i = 0; i < numOfParts; i++) int.TryParse(parts[i], out m_parts[i]);
    }

    private static int _compare(CVersion a, CVersion b)
    {

        int lenA = a != null && a.m_parts != null ? a.m_parts.Length : 0;
        int lenB = b != null && b.m_parts != null ? b.m_parts.Length : 0;

        // Missing parts count as greatest: null compared with 1.0 returns 1, and two missing sides
        // give 0.
        if (lenA == 0 && lenB != 0)
        {
            return 1;
        }

        if (lenA != 0 && lenB == 0)
        {
            return -1;
        }

        int minLen = lenA < lenB ? lenA : lenB;

        for (int i = 0; i < minLen; i++)
        {
            int partA = a.m_parts[i];
            int partB = b.m_parts[i];

            if (partA < partB)
            {
                return -1;
            }
            else if (partA > partB)
            {
                return 1;
            }
        }

        // With equal shared parts the shorter is lower, e.g. 1.2 against 1.2.0 returns -1.
        return lenA < lenB ? -1 : lenA > lenB ? 1 : 0;
    }

    public override string ToString()
    {
        int partsLength = m_parts != null ? m_parts.Length : 0;
        // A version built from null prints as -1.
        if (partsLength == 0) return "[CVersion -1]";

        string versionStr = string.Empty;
        for (int i = 0; i < partsLength; i++) versionStr += m_parts[i] + (i < partsLength - 1 ? "." : string.Empty);

        return "[CVersion " + versionStr + "]";
    }

    /// <summary>
    /// Null operands are allowed, since _compare treats them as having no parts.
    /// </summary>
    public static bool operator < (CVersion a, CVersion b) { return _compare(a, b) == -1; }
    public static bool operator > (CVersion a, CVersion b) { return _compare(a, b) == 1; }
    public static bool operator <= (CVersion a, CVersion b) { return _compare(a, b) <= 0; }
    public static bool operator >= (CVersion a, CVersion b) { return _compare(a, b) >= 0; }
}

namespace ObvoVan
{
    public class CVersionCheckDTO : CDTOBase
    {
        public string Version;
        public string Platform;
        public string AppName;

        public CVersionCheckDTO(string version = null, string platform = null, string appName = null)
        {
            ServerClassName = "com.obvovan.catapult.server.dtos.VersionCheckDTO";

            Version = version;
            Platform = platform;
            AppName = appName;
        }
    }
}
