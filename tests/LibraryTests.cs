/*
 * Exercises the ControlsExDevice wrappers directly on a plain Form, without starting the program.
 * The first test covers the Listview sorting items together with their sub-items and staying laid
 * out after a sort fails. The other two tests cover the MonthCalendar and DateTimePicker taking
 * dates as tick counts and raising events. The sender of each event is an object array holding the
 * wrapper and the event's name.
 */
using System;
using System.Windows.Forms;
using DateTimePicker = ControlsExDevice.DateTimePicker;
using Listview = ControlsExDevice.Listview;
using MonthCalendar = ControlsExDevice.MonthCalendar;
using Xunit;

namespace Tests
{
	public class LibraryTests
	{
		[Fact]
		public void ListviewSortsItemsWithTheirSubItems()
		{
			using (Form form = new Form())
			{
				Listview list = new Listview(form, 0, 0, 200, 100);
				list.View = (int)View.Details;
				list.AddColumnHeader("Name");
				list.AddColumnHeader("Dose");
				list.AddItemArray(new[] { "Novorapid", "10" });
				// The third value is more than the two columns hold; GetSubItemCount later shows
				// Lantus keeps only one sub-item.
				list.AddItemArray(new[] { "Lantus", "22", "ignored" });
				list.AddItemArray(new[] { "Humalog", "6" });
				// With these arguments the names come out in ascending text order.
				list.SortItems(true, true);
				Assert.Equal(new[] { "Humalog", "Lantus", "Novorapid" }, new[] { list.GetItem(0), list.GetItem(1), list.GetItem(2) });
				// After the sort, Lantus is item 1 and its dose "22" has moved with it.
				Assert.Equal("22", list.GetSubItem(1, 0));
				Assert.Equal(1, list.GetSubItemCount(1));
				list.SortSubItems(0, false, false);
				// The order 22, 10, 6 is descending by number, not by text, where "6" would come
				// before "22".
				Assert.Equal(new[] { "Lantus", "Novorapid", "Humalog" }, new[] { list.GetItem(0), list.GetItem(1), list.GetItem(2) });
				// The sorted list paints: each column of each item has its place.
				form.Show();
				foreach (ListViewItem item in list.ControlRef.Items)
					foreach (ListViewItem.ListViewSubItem column in item.SubItems)
						Assert.False(column.Bounds.IsEmpty);
				// A numeric sort of a text that is no number fails, and the list goes on painting.
				list.AddItemArray(new[] { "Gliclazide", "n/a" });
				// The cursor is kept so each failing sort can be checked to have put it back.
				Cursor cursor = Cursor.Current;
				// Both sorts are run with false as the last argument, which parses the values as
				// numbers; the names and "n/a" are not numbers, so each sort throws.
				foreach (Action sort in new Action[] { () => list.SortItems(true, false), () => list.SortSubItems(0, true, false) })
				{
					Assert.Throws<FormatException>(sort);
					Assert.Same(cursor, Cursor.Current);
					// An item added after the exception still gets bounds, so the list keeps
					// laying out.
					list.AddItemArray(new[] { "Lantus", "22" });
					Assert.False(list.ControlRef.Items[list.ControlRef.Items.Count - 1].Bounds.IsEmpty);
				}
				Assert.Equal(1, list.IndexOfColumnHeader("Dose"));
				Assert.Equal(-1, list.IndexOfItem("Metformin"));
			}
		}

		[Fact]
		public void MonthCalendarTakesBoldedDatesAndASelectionAsTicks()
		{
			using (Form form = new Form())
			{
				MonthCalendar calendar = new MonthCalendar(form, 0, 0);
				object sender = null;
				calendar.DateChanged += (s, e) => sender = s;
				DateTime day = new DateTime(2026, 5, 11);
				// Dates are given as tick counts in doubles and read back as DateTime values.
				calendar.BoldedDates = new double[] { day.Ticks, day.AddDays(3).Ticks };
				Assert.Equal(new[] { day, day.AddDays(3) }, calendar.ControlRef.BoldedDates);
				calendar.MaxSelectionCount = 7;
				calendar.SelectionStart = day.Ticks;
				calendar.SelectionEnd = day.AddDays(2).Ticks;
				Assert.Equal(day.AddDays(2), calendar.ControlRef.SelectionEnd);
				Assert.Equal(day.Ticks, calendar.SelectionStart);
				// The DateChanged sender is an array: the wrapper first, then the event's name.
				Assert.Same(calendar, ((object[])sender)[0]);
				Assert.Equal("DateChanged", ((object[])sender)[1]);
			}
		}

		[Fact]
		public void DateTimePickerTakesItsValueAsTicksAndNamesItsEvent()
		{
			using (Form form = new Form())
			{
				DateTimePicker picker = new DateTimePicker(form, 5, 5, 100);
				object sender = null;
				picker.ValueChanged += (s, e) => sender = s;
				DateTime when = new DateTime(2026, 7, 8, 9, 10, 0);
				picker.Value = when.Ticks;
				Assert.Equal(when, picker.ControlRef.Value);
				Assert.Equal(when.Ticks, picker.Value);
				Assert.Same(form, picker.ControlRef.Parent);
				Assert.Equal(new object[] { picker, "ValueChanged" }, (object[])sender);
			}
		}
	}
}
