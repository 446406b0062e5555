// Stand-in for the Awesomium browser engine's Awesomium.Core and Awesomium.Core.Data, which no
// registry serves: sessions, preferences, a folder data source and the event arguments that
// JALBEVIKClient reads. It runs no engine; WebControl reads pages itself.
using System;
using System.Collections.Generic;
using System.IO;
using Awesomium.Core.Data;

namespace Awesomium.Core
{
    public static class WebCore
    {
        public static readonly WebSessionCollection Sessions = new WebSessionCollection();

        // Keeps the session under its data path and creates its data folder, as the engine does.
        public static WebSession CreateWebSession(String dataPath, WebPreferences preferences)
        {
            Directory.CreateDirectory(dataPath);
            var session = new WebSession();
            Sessions.ByPath[dataPath] = session;
            return session;
        }
    }

    public class WebSessionCollection
    {
        internal readonly Dictionary<String, WebSession> ByPath = new Dictionary<String, WebSession>();

        // The session made for this data path, or null where there is none.
        public WebSession this[String dataPath]
        {
            get { return ByPath.TryGetValue(dataPath, out var session) ? session : null; }
        }
    }

    public class WebSession
    {
        internal readonly Dictionary<String, DirectoryDataSource> DataSources = new Dictionary<String, DirectoryDataSource>();

        // Again under a name already there replaces the source.
        public void AddDataSource(String name, DirectoryDataSource dataSource)
        {
            DataSources[name] = dataSource;
        }
    }

    public class WebPreferences
    {
        public static WebPreferences Default { get { return new WebPreferences(); } }

        public String CustomCSS { get; set; }
        public String DefaultEncoding { get; set; }
        public Boolean SmoothScrolling { get; set; }
        public Boolean WebGL { get; set; }
        public Boolean EnableGPUAcceleration { get; set; }
    }

    public enum WebViewType { Window, Offscreen }

    public enum DocumentReadyState { Ready, Loaded }

    [Flags]
    public enum JSDialogFlags { None = 0, HasCancelButton = 1, BeforeUnload = 2 }

    public class LoadingFrameEventArgs : EventArgs { }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(String title) { Title = title; }
        public String Title { get; }
    }

    public class DocumentReadyEventArgs : EventArgs
    {
        public DocumentReadyEventArgs(DocumentReadyState readyState) { ReadyState = readyState; }
        public DocumentReadyState ReadyState { get; }
    }

    public class JavascriptDialogEventArgs : EventArgs
    {
        public JavascriptDialogEventArgs(JSDialogFlags dialogFlags, String message, String frameURL)
        {
            DialogFlags = dialogFlags;
            Message = message;
            FrameURL = frameURL;
        }

        public JSDialogFlags DialogFlags { get; }
        public String Message { get; }
        public String FrameURL { get; }
        public Boolean Handled { get; set; }
        public Boolean Cancel { get; set; }
    }

    public class ShowCreatedWebViewEventArgs : EventArgs
    {
        public ShowCreatedWebViewEventArgs(IntPtr newViewInstance) { NewViewInstance = newViewInstance; }
        public IntPtr NewViewInstance { get; }
    }
}

namespace Awesomium.Core.Data
{
    // Serves the files of one folder: asset://NAME/PATH reads PATH below it.
    public class DirectoryDataSource
    {
        private readonly String directory;

        public DirectoryDataSource(String directory) { this.directory = directory; }

        internal String Read(String path)
        {
            return File.ReadAllText(Path.Combine(directory, Uri.UnescapeDataString(path).TrimStart('/')));
        }
    }
}
