/*
 * Serializes one object to JSON with JavaScriptSerializer and writes it to the response. If the
 * request carries a "callback" value, the JSON is wrapped in a call to that name. IsCallbackName
 * checks the name first; an invalid name gets status 400 and an empty body.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace Calabonga.Mvc.Extensions
{

    /// <summary>
    ///  Возвращает реузльтат
    /// </summary>
    public class JsonpResult : ActionResult
    {

        /// <summary>
        /// The object to serialize, held until ExecuteResult runs.
        /// </summary>
        private readonly object _obj;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="obj">объект, в json представлении</param>
        public JsonpResult(object obj)
        {
            this._obj = obj;
        }
        /// <summary>
        /// запись в ответ
        /// </summary>
        /// <param name="context">контекст</param>
        public override void ExecuteResult(ControllerContext context)
        {
            var serializer = new JavaScriptSerializer();
            string callback = context.HttpContext.Request["callback"];
            HttpResponseBase response = context.HttpContext.Response;
            if (!IsCallbackName(callback))
            {
                // A rejected callback ends the call with status 400 and writes no body.
                response.StatusCode = 400;
                return;
            }
            // With no callback the JSON is written as it is.
            string write = string.IsNullOrEmpty(callback) ? serializer.Serialize(_obj) : string.Format("{0}({1})", callback, serializer.Serialize(_obj));
            // The content type stays application/json even when the output is wrapped in a
            // callback call.
            response.ContentType = "application/json";
            response.Write(write);
        }

        /// <summary>
        /// Accepts a name only if it splits on dots into identifier-like parts. For example,
        /// "app.cb_1" passes, while "a..b" (empty part), "1cb" (digit first) and "cb()" fail. A
        /// null or empty name passes, which selects plain JSON output.
        /// </summary>
        private static bool IsCallbackName(string callback)
        {
            if (string.IsNullOrEmpty(callback)) return true;
            foreach (var part in callback.Split('.'))
            {
                if (part.Length == 0) return false;
                if (!(char.IsLetter(part[0]) || part[0] == '_' || part[0] == '$')) return false;
                foreach (char c in part)
                {
                    if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$')) return false;
                }
            }
            return true;
        }
    }
}
