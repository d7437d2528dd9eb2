using System.Net;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

namespace Site.Tests;

/// <summary>What a browser does for Web Forms: keeps cookies, follows redirects, posts a form with its hidden fields.</summary>
public sealed class Browser
{
    readonly HttpClient http;
    public Browser(string baseUrl) =>
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(baseUrl), Timeout = TimeSpan.FromSeconds(60) };

    public Page Get(string url) => Send(new HttpRequestMessage(HttpMethod.Get, url));

    internal Page Send(HttpRequestMessage req)
    {
        var res = http.Send(req);
        var body = res.Content.ReadAsByteArrayAsync().Result;
        var html = System.Text.Encoding.UTF8.GetString(body);
        if (res.StatusCode != HttpStatusCode.OK) throw new Exception($"{(int)res.StatusCode} at {res.RequestMessage!.RequestUri}: {html}");
        return new Page(this, res.RequestMessage!.RequestUri!, html, body);
    }
}

/// <summary>A page as the browser holds it.</summary>
public sealed class Page
{
    readonly Browser browser;
    public Uri Url { get; }
    public string Html { get; }
    /// <summary>The response as it came, e.g. a downloaded file.</summary>
    public byte[] Body { get; }
    public Page(Browser browser, Uri url, string html, byte[] body) => (this.browser, Url, Html, Body) = (browser, url, html, body);

    /// <summary>The access code the page was opened with (?key=).</summary>
    public string Key => Regex.Match(Url.Query, "key=([^&]+)").Groups[1].Value;

    /// <summary>The page's text with tags removed and entities decoded.</summary>
    public string Text => WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<script.*?</script>", "", RegexOptions.Singleline), "<[^>]+>", " "));

    /// <summary>The inner text of the element with this id (ASP.NET ids end with _id).</summary>
    public string TextOf(string id)
    {
        var m = Regex.Match(Html, "<(\\w+)[^>]*id=\"(?:\\w+_)?" + id + "\"[^>]*>(.*?)</\\1>", RegexOptions.Singleline);
        return m.Success ? WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]+>", " ")).Trim() : null;
    }

    /// <summary>The form's fields as a browser would send them: name → value (checked boxes, selected options, enabled fields).</summary>
    public Dictionary<string, string> Fields()
    {
        var f = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
        {
            var a = Attrs(m.Value);
            if (!a.TryGetValue("name", out var name) || a.ContainsKey("disabled")) continue;
            var type = a.GetValueOrDefault("type", "text");
            if (type is "submit" or "image" or "button" or "file" || (type is "checkbox" or "radio" && !a.ContainsKey("checked"))) continue;
            f[name] = a.GetValueOrDefault("value", type == "checkbox" ? "on" : "");
        }
        foreach (Match m in Regex.Matches(Html, "<select([^>]*)>(.*?)</select>", RegexOptions.Singleline))
        {
            var a = Attrs("<select" + m.Groups[1].Value);
            if (!a.TryGetValue("name", out var name) || a.ContainsKey("disabled")) continue;
            var options = Regex.Matches(m.Groups[2].Value, "<option[^>]*>").Select(o => Attrs(o.Value)).ToList();
            var sel = options.FirstOrDefault(o => o.ContainsKey("selected")) ?? options.FirstOrDefault();
            if (sel != null) f[name] = sel.GetValueOrDefault("value", "");
        }
        foreach (Match m in Regex.Matches(Html, "<textarea([^>]*)>(.*?)</textarea>", RegexOptions.Singleline))
            if (Attrs("<textarea" + m.Groups[1].Value).TryGetValue("name", out var name)) f[name] = WebUtility.HtmlDecode(m.Groups[2].Value).TrimStart('\r', '\n');
        return f;
    }

    /// <summary>The option values of a drop-down or the values of a check-box list.</summary>
    public List<string> Options(string id) =>
        Regex.Matches(Regex.Match(Html, "<select[^>]*id=\"(?:\\w+_)?" + id + "\".*?</select>", RegexOptions.Singleline).Value, "<option[^>]*value=\"([^\"]*)\"")
            .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();

    /// <summary>The value attribute of the input with this name, e.g. e_yycols$1 (what a ticked box posts).</summary>
    public string ValueOf(string id) =>
        Attrs(Regex.Match(Html, "<input[^>]*name=\"[^\"]*" + Regex.Escape(id) + "\"[^>]*>").Value).GetValueOrDefault("value", "on");

    static Dictionary<string, string> Attrs(string tag) =>
        Regex.Matches(tag, "([\\w:-]+)(?:=\"([^\"]*)\")?").Skip(1).GroupBy(m => m.Groups[1].Value.ToLowerInvariant())
            .ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));

    /// <summary>The full field name for a control id, e.g. log_username → ctl00$MainContent$log_username.</summary>
    public string Name(string id)
    {
        var m = Regex.Match(Html, "name=\"([^\"]*\\$)?" + Regex.Escape(id) + "(\\$[^\"]*)?\"");
        if (m.Success) return m.Groups[1].Value + id;
        m = Regex.Match(Html, "__doPostBack\\((?:'|&#39;)([^'&]*\\$)?" + Regex.Escape(id) + "(?:'|&#39;)");
        return m.Success ? m.Groups[1].Value + id : id;
    }

    /// <summary>Posts the form with a button pressed; values are set by control id, a null value unchecks or removes a field.</summary>
    public Page Post(string button, Dictionary<string, string> values = null, Dictionary<string, (string file, byte[] data)> files = null)
    {
        var f = Fields();
        if (button != null)
        {
            var name = Name(button);
            var input = Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>").Value;
            if (input.Contains("type=\"image\"")) { f[name + ".x"] = "1"; f[name + ".y"] = "1"; }
            else f[name] = Attrs(input).GetValueOrDefault("value", "");
        }
        return Submit(f, values, files);
    }

    /// <summary>A __doPostBack of a LinkButton, an AutoPostBack control or a GridView command (e.g. "gv1", "Select$0").</summary>
    public Page PostBack(string target, string argument = "", Dictionary<string, string> values = null)
    {
        var f = Fields();
        f["__EVENTTARGET"] = Name(target);
        f["__EVENTARGUMENT"] = argument;
        return Submit(f, values, null);
    }

    Page Submit(Dictionary<string, string> f, Dictionary<string, string> values, Dictionary<string, (string file, byte[] data)> files)
    {
        foreach (var (id, v) in values ?? new())
        {
            var name = Name(id);
            if (v == null) f.Remove(name); else f[name] = v;
        }
        var action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        var req = new HttpRequestMessage(HttpMethod.Post, new Uri(Url, action));
        if (files == null) req.Content = new FormUrlEncodedContent(f);
        else
        {
            var mp = new MultipartFormDataContent();
            foreach (var (k, v) in f) mp.Add(new StringContent(v), k);
            foreach (var (id, (file, data)) in files)
            {
                var c = new ByteArrayContent(data);
                c.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                mp.Add(c, Name(id), file);
            }
            req.Content = mp;
        }
        return browser.Send(req);
    }
}
