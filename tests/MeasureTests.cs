/*
 * Runs the host program with the plug-in assembly loaded, and stands in for the user by calling
 * the protected input handlers of the view, the main window and the prompt box on the host's
 * thread. Every test shares one host, one view and the static fields of Measure2, so each test
 * either clears the edit mode or starts a new measurement before it acts.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CamBam;
using CamBam.UI;
using MeasureXYZ;
using Xunit;

public class MeasureTests
{
    static DrawingView view;

    // The host starts once, as the start command runs it; tests act on its thread.
    static MeasureTests()
    {
        Thread host = new Thread(() => ThisApplication.Main(new string[] { typeof(Measure2).Assembly.Location }));
        host.IsBackground = true;
        host.Start();
        // Invoke needs the window handle, so the constructor waits until the handle exists.
        while (ThisApplication.TopWindow == null || !ThisApplication.TopWindow.IsHandleCreated)
            Thread.Sleep(50);
        view = (DrawingView)CamBamUI.MainUI.ActiveView;
        bool painted = false;
        view.Paint += (s, e) => painted = true;
        // Refresh is repeated until Paint has run once, so later mouse positions map against a
        // view that has been laid out and sized.
        while (!painted)
            Ui(view.Refresh);
    }

    static void Ui(Action a)
    {
        ThisApplication.TopWindow.Invoke(a);
    }

    // Stands for the user: a control's protected input handler, on the host's thread.
    static void Raise(Control c, string handler, EventArgs e)
    {
        // The lookup is on Control, where these protected methods are declared, and Invoke
        // dispatches virtually, so the overrides in DrawingView run.
        Ui(() => typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e }));
    }

    static void Mouse(string handler, int x, int y)
    {
        Raise(view, "OnMouse" + handler, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
    }

    static void Press(Keys keys)
    {
        // KeyDown is raised on the main window, not on any focused control.
        Raise(ThisApplication.TopWindow, "OnKeyDown", new KeyEventArgs(keys));
    }

    static void Enter(string xyz)
    {
        Ui(() => view.PromptBox.Text = xyz);
        // The prompt box's KeyDown handler splits the text on commas, so "1,2,3" picks the point
        // (1, 2, 3).
        Raise(view.PromptBox, "OnKeyDown", new KeyEventArgs(Keys.Enter));
    }

    [Fact]
    public void InitPluginAddsToolsItemThatStartsMeasure()
    {
        // Index 1 is used because the host adds its own Measure item at index 0.
        ToolStripMenuItem item = (ToolStripMenuItem)CamBamUI.MainUI.Menus.mnuTools.DropDownItems[1];
        Assert.Equal("MeasureXYZ Shift+M", item.Text + " " + item.ShortcutKeyDisplayString);
        Ui(() => view.SetEditMode(null));
        Ui(item.PerformClick);
        Assert.IsType<MeasureXYZEditMode>(view.EditMode);
    }

    [Fact]
    public void OnlyShiftMWithActiveViewStartsMeasure()
    {
        Ui(() => view.SetEditMode(null));
        Press(Keys.Control | Keys.Shift | Keys.M);
        CamBamUI.MainUI.ActiveView = null;
        Press(Keys.Shift | Keys.M);
        CamBamUI.MainUI.ActiveView = new DrawingView();
        Press(Keys.Shift | Keys.M);
        CamBamUI.MainUI.ActiveView = view;
        // None of the three earlier presses may start a measurement: one has an extra Ctrl, one
        // has no active view, and one has a different view.
        Assert.Null(view.EditMode);
        Press(Keys.Shift | Keys.M);
        Assert.IsType<MeasureXYZEditMode>(view.EditMode);
    }

    [Fact]
    public void ReadoutFollowsCursorWithAngleFrom0To360()
    {
        Ui(Measure2.MyMain);
        Mouse("Move", 100, 100);
        Mouse("Down", 100, 100);
        // Moving from pixel x 100 to 160 is 60 pixels, which at 20 pixels a unit gives dx = 3. The
        // later move to y 160 gives dy = -3, which is an angle of 270.
        Mouse("Move", 160, 100);
        Assert.Equal(new double[] { 3, 0, 0, 0 }, Measure2.vals2);
        Mouse("Move", 100, 160);
        Assert.Equal(270, Measure2.vals2[3], 9);
        Mouse("Move", 100, 100);
        Assert.Equal(0, Measure2.vals2[3]);
    }

    [Fact]
    public void SecondPointLogsAndPromptsDistance()
    {
        StringWriter log = new StringWriter();
        string shown = null;
        Console.SetOut(log);
        Ui(() =>
        {
            // The Distance prompt blocks this call, so the timer ticks inside the prompt's message
            // loop. It reads the text of the prompt's first control and then closes the prompt.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Distance").ToArray())
                {
                    shown = f.Controls[0].Text;
                    f.Close();
                    closer.Dispose();
                }
            };
            closer.Start();
            Measure2.MyMain();
        });
        Enter("1,2,3");
        Enter("4,6,15");
        // Going from (1,2,3) to (4,6,15) gives 3, 4 and 12. The distance is sqrt(9+16+144) = 13,
        // and the angle is atan2(4, 3) ≈ 53.13 degrees.
        Assert.Equal("X = 3\nY = 4\nZ = 12\nAngle = 53.130102354156\nDistance = 13\n", log.ToString());
        Assert.Equal("13", shown);
    }
}
