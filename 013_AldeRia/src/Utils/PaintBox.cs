namespace AldeRia.Utils
{
    using System.Drawing;

    /// <summary>
    /// The colours of one kind of action cap: Highlight for the lit bevel and the face of a normal
    /// action, Normal for the face of a macro action (the background colour, by which ActionBlock-
    /// Control's DrawData knows whether to rebuild it), Shadow for the dark bevel and the outlines.
    /// </summary>
    public sealed class PaintBox
    {
        /// <summary>
        /// One colour with its brush and pen.
        /// </summary>
        public sealed class Paint
        {
            private Color m_color;
            private SolidBrush m_brush;
            private Pen m_pen;

            public Paint(Color color)
            {
                m_color = color;
                m_brush = new SolidBrush(color);
                m_pen = new Pen(color);
            }

            public Color Color { get { return m_color; } }
            public Brush Brush { get { return m_brush; } }
            public Pen Pen { get { return m_pen; } }
        }

        private Paint m_normal;
        private Paint m_highlight;
        private Paint m_shadow;

        /// <summary>
        /// The fourth colour, that of the text, is drawn with the system text brush instead.
        /// </summary>
        public PaintBox(Color highlight, Color normal, Color shadow, Color text)
        {
            m_highlight = new Paint(highlight);
            m_normal = new Paint(normal);
            m_shadow = new Paint(shadow);
        }

        public Paint Normal { get { return m_normal; } }
        public Paint Highlight { get { return m_highlight; } }
        public Paint Shadow { get { return m_shadow; } }
    }
}
