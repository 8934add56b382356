/*
 * Draws annotation shapes and effects onto white bitmaps and checks where ink lands. Any pixel
 * within a summed RGB distance of 60 from white counts as blank, so anti-aliased edges near white
 * are ignored. Other pixels must fall inside a rectangle a little larger than the shape, and some
 * pixels must match the expected colour. Further tests cover shadows, the three effects, copying
 * the style of the previous shape, and the move and resize geometry.
 */
using DrataFen.Capture;
using DrataFen.Drawings;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;

namespace DrataFen.Tests.Drawings
{
    /// <summary>
    /// Shapes and effects drawn onto bitmaps at scaling factor 1, as the hosts' Apply does.
    /// </summary>
    public class DrawingTests
    {
        /// <summary>
        /// By default it calls Draw(g, 1, 1, false). Tests that need another overload or scale pass
        /// their own delegate instead.
        /// </summary>
        private static Bitmap Draw(BaseDrawingShape shape, Action<Graphics> draw = null)
        {
            var bmp = new Bitmap(100, 100);
            using (var g = Graphics.FromImage(bmp))
            {
                // With a white background, any pixel that is not white must be ink from the shape.
                g.Clear(Color.White);
                (draw ?? (x => shape.Draw(x, 1, 1, false)))(g);
            }
            return bmp;
        }

        /// <summary>
        /// Enumerates lazily, so each enumeration rescans the whole bitmap.
        /// </summary>
        private static IEnumerable<Point> Pixels(Bitmap bmp, Func<Color, bool> match)
        {
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                    if (match(bmp.GetPixel(x, y)))
                        yield return new Point(x, y);
        }

