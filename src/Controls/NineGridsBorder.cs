/*
 * Paints a bitmap as a nine-slice background: corners keep their size, edge strips stretch along
 * one axis and the center stretches both ways. Both properties are registered with AffectsRender,
 * so changing either one re-renders the border. Without an image, nothing is drawn, and all-zero
 * margins stretch the whole image.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using System.Windows.Controls;

/// <summary>
/// 九宫格Border
/// </summary>
namespace SpeedBall.Controls
{
    public class NineGridsBorder : Border
    {
        public static readonly DependencyProperty BackgroundImageProperty =
            DependencyProperty.Register("BackgroundImage", typeof(BitmapImage), typeof(NineGridsBorder), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public BitmapImage BackgroundImage
        {
            get { return (BitmapImage)GetValue(BackgroundImageProperty); }
            set { SetValue(BackgroundImageProperty, value); }
        }

        /// <summary>
        /// The same numbers serve as image pixels when slicing the source and as element units when
        /// placing slices.
        /// </summary>
        public static readonly DependencyProperty SizingMarginsProperty =
            DependencyProperty.Register("SizingMargins", typeof(Thickness), typeof(NineGridsBorder), new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.AffectsRender));

        public Thickness SizingMargins
        {
            get { return (Thickness)GetValue(SizingMarginsProperty); }
            set { SetValue(SizingMarginsProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            var backgroud = BackgroundImage;
            if (backgroud == null)
            {
                return;
            }
            Rect rect = new Rect(0, 0, RenderSize.Width, RenderSize.Height);

            if (SizingMargins == new Thickness())
            {
                //direct paint image
                dc.DrawRectangle(new ImageBrush(backgroud), null, rect);
                return;
            }

            Thickness sizingMargins = SizingMargins;

            double[] horLines = { 0, sizingMargins.Left, rect.Width - sizingMargins.Right, rect.Width };
            double[] virLines = { 0, sizingMargins.Top, rect.Height - sizingMargins.Bottom, rect.Height };

            // Slice edges are snapped to device pixels so adjacent pieces meet without seams.
            GuidelineSet set = new GuidelineSet(horLines, virLines);
            set.Freeze();
            dc.PushGuidelineSet(set);

            // Source slice edges as fractions of the bitmap: a 30-pixel-wide image with Left and
            // Right 10 gives {0, 0.333, 0.667, 1}.
            double[] horPercent = { 0, sizingMargins.Left / backgroud.PixelWidth, (backgroud.PixelWidth - sizingMargins.Right) / backgroud.PixelWidth, 1 };
            double[] virPercent = { 0, sizingMargins.Top / backgroud.PixelHeight, (backgroud.PixelHeight - sizingMargins.Bottom) / backgroud.PixelHeight, 1 };

            // Destination edges: for a 100-wide element with those margins, {0, 10, 90, 100}, so
            // the middle image column from 10 to 20 fills 10 to 90.
            double[] horCoords = { rect.Left, rect.Left + sizingMargins.Left, rect.Right - sizingMargins.Right, rect.Right };
            double[] verCoords = { rect.Top, rect.Top + sizingMargins.Top, rect.Bottom - sizingMargins.Bottom, rect.Bottom };

            for (int y = 0; y < 3; y++)
            {
                for (int x = 0; x < 3; x++)
                {
                    // Viewbox is relative to the image, matching the fractional edges; Math.Max
                    // keeps sizes from going negative when the margins exceed the image or element
                    // size.
                    ImageBrush brush = new ImageBrush(backgroud)
                    {
                        Viewbox = new Rect(horPercent[x], virPercent[y], Math.Max(0, horPercent[x + 1] - horPercent[x]),
                                    Math.Max(0, virPercent[y + 1] - virPercent[y]))
                    };

                    dc.DrawRectangle(brush, null,
                        new Rect(horCoords[x], verCoords[y],
                            Math.Max(0, horCoords[x + 1] - horCoords[x]), Math.Max(0, verCoords[y + 1] - verCoords[y])));
                }
            }

            // Removes the guideline set pushed above.
            dc.Pop();
        }
    }
}
