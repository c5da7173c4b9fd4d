using iPrint.Net;

namespace iPrint.Localization
{
    public static class StatusMessages
    {
        /// <summary>
        /// The localized text of a status, from the resource named STR_ISTATUS_{status}.
        /// </summary>
        public static string GetLocaleMessage(this iStatus status)
        {
            return Resources.GetString("STR_ISTATUS_" + status.ToString()) ?? status.ToString();
        }
    }
}
