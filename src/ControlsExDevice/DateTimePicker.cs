/*
 * Places a standard WinForms date-time picker on a given form and wraps it so callers see only
 * plain types: an int for the display format and a double tick count for the value. Focus and
 * value-change events from the inner control are raised again on this wrapper, with a two-element
 * object array as the sender and null event data. Dispose detaches these forwarding handlers and
 * then disposes the inner control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlsExDevice
{
   public class DateTimePicker : IDisposable
   {

      System.Windows.Forms.DateTimePicker picker;

      public static double version = 1.5;

      /// <summary>
      /// Each array is built once in the constructor and passed as the sender on every raise of its
      /// event, so handlers get the same instance each time. Element 0 is this wrapper and element
      /// 1 is the event's name.
      /// </summary>
      object[] GotFocusEventObject;
      object[] LostFocusEventObject;
      object[] ValueChangedEventObject;

      public event EventHandler GotFocus;
      public event EventHandler LostFocus;
      public event EventHandler ValueChanged;

      public DateTimePicker(Form form, int left, int top, int width)
      {

         picker = new System.Windows.Forms.DateTimePicker();

         GotFocusEventObject = new object[] { this, "GotFocus" };
         LostFocusEventObject = new object[] { this, "LostFocus" };
         ValueChangedEventObject = new object[] { this, "ValueChanged" };

         picker.GotFocus += new System.EventHandler(GotFocusEvent);
         picker.LostFocus += new System.EventHandler(LostFocusEvent);
         picker.ValueChanged += new System.EventHandler(ValueChangedEvent);

         picker.Top = top;
         picker.Left = left;
         picker.Width = width;
         form.Controls.Add(picker);
      }

      private void GotFocusEvent(object sender, System.EventArgs e)
      {
         // The check skips the raise when nothing is subscribed. Handlers receive null as their
         // event data, so they must not read it.
         if (GotFocus != null)
         {
            GotFocus(GotFocusEventObject, null);
         }
      }
      private void LostFocusEvent(object sender, System.EventArgs e)
      {
         if (LostFocus != null)
         {
            LostFocus(LostFocusEventObject, null);
         }
      }
      private void ValueChangedEvent(object sender, System.EventArgs e)
      {
         if (ValueChanged != null)
         {
            ValueChanged(ValueChangedEventObject, null);
         }
      }

      public System.Drawing.Color BackColor
      {
         set { picker.BackColor = value; }
         get { return picker.BackColor; }
      }

      public string CustomFormat
      {
         set { picker.CustomFormat = value; }
         get { return picker.CustomFormat; }
      }

      public double DLLversion { get { return version; } }
      
      public System.Windows.Forms.DateTimePicker ControlRef { get { return picker; } }
      public bool Enabled
      {
         set { picker.Enabled = value; }
         get { return picker.Enabled; }
      }

      public float FontSize
      {
         // A new Font is built with the old name and style. For example, setting 12 keeps the face
         // and gives a 12-point font.
         set { picker.Font = new System.Drawing.Font(picker.Font.Name, value, picker.Font.Style); }
         get { return picker.Font.Size; }
      }

      public int Format
      {
         // The int is cast straight to DateTimePickerFormat, where Long is 1, Short is 2, Time is
         // 4 and Custom is 8. Setting 8 makes the control use CustomFormat.
         set { picker.Format = (System.Windows.Forms.DateTimePickerFormat)value; }
         get { return (int)picker.Format; }
      }

      public int Height
      {
         set { picker.Height = value; }
         get { return picker.Height; }
      }

      public int Left
      {
         set { picker.Left = value; }
         get { return picker.Left; }
      }

      public bool ShowUpDown
      {
         set { picker.ShowUpDown = value; }
         get { return picker.ShowUpDown; }
      }

      public int Top
      {
         set { picker.Top = value; }
         get { return picker.Top; }
      }

      public double Value
      {
         // The double is read as DateTime ticks, and the cast drops any fraction. The control
         // rejects a date outside its MinDate to MaxDate range.
         set { picker.Value = new DateTime((long)value); }
         get { return picker.Value.Ticks; }
      }
      public bool Visible
      {
         set { picker.Visible = value; }
         get { return picker.Visible; }
      }

      public int Width
      {
         set { picker.Width = value; }
         get { return picker.Width; }
      }

      public void Dispose()
      {
         // Removing works with a freshly made delegate because delegates compare equal when their
         // target and method match.
         picker.GotFocus -= new System.EventHandler(GotFocusEvent);
         picker.LostFocus -= new System.EventHandler(LostFocusEvent);
         picker.ValueChanged -= new System.EventHandler(ValueChangedEvent);
         // Disposing the picker also takes it off its form.
         picker.Dispose();
      }
      public void Focus()
      {
         picker.Focus();
      }

   }
}
