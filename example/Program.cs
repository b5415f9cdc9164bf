// Starts the 方案 application as the platform's frame would, on the frame stand-in (stubs/):
//   AppSchemeExample.exe [database file, default scheme.db] [privilege 1..3, default 3]
using System;
using System.Collections;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.AppScheme
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            ArrayList mapObjects = new ArrayList();
            mapObjects.Add(new MapObject(1, 1, 1, 1, "一楼烟感", "烟感探测器", "一楼大厅"));
            mapObjects.Add(new MapObject(2, 1, 1, 2, "二楼烟感", "烟感探测器", "二楼走廊"));
            mapObjects.Add(new MapObject(3, 1, 2, 1, "排烟风机", "风机", "一楼排烟"));
            mapObjects.Add(new MapObject(4, 1, 3, 1, "喷淋阀", "阀门", "二楼喷淋"));
            mapObjects.Add(new MapObject(5, (int)GIS.ElementStyle.ST_LINE, 0, 0, "电缆", "线路", "一楼至二楼"));
            DBEngine dbEngine = new DBEngine(args.Length > 0 ? args[0] : "scheme.db");
            FormFrame frame = new FormFrame(mapObjects, dbEngine);

            AppScheme app = new AppScheme();
            // The frame's stdin reader starts on its Load event inside Application.Run and calls
            // app.SetReceiveData without a null check, so app must be set before the window runs.
            // Map double-clicks also reach the application through it.
            frame.app = app;
            // The frame serves both as the IFrame and as the owner Form.
            app.Init(frame, frame);
            // A non-numeric second argument makes int.Parse throw before the window opens.
            app.SetUserRight("1001", "值班员", args.Length > 1 ? int.Parse(args[1]) : 3);
            // Active and CheckTime run only when Start succeeds; the window opens either way.
            if (app.Start())
            {
                app.Active();
                app.CheckTime();
            }
            Application.Run(frame);
            // Runs once the frame window is closed and Application.Run returns.
            app.Stop();
        }
    }
}
