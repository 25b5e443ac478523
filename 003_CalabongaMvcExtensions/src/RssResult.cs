using System.ServiceModel.Syndication;
using System.Web.Mvc;
using System.Xml;
using System.Collections.ObjectModel;
using System.Web;

namespace Calabonga.Mvc.Extensions
{
    /// <summary>
    ///  Создает возможность экспорта и формирования объекта rss-ленты
    /// </summary>
    public class RssResult : FileResult
    {
        private readonly SyndicationFeed _feed;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="feed">rss-лента</param>
        public RssResult(SyndicationFeed feed)
            : base("application/rss+xml")
        {
            _feed = feed;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="title"></param>
        /// <param name="feedItems">коллекция объектов для ленты (<see cref="SyndicationItem"/>)</param>
        public RssResult(string title, ReadOnlyCollection<SyndicationItem> feedItems)
            : base("application/rss+xml")
        {
            // The title serves as both feed title and description, and the feed link is the
            // current request URL. This constructor therefore needs HttpContext.Current.
            _feed = new SyndicationFeed(title, title, HttpContext.Current.Request.Url) { Items = feedItems };
        }

        /// <summary>
        /// Формирует ответ с rss-лентой
        /// </summary>
        /// <param name="response"><see cref="HttpResponseBase"/></param>
        protected override void WriteFile(HttpResponseBase response)
        {
            // A null response writes nothing.
            if (response == null) return;
            // Disposing the writer flushes the XML into the output stream; the feed is written in
            // RSS 2.0 form.
            using (XmlWriter writer = XmlWriter.Create(response.OutputStream))
            {
                _feed.GetRss20Formatter().WriteTo(writer);
            }
        }
    }
}
