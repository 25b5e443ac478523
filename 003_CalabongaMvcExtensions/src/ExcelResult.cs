/*
 * Sends an HTML string to the browser as an Excel download. Each constructor stores a file name
 * and the HTML, taking it either from a StringBuilder or from a plain string. ExecuteResult then
 * replaces the whole current response with that HTML and ends the request.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Mvc;

namespace Calabonga.Mvc.Extensions {

    /// <summary>
    /// Экспорт в Excel-документ
    /// </summary>
    public class ExcelResult : ActionResult {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <param name="report">Отчет</param>
        public ExcelResult(string fileName, StringBuilder report) {
            // The StringBuilder overload rejects null here, before ToString would be called on it.
            if (report == null) {
                throw new ArgumentNullException("report");
            }

            Filename = fileName;
            Html = report.ToString();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <param name="html">отчет</param>
        public ExcelResult(string fileName, string html) {
            // Unlike the StringBuilder overload, this one does no null check, so Html may be null.
            Filename = fileName;
            Html = html;
        }
        /// <summary>
        /// Html-строка для чтения
        /// </summary>
        public string Html { get; private set; }
        /// <summary>
        /// Имя файла
        /// </summary>
        public string Filename { get; private set; }
        /// <summary>
        /// Выполнение экспорта
        /// </summary>
        /// <param name="context">контекст</param>
        /// <exclude/>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        public override void ExecuteResult(ControllerContext context) {
            // Writes through HttpContext.Current rather than the context argument. Clear discards
            // output already buffered, so the download holds only Html.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.ContentType = "application/vnd.ms-excel";
            HttpContext.Current.Response.BufferOutput = true;
            // The file name goes into the header exactly as given, so the browser saves the
            // download under that name.
            HttpContext.Current.Response.AddHeader("content-disposition", string.Format("attachment; filename={0}", Filename));
            HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.UTF8;
            HttpContext.Current.Response.Charset = "utf-8";
            HttpContext.Current.Response.Write(Html);
            HttpContext.Current.Response.Flush();
            // End stops further processing of the request after the flushed output, so nothing
            // later in the pipeline adds to the file.
            HttpContext.Current.Response.End();
        }

    }
}
