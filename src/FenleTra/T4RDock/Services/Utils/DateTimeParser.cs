/*
 * Reads a numeric string as Unix epoch milliseconds and converts the result to local time, falling
 * back to today's date when the string does not parse as a double.
 */
namespace FenleTra.T4RDock.Services.Utils
{
    public class DateTimeParser
    {
        public static DateTime ConvertUnixTimeStampToDate(string timeStampString)
        {
            if (double.TryParse(timeStampString, out var unixTimeStamp))
            {
                DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                dtDateTime = dtDateTime.AddMilliseconds(unixTimeStamp - 1000).ToLocalTime();
                return dtDateTime;
            }

            return DateTime.Today;
        }
    }
}
