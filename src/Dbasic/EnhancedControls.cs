using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Dbasic;

namespace Dbasic.EnhancedControls
{
	/// <summary>
	/// A control that joins its own events to the program's subs.
	/// </summary>
	public interface IEnhancedControl
	{
		void AddRunTimeEvent(string eventName, string subName);
	}

	/// <summary>
	/// Runs the program's subs for the events of its controls and of the library objects.
	/// </summary>
	public class CEnhancedObject
	{
		/// <summary>
		/// Each library object to its name, such as "_flb".
		/// </summary>
		public static Hashtable htObjectNames = new Hashtable();
		private b4p program;
		// "<name>_<event>" to the sub registered for it at run time.
		private Hashtable htEvents = new Hashtable();

		public CEnhancedObject(b4p program)
		{
			this.program = program;
		}

		/// <summary>
		/// Runs the sub of the named object's event, "<name>_<event in lower case>" unless another
		/// was registered at run time, with the arguments the sub takes. An event without a sub
		/// does nothing.
		/// </summary>
		public void RunEvent(string name, string eventName, params string[] args)
		{
			string key = name + "_" + eventName.ToLowerInvariant();
			Delegate sub = (Delegate)program.htSubs[htEvents[key] ?? key];
			if (sub is del0)
				((del0)sub)();
			else if (sub is del1)
				((del1)sub)(args[0]);
			else if (sub is del2)
				((del2)sub)(args[0], args[1]);
		}

		public void MapEvent(string name, string eventName, string subName)
		{
			htEvents[name + "_" + eventName.ToLowerInvariant()] = subName;
		}

		/// <summary>
		/// The one handler of the library objects' events, whose sender is {object, event name}.
		/// </summary>
		public void OnObjectEvent(object sender, EventArgs e)
		{
			object[] source = (object[])sender;
			string name = (string)htObjectNames[source[0]];
			if (name != null)
				RunEvent(name, (string)source[1]);
		}

		/// <summary>
		/// A control's name, such as "frmMain", gives the control; any other object is itself.
		/// </summary>
		public object GetControlStringOrRef(object control)
		{
			string name = control as string;
			return name == null ? control : program.htControls["_" + name.ToLowerInvariant()];
		}

		/// <summary>
		/// Joins an event of an object that is not an enhanced control to a sub.
		/// </summary>
		public void AddRunTimeEvent(object target, string name, string eventName, string subName)
		{
			MapEvent(name, eventName, subName);
			if (!htObjectNames.Contains(target))
				htObjectNames.Add(target, name);
			EventInfo info = target.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			info.AddEventHandler(target, new EventHandler(OnObjectEvent));
		}
	}

	/// <summary>
	/// A form of the program. It fills the screen, as on the handheld, and shows a drawing surface.
	/// </summary>
	public class CEnhancedForm : Form, IEnhancedControl
	{
		private b4p program;
		private Bitmap surface;
		public string name;
		public bool cancelClose = false;
		public Graphics graphics;

		public CEnhancedForm(b4p program)
		{
			this.program = program;
			StartPosition = FormStartPosition.Manual;
			Bounds = Screen.PrimaryScreen.Bounds;
			surface = new Bitmap(Width, Height);
			graphics = Graphics.FromImage(surface);
		}

		/// <summary>
		/// Setting the colour also paints the whole surface in it.
		/// </summary>
		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;
				if (graphics != null)
				{
					graphics.Clear(value);
					Invalidate();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawImage(surface, 0, 0);
			base.OnPaint(e);
		}

		/// <summary>
		/// Draws a line, or the rectangle between the two points when box is set.
		/// </summary>
		public void line(Graphics g, int x1, int y1, int x2, int y2, Color color, bool box, bool fill)
		{
			using (Pen pen = new Pen(color))
			using (SolidBrush brush = new SolidBrush(color))
			{
				Rectangle r = Rectangle.FromLTRB(Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(x1, x2), Math.Max(y1, y2));
				if (!box)
					g.DrawLine(pen, x1, y1, x2, y2);
				else if (fill)
					g.FillRectangle(brush, r);
				else
					g.DrawRectangle(pen, r);
			}
			Invalidate();
		}

		public void drawString(Graphics g, string text, float size, int x1, int y1, int x2, int y2, Color color)
		{
			using (Font font = new Font(Font.Name, size))
			using (SolidBrush brush = new SolidBrush(color))
				g.DrawString(text, font, brush, RectangleF.FromLTRB(x1, y1, x2, y2));
			Invalidate();
		}

