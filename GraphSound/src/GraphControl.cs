/*
 * A WinForms control that draws a sound's waveform in green on black, scaled to the control's
 * size, with red lines for marks and a white line for the cursor. SetNewSound samples the sound
 * into Points, and Paint calls Autoscale before drawing them through a transform. Points, marks
 * and the cursor all use sample indices as X. Mouse handlers turn pixel X into a sample index
 * using the scale_x from the last paint. MarkX and MarkN carry the click position and the hit mark
 * from the click handler to the context-menu handlers, which add or remove marks and raise MarkSet
 * or MarkRemoved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommonVB;

namespace GraphSound
{
    /// <summary>
    /// Контрол, который рисует график звука. Полностью совместим со стандартными свойствами Control.
    /// Можно легко использовать в любой форме. Масштабирует график под размер области.
    /// </summary>
    public class GraphControl : UserControl
    {
        /// <summary>
        /// Делегат события установки метки.
        /// </summary>
        /// <param name="Sender">Отправитель</param>
        /// <param name="args">Аргументы</param>
        public delegate void MarkSetDelegate(object Sender, EventArgs args);
        /// <summary>
        /// Делегат события удаления метки.
        /// </summary>
        /// <param name="Sender">Отправитель</param>
        /// <param name="args">Аргументы</param>
        public delegate void MarkRemovedDelegate(object Sender, EventArgs args);

        /// <summary>
        /// Backing delegate for the MarkSet event. The event's add and remove accessors combine
        /// handlers into it, and SetMark calls it after a null check.
        /// </summary>
        private MarkSetDelegate markSet;
        private MarkRemovedDelegate markRemoved;

        /// <summary>
        /// Максимальный отсчёт в звуке.
        /// </summary>
        const int maxY = 25000;
        /// <summary>
        /// Минимальный отсчёт в звуке.
        /// </summary>
        const int minY = -25000;
        private System.Windows.Forms.ContextMenuStrip graphControlContextMenu;
        private System.Windows.Forms.ToolStripMenuItem setMarkToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip markContextMenu;
        private System.Windows.Forms.ToolStripMenuItem removeMarkToolStripMenuItem;
        /// <summary>
        /// Container that owns both context menus, so Dispose releases them through it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.graphControlContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.setMarkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.markContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeMarkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.graphControlContextMenu.SuspendLayout();
            this.markContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // graphControlContextMenu
            // 
            this.graphControlContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setMarkToolStripMenuItem});
            this.graphControlContextMenu.Name = "graphControlContextMenu";
            this.graphControlContextMenu.Size = new System.Drawing.Size(128, 26);
            // 
            // setMarkToolStripMenuItem
            // 
            this.setMarkToolStripMenuItem.Name = "setMarkToolStripMenuItem";
            this.setMarkToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.setMarkToolStripMenuItem.Text = "Set Mark";
            this.setMarkToolStripMenuItem.Click += new System.EventHandler(this.setMarkToolStripMenuItem_Click);
            // 
            // markContextMenu
            // 
            this.markContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeMarkToolStripMenuItem});
            this.markContextMenu.Name = "markContextMenu";
            this.markContextMenu.Size = new System.Drawing.Size(151, 26);
            // 
            // removeMarkToolStripMenuItem
            // 
            this.removeMarkToolStripMenuItem.Name = "removeMarkToolStripMenuItem";
            this.removeMarkToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.removeMarkToolStripMenuItem.Text = "Remove Mark";
            this.removeMarkToolStripMenuItem.Click += new System.EventHandler(this.removeMarkToolStripMenuItem_Click);
            // 
            // GraphControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "GraphControl";
            this.Size = new System.Drawing.Size(729, 96);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GraphControl_MouseMove);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.GraphControl_MouseClick);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.GraphControl_Paint);
            this.graphControlContextMenu.ResumeLayout(false);
            this.markContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Создаётся новый пустой контрол.
        /// </summary>
        public GraphControl()
        {
            // Double buffering, with all painting done in WM_PAINT, avoids flicker, since Paint
            // clears the whole surface to black and redraws every line on each refresh.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.DoubleBuffer, true);

            // Paint and SetEmpty rely on Points never being null. An empty array means no waveform
            // is drawn until a sound is set.
            Points = new PointF[0];
            InitializeComponent();
        }


        /// <summary>
        /// Создаётся новый контрол и сразу устанавливается на график звук из параметров.
        /// </summary>
        /// <param name="pSound">Звук</param>
        public GraphControl(MySound pSound) : this()
        {
            SetNewSound(pSound);
        }
        /// <summary>
        /// Получает или устанавливает отображаемый звук.
        /// </summary>
        public MySound Sound
        {
            get { return lSound; }
            set
            {
                // A null value is ignored, so clearing the display goes through SetEmpty instead.
                // SetNewSound reads pSound.Samples and would fail on null.
                if (value != null)
                {
                    SetNewSound(value);
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Получает или устанавливает список позиций меток.
        /// (Необходимо использовать для получения и сохранения меток).
        /// </summary>
        public List<int> Marks
        {
            // Returns the live list, so a caller's changes show at the next repaint. A list passed
            // to the setter must not be null, because Paint and the mouse handlers read its Count.
            get { return localMarks; }
            set { localMarks = value; }
        }
        /// <summary>
        /// Takes every scale-th sample, which keeps fewer than 6400 points, and keeps X in
        /// sample-index units. For example, 320000 samples give scale 100 and 3200 points at X = 0,
        /// 100, …, 319900. 6399 samples give scale 1 and 6399 points, and an empty sound gives no
        /// points.
        /// </summary>
        private void SetNewSound(MySound pSound)
        {
            lSound = pSound;
            curStart = 0;
            curEnd = lSound.Samples.Length;

            int scale = lSound.Samples.Length / 3200;
            if (scale < 1)
                scale = 1;
            
            Points = new PointF[(curEnd - curStart) / scale];
            if (Points.Length > 0)
            {
                Points[0].X = 0;
                Points[0].Y = lSound.Samples[0];
            }
            //Точки для графика
            for (int i = 0; i < (curEnd-curStart)/scale; i++)
            {
                Points[i].X = i*scale;
                Points[i].Y = lSound.Samples[curStart + i*scale];
            }
        }

        List<int> localMarks = new List<int>();

        MySound lSound;  //Текущий звук
        int localCursor; //Позиция курсора

        /// <summary>
        /// Pixel X of the last click. The Set Mark menu item turns it into a sample index when
        /// chosen.
        /// </summary>
        int MarkX = 0;
        /// <summary>
        /// Index in Marks of the mark under the last right-click, or -1 before any. The Remove Mark
        /// menu item reads it.
        /// </summary>
        int MarkN = -1; 

        bool needToClear = true;

        /// <summary>
        /// Очищает отображаемый звук. (Полезно для того, чтобы не отображался уже удалённый звук).
        /// </summary>
        public void SetEmpty()
        {
            lSound = null;
            curStart = 0;
            curEnd = 0;
            Points = new PointF[0];
            PositionCursor = 0;     // repaints, now without the points
        }

        private float scale_x = 1;
        private float scale_y = 1;

        private float xmax = 1;
        private float ymax = 1;

        private string x_text = "X";
        private string y_text = "Y";

        private PointF[] Points;

        System.Windows.Forms.ToolTip Tip = new System.Windows.Forms.ToolTip();
        bool toolTipShown = false;

        public int curStart = 0;
        /// <summary>
        /// curStart and curEnd hold the sample range used to build Points. curEnd is the current
        /// sound's sample count, or 0 after SetEmpty.
        /// </summary>
        public int curEnd;

        /// <summary>
        /// Получает или устанавливает текущее положение курсора.
        /// </summary>
        public int PositionCursor
        {
            get { return localCursor; }
            // The value is a sample index, not a pixel. Refresh repaints at once, so the cursor
            // line moves immediately.
            set { localCursor = value; 
                  this.Refresh(); }
        }
        /// <summary>
        /// Вычисляет масштабирующие коэффиценты в зависимости от размера области.
        /// </summary>
        public void Autoscale()
        {
            // Without a sound, xmax keeps its previous value, so after SetEmpty the X scale stays
            // that of the last sound.
            if (lSound != null)
                xmax = lSound.Samples.Length;

            ymax = GraphControl.maxY;

            scale_x = this.Width / xmax;
            // The vertical range is 2.25 times maxY, which leaves a margin around the ±25000 span.
            // For example, a 96-pixel-high control gives scale_y = 96 / 56250 ≈ 0.0017, so a
            // sample of 25000 lands about 43 pixels above the middle line.
            scale_y = this.Height / (ymax * 2 + ymax / 4);

        }
        /// <summary>
        /// Функция, рисующая график.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GraphControl_Paint(object sender, PaintEventArgs e)
        {
            Autoscale();

            Pen pen = new Pen(System.Drawing.Color.LawnGreen, 1);
            // The axes are drawn before the transform is set, so they use plain pixels: a
            // horizontal line at mid-height and a vertical line at the left edge.
            e.Graphics.Clear(System.Drawing.Color.Black);
            e.Graphics.DrawLine(pen, 0, this.Height / 2, this.Width, this.Height / 2);
            e.Graphics.DrawLine(pen, 0, 0, 0, this.Height);

            // The matrix flips Y and moves the origin to mid-height. Scale prepends, so a point
            // (x, y) maps to pixel (x·scale_x, Height/2 − y·scale_y), and positive samples are
            // drawn above the middle.
            System.Drawing.Drawing2D.Matrix myMatrix = 
                        new System.Drawing.Drawing2D.Matrix(1, 0, 0, -1, 0, this.Height/2);
            myMatrix.Scale(scale_x, scale_y);
            e.Graphics.Transform = myMatrix;

            // A pen of its own for the scaled drawing: libgdiplus keeps a pen's line width from
            // its first use, here the unscaled axes, and the points would not show.
            if (Points.Length > 0)
                using (Pen pointsPen = new Pen(System.Drawing.Color.LawnGreen, 1))
                    e.Graphics.DrawLines(pointsPen, Points);

            Pen markPen = new Pen(System.Drawing.Color.Red, 1);
            if (localMarks.Count > 0)
            {
                // Marks and the cursor run from −ymax to +ymax in sample units, which covers 8/9
                // of the control's height.
                foreach (int x in localMarks)
                    e.Graphics.DrawLine(markPen, x, -ymax, x, ymax);
            }

            Pen cursorPen = new Pen(System.Drawing.Color.White, 1);
            e.Graphics.DrawLine(cursorPen, PositionCursor, - ymax, PositionCursor, ymax);
            pen.Dispose(); markPen.Dispose(); cursorPen.Dispose(); myMatrix.Dispose();

        }

        private void setMarkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // MarkX is the pixel of the click that opened the menu. Dividing it by scale_x from
            // the last paint turns it back into a sample index.
            SetMark((int)Math.Round(MarkX / scale_x));
        }

        //Обработчик события при клике.
        private void GraphControl_MouseClick(object sender, MouseEventArgs e)
        {
            MarkX = e.Location.X;

            if (e.Button == MouseButtons.Right)
            {
                bool markFound = false;
                for (int i = 0; i < Marks.Count; i++)
                {
                    // A mark is hit when the click falls within 3 pixels of its on-screen X. The
                    // loop does not stop at the first hit, so MarkN ends as the last matching
                    // index.
                    if ((e.X <= Math.Round(Marks[i]*scale_x) + 3) && 
                        (e.X >= Math.Round(Marks[i]*scale_x) - 3))
                    {
                        markContextMenu.Show(this.PointToScreen(e.Location));
                        markFound = true;
                        MarkN = i;
                    }
                }
                if (!markFound)
                {
                    graphControlContextMenu.Show(this.PointToScreen(e.Location));
                    MarkX = e.X;
                }
            }
            if (e.Button == MouseButtons.Left)
            {
                // This matches only when Ctrl is the sole modifier. With Ctrl plus another
                // modifier, the click moves the cursor instead.
                if (ModifierKeys == Keys.Control)
                {
                    SetMark((int)Math.Round(e.Location.X / scale_x));
                }
                else
                {
                    // For example, with 320000 samples in a 729-pixel-wide control, scale_x ≈
                    // 0.00228, so a click at X = 364 puts the cursor near sample 159781.
                    PositionCursor = (int)Math.Round(e.Location.X / scale_x);
                    this.Refresh();
                }
            }
        }

        private void removeMarkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The guard rejects the -1 that MarkN holds before any mark has been right-clicked.
            if (MarkN > -1)
            {
                DeleteMark(MarkN);
            }
        }

        //Добавление метки
        private void SetMark(int MarkX)
        {
            Marks.Add(MarkX);
            // Sorting keeps the marks in ascending sample order, so the index in the tooltip and
            // in MarkN follows their left-to-right order. Duplicate positions are kept. Handlers
            // receive null event arguments.
            Marks.Sort();
            this.Refresh();
            if (markSet != null)
                markSet(this, null);
        }
        //Удаление метки
        private void DeleteMark(int MarkNum)
        {
            // MarkNum is an index into the sorted list, not a sample position.
            Marks.RemoveAt(MarkNum);
            Marks.Sort();
            this.Refresh();
            if (markRemoved != null)
                markRemoved(this, null);
        }

        //Обработчик движения мыши по графику. Нужен для отображения позиции метки.
        private void GraphControl_MouseMove(object sender, MouseEventArgs e)
        {
            bool markFound = false;
            for (int i = 0; i < Marks.Count; i++)
            {
                if ((e.X <= Math.Round(Marks[i] * scale_x) + 3) && (e.X >= Math.Round(Marks[i] * scale_x) - 3))
                {
                    // toolTipShown stops a new tooltip from being created on every mouse move
                    // while the pointer stays on a mark. The text numbers the mark by its index in
                    // the sorted list.
                    if (toolTipShown == false)
                    {
                        Tip = new System.Windows.Forms.ToolTip();
                        Tip.InitialDelay = 0;
                        Tip.AutoPopDelay = 0;
                        Tip.ReshowDelay = 0;
                        string message = String.Format("Mark {0}\nPosition: {1}", i, Marks[i]);
                        // Shown below and right of the pointer: where the pointer is, Mono's tooltip
                        // window takes the mouse from the control and hides itself at once.
                        Tip.Show(message, this, e.X + 12, e.Y + 20);
                        toolTipShown = true;
                    }
                    markFound = true;
                }
            }

            // Leaving every mark's 3-pixel band hides and releases the tooltip and clears the
            // flag, so the next hover builds a fresh one.
            if (markFound == false)
            {
                Tip.Hide(this);
                Tip.Dispose();
                toolTipShown = false;
            }

        }

        /// <summary>
        /// Событие установки метки.
        /// </summary>
        public event MarkSetDelegate MarkSet
        {
            // Handlers are combined into the private markSet delegate, which SetMark calls after
            // each added mark.
            add
            {
                markSet += value;
            }
            remove
            {
                markSet -= value;
            }
        }
        /// <summary>
        /// Событие удаления метки.
        /// </summary>
        public event MarkRemovedDelegate MarkRemoved
        {
            add
            {
                // Handlers gathered here are called by DeleteMark after a mark is removed, again
                // with null event arguments.
                markRemoved += value;
            }
            remove
            {
                markRemoved -= value;
            }
        }
    }
}
