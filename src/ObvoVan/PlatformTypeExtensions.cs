/*
 * Turns a PlatformType into a lowercase name, for example IOS becomes "ios".
 */
namespace ObvoVan
{
    using UnityEngine;

    public static class PlatformTypeExtensions
    {
        public static string ToLowerCaseString(this PlatformType type)
        {
            if (type == PlatformType.WEB)
            {
                return "web";
            }
            if (type == PlatformType.FACEBOOK)
            {
                return "facebook";
            }
            if (type == PlatformType.IOS)
            {
                return "ios";
            }
            if (type == PlatformType.ANDROID)
            {
                return "android";
            }
            if (type == PlatformType.DESKTOP)
            {
                return "desktop";
            }
            // An unmatched value yields a message string instead of throwing. The message is the
            // prefix followed by the value's ToString.
            return "Unknown PlatformType " + type;
        }
    }
}