		/// <summary>
		/// Shows the form, then runs its show sub. The first form shown is the main form.
		/// </summary>
		public void show()
		{
			if (program.mainForm == null)
				program.mainForm = this;
			program.shownForm = this;
			Show();
			BringToFront();
			program.CEnhancedObject.RunEvent(name, "show");
		}

		public void close()
		{
			Close();
		}

		/// <summary>
		/// Closing runs the close sub, which may cancel it. Other forms than the main one are
		/// hidden, to be shown again; once the program quits they close without their subs.
		/// </summary>
		public void AddEvents()
		{
			Closing += delegate(object sender, CancelEventArgs e)
			{
				if (program.quitFlag)
					return;
				program.CEnhancedObject.RunEvent(name, "close");
				e.Cancel = cancelClose;
				cancelClose = false;
				if (!e.Cancel && this != program.mainForm)
				{
					e.Cancel = true;
					Hide();
				}
			};
			Closed += delegate
			{
				if (this == program.mainForm)
					program.CloseProgram();
			};
			MouseUp += delegate(object sender, MouseEventArgs e)
			{
				program.CEnhancedObject.RunEvent(name, "mouseup", e.X.ToString(b4p.cul), e.Y.ToString(b4p.cul));
			};
		}

		public void AddRunTimeEvent(string eventName, string subName)
		{
			program.CEnhancedObject.MapEvent(name, eventName, subName);
		}
	}

	public class CEnhancedButton : Button, IEnhancedControl
	{
		private b4p program;
		public string name;

		public CEnhancedButton(b4p program)
		{
			this.program = program;
		}

		public void AddEvents()
		{
			Click += delegate { program.CEnhancedObject.RunEvent(name, "click"); };
		}

		public void AddRunTimeEvent(string eventName, string subName)
		{
			program.CEnhancedObject.MapEvent(name, eventName, subName);
		}
	}

	public class CEnhancedLabel : Label
	{
		public string name;

		public CEnhancedLabel(b4p program)
		{
		}
	}

	public class CEnhancedCheckBox : CheckBox, IEnhancedControl
	{
		private b4p program;
		public string name;

		public CEnhancedCheckBox(b4p program)
		{
			this.program = program;
		}

		public void AddEvents()
		{
			Click += delegate { program.CEnhancedObject.RunEvent(name, "click"); };
		}

		public void AddRunTimeEvent(string eventName, string subName)
		{
			program.CEnhancedObject.MapEvent(name, eventName, subName);
		}
	}

	public class CEnhancedTextBox : TextBox, IEnhancedControl
	{
		private b4p program;
		public string name;
		/// <summary>
		/// Set by the keypress sub to drop the key.
		/// </summary>
		public bool handled = false;

		public CEnhancedTextBox(b4p program)
		{
			this.program = program;
		}

		public bool multiline
		{
			get { return Multiline; }
			set { Multiline = value; }
		}

		public string propName
		{
			get { return name; }
		}

		public void AddEvents()
		{
			KeyPress += delegate(object sender, KeyPressEventArgs e)
			{
				handled = false;
				program.CEnhancedObject.RunEvent(name, "keypress", e.KeyChar.ToString());
				e.Handled = handled;
			};
		}

		public void AddRunTimeEvent(string eventName, string subName)
		{
			program.CEnhancedObject.MapEvent(name, eventName, subName);
		}
	}

	public class CEnhancedCombo : ComboBox, IEnhancedControl
	{
		private b4p program;
		public string name;

		public CEnhancedCombo(b4p program)
		{
			this.program = program;
			DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public string propName
		{
			get { return name; }
		}

		public void AddEvents()
		{
			SelectedIndexChanged += delegate
			{
				program.CEnhancedObject.RunEvent(name, "selectionchanged", SelectedIndex.ToString(b4p.cul), Convert.ToString(SelectedItem, b4p.cul));
			};
		}

		public void AddRunTimeEvent(string eventName, string subName)
		{
			program.CEnhancedObject.MapEvent(name, eventName, subName);
		}
	}

	public class CEnhancedTimer : Timer, IEnhancedControl
	{
		private b4p program;
		public string name;

		public CEnhancedTimer(b4p program)
		{
			this.program = program;
		}

		public void AddEvents()
		{
			Tick += delegate { program.CEnhancedObject.RunEvent(name, "tick"); };
		}

		public void AddRunTimeEvent(string eventName, string subName)
		{
			program.CEnhancedObject.MapEvent(name, eventName, subName);
		}
	}

	public class CEnhancedMenu : MenuItem, IEnhancedControl
	{
		private b4p program;
		public string name;

