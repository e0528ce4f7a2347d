/*
 * Drives the new-test form. Covered are its default type, the result check, and the medication
 * combos filling in a usual dose. Saving a test with its doses is checked in DIARY and MEDSTAKEN,
 * along with saving numbers the same way under another culture and opening a test whose medication
 * was deleted. Checks placed after a using block run once the program has closed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Tests
{
	public class TestFormTests
	{
		[Fact]
		public void NewTestIsCheckedAndSavedWithItsDoses()
		{
			using (Diary diary = new Diary())
			{
				// Fixed IDs 7 and 9 let the saved MEDSTAKEN rows be checked by MEDID.
				Diary.Sql("INSERT INTO MEDICATIONS (ID, NAME, USUALDOSE) VALUES (7, 'Novorapid', 10); INSERT INTO MEDICATIONS (ID, NAME, USUALDOSE) VALUES (9, 'Lantus', 22)");
				diary.Click("_btnnewtest");
				CEnhancedForm test = diary.Get<CEnhancedForm>("_frmtest");
				CEnhancedCombo type = diary.Get<CEnhancedCombo>("_cbotesttesttype");
				Assert.True(diary.Do(() => test.Visible));
				Assert.Equal(8, type.Items.Count);
				int hour = DateTime.Now.Hour;
				// The default type follows the hour: for example, 9 gives index 2, 17 gives 5, and
				// 22 gives 7.
				Assert.Equal(hour < 6 ? 0 : hour < 8 ? 1 : hour < 11 ? 2 : hour < 13 ? 3 : hour < 16 ? 4 : hour < 18 ? 5 : hour < 21 ? 6 : 7, type.SelectedIndex);
				Assert.Equal("Please enter a valid Test Result", diary.Answering(() => diary.Get<MenuItem>("_mnutestok").PerformClick()));
				// A missing result sends the form back to tab 0.
				Assert.Equal(0, diary.Get<global::TabControl.TabControl>("_tabtest").SelectedIndex);

				CEnhancedCombo med1 = diary.Get<CEnhancedCombo>("_cbotestmedtype1");
				// Each combo starts with an empty entry, then the names in order.
				Assert.Equal(new[] { "", "Lantus", "Novorapid" }, med1.Items.Cast<string>().ToArray());
				diary.Do(() =>
				{
					diary.Get<TextBox>("_txttestresult").Text = "5.5";
					type.SelectedIndex = 3;
					med1.SelectedIndex = 2;
					diary.Get<TextBox>("_txttestdose2").Text = "18";
					diary.Get<ComboBox>("_cbotestmedtype2").SelectedIndex = 1;
				});
				// Choosing Novorapid fills dose 1 with its usual 10, while a dose typed before
				// choosing a type, as in dose 2, is kept.
				Assert.Equal("10", diary.Get<TextBox>("_txttestdose1").Text);
				Assert.Equal("18", diary.Get<TextBox>("_txttestdose2").Text);
				// A dose that is no number keeps the test open, and the mended test is saved once.
				diary.Do(() => diary.Get<TextBox>("_txttestdose2").Text = "1..8");
				// "1..8" is not a number, so saving fails with an error box; after it is answered,
				// the form is still open.
				Assert.StartsWith("An error occurred on sub _savetestrecord", diary.Answering(() => diary.Get<MenuItem>("_mnutestok").PerformClick(), "Yes"));
				Assert.True(diary.Do(() => test.Visible));
				diary.Do(() => diary.Get<TextBox>("_txttestdose2").Text = "18");
				diary.Click("_mnutestok");
				Assert.False(diary.Do(() => test.Visible));
			}
			// One Result value means the test was saved only once.
			Assert.Equal("5.5", Diary.Scalar("SELECT group_concat(Result) FROM DIARY"));
			Assert.Equal(3L, Diary.Scalar("SELECT TestType FROM DIARY"));
			// Novorapid (7) with 10 and Lantus (9) with 18, with doses stored as reals.
			Assert.Equal("7:10.0,9:18.0", Diary.Scalar("SELECT group_concat(MEDID || ':' || DOSE) FROM (SELECT * FROM MEDSTAKEN ORDER BY ID)"));
		}

		[Fact]
		public void NumbersAreSavedTheSameInAnyCulture()
		{
			// German culture uses a comma as the decimal mark, yet the typed "5.5" must be stored
			// as 5.5.
			using (Diary diary = new Diary(true, "de-DE"))
			{
				diary.Click("_btnnewtest");
				diary.Do(() => diary.Get<TextBox>("_txttestresult").Text = "5.5");
				diary.Click("_mnutestok");
			}
			Assert.Equal(5.5, Diary.Scalar("SELECT Result FROM DIARY"));
		}

		[Fact]
		public void TestWithADeletedMedicationOpensWithoutIt()
		{
			using (Diary diary = new Diary())
			{
				// Lantus (ID 3) is deleted after its dose of 20 was recorded, leaving the test
				// with one known medication.
				Diary.Sql("INSERT INTO MEDICATIONS (ID, NAME, USUALDOSE) VALUES (3, 'Lantus', 22), (4, 'Humalog', 6); INSERT INTO DIARY VALUES (1, '2026-01-02 08:00', 6.5, '', 1); INSERT INTO MEDSTAKEN (DIARYID, MEDID, DOSE) VALUES (1, 3, 20), (1, 4, 5); DELETE FROM MEDICATIONS WHERE ID = 3; INSERT INTO PREFS VALUES (0, 3, 0, 0, 0, 0, 4, 8, 0)");
			}
			using (Diary diary = new Diary(false))
			{
				diary.Click("_btnviewdiary");
				diary.Do(() => diary.Get<CEnhancedTable>("_tbldiary").CurrentCell = new DataGridCell(0, 1));
				diary.Click("_mnuedittest");
				// The deleted medication's slot is left empty, and Humalog with its dose 5 appears
				// in slot 2.
				Assert.Equal(0, diary.Get<ComboBox>("_cbotestmedtype1").SelectedIndex);
				Assert.Equal("", diary.Get<TextBox>("_txttestdose1").Text);
				Assert.Equal("Humalog", diary.Get<ComboBox>("_cbotestmedtype2").Text);
				Assert.Equal("5", diary.Get<TextBox>("_txttestdose2").Text);

				// A new test after the deleted newest one takes neither its id nor its doses.
				diary.Click("_mnutestcancel");
				diary.Do(() => diary.Get<CEnhancedTable>("_tbldiary").CurrentCell = new DataGridCell(0, 1));
				// Deletes the only test before a new one is added.
				diary.Answering(() => diary.Get<MenuItem>("_mnudatadelete").PerformClick(), "Yes");
				diary.Click("_mnudiarynewtest");
				diary.Do(() => diary.Get<TextBox>("_txttestresult").Text = "7");
				diary.Click("_mnutestok");
				diary.Do(() => diary.Get<CEnhancedTable>("_tbldiary").CurrentCell = new DataGridCell(0, 1));
				diary.Click("_mnuedittest");
				Assert.Equal("7", diary.Get<TextBox>("_txttestresult").Text);
				// The new test opens with no dose carried over from the deleted one.
				Assert.Equal("", diary.Get<TextBox>("_txttestdose2").Text);
			}
		}
	}
}
