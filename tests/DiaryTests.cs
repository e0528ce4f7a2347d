/*
 * Drives the diary screen of the running program through the Diary harness. Rows are inserted
 * straight into DIARY with times set relative to now, then the grid's listing is checked against
 * the period buttons, the edit and delete menu items and a reversed-order preference. Rows
 * flattens the grid's view into one string, so a whole listing is compared in one assertion. The
 * second test writes its data under one Diary and disposes it, then reopens the program with fresh
 * set to false, so the stored rows and PREFS row are read at start.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Tests
{
	public class DiaryTests
	{
		/// <summary>
		/// Gives the time that many days before now, in the yyyy-MM-dd HH:mm text the tests store
		/// in TestDateTime; for example, 0.1 days is 2 hours 24 minutes back.
		/// </summary>
		private static string Ago(double days)
		{
			return DateTime.Now.AddDays(-days).ToString("yyyy-MM-dd HH:mm");
		}

		/// <summary>
		/// Reads through DefaultView, so rows come in the grid's current order. Each row adds
		/// Result, a space, Type and a semicolon, as in "6.1 Before Breakfast;", and an empty view
		/// gives "". The loop runs inside Do, so it runs on the UI thread.
		/// </summary>
		private static string Rows(Diary diary)
		{
			CEnhancedTable table = diary.Get<CEnhancedTable>("_tbldiary");
			return diary.Do(() =>
			{
				string rows = "";
				for (int i = 0; i < table.dataTable.DefaultView.Count; i++)
					rows += table.GetCell("Result", i, true) + " " + table.GetCell("Type", i, true) + ";";
				return rows;
			});
		}

		[Fact]
		public void DiaryListsThePeriodAndEditsAndDeletesTests()
		{
			using (Diary diary = new Diary())
			{
				// Four tests at 0.1, 3, 20 and 60 days back, each with its own result and test
				// type, so every row of a listing can be told apart.
				Diary.Sql("INSERT INTO DIARY (TestDateTime, Result, Notes, TestType) VALUES ('" + Ago(0.1) + "', 6.1, '', 1), ('" + Ago(3) + "', 7.2, '', 2), ('" + Ago(20) + "', 8.3, '', 7), ('" + Ago(60) + "', 9.4, '', 0)");
				diary.Click("_btnviewdiary");
				Assert.Equal("6.1 Before Breakfast;", Rows(diary));
				// The chosen period button is marked with the grey back color 170, 170, 170.
				Assert.Equal(Color.FromArgb(170, 170, 170), diary.Get<Button>("_btntestday").BackColor);
				diary.Click("_btntestweek");
				Assert.Equal("7.2 After Breakfast;6.1 Before Breakfast;", Rows(diary));
				Assert.Equal(Color.FromArgb(170, 170, 170), diary.Get<Button>("_btntestweek").BackColor);
				diary.Click("_btntestmonth");
				// The month listing is counted, not spelled out: three rows give "a;b;c;", which
				// splits into four parts with a trailing empty one, so subtracting one gives 3.
				Assert.Equal(3, Rows(diary).Split(';').Length - 1);
				diary.Click("_btntestall");
				Assert.Equal("9.4 Night;8.3 Bedtime;7.2 After Breakfast;6.1 Before Breakfast;", Rows(diary));
				// Choosing All is stored in PREFS, and SQLite returns the integer as a long.
				Assert.Equal(3L, Diary.Scalar("SELECT DIARYPERIOD FROM PREFS"));

				CEnhancedTable table = diary.Get<CEnhancedTable>("_tbldiary");
				diary.Wait(300);
				// With no test chosen, delete shows a message box instead of deleting, so
				// Answering is used to answer it.
				Assert.Equal("Please select Test to Delete", diary.Answering(() => diary.Get<MenuItem>("_mnudatadelete").PerformClick()));
				// Row 1 of the All listing is the 8.3 test, whose type 7 the edit form must show.
				diary.Do(() => table.CurrentCell = new DataGridCell(1, 1));
				diary.Click("_mnuedittest");
				Assert.Equal("8.3", diary.Get<TextBox>("_txttestresult").Text);
				Assert.Equal(7, diary.Get<ComboBox>("_cbotesttesttype").SelectedIndex);
				diary.Do(() => diary.Get<TextBox>("_txttestresult").Text = "8.8");
				diary.Click("_mnutestok");
				Assert.Equal(8.8, Diary.Scalar("SELECT Result FROM DIARY WHERE TestType = 7"));
				Assert.Equal("9.4 Night;8.8 Bedtime;7.2 After Breakfast;6.1 Before Breakfast;", Rows(diary));

				diary.Do(() => table.CurrentCell = new DataGridCell(0, 1));
				// The date is read before the delete so it can be matched in the confirmation and
				// looked for in any leftover cell editor.
				string deleted = table.GetCell("Date/Time", 0, true);
				Assert.StartsWith("Confirm Deletion of Test on " + deleted, diary.Answering(() => diary.Get<MenuItem>("_mnudatadelete").PerformClick(), "Yes"));
				Assert.Equal(0L, Diary.Scalar("SELECT COUNT(*) FROM DIARY WHERE Result = 9.4"));
				Assert.Equal("8.8 Bedtime;7.2 After Breakfast;6.1 Before Breakfast;", Rows(diary));
				// The grid shows the table's rows: no cell editor is left with the deleted test.
				Assert.DoesNotContain(deleted, diary.Do(() => table.Controls.OfType<TextBox>().Where(box => box.Visible).Select(box => box.Text).ToArray()));
			}
		}

		[Fact]
		public void DiaryShowsNewestFirstWhenReversed()
		{
			using (Diary diary = new Diary())
			{
				Diary.Sql("INSERT INTO DIARY (TestDateTime, Result, Notes, TestType) VALUES ('" + Ago(2) + "', 7.2, '', 2), ('" + Ago(1) + "', 6.1, '', 1); INSERT INTO PREFS VALUES (1, 1, 0, 0, 0, 0, 4, 8, 0)");
			}
			using (Diary diary = new Diary(false))
			{
				diary.Click("_btnviewdiary");
				Assert.Equal("6.1 Before Breakfast;7.2 After Breakfast;", Rows(diary));
				diary.Click("_mnudiarynewtest");
				diary.Do(() => { diary.Get<TextBox>("_txttestresult").Text = "5"; diary.Get<ComboBox>("_cbotesttesttype").SelectedIndex = 3; });
				diary.Click("_mnutestok");
				Assert.True(diary.Do(() => diary.Get<Form>("_frmdiary").Visible));
				Assert.Equal("5 Before Lunch;6.1 Before Breakfast;7.2 After Breakfast;", Rows(diary));
			}
		}
	}
}
