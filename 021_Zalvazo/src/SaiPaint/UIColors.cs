using System.Drawing;

namespace SaiPaint
{
    /// <summary>
    /// Colours and brushes of the editor, made from the system colours; UpdateColors remakes them
    /// when the system colours change.
    /// </summary>
    public class UIColors
    {
        public static readonly UIColors instance = new UIColors();

        private SolidBrush m_cellBackground;
        private Brush m_windowBlendBrush;
        private Brush m_windowBlendBrushLess;
        private Brush m_bandHighlight;
        private Color m_toolStripLight;
        private Color m_toolStripDark;

        private UIColors()
        {
            UpdateColors();
        }

        public void UpdateColors()
        {
            m_cellBackground = new SolidBrush(SystemColors.Window);
            // Washes over drawn data: half and a quarter of the window colour.
            m_windowBlendBrush = new SolidBrush(Color.FromArgb(128, SystemColors.Window));
            m_windowBlendBrushLess = new SolidBrush(Color.FromArgb(64, SystemColors.Window));
            m_bandHighlight = new SolidBrush(Color.FromArgb(96, SystemColors.Highlight));
            m_toolStripLight = SystemColors.ControlLightLight;
            m_toolStripDark = SystemColors.Control;
        }

        public static SolidBrush CellBackground { get { return instance.m_cellBackground; } }
        public static Brush WindowBlendBrush { get { return instance.m_windowBlendBrush; } }
        public static Brush WindowBlendBrushLess { get { return instance.m_windowBlendBrushLess; } }
        public static Brush BandHighlight { get { return instance.m_bandHighlight; } }
        public static Color ToolStripLight { get { return instance.m_toolStripLight; } }
        public static Color ToolStripDark { get { return instance.m_toolStripDark; } }
    }
}
