// Stand-in for the host CAD/CAM program, which can't be had here: a main window with a Tools menu,
// a drawing view, a prompt line and a message log, and the API types that the plug-in calls.
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;

namespace CamBam
{
    public static class ThisApplication
    {
        public static Form TopWindow;

        [STAThread]
        public static void Main(string[] args)
        {
            DrawingView view = new DrawingView();
            CamBamUI.MainUI = new CamBamUI();
            CamBamUI.MainUI.ActiveView = view;
            TopWindow = new Form();
            TopWindow.Text = "Stand-in host";
            TopWindow.Size = new Size(640, 480);
            TopWindow.KeyPreview = true;
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(CamBamUI.MainUI.Menus.mnuTools);
            TopWindow.Controls.AddRange(new Control[] { view, view.PromptLabel, view.PromptBox, menu });
            foreach (string path in args)
            {
                foreach (Type t in Assembly.LoadFrom(path).GetTypes())
                {
                    MethodInfo init = t.GetMethod("InitPlugin", new Type[] { typeof(CamBamUI) });
                    if (init != null && init.IsStatic)
                        init.Invoke(null, new object[] { CamBamUI.MainUI });
                }
            }
            Application.Run(TopWindow);
        }

        public static void AddLogMessage(string message)
        {
            Console.WriteLine(message);
        }

        public static object PromptForValue(string title, string prompt, Type type, object defaultValue)
        {
            Form f = new Form();
            f.Text = title;
            f.Size = new Size(320, 140);
            Label label = new Label();
            label.Text = prompt;
            label.Dock = DockStyle.Top;
            TextBox box = new TextBox();
            box.Text = Convert.ToString(defaultValue);
            box.Dock = DockStyle.Top;
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Dock = DockStyle.Bottom;
            f.AcceptButton = ok;
            f.Controls.AddRange(new Control[] { ok, box, label });
            if (f.ShowDialog(TopWindow) != DialogResult.OK)
                return null;
            return Convert.ChangeType(box.Text, type, CultureInfo.InvariantCulture);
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
        // No translations ship with the stand-in.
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
            return Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y) + (p2.Z - p1.Z) * (p2.Z - p1.Z));
        }
    }
}

namespace CamBam.CAD
{
    public class CADFile
    {
    }

    // The host's two-point pick mode: the first point picked starts the line, the second ends it.
    public class MeasureEditMode
    {
        protected ICADView _ActiveView;
        protected MeasureEditMode _emode; // the mode that tracks the cursor: this one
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

        public Menus()
        {
            ToolStripMenuItem measure = new ToolStripMenuItem("Measure");
            measure.Name = "mnuToolsMeasure";
            mnuTools.DropDownItems.Add(measure);
        }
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
        private Graphics g;
        private ICADView view;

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
            {
                using (SolidBrush back = new SolidBrush(backColor))
                    g.FillRectangle(back, new RectangleF(new PointF(x, y), g.MeasureString(text, font)));
            }
            using (SolidBrush fore = new SolidBrush(textColor))
                g.DrawString(text, font, fore, x, y);
        }
    }

    // The drawing view, 20 pixels a drawing unit, Y up, with the origin 40 pixels in from its
    // lower left corner; the prompt line under it picks a point typed as x,y,z.
    public class DrawingView : Control, ICADView
    {
        public MeasureEditMode EditMode;
        public Label PromptLabel = new Label();
        public TextBox PromptBox = new TextBox();
        private CADFile file = new CADFile();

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

        public CADFile CADFile
        {
            get { return file; }
        }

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
            base.OnMouseMove(e);
            if (EditMode == null)
                return;
            EditMode.CurrentPoint = new Point3F((e.X - 40) / 20.0, (Height - 40 - e.Y) / 20.0, 0);
            RepaintEditMode();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (EditMode != null && e.Button == MouseButtons.Left)
                EditMode.PickPoint(EditMode.CurrentPoint);
        }

        // The prompt line takes coordinates only, so a shortcut pressed there adds no letter to it.
        void PromptBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = char.IsLetter(e.KeyChar);
        }

        void PromptBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (EditMode == null || e.KeyCode != Keys.Enter)
                return;
            string[] xyz = PromptBox.Text.Split(',');
            PromptBox.Text = "";
            EditMode.PickPoint(new Point3F(double.Parse(xyz[0], CultureInfo.InvariantCulture),
                double.Parse(xyz[1], CultureInfo.InvariantCulture), double.Parse(xyz[2], CultureInfo.InvariantCulture)));
        }
    }
}
