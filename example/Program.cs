/*
 * Builds a window around a signature pad and a Clear button, then runs the message loop until the
 * window closes. Each commit saves the pad's current image as a PNG in the working directory and
 * logs its size.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using FillAForm;

static class Program
{
    // Hosts one SignaturePanel: Enter saves signature.png, the button clears the pad.
    [STAThread]
    static void Main()
    {
        var form = new Form { Text = "FillAForm signature", ClientSize = new Size(400, 260) };
        var pad = new SignaturePanel { Bounds = new Rectangle(50, 50, 300, 150) };
        var clear = new Button { Text = "Clear", Location = new Point(50, 220) };

        pad.SignatureCommitted += (sender, e) =>
        {
            using Bitmap signature = pad.GetSignatureBitmap();
            // A relative path is used, so each commit overwrites the previous file.
            signature.Save("signature.png", ImageFormat.Png);
            Console.WriteLine($"signature.png {signature.Width}x{signature.Height}");
        };
        clear.Click += (sender, e) => pad.Clear();

        form.Controls.Add(pad);
        form.Controls.Add(clear);
        Application.Run(form);
    }
}
