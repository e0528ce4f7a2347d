/*
 * Runs the medications screen end to end. Closing the form saves the medication being edited once
 * its name is checked, and choosing a grid row loads that medication into the text boxes. Cancel
 * leaves editing, and delete asks for confirmation. Each step is checked against MEDICATIONS
 * through Diary.Scalar.
 */
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Tests
{
	public class MedicationTests
	{
		[Fact]
		public void MedicationsAreAddedEditedAndDeleted()
		{
			using (Diary diary = new Diary())
			{
				CEnhancedForm meds = diary.Get<CEnhancedForm>("_frmmeds");
				CEnhancedTable table = diary.Get<CEnhancedTable>("_tblmeds");
				TextBox name = diary.Get<TextBox>("_txtmedname");
				TextBox dose = diary.Get<TextBox>("_txtmeddose");
				diary.Click("_btnmeds");
				diary.Click("_mnumededitnew");
				// Closing with an empty name shows a message box instead of saving.
				Assert.Equal("Please enter a Medication Name", diary.Answering(() => meds.Close()));
				diary.Do(() => { name.Text = "Metformin"; dose.Text = "500"; meds.Close(); });
				diary.Click("_mnumededitnew");
				diary.Do(() => { name.Text = "Insulin"; dose.Text = "12.5"; meds.Close(); });
				// Closing while editing saves and keeps the form open.
				Assert.True(diary.Do(() => meds.Visible));
				// USUALDOSE reads back as a real, so 500 is "500.0"; the inner ORDER BY puts
				// Insulin first.
				Assert.Equal("Insulin|12.5,Metformin|500.0", Diary.Scalar("SELECT group_concat(NAME || '|' || USUALDOSE) FROM (SELECT * FROM MEDICATIONS ORDER BY NAME)"));
				Assert.Equal(new[] { "Insulin", "Metformin" }, new[] { table.GetCell("Name", 0, true), table.GetCell("Name", 1, true) });

				// The grid lists names in order, so row 1 is Metformin.
				diary.Do(() => table.CurrentCell = new DataGridCell(1, 0));
				Assert.Equal("Metformin", name.Text);
				diary.Do(() => { name.Text = "Metformin XR"; meds.Close(); });
				Assert.Equal("Metformin XR", Diary.Scalar("SELECT NAME FROM MEDICATIONS WHERE USUALDOSE = 500"));
				// The refilled list is no choice of the user's: no medication is being edited.
				Assert.False(diary.Do(() => name.Visible));

				diary.Click("_mnumededitnew");
				diary.Click("_btnmedcancel");
				Assert.False(name.Visible);
				// Cancel leaves editing but keeps the chosen row, which the delete below then acts
				// on.
				diary.Do(() => table.CurrentCell = new DataGridCell(0, 0));
				diary.Click("_btnmedcancel");
				Assert.StartsWith("Confirm Deletion of Medication 'Insulin", diary.Answering(() => diary.Get<MenuItem>("_mnumededitdelete").PerformClick(), "Yes"));
				Assert.Equal(1L, Diary.Scalar("SELECT COUNT(*) FROM MEDICATIONS"));
				// A refused edit leaves the list out of editing.
				Assert.Equal("Please select Medication to Delete", diary.Answering(() => table.CurrentCell = new DataGridCell(0, 1)));
				// With nothing being edited, closing hides the form and changes no row.
				diary.Do(() => meds.Close());
				Assert.Equal("Metformin XR|500.0", Diary.Scalar("SELECT NAME || '|' || USUALDOSE FROM MEDICATIONS"));
				Assert.False(diary.Do(() => meds.Visible));
			}
		}
	}
}
