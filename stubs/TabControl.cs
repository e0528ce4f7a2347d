// Stand-in for TabControl, the handheld's tab library, which no registry serves. It hands the
// work on to System.Windows.Forms.TabControl.
using System.Drawing;
using System.Windows.Forms;

namespace TabControl
{
	public class TabControl
	{
		private System.Windows.Forms.TabControl tabs = new System.Windows.Forms.TabControl();

		public TabControl(object form, int left, int top, int width, int height)
		{
			tabs.SetBounds(left, top, width, height);
			((Control)form).Controls.Add(tabs);
		}

		public void AddTabPage(string text)
		{
			tabs.TabPages.Add(text);
		}

		/// <summary>
		/// Moves the control onto the page at the given place.
		/// </summary>
		public void AddControl(object control, int page, int left, int top)
		{
			Control c = (Control)control;
			tabs.TabPages[page].Controls.Add(c);
			c.Location = new Point(left, top);
		}

		public void SetColor(int page, Color color)
		{
			tabs.TabPages[page].BackColor = color;
		}

		public int SelectedIndex
		{
			get { return tabs.SelectedIndex; }
			set { tabs.SelectedIndex = value; }
		}
	}
}