		public CEnhancedMenu(b4p program)
		{
			this.program = program;
		}

		/// <summary>
		/// Adds the item to the named form's menu bar, or under the named menu item.
		/// </summary>
		public void AddToObject(string parentName)
		{
			object parent = program.htControls[parentName];
			if (parent is Form)
			{
				Form form = (Form)parent;
				if (form.Menu == null)
					form.Menu = new MainMenu();
				form.Menu.MenuItems.Add(this);
			}
			else
				((MenuItem)parent).MenuItems.Add(this);
		}

		public void AddEvents()
		{
			Click += delegate { program.CEnhancedObject.RunEvent(name, "click"); };
		}

		public void AddRunTimeEvent(string eventName, string subName)
		{
			program.CEnhancedObject.MapEvent(name, eventName, subName);
		}
	}

	/// <summary>
	/// A table: a grid that shows dataTable, one column style for each of its columns. As on the
	/// handheld, a table with columns of the program's is a list that the user reads and taps: no
	/// cell takes typing and there is no new-row line.
	/// </summary>
	public class CEnhancedTable : DataGrid, IEnhancedControl
	{
		private b4p program;
		public string name;
		public DataTable dataTable;
		// The cell whose selection last ran the sub; a grid starts on the first cell.
		private DataGridCell selected = new DataGridCell(0, 0);
		// Set while the program refills the table, which it starts by clearing it.
		private bool refilling = false;

		public CEnhancedTable(b4p program, string tableName)
		{
			this.program = program;
			dataTable = new DataTable(tableName);
			dataTable.Locale = b4p.cul;
			DataSource = dataTable;
			DataGridTableStyle style = new DataGridTableStyle();
			style.MappingName = tableName;
			TableStyles.Add(style);
			// The cell that the grid moves to while the program refills the table is no choice of
			// the user's; the refill is over once the program's sub is.
			dataTable.TableClearing += delegate
			{
				refilling = true;
				program.mainForm.BeginInvoke((MethodInvoker)delegate
				{
					refilling = false;
					selected = CurrentCell;
				});
			};
		}

		/// <summary>
		/// A column that shows its cells and opens no editor on them.
		/// </summary>
		private class ListColumn : DataGridTextBoxColumn
		{
			protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
			{
			}
		}

		public Color propColor
		{
			get { return BackgroundColor; }
			set { BackgroundColor = value; }
		}

		/// <summary>
		/// A table without rows has no cell to select, and takes none.
		/// </summary>
		public new DataGridCell CurrentCell
		{
			get { return base.CurrentCell; }
			set
			{
				if (dataTable.DefaultView.Count > 0)
					base.CurrentCell = value;
			}
		}

		public void AddCol(Type type, string colName, int width, bool sortable)
		{
			dataTable.Columns.Add(colName, type);
			dataTable.DefaultView.AllowNew = false;
			DataGridTextBoxColumn column = new ListColumn();
			column.MappingName = colName;
			column.HeaderText = colName;
			column.Width = width;
			TableStyles[0].GridColumnStyles.Add(column);
		}

		/// <summary>
		/// Mono's grid takes no cell again once a row comes to it while it shows none, so a table
		/// takes its first row unbound.
		/// </summary>
		public void AddRow(params object[] values)
		{
			if (dataTable.DefaultView.Count == 0)
			{
				DataSource = null;
				dataTable.Rows.Add(values);
				DataSource = dataTable;
			}
			else
				dataTable.Rows.Add(values);
		}

		/// <summary>
		/// The cell's text.
		/// </summary>
		public string GetCell(string colName, int row, bool asText)
		{
			return Convert.ToString(dataTable.DefaultView[row][colName], b4p.cul);
		}

		public void AddEvents()
		{
			// The grid takes no new cell while it raises this event, so the sub, which may select
			// one, runs once the event is over.
			CurrentCellChanged += delegate
			{
				if (refilling || CurrentCell.Equals(selected))
					return;
				selected = CurrentCell;
				program.mainForm.BeginInvoke((MethodInvoker)delegate
				{
					program.CEnhancedObject.RunEvent(name, "selectionchanged", selected.ColumnNumber.ToString(b4p.cul), selected.RowNumber.ToString(b4p.cul));
					// A cell that the sub selects itself is no change of the user's.
					selected = CurrentCell;
				});
			};
		}

		public void AddRunTimeEvent(string eventName, string subName)
		{
			program.CEnhancedObject.MapEvent(name, eventName, subName);
		}
	}
}
