// A host program of ControlsExDevice: a list view, a month calendar and a date picker on one form.
using System;
using System.Windows.Forms;

class Program
{
	/// <summary>
	/// Windows Forms needs a single-threaded apartment on the thread that runs its forms.
	/// </summary>
	[STAThread]
	static void Main()
	{
		Form form = new Form();
		form.Text = "ControlsExDevice";
		// Places the form at the screen's corner with a 240 by 320 size.
		form.SetBounds(0, 0, 240, 320);

		// Each wrapper takes the form it goes on, then its left and top.
		ControlsExDevice.Listview list = new ControlsExDevice.Listview(form, 5, 5, 225, 80);
		list.AddColumnHeader("Medication");
		list.AddColumnHeader("Dose");
		list.SetColumnWidth(0, 120);
		list.AddItemArray(new[] { "Novorapid", "10" });
		list.AddItemArray(new[] { "Lantus", "22" });
		list.AddItemArray(new[] { "Humalog", "6" });
		// The details view shows the column headers.
		list.View = (int)View.Details;
		list.SortItems(true, true);
		for (int i = 0; i < list.ItemCount; i++)
			Console.WriteLine("Listview item {0}: {1}, {2}", i, list.GetItem(i), list.GetSubItem(i, 0));

		ControlsExDevice.MonthCalendar calendar = new ControlsExDevice.MonthCalendar(form, 5, 90);
		DateTime first = new DateTime(2026, 12, 7);
		// The calendar takes dates as tick counts held in doubles: here first and the day a week
		// after it.
		calendar.BoldedDates = new double[] { first.Ticks, first.AddDays(7).Ticks };
		calendar.SelectionStart = first.AddDays(1).Ticks;
		calendar.SelectionEnd = first.AddDays(3).Ticks;
		Console.WriteLine("MonthCalendar bolded: {0:d}, {1:d}", calendar.ControlRef.BoldedDates[0], calendar.ControlRef.BoldedDates[1]);
		// The values come back as doubles and are cast to long to rebuild each DateTime.
		Console.WriteLine("MonthCalendar selection: {0:d} to {1:d}", new DateTime((long)calendar.SelectionStart), new DateTime((long)calendar.SelectionEnd));

		ControlsExDevice.DateTimePicker picker = new ControlsExDevice.DateTimePicker(form, 5, 260, 150);
		picker.Format = (int)DateTimePickerFormat.Short;
		// The handler reads its sender as an object array and prints its second element beside the
		// picker's value.
		picker.ValueChanged += (sender, e) => Console.WriteLine("DateTimePicker {0}: {1}", ((object[])sender)[1], new DateTime((long)picker.Value));
		picker.Value = new DateTime(2026, 12, 13, 8, 30, 0).Ticks;
		Console.WriteLine("DateTimePicker value: {0}", new DateTime((long)picker.Value));

		// Run blocks until the form closes, so every line above prints before the form is shown.
		Application.Run(form);
	}
}
