// Stand-in for Xamarin.Forms.Platform.Android's WebViewRenderer: loads a web view's URL over HTTP,
// raising Navigating before and Navigated after (Failure when the page cannot be reached, showing
// "Webpage not available" as Android does), and keeps the loaded page for the device screen. A page's
// form is filled and submitted on the screen (a POST of its fields, raising Navigating and Navigated
// for the answer); EvaluateJavaScriptAsync answers document.getElementById('<id>') from the loaded page
// (no other script). BRADARIO_DEMO_ACCESS_URL points the demo-access server (https://go.demo-access.example)
// at its stand-in on this machine.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using AndroidHost.Device;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebView), typeof(WebViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>A form of a loaded page: its fields (the text typed into each) and its submit button.</summary>
    public class WebForm
    {
        public readonly List<WebField> Fields = new List<WebField>();
        public string Button;
        public Action Submit;
    }

    public class WebField
    {
        public string Name, Placeholder, Value;
    }

    public class WebViewRenderer : VisualElementRenderer<WebView>
    {
        const string DemoAccess = "https://go.demo-access.example";
        static readonly HttpClient Http = new HttpClient();
        static readonly ConditionalWeakTable<WebView, string> Pages = new ConditionalWeakTable<WebView, string>();
        static readonly ConditionalWeakTable<WebView, WebForm> Forms = new ConditionalWeakTable<WebView, WebForm>();

        public WebViewRenderer(Context context)
            : base(context)
        {
        }

        /// <summary>The HTML of the page the web view shows, once loaded.</summary>
        public static string Page(WebView web) => Pages.TryGetValue(web, out var html) ? html : null;

        /// <summary>The form of the page the web view shows, if it has one.</summary>
        public static WebForm Form(WebView web) => Forms.TryGetValue(web, out var form) ? form : null;

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                ((IWebViewController)e.NewElement).EvaluateJavaScriptRequested += Evaluate;
            }
            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
            {
                Load();
            }
        }

        void Load()
        {
            var web = Element;
            if (!(web?.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url))
            {
                return;
            }
            Navigate(source.Url, null);
        }

        /// <summary>Opens the URL (posting the form's fields when given): Navigating, then Navigated once loaded.</summary>
        void Navigate(string url, HttpContent post)
        {
            var web = Element;
            var source = new UrlWebViewSource { Url = url };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel)
            {
                return;
            }
            var at = Environment.GetEnvironmentVariable("BRADARIO_DEMO_ACCESS_URL") is { Length: > 0 } here && url.StartsWith(DemoAccess) ? here + url.Substring(DemoAccess.Length) : url;
            Task.Run(async () =>
            {
                string html = null;
                try
                {
                    var response = await (post == null ? Http.GetAsync(at) : Http.PostAsync(at, post)).ConfigureAwait(false);
                    html = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
                UiThread.Post(() =>
                {
                    Pages.AddOrUpdate(web, html ?? "Webpage not available");
                    Forms.AddOrUpdate(web, html == null ? null : Parse(url, html));
                    ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url,
                        html == null ? WebNavigationResult.Failure : WebNavigationResult.Success));
                });
            });
        }

        /// <summary>The page's form: its named inputs and its button, which posts them to the form's action.</summary>
        WebForm Parse(string url, string html)
        {
            var match = Regex.Match(html, "<form([^>]*)>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return null;
            }
            var form = new WebForm { Button = Regex.Match(match.Groups[2].Value, "<button[^>]*>(.*?)</button>", RegexOptions.Singleline).Groups[1].Value.Trim() };
            foreach (Match input in Regex.Matches(match.Groups[2].Value, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                form.Fields.Add(new WebField { Name = Attribute(input.Value, "name"), Placeholder = Attribute(input.Value, "placeholder") });
            }
            form.Submit = () => Navigate(new Uri(new Uri(url), Attribute(match.Groups[1].Value, "action")).ToString(),
                new FormUrlEncodedContent(form.Fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))));
            return form;
        }

        static string Attribute(string tag, string name) => WebUtility.HtmlDecode(Regex.Match(tag, $@"\s{name}\s*=\s*[""']([^""']*)", RegexOptions.IgnoreCase).Groups[1].Value);

        /// <summary>Android's evaluateJavascript for document.getElementById('id'): {} when the page has the element, else null.</summary>
        Task<string> Evaluate(string script)
        {
            var id = Regex.Match(script, @"^\s*document\.getElementById\('([^']*)'\);?\s*$");
            var page = Element == null ? null : Page(Element);
            return Task.FromResult(id.Success && page != null && Regex.IsMatch(page, $@"\sid\s*=\s*[""']?{Regex.Escape(id.Groups[1].Value)}[""'\s/>]") ? "{}" : "null");
        }
    }
}
