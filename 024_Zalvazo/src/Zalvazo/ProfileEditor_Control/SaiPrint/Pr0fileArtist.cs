using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using BraveRia;
using BraveRia.Schema.SD;

namespace SaiPrint
{
	/// <summary>
	/// Lays out a profile for printing: for each shift state, its controls and the commands
	/// assigned to them, over as many pages as needed, each with its page number.
	/// </summary>
	public class Pr0fileArtist
	{
		private String	m_pageNumberString = "Page";
		private String	m_mouseString = "Mouse";
		private String	m_mouseXString = "Mouse X";
		private String	m_mouseYString = "Mouse Y";
		private String	m_documentName = "Profile";

		// Each line: its indent level (0 title, 1 shift, 2 control) and its text
		private List<KeyValuePair<int, String>>	m_lines = new List<KeyValuePair<int, String>>();
		private int		m_nextLine;
		private int		m_page;

		public String PageNumberString
		{
			get { return m_pageNumberString; }
			// A null value keeps the current text, so these strings are never null.
			set { m_pageNumberString = value ?? m_pageNumberString; }
		}

		public String MouseString
		{
			get { return m_mouseString; }
			set { m_mouseString = value ?? m_mouseString; }
		}

		public String MouseXString
		{
			get { return m_mouseXString; }
			set { m_mouseXString = value ?? m_mouseXString; }
		}

		public String MouseYString
		{
			get { return m_mouseYString; }
			set { m_mouseYString = value ?? m_mouseYString; }
		}

		public String DocumentName
		{
			get { return m_documentName; }
			set { m_documentName = value ?? m_documentName; }
		}

		/// <summary>
		/// Builds the lines of a profile's controller.
		/// </summary>
		internal void SetProfileData(Profile profile, Controller controller)
		{
			m_lines.Clear();
			// This may be null. Controls then list no command names, only mouse axes.
			CommandList commands = profile.FindChild(CommandList.StaticTag) as CommandList;

			Add(0, m_documentName + ": " + profile.Name);
			ShiftList shifts = controller.FindChild(ShiftList.StaticTag) as ShiftList;
			// Without a shift list, only the title line prints.
			if (shifts == null)
				return;

			foreach (Base shiftBase in shifts)
			{
				Shift shift = shiftBase as Shift;
				if (shift == null)
					continue;

				Add(1, shift.Name);
				AssignmentList assignments = shift.FindChild(AssignmentList.StaticTag) as AssignmentList;
				if (assignments != null)
					AddControls(assignments, commands);
			}
		}

		private void AddControls(Base parent, CommandList commands)
		{
			foreach (Base node in parent)
			{
				NodeControl control = node as NodeControl;
				if (control == null)
					continue;

				List<String> assigned = new List<String>();
				ControlAxis axis = control as ControlAxis;
				if (axis != null && axis.RoleType == PersistRole.EnumRoleType.mouseaxisx)
					assigned.Add(m_mouseString + " " + m_mouseXString);
				if (axis != null && axis.RoleType == PersistRole.EnumRoleType.mouseaxisy)
					assigned.Add(m_mouseString + " " + m_mouseYString);

				Bands bands = control.FindChild(Bands.StaticTag) as Bands;
				if (bands != null)
				{
					foreach (Base b in bands)
					{
						Band band = b as Band;
						// A band whose command is not in the list adds nothing.
						Command command = (band == null || commands == null) ? null : commands.GetCommand(band.Command);
						if (command != null)
							assigned.Add(command.Name);
					}
				}

				// The copies in a shift take their name from the control list's control
				String name = control.Name ?? (control.Template == null ? null : control.Template.Name);
				// Add turns a null result into empty text. A control with neither name still gets
				// its line, starting at the colon when it has assignments.
				Add(2, name + (assigned.Count > 0 ? ":  " + String.Join(", ", assigned.ToArray()) : ""));
				// Nested controls follow their parent at the same level 2 indent.
				AddControls(control, commands);
			}
		}

		private void Add(int level, String text)
		{
			m_lines.Add(new KeyValuePair<int, String>(level, text ?? ""));
		}

		internal void BeginPrint(object sender, PrintEventArgs e)
		{
			// Reset so that each print run of a document starts at the first line and page 1.
			m_nextLine = 0;
			m_page = 0;
		}

		/// <summary>
		/// Draws the lines that fit on one page, then the page number at its foot.
		/// </summary>
		internal void PrintPage(object sender, PrintPageEventArgs e)
		{
			Rectangle	margins = e.MarginBounds;
			m_page++;

			using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
			using (Font bold = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold))
			{
				// Every line is spaced by the bold font's height, the 10 pt lines too.
				float	lineHeight = bold.GetHeight(e.Graphics);
				float	y = margins.Top;
				// Two line heights are kept free at the foot. The page number is drawn one line
				// height above the bottom margin.
				float	bottom = margins.Bottom - 2 * lineHeight;

				while (m_nextLine < m_lines.Count && y + lineHeight <= bottom)
				{
					KeyValuePair<int, String> line = m_lines[m_nextLine++];
					// Levels 0 and 1 are bold. Each level indents 20 units, so a level 2 line
					// starts 40 past the left margin.
					e.Graphics.DrawString(line.Value, line.Key < 2 ? bold : font, Brushes.Black, margins.Left + line.Key * 20, y);
					y += lineHeight;
				}

				String	number = m_pageNumberString + " " + m_page;
				SizeF	size = e.Graphics.MeasureString(number, font);
				e.Graphics.DrawString(number, font, Brushes.Black, margins.Left + (margins.Width - size.Width) / 2, margins.Bottom - lineHeight);
			}
			e.HasMorePages = m_nextLine < m_lines.Count;
		}
	}
}