        /// <summary>
        /// Alpha is ignored. For example, (200,200,200) and white differ by 165 and are not near,
        /// while (240,240,240) differs by 45 and is.
        /// </summary>
        private static bool Near(Color a, Color b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 60;

        /// <summary>
        /// Every pixel that is not white lies in area, and some pixels have color.
        /// </summary>
        private static void AssertInked(Bitmap bmp, Rectangle area, Color color)
        {
            Assert.All(Pixels(bmp, c => !Near(c, Color.White)), p => Assert.True(area.Contains(p), p + " outside " + area));
            Assert.NotEmpty(Pixels(bmp, c => Near(c, color)));
        }

        [Fact]
        public void ShapesInkOnlyWhereTheyAre()
        {
            // The arrow runs from (10,50) to (90,50) with width 3. The allowed area spans x 8 to
            // 92 and y 42 to 58, which leaves room for the head around the tip.
            var arrow = AnnotateUtil.Styled(new LineDrawingShape(), Color.Blue, 3, null);
            arrow.Points[0] = new Point(10, 50);
            arrow.Points[1] = new Point(90, 50);
            using (var bmp = Draw(arrow, g => arrow.Draw(g, 1)))
            {
                AssertInked(bmp, new Rectangle(8, 42, 85, 17), Color.Blue);
                Assert.True(Near(bmp.GetPixel(50, 50), Color.Blue));
                // The head is wider than the shaft (libgdiplus draws no fill-path line caps).
                if (Type.GetType("Mono.Runtime") == null)
                    Assert.True(Pixels(bmp, c => !Near(c, Color.White)).Count(p => p.X == 82) > 2 * Pixels(bmp, c => !Near(c, Color.White)).Count(p => p.X == 40));
            }

            var box = AnnotateUtil.Styled(new RectangleDrawingShape(), Color.Red, 2, null);
            box.Rectangle = new Rectangle(20, 20, 40, 30);
            using (var bmp = Draw(box))
            {
                // A border of width 2 can spread past the rectangle, so the allowed area is the
                // rectangle grown by about 2 on each side.
                AssertInked(bmp, new Rectangle(18, 18, 45, 35), Color.Red);
                // The top edge at y 20 is red but the middle at (40,35) stays white, which proves
                // only the outline is drawn.
                Assert.True(Near(bmp.GetPixel(40, 20), Color.Red) && Near(bmp.GetPixel(40, 35), Color.White));
            }

            var filled = AnnotateUtil.Styled(new SolidRectangleDrawingShape(), Color.Green, 0, null);
            // The border size is 0 and the fill colour is set to the border colour, so the whole
            // interior including (40,35) must be green.
            filled.FillColor = filled.BorderColor;
            filled.Rectangle = new Rectangle(20, 20, 40, 30);
            using (var bmp = Draw(filled))
            {
                AssertInked(bmp, new Rectangle(19, 19, 42, 32), Color.Green);
                Assert.True(Near(bmp.GetPixel(40, 35), Color.Green));
            }

            var text = AnnotateUtil.genTextDrawingShape("Hello", null);
            text.Move(20, 30);
            using (var bmp = Draw(text))
            {
                // The text is checked against its own rectangle after Move, grown by 2 for glyph
                // edges.
                AssertInked(bmp, Rectangle.Inflate(text.Rectangle, 2, 2), Color.Black);
            }

            var step = new StepDrawingShape { Number = 7, FillColor = Color.Blue, BorderColor = Color.Yellow, Rectangle = new Rectangle(20, 20, 30, 30) };
            using (var bmp = Draw(step))
            {
                // The blue fill stays within about 1 px of the 30x30 box, and the yellow border
                // must show somewhere.
                AssertInked(bmp, new Rectangle(19, 19, 32, 32), Color.Blue);
                Assert.NotEmpty(Pixels(bmp, c => Near(c, Color.Yellow)));
            }

            var freehand = new FreehandDrawingShape();
            // Each stroke pairs its points with its colour and width. This one is a V from (10,10)
            // down to (50,50) and up to (90,10).
            freehand.positions.Add(new KeyValuePair<List<Point>, KeyValuePair<Color, int>>(
                new List<Point> { new Point(10, 10), new Point(50, 50), new Point(90, 10) }, new KeyValuePair<Color, int>(Color.Red, 3)));
            using (var bmp = Draw(freehand))
            {
                AssertInked(bmp, new Rectangle(7, 7, 87, 46), Color.Red);
                // (30,30) lies on the first arm. (50,10) lies between the arms and must stay
                // white, so the ends are not joined.
                Assert.True(Near(bmp.GetPixel(30, 30), Color.Red) && Near(bmp.GetPixel(50, 10), Color.White));
            }
        }

        [Fact]
        public void TextSitsInItsBoxAtScale()
        {
            var text = AnnotateUtil.genTextDrawingShape("Hello", null);
            // Turning off the border and background leaves only the glyphs as ink.
            text.TextOptions.ShowBorder = text.TextOptions.ShowBackground = false;
            text.Move(20, 10);
            using (var bmp = Draw(text, g => text.Draw(g, 2, 1, false)))
            {
                // At factor 2 the box starts at X 40, and the text 10 units (20 px) further in.
                Assert.NotEmpty(Pixels(bmp, c => !Near(c, Color.White)));
                // Allowing 3 px to the left of the expected start at 60 covers anti-aliasing and
                // glyph overhang.
                Assert.All(Pixels(bmp, c => !Near(c, Color.White)), p => Assert.True(p.X >= 57, p + " left of the text start"));
            }
        }

        [Fact]
        public void ShadowsAreDrawnInShadowColour()
        {
            // The shadow is offset 6 px down. The bottom edge at y 50 stays red while its shadow
            // at y 56 is green, so the shape is drawn over its shadow.
            var box = new RectangleDrawingShape { BorderColor = Color.Red, BorderSize = 2, Shadow = true, ShadowColor = Color.Green, ShadowOffset = new Point(0, 6), Rectangle = new Rectangle(20, 20, 40, 30) };
            var line = new LineDrawingShape { BorderColor = Color.Red, BorderSize = 2, Shadow = true, ShadowColor = Color.Green, ShadowOffset = new Point(0, 6) };
            line.Points[0] = new Point(10, 50);
            line.Points[1] = new Point(90, 50);
            using (var boxBmp = Draw(box))
            using (var lineBmp = Draw(line))
            {
                Assert.True(Near(boxBmp.GetPixel(40, 56), Color.Green) && Near(boxBmp.GetPixel(40, 50), Color.Red));
                Assert.True(Near(lineBmp.GetPixel(40, 56), Color.Green) && Near(lineBmp.GetPixel(40, 50), Color.Red));
            }
        }

        [Fact]
        public void EffectsChangeOnlyTheirRectangle()
        {
            using (var bmp = new Bitmap(40, 40))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.White);
                // The highlight turns the white inside the rectangle exactly yellow and leaves
                // (5,15), outside it, white.
                AnnotateUtil.genHighlightEffectShape().ApplyEffect(bmp, new Rectangle(10, 10, 20, 20));
                Assert.Equal(Color.Yellow.ToArgb(), bmp.GetPixel(15, 15).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(5, 15).ToArgb());
            }

