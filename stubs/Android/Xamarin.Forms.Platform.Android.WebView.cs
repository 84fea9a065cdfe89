// Stand-in for Xamarin.Forms.Platform.Android's WebViewRenderer: loads a web view's URL over HTTP,
// raising Navigating before and Navigated after (Failure when the page cannot be reached, showing
// "Webpage not available" as Android does), and keeps the loaded page for the device screen.
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using AndroidHost.Device;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebView), typeof(WebViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class WebViewRenderer : VisualElementRenderer<WebView>
    {
        static readonly HttpClient Http = new HttpClient();
        static readonly ConditionalWeakTable<WebView, string> Pages = new ConditionalWeakTable<WebView, string>();

        public WebViewRenderer(Context context)
            : base(context)
        {
        }

        /// <summary>The HTML of the page the web view shows, once loaded.</summary>
        public static string Page(WebView web) => Pages.TryGetValue(web, out var html) ? html : null;

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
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
            var url = source.Url;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel)
            {
                return;
            }
            Task.Run(async () =>
            {
                string html = null;
                try
                {
                    var response = await Http.GetAsync(url).ConfigureAwait(false);
                    html = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
                UiThread.Post(() =>
                {
                    Pages.AddOrUpdate(web, html ?? "Webpage not available");
                    ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url,
                        html == null ? WebNavigationResult.Failure : WebNavigationResult.Success));
                });
            });
        }
    }
}
