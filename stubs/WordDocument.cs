// Stand-in for the Word export library (namespace Calabonga.Xml.Exports), which no registry
// serves. Written from its caller, WordResult.
using System.Net;

namespace Calabonga.Xml.Exports
{
    public static class WordDocument
    {
        /// <summary>
        /// Wraps HTML content in a whole UTF-8 HTML document that Word opens as a document, with
        /// the title in its head.
        /// </summary>
        public static string CreateFromHtml(string content, string title)
        {
            return "<html xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:w=\"urn:schemas-microsoft-com:office:word\">"
                + "<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />"
                + "<title>" + WebUtility.HtmlEncode(title) + "</title></head>"
                + "<body>" + content + "</body></html>";
        }
    }
}
