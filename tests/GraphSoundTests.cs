/*
 * Puts a GraphControl on a shown form and loads a generated tone into it. It then checks the
 * painted waveform and the point array built from the samples, and turns left and right clicks
 * plus the context-menu items into cursor and mark changes. The MarkSet and MarkRemoved handlers
 * record the marks as they stand after each change, and a Paint handler records how many points
 * each repaint drew.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonVB;
using GraphSound;
using Xunit;

namespace Tests
{
    public class GraphSoundTests
    {
        /// <summary>
        /// Reads a private instance field by reflection from the object's runtime type; with a
        /// wrong name GetField returns null and the call throws.
        /// </summary>
        static object Field(object o, string name) { return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }

        static void Click(GraphControl graph, MouseButtons button, int x)
        {
            // Every click lands at height 40, so only x chooses the sample.
            Ui.Raise(graph, "OnMouseClick", new MouseEventArgs(button, 1, x, 40, 0));
        }

        [Fact]
        public void GraphFollowsTheSoundAndItsMenusSetAndRemoveMarks()
        {
            short[] samples = Wav.Tone(50, 10000, 8000, 20000);
            Form form = new Form { ClientSize = new Size(1000, 100) };
            GraphControl graph = new GraphControl { Width = 1000, Height = 96 };
            form.Controls.Add(graph);
            form.Show();
            graph.Sound = new MySound(Wav.Make(samples, 1, 8000));
            graph.Refresh();

            // Green off the middle axis line is the waveform.
            Bitmap shot = new Bitmap(1000, 96);
            graph.DrawToBitmap(shot, new Rectangle(0, 0, 1000, 96));
            int green = 0;
            for (int x = 1; x < 1000; x++)
                for (int y = 0; y < 96; y++)
                    if (y != 48 && shot.GetPixel(x, y).G > 100 && shot.GetPixel(x, y).B < 100) green++;
            Assert.True(green > 2000, green + " waveform pixels");

            // Points keeps every third sample: 10000 samples give 3333 points, and point 1000 sits
            // at x = 3000 with that sample's value.
            PointF[] points = (PointF[])Field(graph, "Points");
            Assert.Equal(3333, points.Length);
            Assert.Equal(new PointF(3000, samples[3000]), points[1000]);

            List<string> events = new List<string>();
            graph.MarkSet += (s, e) => events.Add("set " + string.Join(",", graph.Marks));
            graph.MarkRemoved += (s, e) => events.Add("removed " + string.Join(",", graph.Marks));

            // The control is 1000 pixels wide for 10001 samples.
            Click(graph, MouseButtons.Left, 300);
            // x = 300 maps to sample 3000, ten samples a pixel.
            Assert.Equal(3000, graph.PositionCursor);
            Click(graph, MouseButtons.Right, 500);
            ((ToolStripMenuItem)Field(graph, "setMarkToolStripMenuItem")).PerformClick();
            Click(graph, MouseButtons.Right, 200);
            ((ToolStripMenuItem)Field(graph, "setMarkToolStripMenuItem")).PerformClick();
            // 502 maps to 5020, where there is no mark, yet the mark at 5000 goes, so removal
            // takes a nearby mark; the set 2000,5000 event shows the marks kept in order.
            Click(graph, MouseButtons.Right, 502);
            ((ToolStripMenuItem)Field(graph, "removeMarkToolStripMenuItem")).PerformClick();
            Assert.Equal(new[] { "set 5000", "set 2000,5000", "removed 2000" }, events);

            // A new sound, and then none, are painted at once.
            int painted = -1;
            graph.Paint += (s, e) => painted = ((PointF[])Field(graph, "Points")).Length;
            graph.Sound = new MySound(Wav.Make(samples.Take(5000).ToArray(), 1, 8000));
            // Update runs the pending paint now, so painted holds the new point count only because
            // setting Sound invalidated the control.
            graph.Update();
            Assert.Equal(((PointF[])Field(graph, "Points")).Length, painted);
            graph.SetEmpty();
            graph.Update();
            Assert.Equal(0, painted);
            form.Close();
        }
    }
}
