// Stand-in for the framework's common utilities (TrackIt.Utility.Common), which are not available: only
// the members this project uses.
namespace TrackIt.Utility.Common
{
    public static class ValueUtility
    {
        public static bool IsEmptyOrNullString(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmptyOrNullString(string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }

    /// <summary>
    /// Serialized bytes returned by a web method.
    /// </summary>
    public class WebServicePayload
    {
        public byte[] Payload { get; set; }
    }
}
