// Stand-in for the host CAD/CAM program: its window, view, menu, prompt line and log, and the API
// types that the plug-in calls.
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;
using Microsoft.VisualBasic;

namespace CamBam
{
    public static class ThisApplication
    {
        public static Form TopWindow;

        [STAThread]
        public static void Main(string[] args)
        {
            DrawingView view = new DrawingView();
            CamBamUI ui = CamBamUI.MainUI = new CamBamUI();
            ui.ActiveView = view;
            ui.Menus.mnuTools.DropDownItems.Add("Measure").Name = "mnuToolsMeasure";
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(ui.Menus.mnuTools);
            TopWindow = new Form();
            TopWindow.Text = "Stand-in host";
            TopWindow.Size = new Size(640, 480);
            TopWindow.KeyPreview = true;
            TopWindow.Controls.AddRange(new Control[] { view, view.PromptLabel, view.PromptBox, menu });
            foreach (string path in args)
                foreach (Type t in Assembly.LoadFrom(path).GetTypes())
                {
                    MethodInfo init = t.GetMethod("InitPlugin", new Type[] { typeof(CamBamUI) });
                    if (init != null && init.IsStatic)
                        init.Invoke(null, new object[] { ui });
                }
            Application.Run(TopWindow);
        }

        public static void AddLogMessage(string message)
        {
            Console.WriteLine(message);
        }

        // Cancel gives null.
        public static object PromptForValue(string title, string prompt, Type type, object defaultValue)
        {
            string text = Interaction.InputBox(prompt, title, Convert.ToString(defaultValue));
            return text == "" ? null : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public class CamBamConfig
    {
        public static CamBamConfig Defaults = new CamBamConfig();
        public Color ViewTextColor = Color.White;
        public Color ViewBackgroundColor = Color.Black;
    }
}

namespace CamBam.Util
{
    public static class TextTranslation
    {
        public static string Translate(string text)
        {
            return text;
        }
    }
}

namespace CamBam.Geom
{
    public struct Point3F
    {
        public double X, Y, Z;

        public Point3F(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class Line3F
    {
        public Point3F p1, p2;

        public Line3F(Point3F p1, Point3F p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        public double Length()
        {
            double x = p2.X - p1.X, y = p2.Y - p1.Y, z = p2.Z - p1.Z;
            return Math.Sqrt(x * x + y * y + z * z);
        }
    }
}

namespace CamBam.CAD
{
    public class CADFile
    {
    }

    public class MeasureEditMode
    {
        protected ICADView _ActiveView;
        protected MeasureEditMode _emode; // tracks the cursor: this mode
        protected Point3F _p1;
        private bool _firstPicked;
        public Point3F CurrentPoint;
        public string Prompt;
        public object DefaultValue;
        public event EventHandler OnReturnOK;

        public MeasureEditMode(ICADView iv)
        {
            _ActiveView = iv;
            _emode = this;
        }

        public virtual void OnPaint(ICADView iv, Display3D d3d)
        {
        }

        public void PickPoint(Point3F p)
        {
            CurrentPoint = p;
            _ActiveView.RepaintEditMode();
            if (!_firstPicked)
            {
                _p1 = p;
                _firstPicked = true;
                return;
            }
            if (OnReturnOK != null)
                OnReturnOK(this, EventArgs.Empty);
            _ActiveView.SetEditMode(null);
        }
    }
}

namespace CamBam.UI
{
    public class CamBamUI
    {
        public static CamBamUI MainUI;
        public ICADView ActiveView;
        public Menus Menus = new Menus();
    }

    public class Menus
    {
        public ToolStripMenuItem mnuTools = new ToolStripMenuItem("Tools");
    }

    public interface ICADView
    {
        CADFile CADFile { get; }
        void SetEditMode(MeasureEditMode mode);
        void RepaintEditMode();
        PointF DrawingToScreen(Point3F p);
    }

    public class Display3D
    {
        Graphics g;
        ICADView view;

        public Display3D(Graphics g, ICADView view)
        {
            this.g = g;
            this.view = view;
        }

        public void DrawLine(Point3F a, Point3F b)
        {
            g.DrawLine(Pens.Yellow, view.DrawingToScreen(a), view.DrawingToScreen(b));
        }

        public void DrawText(string text, Font font, Color textColor, Color backColor, float x, float y, bool fillBack)
        {
            if (fillBack)
                g.FillRectangle(new SolidBrush(backColor), new RectangleF(new PointF(x, y), g.MeasureString(text, font)));
            g.DrawString(text, font, new SolidBrush(textColor), x, y);
        }
    }

    // 20 pixels a drawing unit, Y up, the origin 40 pixels in from the lower left corner.
    public class DrawingView : Control, ICADView
    {
        public MeasureEditMode EditMode;
        public Label PromptLabel = new Label();
        public TextBox PromptBox = new TextBox();

        public DrawingView()
        {
            Dock = DockStyle.Fill;
            BackColor = CamBamConfig.Defaults.ViewBackgroundColor;
            DoubleBuffered = true;
            PromptLabel.Dock = DockStyle.Bottom;
            PromptBox.Dock = DockStyle.Bottom;
            PromptBox.KeyDown += new KeyEventHandler(PromptBox_KeyDown);
            PromptBox.KeyPress += new KeyPressEventHandler(PromptBox_KeyPress);
        }

        public CADFile CADFile { get; } = new CADFile();

        public void SetEditMode(MeasureEditMode mode)
        {
            EditMode = mode;
            PromptLabel.Text = mode == null ? "" : mode.Prompt;
            PromptBox.Text = mode == null ? "" : Convert.ToString(mode.DefaultValue);
            Invalidate();
        }

        public void RepaintEditMode()
        {
            Refresh();
        }

        public PointF DrawingToScreen(Point3F p)
        {
            return new PointF(40 + (float)p.X * 20, Height - 40 - (float)p.Y * 20);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (EditMode != null)
                EditMode.OnPaint(this, new Display3D(e.Graphics, this));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (EditMode == null)
                return;
            EditMode.CurrentPoint = new Point3F((e.X - 40) / 20.0, (Height - 40 - e.Y) / 20.0, 0);
            RepaintEditMode();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (EditMode != null && e.Button == MouseButtons.Left)
                EditMode.PickPoint(EditMode.CurrentPoint);
        }

        // Takes coordinates only, so a shortcut pressed there adds no letter.
        void PromptBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = char.IsLetter(e.KeyChar);
        }

        void PromptBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (EditMode == null || e.KeyCode != Keys.Enter)
                return;
            double[] xyz = Array.ConvertAll(PromptBox.Text.Split(','), s => double.Parse(s, CultureInfo.InvariantCulture));
            PromptBox.Text = "";
            EditMode.PickPoint(new Point3F(xyz[0], xyz[1], xyz[2]));
        }
    }
}
