using System;
using System.Windows.Forms;

using BraveRia.Schema.SD;

namespace AldeRia
{
	/// <summary>
	/// The strip of timed commands that TemporalCommandDialog embeds: a name box on top (hidden by
	/// the dialog, which has its own), the strip, and its scroll bar below.
	/// </summary>
	public class TemporalCommandEditor : UserControl
	{
		private CommandTemporal							m_cmd		= CommandTemporal.CreateNode(null);
		private TextBox									m_name		= new TextBox();
		private HScrollBar								m_scroll	= new HScrollBar();
		private Impl.TemporalCommandControl				m_temporal	= new Impl.TemporalCommandControl();
		private bool									m_name_visible	= true;
		private int										m_name_height	= 20;

		public TemporalCommandEditor()
		{
			m_temporal.Name					= "m_temporal";
			m_name.Name						= "m_name";
			m_scroll.Name					= "m_scroll";
			m_temporal.ScrollBar			= m_scroll;
			Controls.Add(m_temporal);
			Controls.Add(m_name);
			Controls.Add(m_scroll);
		}

		/// <summary>
		/// The name row takes NameHeight at the top (nothing when hidden), the scroll bar the bottom
		/// and the strip the rest.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			int								top			= m_name_visible ? m_name_height : 0;

			m_name.SetBounds(0, 0, ClientSize.Width, m_name_height);
			m_scroll.SetBounds(0, ClientSize.Height - m_scroll.Height, ClientSize.Width, m_scroll.Height);
			m_temporal.SetBounds(0, top, ClientSize.Width, ClientSize.Height - top - m_scroll.Height);
			base.OnLayout(e);
		}

		/// <summary>
		/// Reading writes the strip and the name into the command; setting loads both from it.
		/// </summary>
		public CommandTemporal Command
		{
			get {
				m_temporal.SaveData(m_cmd);
				m_cmd.Name					= m_name.Text;
				m_cmd.DownSaveFlag(true);
				return m_cmd;
			}
			set {
				m_cmd						= value;
				m_name.Text					= m_cmd.Name;
				m_temporal.LoadData(m_cmd);
			}
		}

		public CommandList CommandList
		{
			get { return m_temporal.CommandList; }
			set { m_temporal.CommandList	= value; }
		}

		public string DoNothingName
		{
			get { return m_temporal.DoNothingName; }
			set { m_temporal.DoNothingName	= value; }
		}

		public bool ShowName
		{
			// Kept apart: Visible reads false until the editor itself is shown.
			get { return m_name_visible; }
			set {
				m_name_visible = m_name.Visible	= value;
				PerformLayout();
			}
		}

		public int NameHeight
		{
			get { return m_name_height; }
			set {
				m_name_height				= value;
				PerformLayout();
			}
		}

		/// <summary>
		/// True moves focus to the name box, false to the strip.
		/// </summary>
		public bool NameFocus
		{
			get { return m_name.Focused; }
			set {
				if (value) {
					m_name.Focus();
				} else {
					m_temporal.Focus();
				}
			}
		}

		/// <summary>
		/// This editor has no OK and Cancel buttons: the dialog that holds it has them, and turns
		/// them off here.
		/// </summary>
		public bool ShowButtons { get; set; }
	}
}
