/*
 * Tests SignaturePanel by calling its protected mouse, key and paint handlers through a subclass,
 * so no real input is sent. Focus and resizing tests host the pad in a shown form where a button
 * is focused first; the rest use a bare pad. Results are read as pixels, where alpha 0 means
 * nothing was drawn.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace FillAForm.Tests;

public class SignaturePanelTests
{
    // Drives the real control through its protected On… methods.
    class Pad : SignaturePanel
    {
        public void Down(int x, int y, MouseButtons button = MouseButtons.Left) => OnMouseDown(new MouseEventArgs(button, 1, x, y, 0));
        public void Drag(int x, int y) => OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0));
        public void Up() => OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        public void Stroke(int x1, int y1, int x2, int y2) { Down(x1, y1); Drag(x2, y2); Up(); }
        /// <summary>
        /// Enter has to be an input key, otherwise WinForms treats it as a dialog key and OnKeyDown
        /// would not see it on a real form.
        /// </summary>
        public bool Input(Keys key) => IsInputKey(key);
        public void Key(Keys key) => OnKeyDown(new KeyEventArgs(key));
        public Bitmap Render(Color under)
        {
            var bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
            using var g = Graphics.FromImage(bitmap);
            // Filling with the given colour first lets it show wherever the pad paints nothing,
            // which the last test relies on.
            g.Clear(under);
            OnPaint(new PaintEventArgs(g, ClientRectangle));
            return bitmap;
        }
    }

    // A shown Form where a Button has the focus, with a 300x150 pad at (50,50).
    static (Form, Pad, Button) Host()
    {
        var form = new Form { ClientSize = new Size(500, 300) };
        var pad = new Pad { Bounds = new Rectangle(50, 50, 300, 150), SignatureColour = Color.Red };
        var button = new Button();
        form.Controls.Add(button);
        form.Controls.Add(pad);
        form.Show();
        // Focus only succeeds once the form is shown and its handles exist; DoEvents then lets the
        // focus messages settle before tests check it.
        button.Focus();
        Application.DoEvents();
        return (form, pad, button);
    }

    [Fact]
    public void SignDrawsThreePixelLineInSignatureColourOnlyWithLeftButton()
    {
        var pad = new Pad { Size = new Size(200, 100), SignatureColour = Color.Red };
        // A right-button press and drag along y=50 must leave no ink, which the last assertion
        // checks.
        pad.Down(20, 50, MouseButtons.Right);
        pad.Drag(180, 50);
        pad.Stroke(20, 30, 180, 30);
        using var signature = pad.GetSignatureBitmap();
        // Rows 30 and 31 lie inside the three-pixel line drawn along y=30, while row 34 lies
        // outside it.
        Assert.Equal(Color.Red.ToArgb(), signature.GetPixel(100, 30).ToArgb());
        Assert.Equal(Color.Red.ToArgb(), signature.GetPixel(100, 31).ToArgb());
        Assert.Equal(0, signature.GetPixel(100, 34).A);
        Assert.Equal(0, signature.GetPixel(100, 50).A);
    }

    [Fact]
    public void EnterCommitsOtherKeysDoNot()
    {
        var pad = new Pad();
        int commits = 0;
        pad.SignatureCommitted += (sender, e) => commits++;
        pad.Key(Keys.A);
        Assert.Equal(0, commits);
        Assert.True(pad.Input(Keys.Return));
        pad.Key(Keys.Return);
        Assert.Equal(1, commits);
    }

    [Fact]
    public void SignatureBitmapIsACopyAndBlankOfPadSizeBeforeSigning()
    {
        var pad = new Pad { Size = new Size(120, 60) };
        using var blank = pad.GetSignatureBitmap();
        Assert.Equal(new Size(120, 60), blank.Size);
        Assert.Equal(0, blank.GetPixel(60, 30).A);
        // Drawing after the copy was taken must not change it, so the same pixel stays
        // transparent.
        pad.Stroke(10, 30, 110, 30);
        Assert.Equal(0, blank.GetPixel(60, 30).A);
    }

    [Fact]
    public void ClearWipesTheDrawing()
    {
        var pad = new Pad { Size = new Size(120, 60) };
        pad.Stroke(10, 30, 110, 30);
        pad.Clear();
        using var signature = pad.GetSignatureBitmap();
        Assert.Equal(0, signature.GetPixel(60, 30).A);
    }

    [Fact]
    public void PressOnPadTakesFocusFromAnotherControl()
    {
        var (form, pad, button) = Host();
        Assert.True(button.Focused);
        pad.Down(100, 70);
        Application.DoEvents();
        Assert.True(pad.Focused);
        form.Close();
    }

    [Fact]
    public void TopLeftDragFollowsTheWholeMouseMovement()
    {
        var (form, pad, _) = Host();
        pad.Down(2, 2);
        // Each drag moves the top-left corner by -10,-5 while the right edge 350 and the bottom
        // 200 stay put: 50,50 becomes 40,45 and then 30,40, so the pad ends at 320x160.
        pad.Drag(-8, -3);
        pad.Drag(-8, -3); // the pad has moved: the same point is 10,5 further in the screen
        Assert.Equal(new Rectangle(30, 40, 320, 160), pad.Bounds);
        form.Close();
    }

    [Fact]
    public void BottomRightHandleInClientAreaResizesNoSmallerThan50x30AndKeepsDrawing()
    {
        var (form, pad, _) = Host();
        pad.Stroke(10, 10, 40, 10);
        // A point seven pixels inside the bottom-right corner lands on the resize handle within
        // the client area.
        int right = pad.ClientSize.Width - 7, bottom = pad.ClientSize.Height - 7;
        pad.Down(right, bottom);
        pad.Drag(right - 100, bottom - 50);
        Assert.Equal(new Size(200, 100), pad.Size);
        // Dragging far past the corner clamps the size at the 50x30 minimum while the top-left
        // stays at 50,50.
        pad.Drag(right - 1000, bottom - 1000);
        pad.Up();
        Assert.Equal(new Rectangle(50, 50, 50, 30), pad.Bounds);
        using var signature = pad.GetSignatureBitmap();
        // Pixel 25,10 of the earlier stroke is still red after the pad shrinks to 50x30.
        Assert.Equal(Color.Red.ToArgb(), signature.GetPixel(25, 10).ToArgb());
        form.Close();
    }

    [Fact]
    public void PaintsBackgroundThenDrawingThenHandles()
    {
        var pad = new Pad { Size = new Size(120, 60), SignatureBackgroundColour = Color.Yellow };
        pad.Stroke(0, 30, 120, 30);
        // This stroke ends under the top-left handle, so pixel 3,3 reads white only if the handles
        // are painted after the drawing.
        pad.Stroke(20, 20, 0, 0); // under the top-left handle
        using var painted = pad.Render(Color.Blue);
        Assert.Equal(Color.Yellow.ToArgb(), painted.GetPixel(60, 45).ToArgb());
        Assert.Equal(Color.Black.ToArgb(), painted.GetPixel(60, 30).ToArgb());
        Assert.Equal(Color.White.ToArgb(), painted.GetPixel(3, 3).ToArgb());
        pad.SignatureBackgroundColour = Color.Transparent;
        using var bare = pad.Render(Color.Blue);
        Assert.Equal(Color.Blue.ToArgb(), bare.GetPixel(60, 45).ToArgb());
    }
}
