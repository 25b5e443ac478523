using System;
using System.Web;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Mvc.Html;
using System.Web.WebPages;

namespace Calabonga.Mvc.Extensions {

    /// <summary>
    /// Класс расширения для возможности использования в Helper-вазор
    /// </summary>
    [DebuggerStepThrough]

    public static class HtmlExtensions {

        #region Defaults

        /// <summary>
        /// Key in HttpContext.Items under which ScriptBlock collects markup for WriteScriptBlocks.
        /// Both methods must use the same key, and the collected text lives for one request only.
        /// </summary>
        private const string SCRIPTBLOCK_BUILDER = "ScriptBlockBuilder";
        private static readonly SelectListItem[] SingleEmptyItem = new[] { new SelectListItem { Text = "", Value = "" } };

        #endregion

        #region WaitAnimation

        /// <summary>
        /// Добавляет изображение загрузки на страницу
        /// </summary>
        /// <param name="source">мгновенный помощник</param>
        /// <param name="name">название</param>
        /// <returns>объект изображения</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static MvcHtmlString WaitAnimation(this HtmlHelper source, string name) {
            // The span is rendered hidden, so it shows only when something on the client changes
            // its style. GenerateId gives it an id derived from name.
            var helper = new UrlHelper(source.ViewContext.RequestContext);
            var waiting = new TagBuilder("span");
            waiting.Attributes.Add("style", "display:none");
            waiting.GenerateId(name);
            var img = new TagBuilder("img");
            img.Attributes.Add("alt", "ждите...");
            // Content resolves the app-relative path against the application root, so the image
            // still loads when the site runs under a virtual directory.
            img.Attributes.Add("src", helper.Content("~/Content/Images/progress.gif"));
            waiting.InnerHtml = img.ToString(TagRenderMode.SelfClosing);
            return MvcHtmlString.Create(waiting.ToString());
        }

        #endregion

        #region ShowMessage and ShowAlert

        /// <summary>
        /// Выводит сообщение
        /// </summary>
        /// <param name="source">HtmlHelper</param>
        /// <param name="message">Cообщение</param>
        /// <returns>MvcHtmlString</returns>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "source")]
        public static MvcHtmlString ShowMessage(this HtmlHelper source, string message) {
            // source is not used; the markup depends only on the message. The info icon and the
            // highlight state give the jQuery UI informational look.
            return createMessage("info", message, "highlight");
        }

        /// <summary>
        /// Выводит сообщение об ошибке
        /// </summary>
        /// <param name="source">HtmlHelper</param>
        /// <param name="message">сообщение об ошибке</param>
        /// <returns>MvcHtmlString</returns>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "source")]
        public static MvcHtmlString ShowAlert(this HtmlHelper source, string message) {
            // Same markup as ShowMessage, with the alert icon and the error state.
            return createMessage("alert", message, "error");
        }

        #endregion

        #region Image/ImageAction

        /// <summary>
        /// Создать <img/> в соответствии с переданным URL
        /// </summary>
        /// <param name="html">Html-помощник</param>
        /// <param name="imagePath">Путь к образу</param>
        /// <param name="alt">Альт</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static MvcHtmlString Image(this HtmlHelper html, string imagePath, string alt = "") {

            // alt is written to both title and alt. With the default empty alt, both attributes
            // are rendered with empty values.
            var helper = new UrlHelper(html.ViewContext.RequestContext);

            var imgTagBuilder = new TagBuilder("img");
            imgTagBuilder.MergeAttribute("src", helper.Content(imagePath));
            imgTagBuilder.MergeAttribute("title", alt);
            imgTagBuilder.MergeAttribute("alt", alt);
            imgTagBuilder.MergeAttribute("class", "middle");

            string imgTag = imgTagBuilder.ToString(TagRenderMode.SelfClosing);

