/*
 * Keeps one Path as its content and rebuilds its geometry in Redraw whenever Percent or the
 * control's size changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SpeedBall.Controls
{
    /// <summary>The ring on the ball: an arc that fills clockwise from the top to Percent (0-100).</summary>
    public class UCRing : UserControl
    {
        public static readonly DependencyProperty PercentProperty = DependencyProperty.Register(
            "Percent", typeof(double), typeof(UCRing), new PropertyMetadata(0.0, (d, e) => ((UCRing)d).Redraw()));

        private readonly Path arc = new Path { Stroke = Brushes.White, StrokeThickness = 4 };

        public UCRing()
        {
            Content = arc;
            SizeChanged += (sender, e) => Redraw();
        }

        public double Percent
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        private void Redraw()
        {
            // Half the shorter side less half the stroke keeps the 4 px stroke inside the control;
            // at 100 x 100 the radius is 48.
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - arc.StrokeThickness / 2;
            // Capped below 100 because an arc that ends at its own start draws nothing; zero, a
            // negative Percent or no room clears the ring.
            double percent = Math.Max(0, Math.Min(Percent, 99.99));
            if (radius <= 0 || percent <= 0)
            {
                arc.Data = null;
                return;
            }
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            double angle = percent / 100 * 2 * Math.PI;
            var start = new Point(center.X, center.Y - radius);
            // Percent 25 gives an angle of π/2, so at 100 x 100 the end point is (98, 50).
            var end = new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
            var figure = new PathFigure { StartPoint = start };
            // Past 50 percent the large-arc flag makes the arc take the long way round.
            figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, percent > 50, SweepDirection.Clockwise, true));
            arc.Data = new PathGeometry(new[] { figure });
        }
    }
}
