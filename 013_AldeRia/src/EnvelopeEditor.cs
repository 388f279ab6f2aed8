using System;
using System.Drawing;
using System.Windows.Forms;
using BraveRia.Schema.SD;
using AldeRia.Utils;

namespace AldeRia
{
    /// <summary>
    /// Edits an axis response curve: the graph with its handles, and under it the editors, a row
    /// for the lower and one for the upper curve (straight, quadratic or cubic, and how far it
    /// bends) and a row with Invert and Reset. OK and Cancel at the right end the in-place edit.
    /// </summary>
    public class EnvelopeEditor : UserControl
    {
        private const int RowHeight = 30;

        private Impl.EnvelopeControl m_graph;
        private Panel m_lowerrow;
        private Panel m_upperrow;
        private Panel m_lastrow;
        private RadioButton[] m_lowertypes;
        private RadioButton[] m_uppertypes;
        private TrackBar m_lower;
        private TrackBar m_upper;
        private CheckBox m_invert;
        private Button m_reset;
        private Button m_ok;
        private Button m_cancel;
        private bool m_editors_visible = true;
        private bool m_btns_visible;
        private bool m_loading;

        /// <summary>
        /// Position in this array matches the button order in each row (straight, quadratic,
        /// cubic); LoadEditors and OnCurveTypeChanged rely on that.
        /// </summary>
        private static readonly Envelope.EnumCurveType[] s_types =
            { Envelope.EnumCurveType.None, Envelope.EnumCurveType.Quadratic, Envelope.EnumCurveType.Cubic };

        public EnvelopeEditor()
        {
            m_graph = new Impl.EnvelopeControl();
            m_lowerrow = new Panel();
            m_upperrow = new Panel();
            m_lastrow = new Panel();
            // The rows must exist before LoadEditors checks their buttons and track bars.
            m_lowertypes = AddCurveRow(m_lowerrow, out m_lower);
            m_uppertypes = AddCurveRow(m_upperrow, out m_upper);
            m_invert = new CheckBox();
            m_invert.Appearance = Appearance.Button;
            m_invert.Image = Properties.Icons.EnvelopeInvert.ToBitmap();
            m_invert.Bounds = new Rectangle(0, 2, 26, 26);
            m_invert.CheckedChanged += new EventHandler(OnInvertChanged);
            m_reset = new Button();
            m_reset.Image = Properties.Icons.EnvelopeReset.ToBitmap();
            m_reset.Bounds = new Rectangle(28, 2, 26, 26);
            m_reset.Click += new EventHandler(OnResetClicked);
            m_lastrow.Controls.Add(m_invert);
            m_lastrow.Controls.Add(m_reset);
            m_ok = new Button();
            m_ok.Image = Properties.Icons.Ok.ToBitmap();
            m_ok.Click += new EventHandler(OnOkClicked);
            m_cancel = new Button();
            m_cancel.Image = Properties.Icons.Cancel.ToBitmap();
            m_cancel.Click += new EventHandler(OnCancelClicked);
            Controls.AddRange(new Control[] { m_graph, m_lowerrow, m_upperrow, m_lastrow, m_ok, m_cancel });
            // Changing Size raises OnSizeChanged, which lays out the rows and hides OK and Cancel,
            // since m_btns_visible starts false.
            Size = new Size(316, 365);
            LoadEditors();
        }

        public event EventHandler<InplaceEditFinishedEventArgs> InplaceFinished;

        public Envelope Envelope
        {
            get { return m_graph.Envelope; }
            set
            {
                // The editors are reloaded so they show the new envelope without writing it back
                // as an edit.
                m_graph.Envelope = value;
                LoadEditors();
            }
        }

        public bool Dirty
        {
            get { return m_graph.Dirty; }
        }

        public bool ShowEditors
        {
            get { return m_editors_visible; }
            set
            {
                m_editors_visible = value;
                ResizeChildControls();
            }
        }

