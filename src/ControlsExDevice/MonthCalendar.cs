using System;
using System.Windows.Forms;

namespace ControlsExDevice
{
	/// <summary>
	/// An eVB Compatible MonthCalendar for Compact Framework
	/// </summary>
	public class MonthCalendar: IDisposable
	{

		private System.Windows.Forms.MonthCalendar box;
		private object[] MouseDownEventObject, MouseMoveEventObject, MouseUpEventObject, DateChangedEventObject, GotFocusEventObject, LostFocusEventObject;
		private double[] boldticks;
		private DateTime[] bolddates;
		private int mousex,mousey;
		private MouseButtons mouseb;

		/// <summary>
		/// Mouse Down event
		/// </summary>
		public event EventHandler MouseDown;

		/// <summary>
		/// Mouse Move event
		/// </summary>
		public event EventHandler MouseMove;

		/// <summary>
		/// Mouse Up event
		/// </summary>
		public event EventHandler MouseUp;

		/// <summary>
		/// Date Changed event
		/// </summary>
		public event EventHandler DateChanged;

		/// <summary>
		/// Got Focus event
		/// </summary>
		public event EventHandler GotFocus;

		/// <summary>
		/// Lost Focus event
		/// </summary>
		public event EventHandler LostFocus;

		public MonthCalendar(Control parent, int left, int top)
		{
			box = new System.Windows.Forms.MonthCalendar();
			// Handlers receive this two-element array as the sender, holding the wrapper and the
			// event's name, and always get null as the event arguments. Subscribers must cast the
			// sender to object[] to tell events apart.
			MouseDownEventObject = new object [] {this, "MouseDown"};
			MouseMoveEventObject = new object [] {this, "MouseMove"};
			MouseUpEventObject = new object [] {this, "MouseUp"};
			DateChangedEventObject = new object [] {this, "DateChanged"};
			GotFocusEventObject = new object [] {this, "GotFocus"};
			LostFocusEventObject = new object [] {this, "LostFocus"};
			box.MouseDown+=new System.Windows.Forms.MouseEventHandler(this.MouseDownEvent);
			box.MouseMove+=new System.Windows.Forms.MouseEventHandler(this.MouseMoveEvent);
			box.MouseUp+=new System.Windows.Forms.MouseEventHandler(this.MouseUpEvent);
			box.DateChanged+=new System.Windows.Forms.DateRangeEventHandler(this.DateChangedEvent);
			box.GotFocus+=new System.EventHandler(this.GotFocusEvent);
			box.LostFocus+=new System.EventHandler(this.LostFocusEvent);
			// The position is set before the control is added to the given parent container.
			box.Top=top;
			box.Left=left;
			parent.Controls.Add(box);
		}
		private void MouseDownEvent(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The position and buttons are cached so that MouseX, MouseY and MouseButton can be
			// read inside the handler. Only the mouse events refresh them, so a DateChanged
			// handler sees the last mouse event's values.
			mousex = e.X;
			mousey = e.Y;
			mouseb = e.Button;
			if (MouseDown != null)
				MouseDown(MouseDownEventObject,null);
		}
		private void MouseMoveEvent(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mousex = e.X;
			mousey = e.Y;
			mouseb = e.Button;
			if (MouseMove != null)
				MouseMove(MouseMoveEventObject,null);
		}
		private void MouseUpEvent(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mousex = e.X;
			mousey = e.Y;
			mouseb = e.Button;
			if (MouseUp != null)
				MouseUp(MouseUpEventObject,null);
		}
		private void DateChangedEvent(object sender,System.EventArgs e)
		{ 
			if (DateChanged != null)
				DateChanged(DateChangedEventObject,null);
		}
		private void GotFocusEvent(object sender,System.EventArgs e)
		{ 
			if (GotFocus != null)
				GotFocus(GotFocusEventObject,null);
		}
		private void LostFocusEvent(object sender,System.EventArgs e)
		{ 
			if (LostFocus != null)
				LostFocus(LostFocusEventObject,null);
		}


		#region Properties

		/// <summary>
		/// BoldedDates 
		/// </summary>
		public double[] BoldedDates
		{
			get {return boldticks;}
			// Each tick count is truncated to a long and converted to a DateTime. A null array
			// throws on Length. The getter returns this same array, so later edits to it do not
			// reach the calendar until it is assigned again. Near the present day, tick values lie
			// between 2^59 and 2^60, so a double holds them only to the nearest 128 ticks (12.8
			// microseconds).
			set {boldticks=value; bolddates = new DateTime[boldticks.Length]; for (int i = 0; i<boldticks.Length; ++i) bolddates[i]=new DateTime((long)boldticks[i]); box.BoldedDates=bolddates;} 
		}

		/// <summary>
		/// A reference to the internal MonthCalendar
		/// </summary>
		public System.Windows.Forms.MonthCalendar ControlRef
		{
			// Changes made through this reference bypass the wrapper, so BoldedDates will not
			// reflect them.
			get {return box;}
		}

		/// <summary>
		/// Enabled
		/// </summary>
		public bool Enabled
		{
			get {return box.Enabled;}
			set {box.Enabled = value;}
		}

