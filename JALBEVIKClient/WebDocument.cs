/*
 * Hosts an Awesomium WebControl inside a DevExpress panel so that a page can be shown as a docked
 * child control. Each constructor first picks or creates a WebSession tied to a profile folder
 * under the executable's UserData directory, then builds the designer layout, creates the browser
 * for the given URL, and wires its events. Title changes are pushed to the parent control's text,
 * JavaScript dialogs are shown as DevExpress message boxes, and the IsLoading property shows a
 * wait splash and cursor from frame load until the document is ready.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using JALBEVIKClient.Internals;
using SyteRio;
using Awesomium.Core;
using Awesomium.Core.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Awesomium.Windows.Forms;

namespace JALBEVIKClient
{
    public class WebDocument : UserControl
    {
        /// <summary>
        /// Caption prefix for JavaScript dialog boxes, joined to the frame URL as "caption - url".
        /// </summary>
        private const String JALBEVIK_CAPTION_DEFAULT = "Ngũ Hành Tướng";
        /// <summary>
        /// Injected into every page of a normal web session: hides many page elements with
        /// display:none, removes top margins, stretches .gamescreen to 100% width and height, and
        /// turns the remaining backgrounds gray.
        /// </summary>
        private const String JALBEVIK_CUSTOM_CSS = @"body{overflow:hidden}.playgate-nav,.mainBG .blurBG #sideBar,.content nav,.loginform,footer,main .rightside,.container header,aside,main .headcontent,main .content .content-top,main .content .primary .breadcrumb,main .content .content-bot{display:none !important}main,.mainBG{margin-top:0px !important}.mainBG{height:100% !important}.mainBG .blurBG{position:inherit!important}.mainBG .blurBG .gamescreen{width:100% !important;height:100% !important;left:0px !important}.outertop{margin-top:0px !important;background:#ccc !important}.outertop .outerbot,main .content,main .content .primary{background:#ccc !important}";
        String USER_DATA    = String.Format("{0}{1}UserData",                                           Path.GetDirectoryName(Application.ExecutablePath), Path.DirectorySeparatorChar);
        /// <summary>
        /// Each session's profile folder sits under this path, e.g. "&lt;exe
        /// dir&gt;\UserData\Profiles\p1" for identifier "p1".
        /// </summary>
        String PROFILE_DATA = String.Format("{0}{1}UserData{2}Profiles",                                Path.GetDirectoryName(Application.ExecutablePath), Path.DirectorySeparatorChar, Path.DirectorySeparatorChar);
        /// <summary>
        /// The chat session serves files from the "chat" folder beneath this path.
        /// </summary>
        String ASSETS_DATA  = String.Format("{0}{1}UserData{2}Assets",                                  Path.GetDirectoryName(Application.ExecutablePath), Path.DirectorySeparatorChar, Path.DirectorySeparatorChar);
        String CHILD_PROCESS= String.Format("{0}{1}Core{2}WebProcess",                                  Path.GetDirectoryName(Application.ExecutablePath), Path.DirectorySeparatorChar, Path.DirectorySeparatorChar);

        private IContainer components;
        private BindingSource webControlBindingSource;
        private PanelControl browserPanel;
        private WebControl webControl;
        private WebSession webSession;
        private WebSession chatSession;
        /// <summary>
        /// Backing field for IsLoading; only the property setter should change it, so that the
        /// splash screen and cursor stay in step with it.
        /// </summary>
        private Boolean isLoading;

        /// <summary>
        /// The session has to exist before the browser is created; InitializeComponent has to run
        /// before the panel and binding source are used.
        /// </summary>
        public WebDocument(String url)
        {
            webSession = InitializeWebSession();
            InitializeComponent();
            webControl = CreateWebBrowser(url, webSession);
            this.browserPanel.Controls.Add(webControl);
            InitialiseWebBrowser();
        }

        public WebDocument(String url, String identifier)
        {
            // This one fixed identifier selects the chat session with its local "chat" data
            // source; any other value becomes the name of a web profile folder.
            if (identifier == "9ilEmXMF5IeZQCM")
            {
                this.chatSession = InitializeChatSession();
                InitializeComponent();
                webControl = CreateWebBrowser(url, chatSession);
                this.browserPanel.Controls.Add(webControl);
                InitialiseWebBrowser();
            }
            else
            {
                webSession = InitializeWebSession(identifier);
                InitializeComponent();
                webControl = CreateWebBrowser(url, webSession);
                this.browserPanel.Controls.Add(webControl);
                InitialiseWebBrowser();
            }
        }

        /// <summary>
        /// Wraps an already created native view, such as one from ShowCreatedWebView, so no session
        /// or Source is set here; NativeView is assigned after the event handlers are attached.
        /// </summary>
        public WebDocument(IntPtr nativeView)
        {
            InitializeComponent();
            this.browserPanel.Controls.Add(webControl = new WebControl { ViewType = WebViewType.Window, Dock = DockStyle.Fill });
            InitialiseWebBrowser();
            webControl.NativeView = nativeView;
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.webControlBindingSource = new BindingSource(this.components);
            this.browserPanel = new PanelControl();
            ((ISupportInitialize)(this.webControlBindingSource)).BeginInit();
            ((ISupportInitialize)(this.browserPanel)).BeginInit();
            this.SuspendLayout();
            // 
            // browserPanel
            // 
            this.browserPanel.Dock = DockStyle.Fill;
            this.browserPanel.Location = new Point(0, 0);
            this.browserPanel.Name = "browserPanel";
            this.browserPanel.Size = new Size(414, 313);
            this.browserPanel.TabIndex = 0;
            // 
            // WebDocument
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.browserPanel);
            this.Font = new Font("Segoe UI Semibold", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
            this.Name = "WebDocument";
            this.Size = new Size(414, 313);
            ((ISupportInitialize)(this.webControlBindingSource)).EndInit();
            ((ISupportInitialize)(this.browserPanel)).EndInit();
            this.ResumeLayout(false);
        }

        /*
         * 
         *      METHOD REGION
         * 
         */

        private WebControl CreateWebBrowser(String source = null, WebSession session = null)
        {
            // Window view type with Fill docking makes the browser fill browserPanel.
            WebControl temp = new WebControl
            {
                Source = new Uri(source),
                WebSession = session,
                ViewType = WebViewType.Window,
                Dock = DockStyle.Fill
            };

            temp.Update();

            return temp;
        }

        private WebSession InitializeWebSession (String _profileIndentifier = null)
        {
            String _profilePath;

            // A null or empty identifier gives a fresh 22-character random profile name, so that
            // instance gets its own storage folder.
            if (!String.IsNullOrEmpty(_profileIndentifier))
            {
                _profilePath = String.Format("{0}{1}{2}", PROFILE_DATA, Path.DirectorySeparatorChar, _profileIndentifier);
            }
            else
            {
                _profilePath = String.Format("{0}{1}{2}", PROFILE_DATA, Path.DirectorySeparatorChar, GenerateRandomString());
            }

            // An existing session with the same path is reused; a new one is created only when the
            // lookup returns null, so the preferences below apply only on first creation.
            WebSession _currentSession = WebCore.Sessions[_profilePath];
            if (_currentSession == null)
            {
                _currentSession = WebCore.CreateWebSession(_profilePath, new WebPreferences()
                {
                    CustomCSS = JALBEVIK_CUSTOM_CSS,
                    DefaultEncoding = "utf-8",
                    SmoothScrolling = true,
                    WebGL = true,
                    EnableGPUAcceleration = true
                });
            }

            return _currentSession;
        }

        private WebSession InitializeChatSession()
        {
            String _profilePath = String.Format("{0}{1}{2}", PROFILE_DATA, Path.DirectorySeparatorChar, "9ilEmXMF5IeZQCM");
            // Unlike web sessions, the chat session uses default preferences, so the custom CSS is
            // not injected.
            WebSession _currentSession = WebCore.Sessions[_profilePath] ?? WebCore.CreateWebSession(_profilePath, WebPreferences.Default);

            // Registers a data source named "chat" that reads from "<ASSETS_DATA>\chat\".
            _currentSession.AddDataSource("chat", new DirectoryDataSource(
                String.Format("{0}{1}chat{2}", ASSETS_DATA, Path.DirectorySeparatorChar, Path.DirectorySeparatorChar)));

            return _currentSession;
        }

        /// <summary>
        /// Needs webControl to be non-null, so every constructor calls this only after the control
        /// is created.
        /// </summary>
        private void InitialiseWebBrowser()
        {
            this.Browser = this.webControl;
            this.webControlBindingSource.DataSource = this.webControl;
            this.webControl.TitleChanged += OnTitleChanged;
            this.webControl.DocumentReady += OnDocumentReady;
            this.webControl.LoadingFrame += OnLoadingFrame;
            this.webControl.ShowJavascriptDialog += OnJavascriptDialog;
            // New views the page opens are handed to Program.OnShowNewView.
            this.webControl.ShowCreatedWebView += Program.OnShowNewView;
        }

        /*
         * 
         *      EVENT REGION
         *      
         */

        private void OnJavascriptDialog(object sender, JavascriptDialogEventArgs e)
        {
            // Before-unload prompts are left to default handling.
            if (e.DialogFlags.HasFlag(JSDialogFlags.BeforeUnload))
                return;

            // Handled keeps the engine from showing its own dialog; Cancel stays true unless the
            // user presses OK.
            e.Handled = true;
            e.Cancel = true;

            // The button set and icon come from the dialog flags; only an OK result clears Cancel
            // and confirms the dialog.
            if (XtraMessageBox.Show(e.Message, String.Format("{0} - {1}", JALBEVIK_CAPTION_DEFAULT, e.FrameURL),
                                    e.DialogFlags.GetMessageBoxButtons(),
                                    e.DialogFlags.GetMessageBoxIcon()) == DialogResult.OK)
            {
                e.Cancel = false;
            }
         }

        private void OnLoadingFrame(object sender, LoadingFrameEventArgs e)
        {
            // Load events may arrive off the UI thread, so the change goes through
            // InvokeOnUiThreadIfRequired, since the setter touches layout and the cursor.
            this.InvokeOnUiThreadIfRequired(() => { IsLoading = true; });
        }

        private void OnDocumentReady(object sender, DocumentReadyEventArgs e)
        {
            // Ignores events once the control is gone or no longer live.
            if (webControl == null || !webControl.IsLive)
                return;

            // The wait state ends only when the event reports Loaded and the control confirms the
            // document is ready.
            if (e.ReadyState == DocumentReadyState.Loaded && webControl.IsDocumentReady)
            {
                IsLoading = false;
            }
        }
        
        private void OnTitleChanged(object sender, TitleChangedEventArgs e)
        {
            this.InvokeOnUiThreadIfRequired(() =>
            {
                // The title is shown on the parent, such as a hosting tab or form, not on this
                // control.
                this.Parent.Text = e.Title;
            });
        }
        
        /*
         * 
         *      PROPERTIES REGION
         * 
         */

        public WebControl Browser { get; private set; }

        private Boolean IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                // Repeated assignments of the same value do nothing, so the splash form is shown
                // and closed once per load cycle.
                if (isLoading != value)
                {
                    isLoading = value;

                    switch (IsLoading)
                    {
                        case true:
                            {
                                // Layout is suspended while loading and resumed when loading ends.
                                this.SuspendLayout();
                                this.UseWaitCursor = true;
                                SplashScreenManager.ShowForm(typeof(JALBEVIKWait));
                                break;
                            }
                        case false:
                            {
                                SplashScreenManager.CloseForm();
                                this.ResumeLayout();
                                this.UseWaitCursor = false;
                                break;
                            }
                    }
                }
            }
        }

        /*
       * 
       *      UTILITIES REGION
       *      
       */

        private String GenerateRandomString()
        {
            const String _characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            // 22 characters drawn from 62 symbols give the random profile folder name.
            var _stringChars = new Char[22];
            var _random = new Random();

            for (Int32 i = 0; i < _stringChars.Length; i++)
            {
                _stringChars[i] = _characters[_random.Next(_characters.Length)];
            }

            return new String(_stringChars);
        }

        private String JsGetImgBase64String(String getElementQuery, Boolean leaveOnlyBase64Data = true)
        {
            // getElementQuery is inserted as a raw JavaScript expression, e.g.
            // "document.images[0]". The image is drawn onto a new canvas and returned as a data
            // URL.
            var _result = (String)this.webControl.ExecuteJavascriptWithResult(@"
                        function getImgBase64String(img)
                        {
                           var cnv = document.createElement('CANVAS');
                           var ctx = cnv.getContext('2d');
                           ctx.drawImage(img, 0, 0);
                           return cnv.toDataURL();
                        }
                 " + String.Format("getImgBase64String({0});", getElementQuery));

            // A data URL such as "data:image/png;base64,QUJD" becomes "QUJD", everything after the
            // first comma. A result with no comma is returned unchanged.
            if (leaveOnlyBase64Data && _result.Contains(","))
            {
                _result = _result.Substring(_result.IndexOf(",") + 1);
            }

            return _result;
        }
    }
}
