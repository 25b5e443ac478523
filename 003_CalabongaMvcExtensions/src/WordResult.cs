using System;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Calabonga.Xml.Exports;

namespace Calabonga.Mvc.Extensions {

    /// <summary>
    /// Вывод информации в html-формат
    /// </summary>
    public class WordResult : ActionResult {

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="filename">имя файла</param>
        /// <param name="title">заголовок документа</param>
        /// <param name="content">содержимое документа</param>
        public WordResult(string filename, string title, string content) {
            Title = title;
            FileName = filename;
            Content = content;
            // Default encoding; the four-argument constructor overrides it.
            EncodingName = "utf-8";
        }

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="filename">имя файла</param>
        /// <param name="title">заголовок документа</param>
        /// <param name="content">содержимое документа</param>
        /// <param name="encoding">кодировка</param>
        public WordResult(string filename, string title, string content, string encoding)
            : this(filename, title, content) {
            // The name must be one that Encoding.GetEncoding accepts, or ExecuteResult throws.
            EncodingName = encoding;
        }

        /// <summary>
        /// имя документа
        /// </summary>
        public string FileName { get; protected set; }

        /// <summary>
        /// содержимое документа
        /// </summary>
        public string Content { get; protected set; }

        /// <summary>
        /// заголовок страницы
        /// </summary>
        public string Title { get; protected set; }

        /// <summary>
        /// кодировка
        /// </summary>
        public string EncodingName { get; set; }

        /// <summary>
        /// контроллер, действие которого вызвало экспорт
        /// </summary>
        public string ControllerName { get; protected set; }

        /// <summary>
        /// действие, выполнившее экспорт
        /// </summary>
        public string ActionName { get; protected set; }

        /// <summary>
        /// выполнить экспорт
        /// </summary>
        /// <param name="context">контекст</param>
        public override void ExecuteResult(ControllerContext context) {
            // context is the only argument checked; null Content or Title are passed on to
            // WordDocument as they are.
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            // The document is built before any header is touched, so a failure here leaves the
            // response unchanged.
            string htmlContent = WordDocument.CreateFromHtml(Content, Title);

            context.HttpContext.Response.AppendHeader("Content-Type", "application/msword");
            context.HttpContext.Response.Clear();
            // The body is encoded with the chosen encoding, for example utf-8 by default, so the
            // text must be representable in it.
            context.HttpContext.Response.ContentEncoding = System.Text.Encoding.GetEncoding(EncodingName);
            // Header encoding is UTF-8 whatever the body encoding, so a non-ASCII file name in
            // content-disposition is sent as UTF-8 bytes.
            context.HttpContext.Response.HeaderEncoding = System.Text.Encoding.UTF8;
            context.HttpContext.Response.AddHeader("content-disposition",
                                                   "attachment;filename=" + FileName);
            // NoCache keeps the browser and proxies from storing the exported document.
            context.HttpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.HttpContext.Response.ContentType = "application/ms-word";
            context.HttpContext.Response.Write(htmlContent);
            // End finishes the response here, so no view output follows the document.
            context.HttpContext.Response.End();
            context.HttpContext.Response.Flush();
            context.HttpContext.Response.Clear();
        }

    }
}
