// Stand-in for Microsoft.AppCenter and its Crashes service (not served here): no crash reports
// leave this machine; a tracked error is written to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        /// <summary>
        /// Ignores the secret and the service types and only sets Configured, while AppCenter
        /// starts each listed service.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) => Configured = true;
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }
        public string Text { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Console.Error.WriteLine($"[crashes] {exception}");
            foreach (var property in properties ?? new Dictionary<string, string>())
                Console.Error.WriteLine($"[crashes]   {property.Key} = {property.Value}");
            foreach (var attachment in (attachments ?? new ErrorAttachmentLog[0]).Where(a => a != null))
                Console.Error.WriteLine($"[crashes]   {attachment.FileName}: {attachment.Text}");
        }
    }
}
