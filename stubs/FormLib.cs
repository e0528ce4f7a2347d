// Stand-in for FormLib, the handheld library that reaches a form's properties and its Resize
// event, which no registry serves.
using System;
using System.Windows.Forms;

namespace FormLib
{
	public class FormLib
	{
		private Form form;

		public event EventHandler Resize;

		public FormLib(Form form, object program)
		{
			this.form = form;
			// Like the device libraries, the sender is {this, event name}.
			form.Resize += delegate
			{
				if (Resize != null)
					Resize(new object[] { this, "Resize" }, null);
			};
		}

		public bool MinimizeBox
		{
			get { return form.MinimizeBox; }
			set { form.MinimizeBox = value; }
		}
	}
}
