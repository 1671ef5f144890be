/*
 * Adds a MeasureXYZ command to the Tools menu and binds Shift+M on the main window to start it.
 * Either trigger calls MyMain, which installs a MeasureXYZEditMode on the active view. Each time
 * that mode paints, it computes the X, Y and Z offsets, the XY-plane angle and the length from _p1
 * to the current point. It draws them near the line's midpoint and stores them in Measure2's
 * static fields. When the mode reports OK, OnReturnOK logs those shared values and shows the
 * distance, so what it reports comes from the last paint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using CamBam.CAD;
using CamBam.UI;
using CamBam.Geom;

namespace MeasureXYZ
{
    public class Measure2
    {
        /// <summary>
        /// Holds the UI passed to InitPlugin.
        /// </summary>
        public static CamBamUI _ui;

        /// <summary>
        /// Set again to the active view each time MyMain starts.
        /// </summary>
        public static CamBam.UI.ICADView view = CamBam.UI.CamBamUI.MainUI.ActiveView;

        /// <summary>
        /// Read once, from the view active when the type initializes; MyMain does not refresh it,
        /// and it is null if no view was active then.
        /// </summary>
        public static CADFile myfile = view?.CADFile;

        /// <summary>
        /// Holds X, Y and Z offsets, then the angle in degrees; OnPaint replaces it with the edit
        /// mode's own array, so later paints update it in place.
        /// </summary>
        public static double[] vals2 = new double[4];

        /// <summary>
        /// Stays null until the edit mode first paints, which sets it to the line length as text.
        /// </summary>
        public static string Distance = null;

        public static Point3F lstart;
        public static Point3F lend;

        public static void InitPlugin(CamBamUI ui)
        {
            // The window-level key handler provides the shortcut shown on the menu item.
            CamBam.ThisApplication.TopWindow.KeyDown += new System.Windows.Forms.KeyEventHandler(TopWindow_KeyDown);
            _ui = ui;

            ToolStripMenuItem mi;
            // Add MeasureXYZ item to the new Tools menu
            mi = new ToolStripMenuItem();
            mi.Text = "MeasureXYZ";
            mi.ShortcutKeyDisplayString = "Shift+M";
            mi.Click += new EventHandler(plugin_clicked);
            // Places the item right after the item named mnuToolsMeasure; if no item has that
            // name, the loop ends without adding it, though Shift+M still works.
            for (int i = 0; i < ui.Menus.mnuTools.DropDownItems.Count; i++)
            {
                ToolStripItem tsi = ui.Menus.mnuTools.DropDownItems[i];
                if (tsi is ToolStripMenuItem)
                {
                    if (tsi.Name == "mnuToolsMeasure")
                    {
                        ui.Menus.mnuTools.DropDownItems.Insert(i + 1, mi);
                        break;
                    }

                }
            }
        }

        static void TopWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // don't process if ActiveView is NULL
            if (CamBamUI.MainUI.ActiveView == null)
                return;

            // Modifiers must equal Shift alone, so Ctrl+Shift+M does not start the measure.
            if (e.KeyCode == System.Windows.Forms.Keys.M && e.Modifiers ==
                            System.Windows.Forms.Keys.Shift)
            {

                MyMain();
            }
        }

        static void plugin_clicked(object sender, System.EventArgs e)
        {
            MyMain();
        }



        public static void MyMain()
        {
            // Re-reads the active view so the mode goes onto the view that is current now, not the
            // one captured at type initialization.
            view = CamBamUI.MainUI.ActiveView;
            MeasureXYZEditMode emode = new MeasureXYZEditMode(view);
            emode.DefaultValue = null;
            emode.Prompt = CamBam.Util.TextTranslation.Translate("Enter first XYZ measure point");
            emode.OnReturnOK += new EventHandler(OnReturnOK);
            // Installing the mode and then repainting shows the first-point prompt at once.
            view.SetEditMode(emode);
            view.RepaintEditMode();
        }
        public static void OnReturnCancel(object sender, System.EventArgs e)
        {
        }

        public static void OnReturnOK(object sender, System.EventArgs e)
        {
            // MeasureXYZEditMode derives from MeasureEditMode, so its OK passes this check.
            if (sender is CamBam.CAD.MeasureEditMode)
            {

                CamBam.ThisApplication.AddLogMessage("X = " + vals2[0]);
                CamBam.ThisApplication.AddLogMessage("Y = " + vals2[1]);
                CamBam.ThisApplication.AddLogMessage("Z = " + vals2[2]);
                CamBam.ThisApplication.AddLogMessage("Angle = " + vals2[3]);
                CamBam.ThisApplication.AddLogMessage("Distance = " + Distance);
                CamBam.ThisApplication.PromptForValue(CamBam.Util.TextTranslation.Translate("Distance"), CamBam.Util.TextTranslation.Translate("The distance measured in drawing units"),
                    typeof(string), Distance);

            }
        }
    }

    public class MeasureXYZEditMode : CamBam.CAD.MeasureEditMode
    {
        private System.Drawing.Font myfont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 10);

        /// <summary>
        /// Reused on every paint and shared with Measure2.vals2 by reference.
        /// </summary>
        double[] vals = new double[4];
        public MeasureXYZEditMode(CamBam.UI.ICADView iv)
            : base(iv)
        {
        }



        public override void OnPaint(CamBam.UI.ICADView iv, CamBam.UI.Display3D d3d)
        {
            base.OnPaint(iv, d3d);
            double angle = 0;

            Line3F l3 = new Line3F(_p1, _emode.CurrentPoint);
            d3d.DrawLine(_p1, _emode.CurrentPoint);
            // Midpoint of the line, e.g. _p1 (0,0,0) and current (4,2,0) give (2,1,0); labels sit
            // 5 pixels right of it and 25 to 85 pixels down, in steps of 20.
            Point3F mp1 = new Point3F((l3.p1.X + l3.p2.X) / 2,
                (l3.p1.Y + l3.p2.Y) / 2,
                (l3.p1.Z + l3.p2.Z) / 2);
            System.Drawing.PointF lpoint = _ActiveView.DrawingToScreen(mp1);

            Measure2.Distance = (l3.Length().ToString());
            // Converts the Atan2 result from radians to degrees using X and Y only, so Z does not
            // affect the angle. For example, from (0,0) to (0,-1) Atan2 gives -90 degrees, which
            // becomes 270.
            angle = 57.29577951308232 * (Math.Atan2(l3.p2.Y - _p1.Y, l3.p2.X - _p1.X));
            if (angle < 0) //The angle is between 0 and 360
            {
                angle = 360 + angle;
            }
            vals[0] = l3.p2.X - _p1.X;
            vals[1] = l3.p2.Y - _p1.Y;
            vals[2] = l3.p2.Z - _p1.Z;
            vals[3] = angle;

            d3d.DrawText("X = " + vals[0].ToString("#0.00000"), myfont, CamBam.CamBamConfig.Defaults.ViewTextColor, CamBam.CamBamConfig.Defaults.ViewBackgroundColor, lpoint.X + 5, lpoint.Y + 25, true);
            d3d.DrawText("Y = " + vals[1].ToString("#0.00000"), myfont, CamBam.CamBamConfig.Defaults.ViewTextColor, CamBam.CamBamConfig.Defaults.ViewBackgroundColor, lpoint.X + 5, lpoint.Y + 45, true);
            d3d.DrawText("Z = " + vals[2].ToString("#0.00000"), myfont, CamBam.CamBamConfig.Defaults.ViewTextColor, CamBam.CamBamConfig.Defaults.ViewBackgroundColor, lpoint.X + 5, lpoint.Y + 65, true);
            d3d.DrawText("< = " + vals[3].ToString("#0.00000"), myfont, CamBam.CamBamConfig.Defaults.ViewTextColor, CamBam.CamBamConfig.Defaults.ViewBackgroundColor, lpoint.X + 5, lpoint.Y + 85, true);

            // Shares this array rather than copying it, so Measure2.vals2 always shows the latest
            // paint.
            Measure2.vals2 = vals;

        }
    }
}
