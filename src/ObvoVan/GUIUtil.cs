namespace ObvoVan
{
    using System;
    using UnityEngine;

    public static class GUIUtil
    {
        /// <summary>
        /// Opens the device's mail program on a new mail (a mailto: link); subject and body are
        /// URL-escaped.
        /// </summary>
        public static void SendEmail(string to, string subject, string body)
        {
            string url = "mailto:" + to
                + "?subject=" + Uri.EscapeDataString(subject ?? string.Empty)
                + "&body=" + Uri.EscapeDataString(body ?? string.Empty);
            Application.OpenURL(url);
        }
    }
}
