/*
 * Answers a suggestion request with an XML SearchSuggestion document. The constructor stores the
 * candidate items and the term that filters them. ExecuteResult reads the "text" query value only
 * to echo it in Query and to decide between a list of matches and a prompt asking for more input.
 * Any exception while building the XML replaces the output with a JavaScript snippet that prints
 * an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Web.Mvc;

namespace Calabonga.Mvc.Extensions
{

    /// <summary>
    ///  Запросы предложений в виде xml
    /// </summary>
    public class SuggestResult : ActionResult
    {

        /// <summary>
        /// The candidates to search, enumerated anew on each ExecuteResult call.
        /// </summary>
        private readonly IEnumerable<ISuggestable> _items;
        /// <summary>
        /// The term that titles are matched against; the "text" query value is not used for
        /// matching.
        /// </summary>
        private readonly string _term;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        /// <param name="items">список всех возможных предложений,
        /// которые могут быть найдены через поиск по словарю.
        /// Например, коллекция из таблица БД</param>
        /// <param name="term">слово для поиска</param>
        public SuggestResult(IEnumerable<ISuggestable> items, string term)
        {
            _items = items;
            _term = term;
        }

        /// <summary>
        /// выполняет действия и формирует ответ в виде xml
        /// </summary>
        /// <param name="context">тконтекст</param>
        public override void ExecuteResult(ControllerContext context)
        {
            System.Web.HttpResponseBase response = context.HttpContext.Response;
            System.Web.HttpRequestBase request = context.HttpContext.Request;
            var txt = string.Empty;
            response.ContentType = "application/x-suggestions+xml";

            try
            {
                // Without a "text" parameter, nothing is written, though the suggestion content
                // type is already set.
                if (request.QueryString["text"] != null)
                {
                    txt = request.QueryString["text"];
                    var stringBuilder = new StringBuilder("<?xml version=\"1.0\"?>");
                    stringBuilder.Append(
                        "<SearchSuggestion  xmlns=\"http://schemas.microsoft.com/Search/2008/suggestions\">");
                    // Only input longer than two characters gets matches. For example, "abc" lists
                    // items, while "ab" gets the prompt item.
                    if (txt.Length > 2)
                    {
                        // SecurityElement.Escape turns <, >, &, " and ' into entities so user text
                        // cannot break the XML.
                        stringBuilder.Append("<Query>" + SecurityElement.Escape(txt) + "</Query>");
                        stringBuilder.Append("<Section>");
                        // Case-insensitive substring match on Title. A null _term or Title throws
                        // here, and the catch below handles it.
                        foreach (var item in _items.Where(x => x.Title.IndexOf(_term, StringComparison.OrdinalIgnoreCase) >= 0))
                            stringBuilder.Append("<Item><Text>" + SecurityElement.Escape(item.Title) + "</Text><Description>" + SecurityElement.Escape(item.Description) +
                                                 "</Description><Url>" + SecurityElement.Escape(item.Url) + "</Url></Item>");
                        stringBuilder.Append("</Section>");
                    }
                    else
                    {
                        stringBuilder.Append("<Query>" + SecurityElement.Escape(txt) + "</Query>");
                        stringBuilder.Append("<Section>");
                        // The prompt item carries only Text, with no Description or Url.
                        stringBuilder.Append("<Item><Text>введите еще буковку...</Text></Item>");
                        stringBuilder.Append("</Section>");
                    }
                    stringBuilder.Append("</SearchSuggestion>");
                    // The XML is written only after it is fully built, so a failure while building
                    // leaves just the error script in the body.
                    response.Write(stringBuilder);
                }
            }
            catch
            {
                // The error path switches the content type to text/javascript for this script.
                const string errMsg = "document.write('<div style=\"text-align:center; color:#ccc;\">Извините, ошибка загрузки.</div>');";
                response.ContentType = "text/javascript";
                response.Write(errMsg);
            }
        }
    }
}
