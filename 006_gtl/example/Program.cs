// Example host of the graph view control: a Form with GTLViewUserControl and its MouseInputController on the
// renderer stand-in, wired as GTLView.createRendererManager wires them; it prints what reaches GTLMouseEventSource.
using System;
using System.Windows.Forms;
using gtl;

namespace GTLViewExample
{
    static class Program
    {
        /// <summary>
        /// Windows Forms expects its UI thread to run in a single-threaded apartment, so Main
        /// carries STAThread.
        /// </summary>
        [STAThread]
        static unsafe void Main()
        {
            Form form = new Form { Text = "GTLViewExample", ClientSize = new System.Drawing.Size(400, 300) };
            GTLViewUserControl view = new GTLViewUserControl { Dock = DockStyle.Fill };
            form.Controls.Add(view);
            MouseInputController input = new MouseInputController(view);

            // The renderer manager is created on the view's window handle, so the view has to
            // exist before it; the two flags are passed as they are.
            WrapGTLRendererManager renderer = new WrapGTLRendererManager(view.getHWND(), true, false);
            renderer.setShouldRetainBuffers(false);
            // The view and the input controller get the same renderer manager, so drawing and
            // mouse handling go through one renderer.
            view.SetGTLRendererManager(renderer);
            input.SetGTLRendererManager(renderer);

            // Each handler prints the event name and, for mouse events, the x and y it receives,
            // to the console.
            GTLMouseEventSource events = input.getUserMouseEventSource();
            events.OnClick += (x, y) => Console.WriteLine("OnClick " + x + " " + y);
            events.OnDblClick += (x, y) => Console.WriteLine("OnDblClick " + x + " " + y);
            events.OnRightMouseButtonUp += (x, y) => Console.WriteLine("OnRightMouseButtonUp " + x + " " + y);
            events.OnMouseMove += (x, y) => Console.WriteLine("OnMouseMove " + x + " " + y);
            events.OnGotFocus += () => Console.WriteLine("OnGotFocus");
            events.OnLostFocus += () => Console.WriteLine("OnLostFocus");

            // Application.Run blocks until the form closes; only then are the input controller and
            // then the renderer disposed.
            Application.Run(form);
            input.Dispose();
            renderer.Dispose();
        }
    }
}
