/*
 * Drives WebDocument through real forms: each test shows documents as Program does and pumps
 * messages until the page is loaded. Engine events are raised by hand with reflection. Dialog
 * tests answer the message box from a timer that ticks while the box is open.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Awesomium.Core;
using Awesomium.Windows.Forms;
using JALBEVIKClient;
using Xunit;

public class WebDocumentTests : IDisposable
{
    private static readonly String Home = Path.GetDirectoryName(Application.ExecutablePath);

    /// <summary>
    /// xUnit makes a new instance per test and disposes it after, so each test starts with no forms
    /// left open.
    /// </summary>
    public void Dispose()
    {
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            form.Close();
    }

    private static String Page(String title)
    {
        // A random temp file name gives each page its own address, so no test reuses another's
        // page.
        String file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".html");
        File.WriteAllText(file, "<html><head><title>" + title + "</title></head></html>");
        return new Uri(file).AbsoluteUri;
    }

    // Shows the document as Program does and pumps messages until its page is loaded.
    private static Form Load(WebDocument document)
    {
        Form form = Program.ShowDocument(document);
        // Waits at most 500 rounds of 10 ms, about five seconds, pumping messages so the queued
        // load callbacks can run.
        for (int i = 0; i < 500 && !document.Browser.IsDocumentReady; i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(document.Browser.IsDocumentReady);
        return form;
    }

    // Raises one of the control's events as the engine would.
    private static void Raise(WebControl control, String name, EventArgs e)
    {
        // A field-like event keeps its handlers in a private field of the same name; invoking that
        // delegate runs WebDocument's handlers as if the engine had fired.
        var handler = (Delegate)typeof(WebControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control);
        handler.DynamicInvoke(control, e);
    }

    [Fact]
    public void FreshProfileShowsTheTitleAndEndsTheWait()
    {
        var document = new WebDocument(Page("Fresh page"));
        Form form = Load(document);
        Assert.Equal("Fresh page", form.Text);
        // After the load the document no longer shows the wait cursor.
        Assert.False(document.UseWaitCursor);
        // Two documents without a profile get different sessions.
        Assert.NotSame(document.Browser.WebSession, new WebDocument(Page("Other")).Browser.WebSession);
    }

    [Fact]
    public void NamedProfileSharesOneSessionAndEmptyFallsBackToFresh()
    {
        String url = Page("Player");
        var first = new WebDocument(url, "player1");
        // The same profile name gives back the very same session, kept under
        // UserData/Profiles/NAME below the executable's folder.
        Assert.Same(first.Browser.WebSession, new WebDocument(url, "player1").Browser.WebSession);
        String folder = Path.Combine(Home, "UserData", "Profiles", "player1");
        Assert.True(Directory.Exists(folder));
        Assert.Same(first.Browser.WebSession, WebCore.Sessions[folder]);

        // An empty profile name behaves like none: each document gets its own session.
        Assert.NotSame(new WebDocument(url, "").Browser.WebSession, new WebDocument(url, "").Browser.WebSession);
    }

    [Fact]
    public void ChatReadsItsAssets()
    {
        String chat = Path.Combine(Home, "UserData", "Assets", "chat");
        Directory.CreateDirectory(chat);
        File.WriteAllText(Path.Combine(chat, "index.html"), "<title>Chat room</title>");
        Assert.Equal("Chat room", Load(new WebDocument("asset://chat/index.html", "9ilEmXMF5IeZQCM")).Text);
    }

    // Raises a dialog on the control and answers the box that it shows with its last button.
    private static String[] Answer(WebControl browser, JavascriptDialogEventArgs dialog)
    {
        String[] shown = null;
        // Raise blocks while the box is modal; this timer still ticks inside that modal loop and
        // does the answering.
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // The box is found by its caption ending in " - " plus the frame URL, so a box from
            // another dialog is not taken.
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text.EndsWith(" - " + dialog.FrameURL));
            if (box == null)
                return;
            timer.Stop();
            var buttons = box.Controls.OfType<Button>().ToList();
            shown = new[] { box.Text }.Concat(buttons.Select(b => b.Text)).ToArray();
            // Clicking the last button picks Cancel on a confirm and OK on an alert.
            buttons.Last().PerformClick();
        };
        timer.Start();
        Raise(browser, "ShowJavascriptDialog", dialog);
        // Raise returns only after the box has closed, so the timer is already stopped here.
        timer.Dispose();
        return shown;
    }

    [Fact]
    public void JavascriptDialogsShowAMessageBoxUnlessBeforeUnload()
    {
        WebControl browser = new WebDocument(Page("Dialogs")).Browser;
        var beforeUnload = new JavascriptDialogEventArgs(JSDialogFlags.BeforeUnload | JSDialogFlags.HasCancelButton, "Leave?", "http://localhost/");
        // A before-unload dialog shows no box and leaves Handled false.
        Raise(browser, "ShowJavascriptDialog", beforeUnload);
        Assert.False(beforeUnload.Handled);

        var alert = new JavascriptDialogEventArgs(JSDialogFlags.None, "Hello", "http://localhost/alert");
        Assert.Equal(new[] { "Ngũ Hành Tướng - http://localhost/alert", "OK" }, Answer(browser, alert));
        Assert.True(alert.Handled);
        Assert.False(alert.Cancel);

        var confirm = new JavascriptDialogEventArgs(JSDialogFlags.HasCancelButton, "Sure?", "http://localhost/confirm");
        Assert.Equal(new[] { "Ngũ Hành Tướng - http://localhost/confirm", "OK", "Cancel" }, Answer(browser, confirm));
        Assert.True(confirm.Handled);
        // Cancel mirrors the clicked button: true here because Cancel was pressed, false on the
        // alert's OK.
        Assert.True(confirm.Cancel);
    }

    [Fact]
    public void NewViewOpensInItsOwnWindow()
    {
        var opener = new WebDocument(Page("Opener"));
        Load(opener);
        var view = new IntPtr(42);
        Raise(opener.Browser, "ShowCreatedWebView", new ShowCreatedWebViewEventArgs(view));
        // The new window is the last form opened, and its document's control must carry the
        // pointer that came with the event.
        Assert.Equal(view, Application.OpenForms.Cast<Form>().Last().Controls.OfType<WebDocument>().Single().Browser.NativeView);
    }
}
