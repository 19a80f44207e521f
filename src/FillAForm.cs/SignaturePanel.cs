/*
 * A WinForms panel that records a freehand signature into an offscreen bitmap and can be resized
 * by dragging 8-pixel corner handles. MouseDown picks the mode: a press inside a handle starts a
 * resize, and otherwise a left press starts drawing. MouseMove then either recomputes Bounds from
 * the screen-space drag or draws a line segment into the bitmap, and MouseUp ends both modes.
 * OnPaint layers the background, the strokes and the handles. Enter raises SignatureCommitted,
 * GetSignatureBitmap hands out a copy of the strokes, and Clear wipes them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FillAForm;

public class SignaturePanel : Panel
{
    /// <summary>
    /// Raised from OnKeyDown when Enter is pressed while the panel has focus; the sender is the
    /// panel and the args are the original KeyEventArgs.
    /// </summary>
    public event EventHandler? SignatureCommitted;

    private bool isDrawing = false;
    /// <summary>
    /// End of the previous stroke segment; each MouseMove draws from here to the current point and
    /// then moves it forward.
    /// </summary>
    private Point lastPoint;

    public Color SignatureColour = Color.Black;
    public Color SignatureBackgroundColour = Color.White; // panel background
    /// <summary>
    /// Holds only the strokes, created lazily at the panel's current size; the background colour is
    /// painted separately in OnPaint.
    /// </summary>
    private Bitmap? drawingBitmap;

    // ----- RESIZE HANDLE CONFIG -----
    private const int HANDLE_SIZE = 8; // 8x8px corner handles
    /// <summary>
    /// Corner the current drag started on; PerformResize uses it to decide which edges follow the
    /// mouse.
    /// </summary>
    private ResizeHandle activeHandle = ResizeHandle.None;
    private enum ResizeHandle
    {
        None,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    private bool isResizing = false;
    /// <summary>
    /// Screen coordinates are stored because Bounds moves during the drag, so client coordinates
    /// would shift under the mouse.
    /// </summary>
    private Point resizeStartMouse;
    private Rectangle resizeStartBounds;

    public SignaturePanel()
    {
        // ---------------- Panel appearance/behavior ----------------
        DoubleBuffered = true;
        BackColor = Color.Transparent;
        BorderStyle = BorderStyle.Fixed3D;
        Cursor = Cursors.Cross;

        TabStop = true;

        // ---------------- Mouse drawing events ----------------
        MouseDown += SignaturePanel_MouseDown;
        MouseMove += SignaturePanel_MouseMove;
        MouseUp += SignaturePanel_MouseUp;

        // ---------------- Resize event ----------------
        Resize += SignaturePanel_Resize;
    }

    /// <summary>
    /// Returning true keeps Return from being preprocessed as a dialog key, so it reaches
    /// OnKeyDown.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
        // Tell WinForms: Enter should be treated as a normal key
        if (keyData == Keys.Return)
            return true;

        return base.IsInputKey(keyData);
    }
    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.KeyCode == Keys.Return)
        {
            e.Handled = true;
            SignatureCommitted?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Copies the old bitmap at the origin into one of the new size, so strokes keep their pixel
    /// positions; pixels beyond the new width or height are not carried over.
    /// </summary>
    private void SignaturePanel_Resize(object? sender, EventArgs e)
    {
        // If resizing, preserve drawn content
        if (drawingBitmap != null)
        {
            Bitmap newBitmap = new Bitmap(Width, Height);

            using (Graphics g = Graphics.FromImage(newBitmap))
            {
                g.Clear(Color.Transparent);
                g.DrawImage(drawingBitmap, 0, 0);
            }

            drawingBitmap.Dispose();
            drawingBitmap = newBitmap;

            Invalidate();
        }
    }

    private void SignaturePanel_MouseDown(object? sender, MouseEventArgs e)
    {
        Focus(); // a Panel is not focused by a click; Enter needs the focus
        // Check resize handles first
        activeHandle = HitTestResizeHandle(e.Location);
        if (activeHandle != ResizeHandle.None)
        {
            isResizing = true;
            resizeStartMouse = PointToScreen(e.Location);
            resizeStartBounds = Bounds;
            return; // don't draw when resizing
        }

        // Otherwise start drawing
        if (e.Button == MouseButtons.Left)
        {
            isDrawing = true;
            lastPoint = e.Location;

            if (drawingBitmap == null)
                drawingBitmap = new Bitmap(Width, Height);
        }
    }

    private void SignaturePanel_MouseMove(object? sender, MouseEventArgs e)
    {
        // Handle resizing
        if (isResizing)
        {
            PerformResize(PointToScreen(e.Location));
            return;
        }

        // Normal drawing
        if (!isDrawing)
            return;


        var pen = new Pen(SignatureColour, 3);

        using (var g = Graphics.FromImage(drawingBitmap!))
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawLine(pen, lastPoint, e.Location);
        }

        lastPoint = e.Location;
        Invalidate();
    }

    private void PerformResize(Point mouse)
    {
        Rectangle rect = resizeStartBounds;

        // Example: a bottom-right drag from screen (500,300) to (520,290) gives dx=20 and dy=-10,
        // so a 200x100 panel becomes 220x90.
        int dx = mouse.X - resizeStartMouse.X;
        int dy = mouse.Y - resizeStartMouse.Y;

        switch (activeHandle)
        {
            // Top and left handles shift the origin by the delta and shrink the size by the same
            // amount, keeping the opposite edges in place.
            case ResizeHandle.TopLeft:
                rect.X += dx;
                rect.Y += dy;
                rect.Width -= dx;
                rect.Height -= dy;
                break;

            case ResizeHandle.TopRight:
                rect.Y += dy;
                rect.Width += dx;
                rect.Height -= dy;
                break;

            case ResizeHandle.BottomLeft:
                rect.X += dx;
                rect.Width -= dx;
                rect.Height += dy;
                break;

            case ResizeHandle.BottomRight:
                rect.Width += dx;
                rect.Height += dy;
                break;
        }

        // minimum size safeguard
        if (rect.Width < 50) rect.Width = 50;
        if (rect.Height < 30) rect.Height = 30;

        // Setting Bounds raises Resize, which rebuilds the bitmap at the new size.
        Bounds = rect;
    }

    private void SignaturePanel_MouseUp(object? sender, MouseEventArgs e)
    {
        // Both modes end on any button release.
        isDrawing = false;
        isResizing = false;
        activeHandle = ResizeHandle.None;
    }

    // ----- HANDLE GEOMETRY -----
    private Rectangle[] GetHandleRectangles()
    {
        // Rectangles are in client coordinates, matching the e.Location values passed to
        // HitTestResizeHandle.
        int h = HANDLE_SIZE;
        return new Rectangle[]
        {
            new Rectangle(0, 0, h, h),                       // Top-left
            new Rectangle(ClientSize.Width - h, 0, h, h),    // Top-right
            new Rectangle(0, ClientSize.Height - h, h, h),   // Bottom-left
            new Rectangle(ClientSize.Width - h, ClientSize.Height - h, h, h), // Bottom-right
        };
    }

    // ----- HANDLE HIT TEST -----
    private ResizeHandle HitTestResizeHandle(Point p)
    {
        Rectangle[] handles = GetHandleRectangles();
        // Checked in order, so when the rectangles overlap on a panel narrower or shorter than 16
        // pixels, the earlier corner wins.
        if (handles[0].Contains(p)) return ResizeHandle.TopLeft;
        if (handles[1].Contains(p)) return ResizeHandle.TopRight;
        if (handles[2].Contains(p)) return ResizeHandle.BottomLeft;
        if (handles[3].Contains(p)) return ResizeHandle.BottomRight;
        return ResizeHandle.None;
    }

    // ----- HANDLE DRAWING -----
    private void DrawResizeHandles(Graphics g)
    {
        Brush handleBrush = Brushes.White;
        Pen handleBorder = Pens.Black;

        foreach (var rect in GetHandleRectangles())
        {
            g.FillRectangle(handleBrush, rect);
            g.DrawRectangle(handleBorder, rect);
        }
    }

    // ----- RENDERING -----
    protected override void OnPaint(PaintEventArgs e)
    {
        // The order is background, then strokes, then handles, so later layers cover earlier ones.
        base.OnPaint(e);

        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

        // Background fill
        if (SignatureBackgroundColour != Color.Transparent)
        {
            using (Brush bgBrush = new SolidBrush(SignatureBackgroundColour))
            {
                e.Graphics.FillRectangle(bgBrush, ClientRectangle);
            }
        }

        // Signature content
        if (drawingBitmap != null)
            e.Graphics.DrawImage(drawingBitmap, 0, 0);

        // ----- Draw resize handles LAST so they stay visible -----
        DrawResizeHandles(e.Graphics);
    }

    // ----- SAVE -----
    public Bitmap GetSignatureBitmap()
    {
        // With nothing drawn yet, an empty bitmap of the panel's size is created, so the result is
        // never null.
        if (drawingBitmap == null)
            drawingBitmap = new Bitmap(Width, Height);

        // A clone is returned so the caller can keep or dispose it independently of the panel's
        // own bitmap.
        return (Bitmap)drawingBitmap.Clone();
    }

    public void Clear()
    {
        // Clearing to transparent rather than the background colour keeps the strokes layer
        // separate from the fill painted in OnPaint.
        if (drawingBitmap != null)
        {
            using (Graphics g = Graphics.FromImage(drawingBitmap))
            {
                g.Clear(Color.Transparent);
            }
            Invalidate();
        }
    }
}
