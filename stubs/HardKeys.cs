// Stand-in for HardKeys, the handheld's hardware keys library. On this machine the keyboard's
// arrow keys and Enter, pressed in any form of the program, are the hardware keys.
using System;
using System.Windows.Forms;

public class HardKeys : IMessageFilter
{
	private const int WM_KEYDOWN = 0x100;

	public int KeyPressed;
	public int KeyUp = (int)Keys.Up;
	public int KeyDown = (int)Keys.Down;
	public int KeyLeft = (int)Keys.Left;
	public int KeyRight = (int)Keys.Right;
	public int KeyEnter = (int)Keys.Enter;

	public event EventHandler HardKeyPressed;

	public HardKeys(Form form, bool b1, bool b2, bool b3)
	{
		Application.AddMessageFilter(this);
		form.Disposed += delegate { Application.RemoveMessageFilter(this); };
	}

	/// <summary>
	/// Raises HardKeyPressed for the arrow keys and Enter pressed in a form of the program; a
	/// dialog such as a message box keeps its keys. A button or a table, with the cell it edits,
	/// does not handle such a key a second time; text boxes and the other controls keep theirs.
	/// </summary>
	public bool PreFilterMessage(ref Message m)
	{
		int key = (int)m.WParam;
		Control target = Control.FromHandle(m.HWnd);
		if (m.Msg != WM_KEYDOWN || (key != KeyUp && key != KeyDown && key != KeyLeft && key != KeyRight && key != KeyEnter)
			|| target == null || target.FindForm() == null || target.FindForm().Modal)
			return false;
		KeyPressed = key;
		if (HardKeyPressed != null)
			HardKeyPressed(new object[] { this, "HardKeyPressed" }, null);
		for (Control c = target; c != null; c = c.Parent)
			if (c is ButtonBase || c is DataGrid)
				return true;
		return false;
	}
}
