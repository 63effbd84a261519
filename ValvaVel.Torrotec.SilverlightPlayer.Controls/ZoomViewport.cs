using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// The window through which a zoomed slide is seen: it turns the canvas's size changes, mouse
    /// wheel turns and left-button drags into the events the zoom engine is driven by.
    /// </summary>
    public class ZoomViewport
    {
        private readonly Canvas canvas;
        private bool isDragging;
        private Point lastDragPoint;

        public ZoomViewport(Canvas canvas)
        {
            this.canvas = canvas;
            canvas.SizeChanged += canvas_SizeChanged;
            canvas.MouseWheel += canvas_MouseWheel;
            canvas.MouseLeftButtonDown += canvas_MouseLeftButtonDown;
            canvas.MouseMove += canvas_MouseMove;
            canvas.MouseLeftButtonUp += canvas_MouseLeftButtonUp;
        }

        /// <summary>
        /// Raised for each mouse move while the left button is held, with the distance moved since
        /// the previous one.
        /// </summary>
        public event EventHandler<MouseDraggedEventArgs> MouseDragged;

        /// <summary>
        /// Raised when the wheel turns away from the user, at the pointer's position.
        /// </summary>
        public event EventHandler<PositionEventArgs> MouseWheelUp;

        /// <summary>
        /// Raised when the wheel turns toward the user, at the pointer's position.
        /// </summary>
        public event EventHandler<PositionEventArgs> MouseWheelDown;

        public event EventHandler SizeChanged;

        /// <summary>
        /// The size of the canvas as laid out.
        /// </summary>
        public Size Size
        {
            get { return new Size(canvas.ActualWidth, canvas.ActualHeight); }
        }

        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Raise(SizeChanged, EventArgs.Empty);
        }

        private void canvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta == 0)
            {
                return;
            }

            e.Handled = true;
            var args = new PositionEventArgs(e.GetPosition(canvas));
            Raise(e.Delta > 0 ? MouseWheelUp : MouseWheelDown, args);
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDragging = canvas.CaptureMouse();
            lastDragPoint = e.GetPosition(canvas);
        }

        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isDragging)
            {
                return;
            }

            Point point = e.GetPosition(canvas);
            var args = new MouseDraggedEventArgs(point.X - lastDragPoint.X, point.Y - lastDragPoint.Y);
            lastDragPoint = point;
            Raise(MouseDragged, args);
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                isDragging = false;
                canvas.ReleaseMouseCapture();
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
