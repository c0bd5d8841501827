/*
 * Exercises the GTL view layer through WinForms. Each test drives a control, the mouse input
 * controller, the platform initializer or the report parse wrapper, then asserts on the recorded
 * Calls lists of the renderer manager and of GTLGraphView, or on the events the mouse source
 * raises. Calls persists across tests, so the report tests read only the entries added after their
 * own starting count. The test that raises mouse moves and the paint test both depend on PumpUntil
 * to let queued window messages run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GTL;
using GTL_CALRIRA_Interfaces;
using GTL_Managed_Windows_Interfaces;
using gtl;
using Xunit;

namespace Tests.Gtl
{
    // One class: the renderer stand-in's static state is shared, so these run one at a time.
    public class GraphViewTests
    {
        // Raises the input events WinForms raises for the user's mouse and keys.
        class InputControl : GTLViewUserControl
        {
            /// <summary>
            /// Calls OnMouseDown and then OnMouseUp with the same arguments, as a real click
            /// produces, so the controller sees a full press and release.
            /// </summary>
            public void Click(MouseButtons button, int x, int y)
            {
                MouseEventArgs e = new MouseEventArgs(button, 1, x, y, 0);
                OnMouseDown(e);
                OnMouseUp(e);
            }
            /// <summary>
            /// Raises only OnMouseDoubleClick with a click count of 2. It raises no down and up
            /// pair, so a double click does not also count as a single click.
            /// </summary>
            public void DoubleClick(int x, int y) { OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, x, y, 0)); }
            public void Move(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
            public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            public void Focus(bool got) { if (got) OnGotFocus(EventArgs.Empty); else OnLostFocus(EventArgs.Empty); }
        }

        /// <summary>
        /// Stores URL state in memory. A repeated save for the same URL overwrites the earlier one,
        /// and a URL that was never saved reads back as null.
        /// </summary>
        class UrlStates : IClientResourceManagerServices
        {
            public readonly Dictionary<string, string> States = new Dictionary<string, string>();
            public string GetStateForUrl(string url) { string state; return States.TryGetValue(url, out state) ? state : null; }
            public void SaveStateForUrl(string url, string state) { States[url] = state; }
        }

        // As GTLView.createRendererManager does: a renderer on the control's window, handed to the control and controller.
        static WrapGTLRendererManager Wire(GTLViewUserControl control, MouseInputController input)
        {
            // Reading control.Handle creates the window handle if it does not exist yet, so the
            // renderer is bound to a real window. The two flags are passed as they stand.
            WrapGTLRendererManager renderer = (WrapGTLRendererManager)typeof(WrapGTLRendererManager).GetConstructors()[0].Invoke(new object[] { control.Handle, true, false });
            // Buffer retention is turned off before the manager is handed to the control and the
            // controller, so both receive it with that setting.
            renderer.setShouldRetainBuffers(false);
            control.SetGTLRendererManager(renderer);
            input.SetGTLRendererManager(renderer);
            return renderer;
        }

        /// <summary>
        /// Processes window messages every 10 ms until the condition holds or 5 seconds pass. On
        /// timeout it returns without error, so the assertions that follow are what report the
        /// failure.
        /// </summary>
        static void PumpUntil(Func<bool> done)
        {
            for (DateTime end = DateTime.Now.AddSeconds(5); !done() && DateTime.Now < end; System.Threading.Thread.Sleep(10))
                Application.DoEvents();
        }

        [Fact]
        public void PaintAndResizeReachTheRenderer()
        {
            // Dock Fill makes the control track the form's client area. Resizing the form
            // therefore resizes the control and should forward a resize call to the renderer.
            using (Form form = new Form())
            using (GTLViewUserControl control = new GTLViewUserControl { Dock = DockStyle.Fill })
            using (MouseInputController input = new MouseInputController(control))
            {
                form.ClientSize = new System.Drawing.Size(300, 200);
                form.Controls.Add(control);
                WrapGTLRendererManager renderer = Wire(control, input);
                form.Show();
                // Waits for the first paint after Show, so the render call is known to be recorded
                // before the resize.
                PumpUntil(() => renderer.Calls.Contains("render True"));
                form.ClientSize = new System.Drawing.Size(320, 240);
                Application.DoEvents();
                Assert.Contains("render True", renderer.Calls);
                Assert.Equal(new System.Drawing.Size(320, 240), control.Size);
                Assert.Contains("resize 320 240", renderer.Calls);
            }
        }

        [Fact]
        public void MouseKeyAndFocusReachTheMouseEventSource()
        {
            // No form or message loop is needed for the click and key events. The test raises them
            // directly, and they are expected to reach the source synchronously.
            using (InputControl control = new InputControl { Size = new System.Drawing.Size(300, 200) })
            using (MouseInputController input = new MouseInputController(control))
            {
                List<string> events = new List<string>();
                GTLMouseEventSource source = input.getUserMouseEventSource();
                source.OnClick += (x, y) => events.Add("click " + x + " " + y);
                source.OnDblClick += (x, y) => events.Add("dblclick " + x + " " + y);
                source.OnRightMouseButtonUp += (x, y) => events.Add("right " + x + " " + y);
                source.OnMouseMove += (x, y) => events.Add("move " + x + " " + y);
                source.OnGotFocus += () => events.Add("got");
                source.OnLostFocus += () => events.Add("lost");

                control.Focus(true);
                control.Click(MouseButtons.Right, 30, 40);
                control.Click(MouseButtons.Left, 10, 20);
                control.DoubleClick(11, 21);
                // The expected "right 10 20" shows that the context-menu key is reported as a
                // right button up at the last single-click point, not at the double-click point
                // (11, 21).
                control.Key(Keys.Apps);
                // Negative coordinates are expected to be reported as "click 0 0".
                control.Click(MouseButtons.Left, -5, -7);
                control.Focus(false);
                Assert.Equal(new[] { "got", "right 30 40", "click 10 20", "dblclick 11 21", "right 10 20", "click 0 0", "lost" }, events);

                events.Clear();
                // Two moves yield only "move 55 66" after pumping. Moves are expected to be
                // delivered later through the message loop, with only the latest position kept.
                control.Move(50, 60);
                control.Move(55, 66);
                PumpUntil(() => events.Count > 0);
                Assert.Equal(new[] { "move 55 66" }, events);
            }
        }

        [Fact]
        public void PlatformInitializationReachesTheNativeSide()
        {
            // These static settings must be made before InitializationOnMainThread so that the
            // native side picks them up.
            PlatformInitialization.setDPI(144f);
            PlatformInitialization.setUseThreadedFetch(true);
            ManagedPlatformInitialization platform = new ManagedPlatformInitialization();
            platform.InitializationOnMainThread();
            platform.Shutdown();
            // Shutdown runs a second time. The assertion below then expects exactly one
            // setResourceOwnershipLock call.
            platform.Shutdown();

            Assert.Equal(144f, GTLGraphView.getDPI());
            Assert.Contains("setUseThreadedFetch True", GTLGraphView.Calls);
            Assert.Contains("initializeOnMainThread", GTLGraphView.Calls);
            Assert.True(GTLGraphView.resourceOwnershipIsLocked());
            Assert.Single(GTLGraphView.Calls.FindAll(c => c == "setResourceOwnershipLock"));
            // The default title font size is expected to be 28 pixels at the 144 DPI set above.
            Assert.Equal(28f, StyleUtil.DefaultTitleFontSize.asPixels());
        }

        [Fact]
        public void UrlStateIsSavedAndReadBackThroughManagedDelegation()
        {
            UrlStates services = new UrlStates();
            // Registering the services routes GTLGraphView's URL state calls to the dictionary.
            new ManagedPlatformInitialization().SetClientResourceManagerServices(services);

            GTLGraphView.saveStateForUrl("sas://reports/sales", "section=2");
            Assert.Equal("section=2", services.States["sas://reports/sales"]);
            Assert.Equal("section=2", GTLGraphView.getStateForUrl("context", "sas://reports/sales"));
            // An unsaved URL gives null, the same value UrlStates returns when a lookup misses.
            Assert.Null(GTLGraphView.getStateForUrl("context", "sas://reports/other"));
        }

        [Fact]
        public void ReportParseWrapperReachesTheRenderer()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gtl-report");
            Directory.CreateDirectory(dir);
            int before = GTLGraphView.Calls.Count;

            // A single path that is a directory becomes a parse of report.xml inside it with an
            // empty second path, which is why the call string has two spaces. Two paths are passed
            // in reverse order, view.xml before data.xml. Three paths record no call at all. Every
            // case returns an empty list.
            Assert.Empty(GARRETRAReportWrapper.parse(new List<string> { dir }, 400, 300));
            Assert.Empty(GARRETRAReportWrapper.parse(new List<string> { "data.xml", "view.xml" }, 640, 480));
            Assert.Empty(GARRETRAReportWrapper.parse(new List<string> { "a", "b", "c" }, 640, 480));
            Assert.Equal(new[] { "parse " + Path.Combine(dir, "report.xml") + "  400 300", "parse view.xml data.xml 640 480" },
                GTLGraphView.Calls.GetRange(before, GTLGraphView.Calls.Count - before));
        }

        [Fact]
        public void ReportElementParseReachesTheRendererWithElementSectionAndCell()
        {
            // The GUID gives each run its own directory, and the finally block deletes it
            // afterwards.
            string dir = Path.Combine(Path.GetTempPath(), "gtl-report-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string report = Path.Combine(dir, "report.xml");
                File.WriteAllText(report, "<Report><Section name=\"s0\"/><Section name=\"s1\"/></Report>");
                int before = GTLGraphView.Calls.Count;

                // Both element parses resolve the directory to its report.xml. The visual element
                // call carries the element id, the index and the base location. The table call
                // carries the id and three numbers unchanged.
                List<IGTLGraphView> views = GARRETRAReportWrapper.parse(dir, "ve12", 1, "http://127.0.0.1/reports/");
                IGTLGraphView cell = GARRETRAReportWrapper.parse(dir, "table3", 0, 2, 4);

                Assert.Empty(views);
                Assert.Null(cell);
                Assert.Equal(new[] { "parseVisualElement " + report + " ve12 1 http://127.0.0.1/reports/", "parseTableElement " + report + " table3 0 2 4" },
                    GTLGraphView.Calls.GetRange(before, GTLGraphView.Calls.Count - before));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