        public bool ShowButtons
        {
            get { return m_btns_visible; }
            set
            {
                m_btns_visible = value;
                ResizeChildControls();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            ResizeChildControls();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// The rows are laid out from the editor's size alone, once it is scaled.
        /// </summary>
        protected override bool ScaleChildren
        {
            // The children are not scaled themselves; ResizeChildControls sets all their bounds
            // from the scaled size.
            get { return false; }
        }

        /// <summary>
        /// Three curve type buttons and the track bar of the curve's bend, 0..65535.
        /// </summary>
        private RadioButton[] AddCurveRow(Panel row, out TrackBar bend)
        {
            Icon[] icons = { Properties.Icons.EnvelopeStraight, Properties.Icons.EnvelopeQuadratic, Properties.Icons.EnvelopeCubic };
            RadioButton[] types = new RadioButton[3];
            for (int i = 0; i < 3; i++)
            {
                types[i] = new RadioButton();
                types[i].Appearance = Appearance.Button;
                types[i].Image = icons[i].ToBitmap();
                // Buttons are 26 wide at 28 steps, so the bend bar starts at 3 * 28 = 84.
                types[i].Bounds = new Rectangle(i * 28, 2, 26, 26);
                types[i].CheckedChanged += new EventHandler(OnCurveTypeChanged);
                row.Controls.Add(types[i]);
            }
            bend = new TrackBar();
            // With AutoSize off, the bar takes the row height that ResizeChildControls gives it.
            bend.AutoSize = false;
            bend.Maximum = 65535;
            // Ticks and page steps of 6554 split 0..65535 into about ten parts, and arrow steps of
            // 655 into about a hundred.
            bend.TickFrequency = 6554;
            bend.LargeChange = 6554;
            bend.SmallChange = 655;
            bend.Location = new Point(3 * 28, 0);
            bend.ValueChanged += new EventHandler(OnBendChanged);
            row.Controls.Add(bend);
            return types;
        }

        private void ResizeChildControls()
        {
            int btnwidth = m_btns_visible ? 32 : 0;
            // The editors take three rows of 30 at the bottom; when they are hidden, the graph
            // gets the full height.
            int editors = m_editors_visible ? 3 * RowHeight : 0;
            int width = Width - btnwidth;

            m_graph.Bounds = new Rectangle(0, 0, width, Height - editors);
            Panel[] rows = { m_lowerrow, m_upperrow, m_lastrow };
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i].Visible = m_editors_visible;
                rows[i].Bounds = new Rectangle(0, Height - editors + i * RowHeight, width, RowHeight);
            }
            // Keeps the width from going negative when the editor is narrower than the 84 of the
            // buttons; a width of 60 gives 0.
            m_lower.Size = new Size(Math.Max(0, width - 3 * 28), RowHeight);
            m_upper.Size = m_lower.Size;

            m_ok.Visible = m_btns_visible;
            m_cancel.Visible = m_btns_visible;
            // OK and Cancel are 32-pixel squares stacked at the right edge; when hidden their size
            // is 0.
            m_ok.Bounds = new Rectangle(width, 0, btnwidth, btnwidth);
            m_cancel.Bounds = new Rectangle(width, btnwidth, btnwidth, btnwidth);
        }

        /// <summary>
        /// Shows the envelope's values in the editors without counting this as an edit.
        /// </summary>
        private void LoadEditors()
        {
            // While this is set, the change handlers do nothing, so showing values never writes
            // them back to the graph.
            m_loading = true;
            // The graph's curve types must be among s_types, or IndexOf gives -1.
            m_lowertypes[Array.IndexOf(s_types, m_graph.LowerCurve)].Checked = true;
            m_uppertypes[Array.IndexOf(s_types, m_graph.UpperCurve)].Checked = true;
            // The track bar stops at 65535, so larger values show as 65535 while the graph keeps
            // its own value.
            m_lower.Value = (int)Math.Min(m_graph.LowerValue, 65535);
            m_upper.Value = (int)Math.Min(m_graph.UpperValue, 65535);
            m_invert.Checked = m_graph.Inverted;
            m_loading = false;
        }

        private void OnCurveTypeChanged(object sender, EventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            // Checking a button unchecks the other buttons in its row and raises this for each of
            // them; only the newly checked one is applied.
            if (m_loading || !button.Checked)
                return;
            // A button that is not in the lower row belongs to the upper row.
            int lower = Array.IndexOf(m_lowertypes, button);
            if (lower >= 0)
                m_graph.LowerCurve = s_types[lower];
            else
                m_graph.UpperCurve = s_types[Array.IndexOf(m_uppertypes, button)];
        }

        private void OnBendChanged(object sender, EventArgs e)
        {
            if (m_loading)
                return;
            if (sender == m_lower)
                m_graph.LowerValue = (uint)m_lower.Value;
            else
                m_graph.UpperValue = (uint)m_upper.Value;
        }

        private void OnInvertChanged(object sender, EventArgs e)
        {
            if (!m_loading)
                m_graph.Inverted = m_invert.Checked;
        }

        private void OnResetClicked(object sender, EventArgs e)
        {
            // The graph is reset first, and then the editors are reloaded to show its values.
            m_graph.ResetEnvelope();
            LoadEditors();
        }

        private void OnOkClicked(object sender, EventArgs e)
        {
            // OK and Cancel only report the choice; the owner applies or discards the edit.
            if (InplaceFinished != null)
                InplaceFinished(this, new InplaceEditFinishedEventArgs(true));
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            if (InplaceFinished != null)
                InplaceFinished(this, new InplaceEditFinishedEventArgs(false));
        }
    }
}
