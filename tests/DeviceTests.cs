/*
 * Tests that drive the program through the display itself: Press sends real key presses with
 * xdotool, which HardKeys' message filter takes as hardware keys when they are arrows or Enter in
 * a form that is not modal. The first test walks the main buttons and the diary table with those
 * keys and checks focus, the current cell and the forms that open. The second changes form heights
 * and checks where the program's Resize subs put the bottom buttons and that the chart is redrawn.
 * Each key press is followed by a 300 ms wait for the program to handle it.
 */
using System.Drawing;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Tests
{
	public class DeviceTests
	{
		/// <summary>
		/// Presses a key of the display's keyboard, whose arrows and Enter are the hardware keys.
		/// </summary>
		public static void Press(Diary diary, string key)
		{
			// xdotool's key command takes X key names such as Return, Down or Left; WaitForExit
			// makes sure the key is sent before the wait starts.
			System.Diagnostics.Process.Start("xdotool", "key " + key).WaitForExit();
			diary.Wait(300);
		}

		[Fact]
		public void HardwareKeysMoveOverTheMainButtonsAndTheDiary()
		{
			using (Diary diary = new Diary())
				Diary.Sql("INSERT INTO DIARY (TestDateTime, Result, Notes, TestType) VALUES ('2026-01-02 08:00', 6.5, '', 1), ('2026-01-03 08:00', 7.5, '', 1), ('2026-01-04 08:00', 8.5, '', 1); INSERT INTO PREFS VALUES (0, 3, 0, 0, 0, 0, 4, 8, 0)");
			using (Diary diary = new Diary(false))
			{
				// Enter presses the button that was tapped last; Down from Prefs goes to Medications.
				diary.Click("_btnprefs");
				diary.Click("_mnuprefsok");
				Press(diary, "Return");
				Assert.True(diary.Do(() => diary.Get<Form>("_frmprefs").Visible));
				diary.Click("_mnuprefsok");
				Press(diary, "Down");
				Assert.True(diary.Do(() => diary.Get<Button>("_btnmeds").Focused));
				// Three more Downs from Medications end on Prefs.
				Press(diary, "Down");
				Press(diary, "Down");
				Press(diary, "Down");
				Assert.True(diary.Do(() => diary.Get<Button>("_btnprefs").Focused));
				Press(diary, "Up");
				Press(diary, "Left");
				Assert.True(diary.Do(() => diary.Get<Button>("_btnstats").Focused));
				Press(diary, "Up");
				Press(diary, "Return");
				Assert.True(diary.Do(() => diary.Get<Form>("_frmdiary").Visible));
				CEnhancedTable table = diary.Get<CEnhancedTable>("_tbldiary");
				diary.Wait(300);
				// HardKeys swallows arrows pressed in a DataGrid, so the grid does not move on its
				// own; three Downs and an Up leave the current cell at row 1, column 1 through the
				// program's sub alone.
				Press(diary, "Down");
				Press(diary, "Down");
				Press(diary, "Down");
				Press(diary, "Up");
				Assert.Equal(new DataGridCell(1, 1), table.CurrentCell);
				// Enter on that row opens the test form with its result, 7.5.
				Press(diary, "Return");
				Assert.True(diary.Do(() => diary.Get<Form>("_frmtest").Visible));
				Assert.Equal("7.5", diary.Get<TextBox>("_txttestresult").Text);
				// A message box keeps its Enter.
				diary.Do(() => diary.Get<TextBox>("_txttestresult").Text = "");
				// Begin starts the OK click without waiting on it, and Until waits for diary.Box;
				// the filter passes on keys of a modal form or of a window without a Control, so
				// this Enter reaches the box and the click can finish.
				System.IAsyncResult done = diary.Begin(() => diary.Get<MenuItem>("_mnutestok").PerformClick());
				Diary.Until(() => diary.Box);
				Press(diary, "Return");
				Diary.Until(() => done.IsCompleted);
			}
		}

		[Fact]
		public void ScreenChangesMoveTheBottomButtonsAndRedrawTheChart()
		{
			using (Diary diary = new Diary())
			{
				// The bottom buttons' top is the screen height less 52 and 24, whatever the form's
				// height.
				int bottom = Screen.PrimaryScreen.Bounds.Height - 52 - 24;
				Form main = diary.Get<Form>("_frmmain");
				// Moving Prefs away and shrinking the form raises Resize, after which Prefs is
				// back at the bottom.
				diary.Do(() => { diary.Get<Button>("_btnprefs").Top = 200; main.Height -= 10; });
				Assert.Equal(bottom, diary.Get<Button>("_btnprefs").Top);
				diary.Click("_mnuregister");
				// Growing the form with the register form open puts both its buttons at the same
				// bottom.
				diary.Do(() => main.Height += 10);
				Assert.Equal(bottom, diary.Get<Button>("_btnregisterok").Top);
				Assert.Equal(bottom, diary.Get<Button>("_btnregistercancel").Top);
				diary.Click("_btnregistercancel");

				diary.Click("_btnstats");
				diary.Click("_mnustatsok");
				Form chart = diary.Get<Form>("_frmchart");
				// Blanking the page label and resizing the chart form brings 1/1 back, so the
				// chart is drawn again.
				diary.Do(() => { diary.Get<Label>("_lblchartpage").Text = ""; chart.Height -= 10; });
				Assert.Equal("1/1", diary.Get<Label>("_lblchartpage").Text);
			}
		}
	}
}
