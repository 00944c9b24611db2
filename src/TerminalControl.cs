/*
 * Shows trace text in an owner-drawn list box, one item per line, keeping at most MaxLines items.
 * Trace and Tracec both go through Add. Add checks the volatile flag that Start and Stop set,
 * moves calls from other threads onto the thread that built the control, then appends a new item
 * or extends the last one. Items keep their raw text with the marks still in it. When an item is
 * drawn, Parse splits it at its colour marks (ColorOf maps each letter) and listBox1_DrawItem
 * draws each part at the column given by the number of characters before it.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ZMonitor
{
    /// <summary>
    /// The debug trace panel. A backslash and a letter in the text switch the colour: \g green,
    /// \b blue, \c cyan, \r red, \0 back to the default. Trace and Tracec may be called from any
    /// thread; nothing is added while tracing is stopped.
    /// </summary>
    public class TerminalControl : UserControl
    {
        private const int MaxLines = 2000;
        /// <summary>
        /// Measuring and drawing use the same flags, so the widths used to place the parts match
        /// the text that is drawn; NoPrefix keeps an ampersand from being taken as a mnemonic
        /// marker.
        /// </summary>
        private const TextFormatFlags Flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.SingleLine;

        /// <summary>
        /// Add may read this on any thread that traces; volatile makes a change from Start or Stop
        /// visible there.
        /// </summary>
        private volatile bool tracing;
        /// <summary>
        /// Set by the field initializer, so this is the thread that ran the constructor; Add
        /// compares the calling thread against it.
        /// </summary>
        private readonly int ui_thread = Thread.CurrentThread.ManagedThreadId;

        public TerminalControl()
        {
            InitializeComponent();
        }

        public void Start()
        {
            tracing = true;
        }

        public void Stop()
        {
            tracing = false;
        }

        /// <summary>
        /// Adds a line.
        /// </summary>
        public void Trace(string text)
        {
            Add(true, text);
        }

        /// <summary>
        /// Continues the current line.
        /// </summary>
        public void Tracec(string text)
        {
            Add(false, text);
        }

        /// <summary>
        /// On the UI thread this edits the list directly. From any other thread it re-posts itself
        /// through BeginInvoke and returns at once, so the text appears later, in the order it was
        /// posted.
        /// </summary>
        private void Add(bool new_line, string text)
        {
            if (!tracing || text == null)
                return;
            if (Thread.CurrentThread.ManagedThreadId != ui_thread)
            {
                // BeginInvoke needs a window handle, so text traced from another thread before the
                // handle exists is dropped.
                if (IsHandleCreated)
                    BeginInvoke(new Action<bool, string>(Add), new_line, text);
                return;
            }
            // last is -1 when the list is empty, and then Tracec starts the first line instead of
            // indexing a missing one.
            int last = listBox1.Items.Count - 1;
            // The add, the trimming and the scroll happen between BeginUpdate and EndUpdate, so
            // the box repaints once.
            listBox1.BeginUpdate();
            if (new_line || last < 0)
                listBox1.Items.Add(text);
            else
                listBox1.Items[last] = (string)listBox1.Items[last] + text;
            // Past MaxLines the oldest lines are dropped.
            while (listBox1.Items.Count > MaxLines)
                listBox1.Items.RemoveAt(0);
            listBox1.TopIndex = listBox1.Items.Count - 1;
            listBox1.EndUpdate();
            // A continued line is drawn again.
            listBox1.Invalidate();
        }

        /// <summary>
        /// Splits a line at its colour marks: the text parts, with their colours in colors.
        /// </summary>
        private string[] Parse(string line, System.Collections.Generic.List<Color> colors)
        {
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            Color color = listBox1.ForeColor;
            int start = 0;
            // The loop runs one step past the end so the final part is emitted at i ==
            // line.Length. A backslash counts as a mark only when ColorOf knows the next
            // character; any other backslash, or one in the last position, stays in the text. Each
            // part gets the colour in force before its mark, and i++ skips the letter. Example:
            // "a\rbc" gives "a" in the default colour and "bc" in red. A line that starts with a
            // mark gives an empty first part.
            for (int i = 0; i <= line.Length; i++)
            {
                Color next = color;
                if (i == line.Length || ((i < line.Length - 1) && (line[i] == '\\') && ColorOf(line[i + 1], ref next)))
                {
                    parts.Add(line.Substring(start, i - start));
                    if (colors != null)
                        colors.Add(color);
                    color = next;
                    start = i + 2;
                    i++;
                }
            }
            return parts.ToArray();
        }

        /// <summary>
        /// Changes color and returns true only for a known letter. Any other character leaves color
        /// as it was and returns false.
        /// </summary>
        private bool ColorOf(char c, ref Color color)
        {
            switch (c)
            {
                case 'g': color = Color.Lime; return true;
                case 'b': color = Color.DeepSkyBlue; return true;
                case 'c': color = Color.Cyan; return true;
                case 'r': color = Color.Red; return true;
                case '0': color = listBox1.ForeColor; return true;
            }
            return false;
        }

        private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The background is filled before the index check, so an index outside the items still
            // gets a cleared cell.
            e.Graphics.FillRectangle(Brushes.Black, e.Bounds);
            if (e.Index < 0 || e.Index >= listBox1.Items.Count)
                return;
            System.Collections.Generic.List<Color> colors = new System.Collections.Generic.List<Color>();
            string[] parts = Parse((string)listBox1.Items[e.Index], colors);
            // The font is monospaced: every character, spaces included, is as wide as the others.
            float char_width = TextRenderer.MeasureText(e.Graphics, "0123456789", listBox1.Font, Size.Empty, Flags).Width / 10f;
            int x = e.Bounds.X;
            // n counts the characters before part i, so each part starts at its column times
            // char_width. Example: with char_width 7.2, a part after 5 characters starts at X +
            // 36.
            for (int i = 0, n = 0; i < parts.Length; n += parts[i].Length, i++)
            {
                x = e.Bounds.X + (int)(n * char_width);
                TextRenderer.DrawText(e.Graphics, parts[i], listBox1.Font, new Point(x, e.Bounds.Y), colors[i], Flags);
                x += (int)(parts[i].Length * char_width);
            }
            // Long lines widen the horizontal scroll range.
            if (x - e.Bounds.X > listBox1.HorizontalExtent)
                listBox1.HorizontalExtent = x - e.Bounds.X;
        }

        #region Component Designer generated code

        /// <summary>
        /// OwnerDrawFixed sends every item of height 15 through listBox1_DrawItem. SelectionMode
        /// None means no item is ever selected, so no highlight has to be drawn.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.BackColor = System.Drawing.Color.Black;
            this.listBox1.ForeColor = System.Drawing.Color.LightGray;
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBox1.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
            this.listBox1.HorizontalScrollbar = true;
            this.listBox1.IntegralHeight = false;
            this.listBox1.ItemHeight = 15;
            this.listBox1.Name = "listBox1";
            this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
            // 
            // TerminalControl
            // 
            this.Controls.Add(this.listBox1);
            this.Name = "TerminalControl";
            this.Size = new System.Drawing.Size(748, 164);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListBox listBox1;

        #endregion
    }
}
