// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the handheld's soft keyboard, which this
// machine does not have.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		public bool Enabled;
	}
}
