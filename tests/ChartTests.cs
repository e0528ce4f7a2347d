/*
 * Tests of the statistics form and of the chart it opens, driven through the Diary helper. At
 * builds result times as text, counted back from today, so the tests do not rest on the day they
 * run. Tap raises a form's MouseUp by calling the protected OnMouseUp, which the chart form turns
 * into its mouseup sub with the point's coordinates as text. Pixel reads the private bitmap that
 * the form's line and drawString paint on and OnPaint copies to the screen. The chart tests write
 * their rows in one Diary and then run the program in a second one built with false.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Tests
{
	public class ChartTests
	{
		private static readonly DateTime Today = DateTime.Today;

		/// <summary>
		/// Gives the day daysAgo before today at the given hour, in the yyyy-MM-dd HH:mm form of
		/// the inserted rows: At(1, 19) is yesterday at 19:00.
		/// </summary>
		private static string At(int daysAgo, int hour)
		{
			return Today.AddDays(-daysAgo).AddHours(hour).ToString("yyyy-MM-dd HH:mm");
		}

		/// <summary>
		/// Taps the chart at a point, as a pen on the handheld does.
		/// </summary>
		public static void Tap(Diary diary, int x, int y)
		{
			CEnhancedForm chart = diary.Get<CEnhancedForm>("_frmchart");
			// OnMouseUp is protected, so reflection calls it, inside diary.Do.
			diary.Do(() => typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) }));
		}

		public static Color Pixel(Diary diary, int x, int y)
		{
			CEnhancedForm chart = diary.Get<CEnhancedForm>("_frmchart");
			// surface is private; reading it checks what the program drew without capturing the
			// screen.
			Bitmap surface = (Bitmap)typeof(CEnhancedForm).GetField("surface", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
			return diary.Do(() => surface.GetPixel(x, y));
		}

		[Fact]
		public void StatisticsAreCheckedAndSavedAndOpenTheChart()
		{
			using (Diary diary = new Diary())
			{
				// Four results on three days, of test types 2, 2, 6 and 1.
				Diary.Sql("INSERT INTO DIARY (TestDateTime, Result, Notes, TestType) VALUES ('" + At(2, 10) + "', 7, '', 2), ('" + At(1, 10) + "', 5, '', 2), ('" + At(1, 19) + "', 9, '', 6), ('" + At(0, 7) + "', 12, '', 1)");
				diary.Click("_btnstats");
				ComboBox tests = diary.Get<ComboBox>("_cbostatstesttype");
				ComboBox types = diary.Get<ComboBox>("_cbocharttypes");
				ControlsExDevice.DateTimePicker from = diary.Get<ControlsExDevice.DateTimePicker>("_dtpcharttimefrom");
				ControlsExDevice.DateTimePicker to = diary.Get<ControlsExDevice.DateTimePicker>("_dtpcharttimeto");
				Assert.Equal(9, tests.Items.Count);
				Assert.Equal("ALL TESTS", tests.Items[0]);
				Assert.Equal(new object[] { "Daily Average", "Weekly Average", "Daily Hi/Lo", "Weekly Hi/Lo" }, new object[] { types.Items[0], types.Items[1], types.Items[2], types.Items[3] });
				// The pickers start at the start of two days ago and of today.
				Assert.Equal(Today.AddDays(-2).Ticks, (long)from.Value);
				Assert.Equal(Today.Ticks, (long)to.Value);

				// To one day before From makes OK show the message checked below.
				diary.Do(() => to.Value = from.Value - TimeSpan.TicksPerDay);
				Assert.Equal("From Time must be before To Time", diary.Answering(() => diary.Get<MenuItem>("_mnustatsok").PerformClick()));
				diary.Click("_btnstatsdatereset");
				Assert.Equal(Today.Ticks, (long)to.Value);
				// Chart type 2 is Daily Hi/Lo by the list checked above; OK saves both choices in
				// PREFS.
				diary.Do(() => { types.SelectedIndex = 2; tests.SelectedIndex = 3; });
				diary.Click("_mnustatsok");
				Assert.Equal("2|3", Diary.Scalar("SELECT CHARTCHARTTYPE || '|' || CHARTTESTTYPE FROM PREFS"));
				// Reset also forgets the date that the user changed before it.
				Assert.Equal(new[] { 0.0, 0.0 }, new[] { (double)Diary.Scalar("SELECT CHARTSTARTDATE FROM PREFS"), (double)Diary.Scalar("SELECT CHARTENDDATE FROM PREFS") });
				// OK opens the chart; closing it leaves the statistics form shown.
				Assert.True(diary.Do(() => diary.Get<Form>("_frmchart").Visible));
				diary.Do(() => diary.Get<Form>("_frmchart").Close());
				Assert.True(diary.Do(() => diary.Get<Form>("_frmstats").Visible));
				diary.Do(() => from.Value = Today.AddDays(-1).Ticks);
				diary.Click("_mnustatsok");
				// Only the date that the user changed is kept.
				Assert.Equal(new[] { Today.AddDays(-1).Ticks, 0.0 }, new[] { (double)Diary.Scalar("SELECT CHARTSTARTDATE FROM PREFS"), (double)Diary.Scalar("SELECT CHARTENDDATE FROM PREFS") });
				diary.Do(() => diary.Get<Form>("_frmchart").Close());
				// Cancel hides the statistics form; opening it again still lists four chart types.
				diary.Click("_mnustatscancel");
				Assert.False(diary.Do(() => diary.Get<Form>("_frmstats").Visible));
				diary.Click("_btnstats");
				Assert.Equal(4, types.Items.Count);
			}
		}

		[Fact]
		public void ChartShowsDailyAveragesAgainstTheTarget()
		{
			using (Diary diary = new Diary())
			{
				// The PREFS row's seventh and eighth values, 4 and 10, are the low and high
				// targets that the scale and lines below use.
				Diary.Sql("INSERT INTO DIARY (TestDateTime, Result, Notes, TestType) VALUES ('" + At(2, 10) + "', 7, '', 2), ('" + At(1, 10) + "', 5, '', 2), ('" + At(1, 19) + "', 9, '', 6), ('" + At(0, 7) + "', 12, '', 1); INSERT INTO PREFS VALUES (0, 0, 0, 0, 0, 0, 4, 10, 0)");
			}
			using (Diary diary = new Diary(false))
			{
				diary.Click("_btnstats");
				diary.Click("_mnustatsok");
				Assert.Equal("1/1", diary.Get<Label>("_lblchartpage").Text);
				Assert.False(diary.Get<Button>("_bntchartnext").Visible);
				// The scale runs from 90% of the low target to 110% of the highest average.
				double bottom = Screen.PrimaryScreen.Bounds.Height - 82, step = bottom / (13.2 - 3.6);
				Func<double, int> y = result => (int)(bottom - step * (result - 3.6));
				// The target lines cross x 100 at 4 and 10; the one at 4 is compared with a fixed
				// ARGB value.
				Assert.Equal(-16743936, Pixel(diary, 100, y(4)).ToArgb());
				Assert.Equal(Color.Red.ToArgb(), Pixel(diary, 100, y(10)).ToArgb());
				// x 39 is the second day's point, yesterday's average of 7, which the Tap below
				// names by its day in invariant MM/dd/yyyy and its value to one decimal.
				Assert.Equal(Color.Black.ToArgb(), Pixel(diary, 39, y(7)).ToArgb());
				// The point of today's 12 is checked for red one pixel above its place.
				Assert.Equal(Color.Red.ToArgb(), Pixel(diary, 43, y(12) - 1).ToArgb());
				Tap(diary, 39, y(7));
				Assert.Equal(Today.AddDays(-1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + ": 7.0", diary.Get<Label>("_lblchartpressedpoint").Text);
			}
		}

		[Fact]
		public void TappingAPointOfALaterPageNamesItsDay()
		{
			using (Diary diary = new Diary())
			{
				// A result thirty days ago and one yesterday, with the same targets as above, give
				// a chart of two pages.
				Diary.Sql("INSERT INTO DIARY (TestDateTime, Result, Notes, TestType) VALUES ('" + At(30, 10) + "', 6, '', 2), ('" + At(1, 10) + "', 8, '', 2); INSERT INTO PREFS VALUES (0, 0, 0, 0, 0, 0, 4, 10, 0)");
			}
			using (Diary diary = new Diary(false))
			{
				diary.Click("_btnstats");
				diary.Click("_mnustatsok");
				Assert.Equal("1/2", diary.Get<Label>("_lblchartpage").Text);
				// Days without results are left out.
				Assert.Equal(diary.Get<Form>("_frmchart").BackColor.ToArgb(), Pixel(diary, 38, Screen.PrimaryScreen.Bounds.Height - 83).ToArgb());
				diary.Click("_bntchartnext");
				Assert.Equal("2/2", diary.Get<Label>("_lblchartpage").Text);
				// Day 29 is the second of page 2; the scale runs from 3.6 to 11.
				double bottom = Screen.PrimaryScreen.Bounds.Height - 82;
				// x is 30 + 6 + 3, the second day's place, as at 39 in the test above; y is the
				// average 8 on this page's scale.
				Tap(diary, 30 + 6 + 3, (int)(bottom - bottom / (11 - 3.6) * (8 - 3.6)));
				Assert.Equal(Today.AddDays(-1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + ": 8.0", diary.Get<Label>("_lblchartpressedpoint").Text);
				// Prev goes back to the first page.
				diary.Click("_btnchartprev");
				Assert.Equal("1/2", diary.Get<Label>("_lblchartpage").Text);
			}
		}
	}
}
