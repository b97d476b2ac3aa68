using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using simpleViewer;
using Xunit;

// The helpers share fixed pipe names, namedpipe.dat, mmap.dat and init.xml in bin/.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Helpers
{
    public static string bin = AppDomain.CurrentDomain.BaseDirectory;

    public static T get<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
    }

    public static object call(object owner, string name, params object[] args)
    {
        Type type = owner as Type ?? owner.GetType();
        MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        try
        {
            return method.Invoke(owner is Type ? null : owner, args);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
    }

    public static Type sorter = Type.GetType("sortvectorentities.Program, sortvectorentities");

    /// <summary>
    /// An ASCII DXF in the temp folder whose ENTITIES section holds the given group code and value
    /// pairs.
    /// </summary>
    public static string dxf(string name, params object[] pairs)
    {
        StringBuilder text = new StringBuilder("0\nSECTION\n2\nENTITIES\n");
        for (int i = 0; i < pairs.Length; i++)
            text.Append(pairs[i]).Append('\n');
        text.Append("0\nENDSEC\n0\nEOF\n");
        string path = Path.Combine(Path.GetTempPath(), name);
        File.WriteAllText(path, text.ToString());
        return path;
    }

    public static object[] line(double x1, double y1, double x2, double y2)
    {
        return new object[] { 0, "LINE", 10, x1, 20, y1, 11, x2, 21, y2 };
    }

    /// <summary>
    /// Two lines that meet, a lone line, a circle, an arc and a 4-point spline; extents 0..55.
    /// </summary>
    public static string sampleDxf()
    {
        return dxf("sample.dxf", line(0, 0, 10, 0).Concat(line(10, 10, 10, 0)).Concat(line(20, 20, 30, 30)).Concat(new object[] {
            0, "CIRCLE", 10, 50, 20, 50, 40, 5,
            0, "ARC", 10, 40, 20, 10, 40, 2.5, 50, 0, 51, 90,
            0, "SPLINE", 71, 3, 73, 4, 40, 0, 40, 1, 10, 0, 20, 40, 10, 5, 20, 45, 10, 10, 20, 35, 10, 15, 20, 40 }).ToArray());
    }

    /// <summary>
    /// A helper exe started in bin/, under the given locale when there is one.
    /// </summary>
    public static Process start(string exe, string arguments, string locale = null)
    {
        ProcessStartInfo info = new ProcessStartInfo(Path.Combine(bin, exe), arguments) { WorkingDirectory = bin, UseShellExecute = false };
        if (locale != null)
            info.EnvironmentVariables["LC_ALL"] = locale;
        return Process.Start(info);
    }

    /// <summary>
    /// A request as the viewer makes it, as the pipe's server: the text, then the reply on the
    /// helper's second connection. Fails instead of hanging when no reply comes.
    /// </summary>
    public static string request(NamedPipeServerStream pipe, string message)
    {
        Task<string> exchange = Task.Run(() =>
        {
            byte[] buffer = Encoding.Unicode.GetBytes(message);
            pipe.WaitForConnection();
            pipe.Write(buffer, 0, buffer.Length);
            pipe.Disconnect();
            pipe.WaitForConnection();
            MemoryStream reply = new MemoryStream();
            pipe.CopyTo(reply);
            pipe.Disconnect();
            return Encoding.Unicode.GetString(reply.ToArray());
        });
        Assert.True(exchange.Wait(TimeSpan.FromSeconds(30)), "no reply to " + message);
        return exchange.Result;
    }

    /// <summary>
    /// The viewer, shown as a user starts it; closing it sends the helpers "quit".
    /// </summary>
    public static void viewer(Action<Form1> body)
    {
        Form1 form = new Form1();
        form.Show();
        try
        {
            body(form);
        }
        finally
        {
            form.Close();
        }
    }

    /// <summary>
    /// A left-button drag on the overlay as a user makes it: press, move, release; a click where
    /// both points are one.
    /// </summary>
    public static void drag(dragRectangle overlay, int x1, int y1, int x2, int y2)
    {
        PictureBox pb = get<PictureBox>(overlay, "pb");
        call(overlay, "vvMouseDown", pb, new MouseEventArgs(MouseButtons.Left, 1, x1, y1, 0));
        if (x1 != x2 || y1 != y2)
            call(overlay, "vvMouseMove", pb, new MouseEventArgs(MouseButtons.Left, 0, x2, y2, 0));
        call(overlay, "vvMouseUp", pb, new MouseEventArgs(MouseButtons.Left, 1, x2, y2, 0));
    }

    public static void click(object owner, string button)
    {
        get<ToolStripItem>(owner, button).PerformClick();
    }

    public static int darkPixels(Bitmap bmp, Rectangle area)
    {
        int count = 0;
        for (int y = Math.Max(area.Top, 0); y < Math.Min(area.Bottom, bmp.Height); y++)
            for (int x = Math.Max(area.Left, 0); x < Math.Min(area.Right, bmp.Width); x++)
            {
                Color c = bmp.GetPixel(x, y);
                if (c.A > 128 && c.R < 128)
                    count++;
            }
        return count;
    }
}
