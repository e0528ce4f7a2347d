// Stand-in for Hardware, the handheld's soft input panel library. This machine has no soft input
// panel: it is never enabled, has no height and never changes.
using System;

public class Hardware
{
	public event EventHandler SIPChanged;

	public bool SIPEnabled
	{
		get { return false; }
	}

	public int SIPHeight
	{
		get { return 0; }
	}
}