		/// <summary>
		/// First day of week.
		/// </summary>
		public int FirstDayOfWeek 
		{
			get {return (int)box.FirstDayOfWeek;}
			// The value is cast straight to Day, where Monday is 0, Sunday is 6 and Default is 7.
			// It is not range-checked here.
			set {box.FirstDayOfWeek=(System.Windows.Forms.Day)value;}
		}

		/// <summary>
		/// Height of the month calendar.
		/// </summary>
		public int Height 
		{
			get {return box.Height;}
		}

		/// <summary>
		/// Left
		/// </summary>
		public int Left 
		{
			get {return box.Left;}
			set {box.Left=value;}
		}

		/// <summary>
		/// Maximum Selection Count
		/// </summary>
		public int MaxSelectionCount 
		{
			get {return box.MaxSelectionCount;}
			set {box.MaxSelectionCount=value;}
		}

		/// <summary>
		/// Mouse Button (1=left, 2=right, 4=middle)
		/// </summary>
		public int MouseButton 
		{
			get 
			{	int mouseb1 = 0;
				// Left adds 1, Right adds 2 and Middle adds 4, so Left plus Right gives 3 and no
				// button gives 0.
				if ((mouseb & MouseButtons.Left)!=0) ++mouseb1;
				if ((mouseb & MouseButtons.Right)!=0) mouseb1+=2;
				if ((mouseb & MouseButtons.Middle)!=0) mouseb1+=4;
				return mouseb1;
			}
		}

		/// <summary>
		/// Mouse X (Only works at present when called in the Mouse events. Fails when called in Date Changed events.)
		/// </summary>
		public int MouseX 
		{
			get {return mousex;}
		}
		
		/// <summary>
		/// Mouse Y (Only works at present when called in the Mouse events. Fails when called in Date Changed events.)
		/// </summary>
		public int MouseY 
		{
			get {return mousey;}
		}

		/// <summary>
		/// Selection End
		/// </summary>
		public double SelectionEnd 
		{
			// Dates cross this interface as DateTime tick counts, with one tick equal to 100
			// nanoseconds.
			get {return box.SelectionEnd.Ticks;}
			set {box.SelectionEnd=new DateTime((long)value);}
		}

		/// <summary>
		/// Selection Start
		/// </summary>
		public double SelectionStart 
		{
			get {return box.SelectionStart.Ticks;}
			set {box.SelectionStart=new DateTime((long)value);}
		}

		/// <summary>
		/// Show Today
		/// </summary>
		public bool ShowToday 
		{
			get {return box.ShowToday;}
			set {box.ShowToday=value;}
		}

		/// <summary>
		/// Show Today Circle
		/// </summary>
		public bool ShowTodayCircle 
		{
			get {return box.ShowTodayCircle;}
			set {box.ShowTodayCircle=value;}
		}

		/// <summary>
		/// Today Date
		/// </summary>
		public double TodayDate 
		{
			get {return box.TodayDate.Ticks;}
			set {box.TodayDate=new DateTime((long)value);}
		}

		/// <summary>
		/// Top
		/// </summary>
		public int Top 
		{
			get {return box.Top;}
			set {box.Top=value;}
		}

		/// <summary>
		/// Visible
		/// </summary>
		public bool Visible 
		{
			get {return box.Visible;}
			set {box.Visible=value;}
		}

		/// <summary>
		/// Width of the month calendar.
		/// </summary>
		public int Width 
		{
			get {return box.Width;}
		}
		#endregion

		#region Public functions

		/// <summary>
		/// Add Control to Month Calendar. Only Useful for Subclassing
		/// </summary>
		public void AddControl(Control control)
		{
			box.Controls.Add(control);
		}	
	
		/// <summary>
		/// Bring the MonthCalendar to Front.
		/// </summary>
		public void BringToFront()
		{
			box.BringToFront();
		}

		/// <summary>
		/// Implement IDisposable. 
		/// </summary>
		public void Dispose()
		{ 
			// A new delegate for the same target and method compares equal, so this detaches the
			// handlers added in the constructor. Disposing the inner control takes it off its parent.
			box.MouseDown-=new System.Windows.Forms.MouseEventHandler(this.MouseDownEvent);
			box.MouseMove-=new System.Windows.Forms.MouseEventHandler(this.MouseMoveEvent);
			box.MouseUp-=new System.Windows.Forms.MouseEventHandler(this.MouseUpEvent);
			box.DateChanged-=new System.Windows.Forms.DateRangeEventHandler(this.DateChangedEvent);
			box.GotFocus-=new System.EventHandler(this.GotFocusEvent);
			box.LostFocus-=new System.EventHandler(this.LostFocusEvent);
			box.Dispose();
		}

		/// <summary>
		/// Give the MonthCalendar Focus.
		/// </summary>
		public void Focus()
		{
			box.Focus();
		}

		/// <summary>
		/// Refresh the MonthCalendar Control.
		/// </summary>
		public void Refresh()
		{
			box.Refresh();
		}

		#endregion
	}
}
