/*
 * Calls the program's subs directly through htSubs, the table of delegates it keeps by sub name.
 * Every argument is passed as a string and each result is read as a string. Call builds a function
 * to run later: through Do via Sub for a plain result, or through Answering when the sub shows a
 * message box. The last test drives the stats screen and reads the chart fields with Diary.Var.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dbasic;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules that the jobs rest on, called through htSubs as the program calls its subs.
	/// </summary>
	public class RuleTests
	{
		private static Func<string> Call(Diary diary, string name, params string[] args)
		{
			// DynamicInvoke spreads the string array over the delegate's parameters, and the
			// result is cast to string.
			Delegate sub = (Delegate)diary.Program.htSubs[name];
			return () => (string)sub.DynamicInvoke(args);
		}

		private static string Sub(Diary diary, string name, params string[] args)
		{
			return diary.Do(Call(diary, name, args));
		}

		[Fact]
		public void DatesAndTicksConvert()
		{
			using (Diary diary = new Diary())
			{
				DateTime when = new DateTime(2026, 3, 4, 5, 6, 0);
				// The ticks are passed as the text of a long.
				Assert.Equal("2026-03-04 05:06", Sub(diary, "_tickstodbdateformat", when.Ticks.ToString()));
				Assert.Equal("05:06:00", Sub(diary, "_tickstodbtimeformat", when.Ticks.ToString()));
				// The ticks come back as the text of a double.
				Assert.Equal(when.Ticks, double.Parse(Sub(diary, "_dbdateformattoticks", "2026-03-04 05:06")), 1000.0);
				// With no time, the sub gives the ticks of midnight on that day.
				Assert.Equal(when.Date.Ticks, double.Parse(Sub(diary, "_dbdateformattoticksnotime", "2026-03-04 05:06")), 1000.0);
				// "false" leaves out the time, and the date shows as month 03, day 04 and a
				// two-digit year.
				Assert.Equal("03/04/26", Sub(diary, "_dbdatetodisplaydate", "2026-03-04 05:06", "false"));
				Assert.Equal("03/04/26 05:06", Sub(diary, "_dbdatetodisplaydate", "2026-03-04 05:06", "true"));
			}
		}

		[Fact]
		public void RoundingGivesWholeNumbers()
		{
			using (Diary diary = new Diary())
			{
				// Roundup goes to the next whole number unless already whole: 2.3 and 2.5 give 3,
				// 3 stays 3, and empty text gives 0.
				Assert.Equal(new[] { "3", "3", "3", "0" }, new[] { "2.3", "2.5", "3", "" }.Select(n => Sub(diary, "_roundup", n)).ToArray());
				// Rounddown goes to the lower whole number, so -2.3 gives -3 and 40.5 gives 40.
				Assert.Equal(new[] { "28", "41", "-3", "40" }, new[] { "28.86", "41.5", "-2.3", "40.5" }.Select(n => Sub(diary, "_rounddown", n)).ToArray());
			}
		}

		[Fact]
		public void NumericKeysAreDigitsPointAndEditingKeys()
		{
			using (Diary diary = new Diary())
			{
				// Digits, the point, backspace, return and delete answer "1"; a letter, minus,
				// space and comma answer "0".
				Assert.All(new[] { "0", "5", "9", ".", "\b", "\r", "\u007f" }, key => Assert.Equal("1", Sub(diary, "_numerickey", key)));
				Assert.All(new[] { "a", "-", " ", "," }, key => Assert.Equal("0", Sub(diary, "_numerickey", key)));
			}
		}

		[Fact]
		public void TestDataNeedsEachDoseWithItsType()
		{
			using (Diary diary = new Diary())
			{
				// One medication gives each medication combo an entry at index 1.
				Diary.Sql("INSERT INTO MEDICATIONS (NAME, USUALDOSE) VALUES ('Lantus', 22)");
				diary.Click("_btnnewtest");
				diary.Do(() => { diary.Get<TextBox>("_txttestresult").Text = "6"; diary.Get<TextBox>("_txttestdose2").Text = "4"; });
				// Dose 2 has no type; the form switches to tab 1 to show it.
				Assert.Equal("You have entered a Medication dose but not indicated its type", diary.Answering(() => Call(diary, "_testdataok")()));
				Assert.Equal(1, diary.Get<global::TabControl.TabControl>("_tabtest").SelectedIndex);
				// Types 2 and 3 are set, and dose 3 is emptied, so type 3 now lacks a dose.
				diary.Do(() => { diary.Get<ComboBox>("_cbotestmedtype2").SelectedIndex = 1; diary.Get<ComboBox>("_cbotestmedtype3").SelectedIndex = 1; diary.Get<TextBox>("_txttestdose3").Text = ""; });
				Assert.Equal("You have entered a Medication Type but not indicated its dose", diary.Answering(() => Call(diary, "_testdataok")()));
				diary.Do(() => diary.Get<TextBox>("_txttestdose3").Text = "2");
				Assert.Equal("true", Sub(diary, "_testdataok"));
			}
		}

		[Fact]
		public void ChartDataFillsWeeklyAndDailyBucketsAndScale()
		{
			// Results sit at day offsets from nine days ago; for example, at(9, 8) is today at
			// 08:00.
			DateTime start = DateTime.Today.AddDays(-9);
			Func<int, int, string> at = (day, hour) => start.AddDays(day).AddHours(hour).ToString("yyyy-MM-dd HH:mm");
			using (Diary diary = new Diary())
				Diary.Sql("INSERT INTO DIARY (TestDateTime, Result, Notes, TestType) VALUES ('" + at(0, 8) + "', 5, '', 1), ('" + at(6, 8) + "', 7, '', 1), ('" + at(7, 8) + "', 9, '', 1), ('" + at(9, 8) + "', 15, '', 1), ('" + at(9, 9) + "', 0, '', 1); INSERT INTO PREFS VALUES (0, 0, 0, 0, 0, 0, 4, 10, 1)");
			using (Diary diary = new Diary(false))
			{
				diary.Click("_btnstats");
				// Chart type 1 gives two series over the ten days: days 0 to 6 and days 7 to 9.
				diary.Do(() => diary.Get<ComboBox>("_cbocharttypes").SelectedIndex = 1);
				diary.Click("_mnustatsok");
				string[,] data = (string[,])diary.Var("var_chartdata");
				Assert.Equal("2", diary.Var("var_iseries"));
				// Rows 2 and 3 hold the count and the total: 2 results summing 5+7=12, then 3
				// summing 9+15+0=24.
				Assert.Equal(new[] { "2", "12", "3", "24" }, new[] { data[2, 0], data[3, 0], data[2, 1], data[3, 1] });
				// Row 4 of the second series holds the ticks of its first day, seven days after
				// start.
				Assert.Equal(start.AddDays(7).Ticks, (long)double.Parse(data[4, 1]));
				Assert.Equal(new[] { 11.0, 3.6 }, new[] { double.Parse((string)diary.Var("var_chartshighestval")), double.Parse((string)diary.Var("var_chartslowestval")) });

				diary.Do(() => diary.Get<Form>("_frmchart").Close());
				// Chart type 2 gives one series for each of the ten days.
				diary.Do(() => diary.Get<ComboBox>("_cbocharttypes").SelectedIndex = 2);
				diary.Click("_mnustatsok");
				data = (string[,])diary.Var("var_chartdata");
				Assert.Equal("10", diary.Var("var_iseries"));
				// Day 9 shows 15 in rows 0 and 1 and a count of 2, from the 15 and the 0.
				Assert.Equal(new[] { "15", "15", "2" }, new[] { data[0, 9], data[1, 9], data[2, 9] });
				// Day 3 has no results, so its count is left null.
				Assert.Null(data[2, 3]);
				Assert.Equal(new[] { 16.5, 3.6 }, new[] { double.Parse((string)diary.Var("var_chartshighestval")), double.Parse((string)diary.Var("var_chartslowestval")) });
				// The preferences chart days without results: day 3 stands at the bottom, in red.
				Assert.Equal(Color.Red.ToArgb(), ChartTests.Pixel(diary, 50, Screen.PrimaryScreen.Bounds.Height - 83).ToArgb());
			}
		}
	}
}