            return MvcHtmlString.Create(imgTag);
        }

        /// <summary>
        /// Создается картинка с указанием метода, на который она ссылается
        /// </summary>
        /// <param name="html">Html-помощник</param>
        /// <param name="imagePath">Путь к образу</param>
        /// <param name="actionName">Действие</param>
        /// <param name="controllerName">Контроллер</param>
        /// <param name="routeValues">Объект роутов</param>
        /// <param name="alt">Альт</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static MvcHtmlString ImageAction(this HtmlHelper html, string imagePath, string actionName, string controllerName, object routeValues, string alt = "") {

            var helper = new UrlHelper(html.ViewContext.RequestContext);

            var imgTagBuilder = new TagBuilder("img");
            imgTagBuilder.MergeAttribute("src", helper.Content(imagePath));
            imgTagBuilder.MergeAttribute("title", alt);
            imgTagBuilder.MergeAttribute("alt", alt);
            imgTagBuilder.MergeAttribute("border", "0");
            imgTagBuilder.MergeAttribute("class", "middle");

            string imgTag = imgTagBuilder.ToString(TagRenderMode.SelfClosing);
            var tagBuilder = new TagBuilder("a");
            tagBuilder.MergeAttribute("href", helper.Action(actionName, controllerName, routeValues));

            // InnerHtml is not encoded, so the img markup is embedded as is.
            tagBuilder.InnerHtml = imgTag;

            string builder = tagBuilder.ToString();
            return MvcHtmlString.Create(builder);
        }



        /// <summary>
        /// Создается картинка с указанием метода, на который она ссылается
        /// </summary>
        /// <param name="html">Html-помощник</param>
        /// <param name="imagePath">Путь к образу</param>
        /// <param name="action">Действие</param>
        /// <param name="controllerName">Контроллер</param>
        /// <param name="routeValues">Объект роутов</param>
        /// <param name="htmlAttributes">Доп. атрибуты</param>
        /// <param name="alt">Альт</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static MvcHtmlString ImageAction(this HtmlHelper html, string imagePath, string action, string controllerName, object routeValues, IDictionary<string, object> htmlAttributes, string alt = "") {

            var helper = new UrlHelper(html.ViewContext.RequestContext);

            var imgTagBuilder = new TagBuilder("img");
            imgTagBuilder.MergeAttribute("src", helper.Content(imagePath));
            imgTagBuilder.MergeAttribute("title", alt);
            imgTagBuilder.MergeAttribute("alt", alt);
            imgTagBuilder.MergeAttribute("border", "0");
            imgTagBuilder.MergeAttribute("class", "middle");

            string imgTag = imgTagBuilder.ToString(TagRenderMode.SelfClosing);
            var tagBuilder = new TagBuilder("a");
            tagBuilder.MergeAttribute("href", helper.Action(action, controllerName, routeValues));
            if (htmlAttributes != null) {
                foreach (var item in htmlAttributes) {
                    // Attributes.Add throws on a key that is already present, such as href. Each
                    // value must be non-null, because ToString is called on it.
                    tagBuilder.Attributes.Add(item.Key, item.Value.ToString());
                }
            }

            tagBuilder.InnerHtml = imgTag;
            {
                string builder = tagBuilder.ToString();
                return MvcHtmlString.Create(builder);
            }
        }

        #endregion

        #region AdminActionLink (Ajax/Html . Image/Text)

        /// <summary>
        /// Выводит ссылку, авторизация на которую требуется для конкретной роли.
        /// Текущая роль должна быть устоновлена через IPrincipal.
        /// </summary>
        /// <param name="html">Помощник html</param>
        /// <param name="requiredRoleName">требуемая роль</param>
        /// <param name="text">текст ссылки</param>
        /// <param name="actionName">имя действия</param>
        /// <param name="controllerName">имя контроллера</param>
        /// <returns>Если авторизация пройдена и ссылка была создана, вернет MvcHtmlString. 
        /// В противном случае вернет string.Empty</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static MvcHtmlString AdminActionLink(this HtmlHelper html, string requiredRoleName, string text, string actionName, string controllerName) {
            var result = string.Empty;
            HttpContext current = System.Web.HttpContext.Current;
            // Both checks read the user of the current request. An unauthenticated user gets an
            // empty result whatever IsInRole would answer.
            if (current.User.Identity.IsAuthenticated && current.User.IsInRole(requiredRoleName)) {
                var helper = new UrlHelper(html.ViewContext.RequestContext);
                var tagBuilder = new TagBuilder("a");
                // SetInnerText encodes the text, so any markup in it is shown literally.
                tagBuilder.SetInnerText(text);
                tagBuilder.MergeAttribute("href", helper.Action(actionName, controllerName));

                result = tagBuilder.ToString();
            }
            // An empty string when the check fails, so the view renders nothing in place of the
            // link.
            return MvcHtmlString.Create(result);
        }

        /// <summary>
        /// Выводит ссылку, авторизация на которую требуется для конкретной роли.
        /// Текущая роль должна быть устоновлена через IPrincipal.
        /// </summary>
        /// <param name="html">Помощник html</param>
        /// <param name="requiredRoleName">требуемая роль</param>
        /// <param name="text">текст ссылки</param>
        /// <param name="actionName">имя действия</param>
        /// <param name="controllerName">имя контроллера</param>
        /// <param name="routedValues">объект параметров</param>
        /// <param name="htmlAttributes">доп. html атрибуты</param>
        /// <returns>Если авторизация пройдена и ссылка была создана, вернет MvcHtmlString. 
        /// В противном случае вернет string.Empty</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static MvcHtmlString AdminActionLink(this HtmlHelper html, string requiredRoleName, string text, string actionName, string controllerName, object routedValues, object htmlAttributes) {
            var result = string.Empty;

            HttpContext current = System.Web.HttpContext.Current;
            if (current.User.Identity.IsAuthenticated && current.User.IsInRole(requiredRoleName)) {
                var helper = new UrlHelper(html.ViewContext.RequestContext);
                var tagBuilder = new TagBuilder("a");
                tagBuilder.SetInnerText(text);
                tagBuilder.MergeAttribute("href", helper.Action(actionName, controllerName));
                tagBuilder.ToString(TagRenderMode.Normal);
                // The returned link is built by ActionLink, which uses the route values and html
                // attributes and encodes the text.
                return html.ActionLink(text, actionName, controllerName, routedValues, htmlAttributes);
            }

            return MvcHtmlString.Create(result);
        }

        /// <summary>
        /// Выводит изображение-ссылку, авторизация на которую 
        /// требуется для конкретной роли
        /// </summary>
        /// <param name="html">Помощник html</param>
        /// <param name="imagePath">путь к образу</param>
        /// <param name="requiredRoleName">требуемая роль</param>
        /// <param name="actionName">имя действия</param>
        /// <param name="controllerName">имя контроллера</param>
        /// <param name="alt">альт</param>
        /// <returns> если авторизация пройдена и ссылка создана, вернет MvcHtmlString. 
        /// В противном случае вернет string.Empty</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static MvcHtmlString AdminImageActionLink(this HtmlHelper html, string imagePath, string requiredRoleName, string actionName, string controllerName, string alt = "") {
            var result = string.Empty;
            var current = HttpContext.Current;
            // The user is read through the handler's request context. The current handler must be
            // an MvcHandler; otherwise mvcHandler is null and the next line throws.
            var mvcHandler = current.Handler as MvcHandler;
            if (mvcHandler.RequestContext.HttpContext.User.Identity.IsAuthenticated && mvcHandler.RequestContext.HttpContext.User.IsInRole(requiredRoleName)) {
                var helper = new UrlHelper(html.ViewContext.RequestContext);

                var imgTagBuilder = new TagBuilder("img");
                imgTagBuilder.MergeAttribute("src", helper.Content(imagePath));
                imgTagBuilder.MergeAttribute("title", alt);
                imgTagBuilder.MergeAttribute("alt", alt);
                imgTagBuilder.MergeAttribute("class", "middle");
                imgTagBuilder.MergeAttribute("border", "0");

                string imgTag = imgTagBuilder.ToString(TagRenderMode.SelfClosing);
                var tagBuilder = new TagBuilder("a");
                // Setting InnerHtml before href does not change the output; attributes and content
                // are rendered separately.
                tagBuilder.InnerHtml = imgTag;
                tagBuilder.MergeAttribute("href", helper.Action(actionName, controllerName));
                result = tagBuilder.ToString();
            }

            return MvcHtmlString.Create(result);
        }


        /// <summary>
        ///  Выводит изображение-ссылку, авторизация на которую 
        /// требуется для конкретной роли
        /// </summary>
        /// <param name="html">Помощник html</param>
        /// <param name="imagePath">путь к образу</param>
        /// <param name="requiredRoleName">требуемая роль</param>
        /// <param name="actionName">имя действия</param>
        /// <param name="controllerName">имя контроллера</param>
        /// <param name="routeValues">объект параметров</param>
        /// <param name="alt">альт</param>
        /// <returns> если авторизация пройдена и ссылка создана, вернет MvcHtmlString. 
        /// В противном случае вернет string.Empty</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static MvcHtmlString AdminImageActionLink(this HtmlHelper html, string imagePath, string requiredRoleName, string actionName, string controllerName, object routeValues, string alt = "") {
            var result = string.Empty;
            var current = HttpContext.Current;
            var mvcHandler = current.Handler as MvcHandler;
            if (mvcHandler.RequestContext.HttpContext.User.Identity.IsAuthenticated && mvcHandler.RequestContext.HttpContext.User.IsInRole(requiredRoleName)) {
                var helper = new UrlHelper(html.ViewContext.RequestContext);
                var imgTagBuilder = new TagBuilder("img");
                imgTagBuilder.MergeAttribute("src", helper.Content(imagePath));
                imgTagBuilder.MergeAttribute("title", alt);
                imgTagBuilder.MergeAttribute("alt", alt);
                imgTagBuilder.MergeAttribute("class", "middle");
                imgTagBuilder.MergeAttribute("border", "0");
                string imgTag = imgTagBuilder.ToString(TagRenderMode.SelfClosing);
                var tBuilder = new TagBuilder("a");
                tBuilder.InnerHtml = imgTag;
                tBuilder.MergeAttribute("href", helper.Action(actionName, controllerName, routeValues));
                result = tBuilder.ToString();
            }
            return MvcHtmlString.Create(result);
        }

        /// <summary>
        /// Выводит ajax-ссылку, авторизация на которую требуется для конкретной роли.
        /// Текущая роль должна быть устоновлена через IPrincipal.
        /// </summary>
        /// <param name="ajax">Ajax-хелпер</param>
        /// <param name="requiredRoleName">требуемая роль</param>
        /// <param name="text">текст ссылки</param>
        /// <param name="actionName">имя действия</param>
        /// <param name="controllerName">имя контроллера</param>
        /// <param name="ajaxOpions">объект, определяющий параметры ajax вызова</param>
        /// <returns>Если авторизация пройдена и ссылка была создана, вернет MvcHtmlString. 
        /// В противном случае вернет string.Empty</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Opions")]
        public static MvcHtmlString AdminActionLink(this AjaxHelper ajax, string requiredRoleName, string text, string actionName, string controllerName, AjaxOptions ajaxOpions) {
            var result = string.Empty;
            var current = HttpContext.Current;
            // Same precondition as the image links: the current handler must be an MvcHandler.
            var mvcHandler = current.Handler as MvcHandler;

            if (mvcHandler.RequestContext.HttpContext.User.Identity.IsAuthenticated && mvcHandler.RequestContext.HttpContext.User.IsInRole(requiredRoleName)) {
                // ajax.ActionLink builds the link together with the client-side ajax attributes
                // taken from ajaxOpions.
                return ajax.ActionLink(text, actionName, controllerName, ajaxOpions);
            }

            return MvcHtmlString.Create(result);
        }

        /// <summary>
        /// Выводит ajax-ссылку, авторизация на которую требуется для конкретной роли.
        /// Текущая роль должна быть устоновлена через IPrincipal.
        /// </summary>
        /// <param name="ajax">Ajax-хелпер</param>
        /// <param name="requiredRoleName">требуемая роль</param>
        /// <param name="text">текст ссылки</param>
        /// <param name="actionName">имя действия</param>
        /// <param name="controllerName">имя контроллера</param>
        /// <param name="routeValues">объект параметров</param>
        /// <param name="ajaxOpions">объект, определяющий параметры ajax вызова</param>
        /// <param name="htmlAttributes">объект html атрибутов</param>
        /// <returns>Если авторизация пройдена и ссылка была создана, вернет MvcHtmlString. 
        /// В противном случае вернет string.Empty</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Opions")]
        public static MvcHtmlString AdminActionLink(this AjaxHelper ajax, string requiredRoleName, string text, string actionName, string controllerName, object routeValues, AjaxOptions ajaxOpions, object htmlAttributes) {
            var result = string.Empty;
            var current = HttpContext.Current;
            var mvcHandler = current.Handler as MvcHandler;

            if (mvcHandler.RequestContext.HttpContext.User.Identity.IsAuthenticated && mvcHandler.RequestContext.HttpContext.User.IsInRole(requiredRoleName)) {
                return ajax.ActionLink(text, actionName, controllerName, routeValues, ajaxOpions, htmlAttributes);
            }
            return MvcHtmlString.Create(result);
        }

        #endregion

        #region DisplayDescription, DescriptionIconWithTooltipFor, EnumDropDownListFor

        /// <summary>
        /// Отображается описание из DisplayAttribute (Если не установлено, то выводит имя свойства)
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper">расширяемый объект</param>
        /// <param name="expression">выражение</param>
        /// <returns>строка для вывода</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static MvcHtmlString DisplayDescriptionFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression) {
            // Fallback order is Description, then the property name, then the expression text. For
            // example, m => m.Address.City with no Description gives City.
            ModelMetadata metadata = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData);
            string description = metadata.Description ?? metadata.PropertyName ?? ExpressionHelper.GetExpressionText(expression);
            // Create does not encode, so the description is emitted as raw HTML.
            return MvcHtmlString.Create(description);
        }

        /// <summary>
        /// Отображается подсказка к выбранному свойству.
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper">расширяемый объект</param>
        /// <param name="expression">выражение</param>
        /// <returns>MvcHtmlString</returns>
        public static MvcHtmlString DescriptionIconWithTooltipFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression) {
            var div = new TagBuilder("span");
            div.MergeAttribute("style", "position:relative; cursor:help; display: inline-block; vertical-align:middle;");
            var spn = new TagBuilder("span");
            var metadata = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData);
            // The id is built from the property name; GenerateId replaces characters that are not
            // valid in an id.
            spn.GenerateId("tooltip-" + metadata.PropertyName);
            spn.MergeAttribute("class", "ui-icon ui-icon-info");
            var dsc = DisplayDescriptionFor(htmlHelper, expression);
            // Concatenating with an empty string turns the MvcHtmlString into plain text for the
            // title, which MergeAttribute encodes.
            spn.MergeAttribute("title", dsc + "");
            div.InnerHtml = String.Concat(spn.ToString());
            return MvcHtmlString.Create(div.ToString());
        }

        /// <summary>
        /// Выводит теги SELECT и OPTION из перечисления.
        /// </summary>
        /// <typeparam name="TModel">модель</typeparam>
        /// <typeparam name="TEnum">перечисление</typeparam>
        /// <param name="htmlHelper">расширяемый объект</param>
        /// <param name="expression">выражение</param>
        /// <returns>MvcHtmlString</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Web.HttpContextBase.GetGlobalResourceObject(System.String,System.String)")]
        public static MvcHtmlString EnumDropDownListFor<TModel, TEnum>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TEnum>> expression) {
            var metadata = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData);

            // Enum.GetValues returns the members sorted by their value, and this order becomes the
            // order of the options.
            var values = from TEnum e in Enum.GetValues(typeof(TEnum)) select e;
            var displayNames = new Dictionary<string, string>();

            foreach (string name in Enum.GetNames(typeof(TEnum))) {
                string displayName = name;

                // GetMember(name)[0] is the field of this member. DisplayAttribute is looked up
                // without inheritance, and the first one found is used.
                var attributes = typeof(TEnum).GetMember(name)[0].GetCustomAttributes(typeof(DisplayAttribute), false);
                var displayAttribute = (DisplayAttribute)attributes.FirstOrDefault();

                if (displayAttribute != null) {
                    // With ResourceType set, the resource class name serves as the global resource
                    // file and the member name as the key. For example, ResourceType Colors and
                    // member Red read key Red from the Colors resources. Name is then ignored, and
                    // a missing or empty entry keeps the member name.
                    if (displayAttribute.ResourceType != null) {
                        var value = htmlHelper.ViewContext.HttpContext.GetGlobalResourceObject(displayAttribute.ResourceType.Name, name) as string;
                        if (!string.IsNullOrEmpty(value)) {
                            displayName = value;
                        }
                    }
                    else {
                        // An empty or missing Name keeps the member name as the text.
                        if (!string.IsNullOrEmpty(displayAttribute.Name)) {
                            displayName = displayAttribute.Name;
                        }
                    }
                }
                displayNames.Add(name, displayName);
            }

            // Text is looked up by e.ToString(), which matches the keys added above. Selected
            // compares that name with the model value as text. A null model gives an empty string,
            // so nothing is preselected.
            var selectList = values.Select(e => new SelectListItem {
                Text = displayNames[e.ToString()],
                Value = e.ToString(),
                Selected = e.ToString() == Convert.ToString(metadata.Model)
            });
            return htmlHelper.DropDownListFor(expression, selectList);
        }

        #endregion

        #region ScriptBlock (WriteScriptBlocks)

        /// <summary>
        /// выводит html скрипту в странице
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static MvcHtmlString ScriptBlock(this HtmlHelper htmlHelper, Func<object, HelperResult> template) {
            var httpContext = htmlHelper.ViewContext.HttpContext;
            // For ajax requests the template is neither rendered nor stored.
            if (!httpContext.Request.IsAjaxRequest()) {
                // The builder is created on the first call of a request and reused by later calls,
                // so blocks are kept in call order.
                var stringBuilder = (httpContext.Items[SCRIPTBLOCK_BUILDER] as StringBuilder) ?? new StringBuilder();
                stringBuilder.Append(template(null).ToHtmlString());
                httpContext.Items[SCRIPTBLOCK_BUILDER] = stringBuilder;
                // Returns empty so that nothing is written where the helper is called;
                // WriteScriptBlocks emits the collected text.
                return new MvcHtmlString(string.Empty);
            }
            return new MvcHtmlString(string.Empty);
        }

        /// <summary>
        /// Выводит скрипт на страницу
        /// </summary>
        /// <param name="htmlHelper">расширяемый объект</param>
        /// <returns>MvcHtmlString</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static MvcHtmlString WriteScriptBlocks(this HtmlHelper htmlHelper) {
            // With no ScriptBlock call in this request this returns an empty string. Blocks added
            // after this call are not written by it.
            var stringBuilder = (htmlHelper.ViewContext.HttpContext.Items[SCRIPTBLOCK_BUILDER] as StringBuilder) ?? new StringBuilder();
            return new MvcHtmlString(stringBuilder.ToString());
        }

        #endregion

        #region CheckBoxList

        /// <summary>
        /// Выводит список элементов CheckBox
        /// </summary>
        /// <param name="source">расширяемый объект</param>
        /// <param name="name">имя поля</param>
        /// <param name="listInfo">элементы списка</param>
        /// <param name="htmlAttributes">доп. html атрибуты</param>
        /// <returns>MvcHtmlString</returns>
        public static MvcHtmlString CheckBoxList(this HtmlHelper source, string name, IEnumerable<CheckBoxListItem> listInfo, IDictionary<string, object> htmlAttributes) {
            // source is not used; the markup depends only on the arguments passed on.
            return _createCheckBoxList(name, listInfo, htmlAttributes);
        }

        /// <summary>
        /// Выводит список элементов CheckBox
        /// </summary>
        /// <param name="htmlHelper">расширяемый объект</param>
        /// <param name="name">имя поля</param>
        /// <param name="listInfo">элементы списка</param>
        /// <returns>MvcHtmlString</returns>
        public static MvcHtmlString CheckBoxList(this HtmlHelper htmlHelper, string name, IEnumerable<CheckBoxListItem> listInfo) {
            return _createCheckBoxList(name, listInfo, null);
        }

        private static Type GetNonNullableModelType(ModelMetadata modelMetadata) {
            Type realModelType = modelMetadata.ModelType;
            Type underlyingType = Nullable.GetUnderlyingType(realModelType);
            if (underlyingType != null) {
                realModelType = underlyingType;
            }
            return realModelType;
        }

        private static MvcHtmlString _createCheckBoxList(string name, IEnumerable<CheckBoxListItem> listInfo, IDictionary<string, object> htmlAttributes) {
            var container = new TagBuilder("div");
            var sb = new StringBuilder();
            // listInfo must not be null. An empty sequence gives an empty div.
            foreach (var item in listInfo) {
                var input = new TagBuilder("input");
                if (item.IsChecked) input.MergeAttribute("checked", "checked");
                // Caller attributes are merged before type, value and name. Because MergeAttribute
                // keeps a value that is already set, caller attributes with those keys win over
                // the defaults below. The checked attribute set above is not replaced by them.
                if (htmlAttributes != null) input.MergeAttributes(htmlAttributes);
                input.MergeAttribute("type", "checkbox");
                input.MergeAttribute("value", item.Value);
                // All boxes share one name, so a post sends one value under that name for each
                // checked box.
                input.MergeAttribute("name", name);
                input.InnerHtml = item.DisplayText;
                sb.Append(input.ToString());
                // Each box is followed by a line break.
                sb.Append("<br />");
            }
            container.InnerHtml = sb.ToString();
            return MvcHtmlString.Create(container.ToString());
        }

        #endregion

        private static MvcHtmlString createMessage(string icon, string message, string backgroundCssName) {
            var div = new TagBuilder("div");
            div.AddCssClass("ui-widget");
            var divMessageContainer = new TagBuilder("div");
            // For example, backgroundCssName error gives the classes ui-state-error ui-corner-all.
            divMessageContainer.AddCssClass(string.Format(CultureInfo.InstalledUICulture, "ui-state-{0} ui-corner-all", backgroundCssName));
            divMessageContainer.Attributes.Add("style", "margin:20px; padding: 1em;");
            var spanExclamation = new TagBuilder("span");
            spanExclamation.AddCssClass(string.Format(CultureInfo.InstalledUICulture, "ui-icon ui-icon-{0}", icon));
            spanExclamation.Attributes.Add("style", "float: left; margin-right: 1em;");
            // message is appended without encoding, so it may carry markup.
            divMessageContainer.InnerHtml = spanExclamation.ToString() + message;
            div.InnerHtml = divMessageContainer.ToString(TagRenderMode.Normal);
            return MvcHtmlString.Create(div.ToString());
        }

    }
}
