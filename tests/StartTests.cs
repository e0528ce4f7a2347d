/*
 * Starts the program on a fresh database and checks the main form's title, buttons, menus and the
 * registry key it creates. It then picks the week period in the diary and closes the program. A
 * restart on the same database shows the period stored in PREFS and loaded back into
 * var_prefitestperiod.
 */
using System.Linq;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsTheMainScreenAndKeepsWhatItSaved()
		{
			using (Diary diary = new Diary())
			{
				Assert.Equal("DiabeticDiary", diary.Main.Text);
				Assert.Equal(new[] { "New Test", "Medications", "View Diary", "Test Times", "Statistics", "Exercises", "Prefs" },
					diary.Main.Controls.OfType<CEnhancedButton>().Select(b => b.Text).ToArray());
				Assert.Equal(new[] { "New Test", "Options" }, diary.Main.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());
				Assert.Equal(new[] { "Preferences", "About", "Register", "Exit" }, diary.Main.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());
				Assert.NotNull(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Diary.Key));
				diary.Click("_btnviewdiary");
				diary.Click("_btntestweek");
			}
			// The first program has closed by now, so PREFS holds the saved period 1.
			Assert.Equal(1L, Diary.Scalar("SELECT DIARYPERIOD FROM PREFS"));
			using (Diary diary = new Diary(false))
				Assert.Equal("1", diary.Var("var_prefitestperiod"));
		}
	}
}
