/*
 * Opens the test times screen and checks its eight default rows. It then edits one row: choosing
 * the row loads its name and times, and closing checks the name and the order of the times before
 * saving to TESTTYPES. Cancel leaves editing, and a later close hides the form.
 */
using System;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Tests
{
	public class TestTimesTests
	{
		[Fact]
		public void TestTimesAreCheckedAndSaved()
		{
			using (Diary diary = new Diary())
			{
				CEnhancedForm times = diary.Get<CEnhancedForm>("_frmtesttimes");
				CEnhancedTable table = diary.Get<CEnhancedTable>("_tbltesttimes");
				TextBox name = diary.Get<TextBox>("_txttesttimesname");
				ControlsExDevice.DateTimePicker from = diary.Get<ControlsExDevice.DateTimePicker>("_dtptesttimefrom");
				ControlsExDevice.DateTimePicker to = diary.Get<ControlsExDevice.DateTimePicker>("_dtptesttimeto");
				diary.Click("_btntesttimes");
				// The grid is read only after this pause.
				diary.Wait(400);
				Assert.Equal("Night 00:00:00 06:00:00", diary.Do(() => table.GetCell("Type", 0, true) + " " + table.GetCell("From", 0, true) + " " + table.GetCell("To", 0, true)));
				Assert.Equal(8, table.dataTable.Rows.Count);

				// Row 2 is After Breakfast, starting at 08:00, saved below as TestID 2.
				diary.Do(() => table.CurrentCell = new DataGridCell(2, 1));
				Assert.Equal("After Breakfast", name.Text);
				Assert.Equal(new TimeSpan(8, 0, 0), new DateTime((long)from.Value).TimeOfDay);
				Assert.True(diary.Do(() => to.Visible));
				diary.Do(() => name.Text = "");
				Assert.Equal("Please enter a Type for this test", diary.Answering(() => times.Close()));
				// From is set one hour after To, which is refused.
				diary.Do(() => { name.Text = "Mid-morning"; from.Value = to.Value + TimeSpan.TicksPerHour; });
				Assert.Equal("From Time must be before To Time", diary.Answering(() => times.Close()));
				// From is set to To minus 2 hours 30 minutes; with To at 11:00 this gives 08:30,
				// and closing saves it.
				diary.Do(() => { from.Value = to.Value - 2 * TimeSpan.TicksPerHour - 30 * TimeSpan.TicksPerMinute; times.Close(); });
				Assert.Equal("Mid-morning|08:30:00|11:00:00", Diary.Scalar("SELECT TestName || '|' || TimeFrom || '|' || TimeTo FROM TESTTYPES WHERE TestID = 2"));
				Assert.False(diary.Do(() => to.Visible));
				Assert.Equal("Mid-morning", diary.Do(() => table.GetCell("Type", 2, true)));

				diary.Do(() => table.CurrentCell = new DataGridCell(3, 1));
				Assert.Equal("Before Lunch", name.Text);
				// With Before Lunch loaded, cancel hides the edit boxes without saving.
				diary.Click("_btntesttimescancel");
				Assert.False(diary.Do(() => name.Visible));
				diary.Do(() => times.Close());
				Assert.False(diary.Do(() => times.Visible));
			}
		}
	}
}
