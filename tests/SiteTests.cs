/*
 * Integration tests that start the example site as a separate bash process on a free loopback port
 * and check its pages, downloads and feeds over HTTP. Site is an xUnit class fixture, so one
 * running site is shared by every test in SiteTests and stopped by Dispose afterwards. Each test
 * takes its own cookie-holding client from Visitor, and the assertions rely on filters added
 * through one client not appearing for a fresh one. The helpers turn flat name/value lists into
 * form posts and pull product names out of table rows. One test renders an HTML helper in-process
 * with a hand-built MVC context instead of going through the site.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Xml.Linq;
using Calabonga.Mvc.Extensions;
using Xunit;

namespace Central.Tests
{
    /// <summary>
    /// The example site, started with its own script on a free port for the tests of this class.
    /// </summary>
    public sealed class Site : IDisposable
    {
        /// <summary>
        /// The bash process running the start script; Dispose signals it by its Id.
        /// </summary>
        private readonly Process process;

        public Site()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output directory until a folder holding example/run.sh is
            // found. If no ancestor has the script, the walk reaches the filesystem root, where
            // GetParent returns null and the loop throws.
            while (!File.Exists(Path.Combine(root, "example", "run.sh")))
            {
                // Trimming the trailing slash matters because GetParent of "a/b/" returns "a/b"
                // and the loop would never move up.
                root = Directory.GetParent(root.TrimEnd('/')).FullName;
            }

            // Binding to port 0 makes the OS pick a free port; the listener is stopped right away
            // so the site itself can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The port is passed to the script as its argument, and the working directory is set
            // so the relative script path resolves.
            process = Process.Start(new ProcessStartInfo("bash", "example/run.sh " + new Uri(Url).Port) { WorkingDirectory = root, UseShellExecute = false });
            // Polls every 500 ms for up to three minutes, stopping early if the process has
            // already exited.
            for (DateTime deadline = DateTime.UtcNow.AddMinutes(3); DateTime.UtcNow < deadline && !process.HasExited; Thread.Sleep(500))
            {
                try
                {
                    // Connection failures surface from Result as AggregateException and are
                    // swallowed so polling continues; a non-200 reply also just loops.
                    if (new HttpClient().GetAsync(Url).Result.StatusCode == HttpStatusCode.OK)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
            }

            // Stops the process before throwing so a failed start leaves nothing running.
            Dispose();
            throw new InvalidOperationException("The example site did not start at " + Url);
        }

        public string Url { get; private set; }

        public HttpClient Visitor()
        {
            // A new CookieContainer per call gives each client its own session cookies;
            // BaseAddress lets tests pass relative paths.
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url) };
        }

        public void Dispose()
        {
            // Sends SIGTERM through the kill command to the bash process and waits for kill to
            // finish, then gives the site up to ten seconds to exit.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(10000);
        }
    }

    public class SiteTests : IClassFixture<Site>
    {
        private readonly Site site;

        public SiteTests(Site site)
        {
            this.site = site;
        }

        private static string Get(HttpClient visitor, string url)
        {
            // Blocks on the task; a non-success status makes GetStringAsync fail, which Result
            // raises as AggregateException.
            return visitor.GetStringAsync(url).Result;
        }

        /// <summary>
        /// Pairs alternate name and value, so ("a", "1", "b", "2") posts a=1&amp;b=2; an odd count
        /// runs past the array and throws.
        /// </summary>
        private static HttpResponseMessage Post(HttpClient visitor, string url, params string[] pairs)
        {
            var form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                form.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            }

            return visitor.PostAsync(url, new FormUrlEncodedContent(form)).Result;
        }

        private static void AddFilter(HttpClient visitor, string name, string op, string value)
        {
            // Uses the field name as its display name too; the response is ignored and the result
            // is checked by reading the list afterwards.
            Post(visitor, "/Products/Create", "ClientFilters.Name", name, "ClientFilters.DisplayName", name, "ClientFilters.Operator", op,
                "ClientFilters.Value", value, "queryable_action", "Index", "queryable_controller", "Products");
        }

        private static string[] Names(string page)
        {
            // Captures the cell after a Details link whose text is digits, so
            // `Details/3">3</a></td> <td>Cherry</td>` yields "Cherry".
            return Regex.Matches(page, "Details/\\d+\">\\d+</a></td>\\s*<td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void AddsFiltersFromTheForm()
        {
            HttpClient visitor = site.Visitor();
            Get(visitor, "/");
            AddFilter(visitor, "Price", "IsGreaterThan", "2");
            AddFilter(visitor, "Name", "Contains", "a");
            // Unlike AddFilter this post has no queryable_action; the expected names below, which
            // leave out product 1, show that such a post adds no filter.
            Post(visitor, "/Products/Create", "ClientFilters.Name", "Id", "ClientFilters.DisplayName", "Id", "ClientFilters.Operator", "IsEqualTo",
                "ClientFilters.Value", "1", "queryable_controller", "Products");

            string page = Get(visitor, "/");

            // Both added filters apply together: price above 2 and a name containing "a".
            Assert.Equal(new[] { "Date", "Grape", "Mango", "Peach" }, Names(page));
            // Fresh clients still see all 12 rows spread over two pages, proving the filters
            // stayed with the first client.
            Assert.Equal(12, Names(Get(site.Visitor(), "/")).Length + Names(Get(site.Visitor(), "/?page=2")).Length);
        }

        [Fact]
        public void RemovesAFilter()
        {
            HttpClient visitor = site.Visitor();
            Get(visitor, "/");
            // The name carries the field and, after a bar, an assembly-qualified enum type, so
            // "Expected" is matched as that enum value.
            AddFilter(visitor, "Status|Example.Models.ProductStatus, Example", "IsEqualTo", "Expected");
            string page = Get(visitor, "/");
            Assert.Equal(new[] { "Apricot", "Kiwi", "Mango" }, Names(page));

            // Reads the first hidden input named id, which identifies the filter to delete.
            string id = Regex.Match(page, "name=\"id\" value=\"([^\"]+)\"").Groups[1].Value;
            Post(visitor, "/Products/Delete", "id", id, "queryable_action", "Index", "queryable_controller", "Products");

            // With the filter gone the first page is full again: 10 of the 12 rows, the other 2
            // being on page 2.
            Assert.Equal(10, Names(Get(visitor, "/")).Length);
        }

        [Fact]
        public void ListsTheOperatorsOfAFieldWithTheirLabels()
        {
            string name = Get(site.Visitor(), "/Products/ChangeOperators?fieldName=Name");
            string price = Get(site.Visitor(), "/Products/ChangeOperators?fieldName=Price");

            // Text fields offer Contains first, each operator paired with its Russian label;
            // numeric Price offers comparisons but no Contains.
            Assert.StartsWith("[{\"Name\":\"Contains\",\"DisplayName\":\"Содержит\"}", name);
            Assert.Contains("{\"Name\":\"IsNotNull\",\"DisplayName\":\"Не NULL\"}", name);
            Assert.Contains("{\"Name\":\"IsGreaterThanOrEqualTo\",\"DisplayName\":\"Больше или равно\"}", price);
            Assert.DoesNotContain("Contains", price);
        }

        [Fact]
        public void ShowsTheSecondPage()
        {
            string page = Get(site.Visitor(), "/?page=2");

            Assert.Equal(new[] { "Peach", "Pear" }, Names(page));
            Assert.Contains("<a href=\"/?page=1\">1</a>", page);
        }

        [Fact]
        public void PageHelpersWriteTheirMarkup()
        {
            HttpClient visitor = site.Visitor();
            string page = Get(visitor, "/");
            // Id above 100 matches nothing, so the second page shows the error box while the
            // first, fetched before the filter, must not.
            AddFilter(visitor, "Id", "IsGreaterThan", "100");
            string empty = Get(visitor, "/");

            Assert.Contains("<span id=\"wait\" style=\"display:none\"><img alt=\"ждите...\" src=\"/Content/Images/progress.gif\" /></span>", page);
            Assert.Contains("<div class=\"ui-state-highlight ui-corner-all\" style=\"margin:20px; padding: 1em;\"><span class=\"ui-icon ui-icon-info\" style=\"float: left; margin-right: 1em;\"></span>Найдено товаров: 12</div>", page);
            Assert.DoesNotContain("ui-state-error", page);
            Assert.Contains("<div class=\"ui-state-error ui-corner-all\"", empty);
            Assert.Contains("<img alt=\"да\" class=\"middle\" src=\"/Content/yes.png\" title=\"да\" />", page);
            Assert.Contains("<a href=\"/Products/Excel\"><img alt=\"Excel\" border=\"0\" class=\"middle\" src=\"/Content/excel.png\" title=\"Excel\" /></a>", page);
            Assert.Contains("<a class=\"download\" href=\"/Products/Word\"><img alt=\"Word\"", page);
            Assert.Contains("<div><input checked=\"checked\" name=\"status\" type=\"checkbox\" value=\"OnSale\">В продаже</input><br /><input name=\"status\" type=\"checkbox\" value=\"Expected\">", page);
            Assert.Contains("<input class=\"stock\" name=\"stock\" type=\"checkbox\" value=\"true\">", page);
            // The title script comes after the form and carries the row count, 12.
            Assert.Matches("</form>\\s*<script type=\"text/javascript\">document.title = \"Товары \\(\" \\+ 12 \\+ \"\\)\";</script>\\s*</body>", page);
        }

        [Fact]
        public void AdminLinksOnlyForTheRole()
        {
            // The signin query value picks the role; only Admin gets the admin links, while guest
            // and anonymous pages keep an empty admin paragraph.
            string admin = Get(site.Visitor(), "/?signin=Admin");
            string guest = Get(site.Visitor(), "/?signin=Guest");
            string anonymous = Get(site.Visitor(), "/");

            Assert.Contains("<a href=\"/\">Управление</a>", admin);
            Assert.Contains("<a class=\"admin-link\" href=\"/?page=2\">Вторая страница</a>", admin);
            Assert.Contains("updateTargetId: &#39;wait&#39; });\">Обновить</a>", admin);
            Assert.Contains("<a class=\"admin-ajax\" href=\"/?page=2\"", admin);
            Assert.Contains("<a href=\"/\"><img alt=\"Правка\"", admin);
            Assert.Contains("<a href=\"/Products/Details/1\"><img alt=\"Первый товар\"", admin);
            foreach (string page in new[] { guest, anonymous })
            {
                Assert.Matches("<p class=\"admin\">\\s*</p>", page);
            }
        }

        [Fact]
        public void MetadataHelpersShowDescriptionsAndEnumValues()
        {
            // Product 8 has status Expected, so that option is the selected one.
            string page = Get(site.Visitor(), "/Products/Details/8");

            Assert.Contains("<span class=\"ui-icon ui-icon-info\" id=\"tooltip-Price\" title=\"Цена за килограмм в евро\"></span>", page);
            Assert.Contains("<p class=\"description\">Цена за килограмм в евро</p>", page);
            Assert.Matches("<select id=\"Status\" name=\"Status\"><option value=\"OnSale\">В продаже</option>\\s*<option selected=\"selected\" value=\"Expected\">Ожидается</option>", page);
            Assert.Contains("(Продаётся ли товар сейчас)", page);

            // With a null model no option is selected; the first value shows its label and the
            // second shows its raw name, with options separated by "\n".
            Assert.Equal("<select id=\"Kind\" name=\"Kind\"><option value=\"Plain\">Простой</option>\n<option value=\"Special\">Special</option>\n</select>", KindDropDown(null));
            Assert.Contains("<option selected=\"selected\" value=\"Special\">", KindDropDown(new Order { Kind = Kind.Special }));
        }

        private static string KindDropDown(Order order)
        {
            // Builds just enough of an MVC context in-process for EnumDropDownListFor to render:
            // an HttpContext writing to a StringWriter, and view data holding the given order,
            // which may be null.
            var writer = new StringWriter();
            var http = new HttpContextWrapper(new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(writer)));
            var viewData = new ViewDataDictionary<Order>(order);
            var view = new ViewContext(new ControllerContext { HttpContext = http }, new WebFormView(new ControllerContext(), "view"), viewData, new TempDataDictionary(), writer);
            return new HtmlHelper<Order>(view, new ViewPage { ViewData = viewData }).EnumDropDownListFor(m => m.Kind).ToString();
        }

        [Fact]
        public void ExcelDownloadHoldsTheFilteredRows()
        {
            HttpClient visitor = site.Visitor();
            Get(visitor, "/");
            // Price above 5 leaves exactly Cherry, Date and Fig.
            AddFilter(visitor, "Price", "IsGreaterThan", "5");

            // The plain and asString variants must give the same headers and the same filtered
            // rows.
            foreach (string url in new[] { "/Products/Excel", "/Products/Excel?asString=true" })
            {
                HttpResponseMessage response = visitor.GetAsync(url).Result;
                Assert.Equal("application/vnd.ms-excel", response.Content.Headers.ContentType.MediaType);
                Assert.Equal("attachment; filename=products.xls", response.Content.Headers.ContentDisposition.ToString());
                string body = response.Content.ReadAsStringAsync().Result;
                Assert.Equal(new[] { "Cherry", "Date", "Fig" }, Regex.Matches(body, "<td>\\d+</td><td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
            }
        }

        [Fact]
        public void WordDownloadIsAWholeDocument()
        {
            HttpResponseMessage utf8 = site.Visitor().GetAsync("/Products/Word").Result;
            // The second request asks for windows-1251 and is decoded with code page 1251 below;
            // the first is read as UTF-8.
            HttpResponseMessage cp1251 = site.Visitor().GetAsync("/Products/Word?encoding=windows-1251").Result;

            Assert.Equal("application/ms-word", utf8.Content.Headers.ContentType.MediaType);
            Assert.Equal("products.doc", utf8.Content.Headers.ContentDisposition.FileName);
            string body = Encoding.UTF8.GetString(utf8.Content.ReadAsByteArrayAsync().Result);
            // Without a Singleline option "." does not match newlines, so the whole document has
            // to arrive on one line.
            Assert.Matches("^<html .*<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><title>.+</title></head><body><table>.*<td>Apple</td>.*</table></body></html>$", body);
            Assert.Contains("<th>Название</th>", Encoding.GetEncoding(1251).GetString(cp1251.Content.ReadAsByteArrayAsync().Result));
        }

        [Fact]
        public void JsonpWrapsTheJsonOrRefusesABadCallback()
        {
            HttpResponseMessage good = site.Visitor().GetAsync("/Products/Jsonp?callback=app.show").Result;
            // A dotted callback name is accepted, while one with parentheses is refused with 400.
            HttpResponseMessage bad = site.Visitor().GetAsync("/Products/Jsonp?callback=alert(1)").Result;

            Assert.Equal("application/json", good.Content.Headers.ContentType.MediaType);
            Assert.StartsWith("app.show([{\"Id\":1,\"Name\":\"Apple\",\"Price\":1.20},", good.Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        }

        [Fact]
        public void RssFeedListsTheRows()
        {
            HttpResponseMessage response = site.Visitor().GetAsync("/Products/Rss").Result;

            Assert.Equal("application/rss+xml", response.Content.Headers.ContentType.MediaType);
            XElement channel = XDocument.Parse(response.Content.ReadAsStringAsync().Result).Root.Element("channel");
            Assert.Equal("Товары", channel.Element("title").Value);
            Assert.Equal(12, channel.Elements("item").Count());
            // Item links are absolute, built from the site's own address.
            Assert.Equal(site.Url + "/Products/Details/1", channel.Element("item").Element("link").Value);
        }

        [Fact]
        public void SuggestionsMatchTheTextOrAskForMore()
        {
            string matches = Get(site.Visitor(), "/Products/Suggest?text=APR");
            // Two letters are too few and get a prompt; three letters match case-insensitively, so
            // APR finds Apricot but not Apple.
            string tooShort = Get(site.Visitor(), "/Products/Suggest?text=ap");

            Assert.Contains("<Query>APR</Query><Section><Item><Text>Apricot</Text><Description>2.50</Description><Url>/Products/Details/2</Url></Item></Section>", matches);
            Assert.DoesNotContain("Apple", matches);
            Assert.Contains("<Section><Item><Text>введите еще буковку...</Text></Item></Section>", tooShort);
            // The ampersand is escaped in the URL and must come back decoded as the text of the
            // first child, the Query element.
            Assert.Equal("fig & date", XDocument.Parse(Get(site.Visitor(), "/Products/Suggest?text=" + Uri.EscapeDataString("fig & date"))).Root.Elements().First().Value);
        }
    }
}
