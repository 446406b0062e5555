// Stand-in for the Awesomium browser engine's Awesomium.Windows.Forms.WebControl, which no
// registry serves. It has no JavaScript, CSS or drawing: once its handle exists it reads its
// Source (asset://NAME/PATH from its session's data source NAME, any other address through
// WebClient) and raises the load events that the engine would. It never raises
// ShowJavascriptDialog or ShowCreatedWebView by itself.
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Awesomium.Core;

namespace Awesomium.Windows.Forms
{
    public class WebControl : Control
    {
        public Uri Source { get; set; }
        public WebSession WebSession { get; set; }
        public WebViewType ViewType { get; set; }
        public IntPtr NativeView { get; set; }
        public Boolean IsLive { get { return IsHandleCreated && !IsDisposed; } }
        public Boolean IsDocumentReady { get; private set; }

        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<DocumentReadyEventArgs> DocumentReady;
        public event EventHandler<LoadingFrameEventArgs> LoadingFrame;
#pragma warning disable CS0067 // raised by the engine alone, so here only by tests
        public event EventHandler<JavascriptDialogEventArgs> ShowJavascriptDialog;
        public event EventHandler<ShowCreatedWebViewEventArgs> ShowCreatedWebView;

        public Object ExecuteJavascriptWithResult(String script)
        {
            throw new NotSupportedException("The stand-in browser engine runs no JavaScript.");
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Source == null)
                return;
            BeginInvoke((Action)(() =>
            {
                LoadingFrame?.Invoke(this, new LoadingFrameEventArgs());
                // The page is read off the UI thread, as the engine does, so the splash can paint.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    String page = Read(Source);
                    try { BeginInvoke((Action)(() => LoadDocument(page))); }
                    catch (InvalidOperationException) { } // closed while loading
                });
            }));
        }

        private void LoadDocument(String page)
        {
            Match title = Regex.Match(page, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (title.Success)
                TitleChanged?.Invoke(this, new TitleChangedEventArgs(WebUtility.HtmlDecode(title.Groups[1].Value.Trim())));
            IsDocumentReady = true;
            DocumentReady?.Invoke(this, new DocumentReadyEventArgs(DocumentReadyState.Loaded));
        }

        // A page that can't be read loads as an empty one.
        private String Read(Uri address)
        {
            try
            {
                if (address.Scheme == "asset")
                    return WebSession.DataSources[address.Host].Read(address.AbsolutePath);
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    return client.DownloadString(address);
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }
    }
}