            using (var bmp = new Bitmap(60, 60))
            {
                for (int x = 0; x < 60; x++)
                    for (int y = 0; y < 60; y++)
                        bmp.SetPixel(x, y, Color.FromArgb(x * 4, y * 4, 0));
                // The cells are 10 px squares counted from the rectangle's corner, so every pixel
                // equals the top-left pixel of its cell.
                AnnotateUtil.genPixelateEffectShape().ApplyEffect(bmp, new Rectangle(10, 10, 40, 40));
                for (int x = 10; x < 50; x++)
                    for (int y = 10; y < 50; y++)
                        Assert.Equal(bmp.GetPixel(x - x % 10, y - y % 10), bmp.GetPixel(x, y));
                // The first cell covers x and y from 10 to 19, whose values 40, 44, ..., 76
                // average to 58 on both red and green.
                Assert.Equal(Color.FromArgb(58, 58, 0).ToArgb(), bmp.GetPixel(10, 10).ToArgb());
                // (55,5) is outside the rectangle and keeps its gradient value, 55*4 = 220 and 5*4
                // = 20.
                Assert.Equal(Color.FromArgb(220, 20, 0).ToArgb(), bmp.GetPixel(55, 5).ToArgb());
            }

            using (var bmp = new Bitmap(100, 60))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 0, 0, 50, 60);
                }
                // The blur rectangle crosses the black-to-white edge at x 50 in the top half only.
                AnnotateUtil.getBlurEffectShape().ApplyEffect(bmp, new Rectangle(30, 0, 40, 30));
                // Inside the rectangle, both sides of the edge are mixed into grey.
                Assert.InRange(bmp.GetPixel(49, 15).R, 40, 215);
                Assert.InRange(bmp.GetPixel(50, 15).R, 40, 215);
                // At y 45, below the rectangle, the edge stays sharp.
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(49, 45).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(50, 45).ToArgb());
            }
        }

        [Fact]
        public void NewShapeTakesStyleOfPreviousShapeOfItsKind()
        {
            var previous = new RectangleDrawingShape { BorderColor = Color.Green, BorderSize = 8 };
            var shape = AnnotateUtil.Styled(new RectangleDrawingShape(), Color.Red, 3, previous);
            // A previous shape of the same type passes on its border colour and size, which
            // replace the arguments.
            Assert.Equal((Color.Green, 8), (shape.BorderColor, shape.BorderSize));

            // A text box derives from the rectangle but is not one.
            shape = AnnotateUtil.Styled(new RectangleDrawingShape(), Color.Red, 3, new TextDrawingShape { BorderColor = Color.Green, BorderSize = 8 });
            Assert.Equal((Color.Red, 3), (shape.BorderColor, shape.BorderSize));
        }

        [Fact]
        public void MoveAndResizeGiveExpectedRectangle()
        {
            var box = new RectangleDrawingShape { Rectangle = new Rectangle(10, 10, 20, 20) };
            box.Resize(5, 6, true);
            // Resize with true grows the width and height, from 20 to 25 and 26.
            Assert.Equal(new Rectangle(10, 10, 25, 26), box.Rectangle);
            box.Resize(4, 3, false);
            // Resize with false moves the top-left corner by (4,3) and keeps the right edge at 35
            // and the bottom edge at 36.
            Assert.Equal(new Rectangle(14, 13, 21, 23), box.Rectangle);
            box.Move(-4, 2);
            Assert.Equal(new Rectangle(10, 15, 21, 23), box.Rectangle);

            var line = new LineDrawingShape();
            line.Points[1] = new Point(10, 10);
            line.Resize(5, 0, true);
            line.Move(2, 3);
            // Points[0] starts at (0,0). Resize with true moves only the end point, from (10,10)
            // to (15,10), and Move then shifts both points by (2,3).
            Assert.Equal(new[] { new Point(2, 3), new Point(17, 13) }, line.Points);
        }
    }
}
