/*
 * Runs a mobile diary program whose entry point builds this object; the constructor does all setup
 * and then runs the message loop on whichever form was chosen to be shown. Event handlers here
 * each return an empty string and send any exception to ShowError, which pauses running timers
 * while it asks the user whether to continue. Program state lives mostly in string fields, with
 * flags held as "0"/"1" and numbers parsed with the invariant culture. Each form-show handler
 * records the current form and control, fills its tables, and puts the cursor back to default.
 * CloseProgram tears down streams, forms and timers held in the shared control and stream tables.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.IO;
using System.Reflection;
using Dbasic;
using Microsoft.WindowsCE.Forms;
using Dbasic.EnhancedControls;
using Timer = System.Windows.Forms.Timer;

namespace Dbasic
{
	public partial class b4p
	{
		#region Global Variables
		public CaseInsensitiveComparer caseNotCompare;
		public Comparer caseCompare;
		public CCompareNumbers numbersCompare;

		private Dbasic.Other Other;
		/// <summary>
		/// mainForm is closed by ShowError when the user declines to continue and is skipped by the
		/// Close step in CloseProgram; shownForm is the form the constructor passes to
		/// Application.Run.
		/// </summary>
		public Dbasic.EnhancedControls.CEnhancedForm mainForm = null;
		public Dbasic.EnhancedControls.CEnhancedForm shownForm = null;
		public System.Drawing.Color transColor = System.Drawing.Color.Violet;
		public System.Drawing.SolidBrush foreBrush = new SolidBrush(System.Drawing.Color.Violet);
		public Dbasic.EnhancedControls.CEnhancedObject CEnhancedObject = null;
		/// <summary>
		/// Set by ShowError on a No answer and by CloseProgram; once set, ShowError returns true at
		/// once without showing a message.
		/// </summary>
		public bool quitFlag = false;
		public Hashtable htSubs = new Hashtable();
		/// <summary>
		/// Controls and other objects by name; ShowError scans it for enabled timers and
		/// CloseProgram closes, disables, disposes and then empties it.
		/// </summary>
		public Hashtable htControls = new Hashtable();
		public System.Text.ASCIIEncoding ae = new System.Text.ASCIIEncoding();
		public string sender = "";
		/// <summary>
		/// Every value is cast to IStream and closed by CloseProgram, so only objects of that kind
		/// may be stored here.
		/// </summary>
		public Hashtable htStreams = new Hashtable();
		private string[] localVars = null;
		private Random rnd = new Random();
		private InputPanel inputPanel = new InputPanel();
		public string dateFormat;
		public string timeFormat;
		public string b4pdir;
		private string[] var_args;
		private string cPPC;
		private Dbasic.EnhancedControls.CEnhancedForm _frmdiary = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btntestall = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btntestmonth = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btntestweek = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btntestday = null;
		private Dbasic.EnhancedControls.CEnhancedTimer _tmrselcell = null;
		private Dbasic.EnhancedControls.CEnhancedTable _tbldiaryh = null;
		private Dbasic.EnhancedControls.CEnhancedTable _tbldiary = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnudiarynewtest = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnutestdata = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnuedittest = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnudatadelete = null;
		private Dbasic.EnhancedControls.CEnhancedForm _frmchart = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblchartpressedpoint = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnchartprev = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblchartpage = null;
		private Dbasic.EnhancedControls.CEnhancedButton _bntchartnext = null;
		private Dbasic.EnhancedControls.CEnhancedForm _frmabout = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblcontact = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblowner = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnaboutok = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblversion = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _label26 = null;
		private Dbasic.EnhancedControls.CEnhancedForm _frmregister = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblregkey = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblregname = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txtregistername = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txtregisterkey = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnregisterok = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnregistercancel = null;
		private Dbasic.EnhancedControls.CEnhancedForm _frmtest = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txttestdose3 = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txttestdose2 = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txttestdose1 = null;
		private Dbasic.EnhancedControls.CEnhancedCombo _cbotestmedtype3 = null;
		private Dbasic.EnhancedControls.CEnhancedCombo _cbotestmedtype2 = null;
		private Dbasic.EnhancedControls.CEnhancedCombo _cbotestmedtype1 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltestdose3 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltestmedname3 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltestdose2 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltestmedname2 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltestdose1 = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltestmedname1 = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txttestnotes = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txttestresult = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltestresult = null;
		private Dbasic.EnhancedControls.CEnhancedCombo _cbotesttesttype = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltype = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbldatetime = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btntestcancel = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btntestok = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnutestok = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnutestcancel = null;
		private Dbasic.EnhancedControls.CEnhancedForm _frmstats = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnstatsdatereset = null;
		private Dbasic.EnhancedControls.CEnhancedCombo _cbostatstesttype = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblstatstesttype = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblstatsand = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblchartbetween = null;
		private Dbasic.EnhancedControls.CEnhancedCombo _cbocharttypes = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblcharttype = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnstatscancel = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnstatsok = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnustatsok = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnustatscancel = null;
		private Dbasic.EnhancedControls.CEnhancedForm _frmtesttimes = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltesttimesto = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltesttimesfrom = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txttesttimesname = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbltesttimesname = null;
		private Dbasic.EnhancedControls.CEnhancedTimer _tmrtesttimesselcell = null;
		private Dbasic.EnhancedControls.CEnhancedTable _tbltesttimesh = null;
		private Dbasic.EnhancedControls.CEnhancedTable _tbltesttimes = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btntesttimescancel = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btntesttimesok = null;
		private Dbasic.EnhancedControls.CEnhancedForm _frmmeds = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnmedcancel = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnmedok = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txtmeddose = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txtmedname = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblmeddose = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblmedname = null;
		private Dbasic.EnhancedControls.CEnhancedTimer _tmrselmedcell = null;
		private Dbasic.EnhancedControls.CEnhancedTable _tblmedsh = null;
		private Dbasic.EnhancedControls.CEnhancedTable _tblmeds = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnumededitnew = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnumededitdata = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnumededitedit = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnumededitdelete = null;
		private Dbasic.EnhancedControls.CEnhancedForm _frmprefs = null;
		private Dbasic.EnhancedControls.CEnhancedCheckBox _chkprefemptytests = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblprefsfromto = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txtpreftargetto = null;
		private Dbasic.EnhancedControls.CEnhancedTextBox _txtpreftargetfrom = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lblprefstarger = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnprefscancel = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnprefsok = null;
		private Dbasic.EnhancedControls.CEnhancedCheckBox _chkprefsdiaryreverse = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnuprefsok = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnuprefscancel = null;
		private Dbasic.EnhancedControls.CEnhancedForm _frmmain = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnnewtest = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnmeds = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnviewdiary = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btntesttimes = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnstats = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnexercises = null;
		private Dbasic.EnhancedControls.CEnhancedButton _btnprefs = null;
		private Dbasic.EnhancedControls.CEnhancedLabel _lbllatestresults = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnunewtest = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnuoptions = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnuprefs = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnuabout = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnuregister = null;
		private Dbasic.EnhancedControls.CEnhancedMenu _mnuexit = null;
		private FormLib.FormLib _flb = null;
		private Hardware _hardw = null;
		private ControlsExDevice.DateTimePicker _dtptesttimefrom = null;
		private FormLib.FormLib _flbchart = null;
		private HardKeys _hk1 = null;
		private B4PSQL.DataReader _rdrdiary = null;
		private Registry.Registry _reg = null;
		private FormLib.FormLib _flbregister = null;
		private ControlsExDevice.DateTimePicker _dtpcharttimefrom = null;
		private TabControl.TabControl _tabtest = null;
		private ControlsExDevice.DateTimePicker _dtpcharttimeto = null;
		private ControlsExDevice.DateTimePicker _dtptesttimeto = null;
		private ControlsExDevice.DateTimePicker _dtptest = null;
		private B4PSQL.DataReader _rdrwork = null;
		private B4PSQL.Connection _condiary = null;
		private B4PSQL.Command _cmddiary = null;
		private FormLib.FormLib _flbdiary = null;
		/// <summary>
		/// Allocated by _globals as a 100 by 3 string array; typed object so it can hold arrays of
		/// any shape.
		/// </summary>
		private object var_amedtypes = null;
		private object var_chartdata = null;
		private object var_pendowndata = null;
		/// <summary>
		/// The var_ fields hold numbers and flags as text; where they are read as numbers, as in
		/// _frmstats_show, they are parsed with cul, and an empty string is taken as zero there.
		/// </summary>
		private string var_chartpages = "";
		private string var_itesttimeediting = "";
		private string var_ifmcurcontrol = "";
		private string var_dchartenddatechanged = "";
		private string var_chartslowestval = "";
		private string var_icharttimeschanging = "";
		private string var_prefchartenddate = "";
		private string var_chartshighestval = "";
		private string var_prefitestperiod = "";
		private string var_iregtries = "";
		private string var_itesttimeseditmode = "";
		private string var_chartpage = "";
		private string var_prefsshowemptyseriesonchart = "";
		private string var_ichartbottom = "";
		private string var_prefdiaryreverse = "";
		private string var_prefstargethigh = "";
		private string var_iplotsperpage = "";
		private string var_iseries = "";
		private string var_prefstargetlow = "";
		private string var_imedscreeneditmode = "";
		private string var_prefchartstartdate = "";
		private string var_icharttopvalue = "";
		private string var_currentform = "";
		private string var_bforceformclose = "";
		private string var_prefchartcharttype = "";
		private string var_dchartstart = "";
		private string var_imededitid = "";
		private string var_dchartstartdatechanged = "";
		private string var_ichartleft = "";
		private string var_inewtestid = "";
		private string var_gregname = "";
		private string var_dchartend = "";
		private string var_ifrommainform = "";
		private string var_gversion = "";
		private string var_ichartbottomvalue = "";
		private string var_bregistered = "";
		private string var_gregkey = "";
		private string var_prefcharttesttype = "";
		private int err_loadprefs = 0;
		/// <summary>
		/// Set to the invariant culture by the constructor before anything else runs, so every
		/// parse that passes cul reads "2.5" with a dot on any device.
		/// </summary>
		public static CultureInfo cul;
		/// <summary>
		/// The thread that ran the constructor, which is also the thread that runs the message
		/// loop.
		/// </summary>
		public Thread tdRunning;
		public System.Exception lastError;
		/// <summary>
		/// Constructing the object runs the whole program, message loop included, so Main returns
		/// only when the program has ended.
		/// </summary>
		private static void Main(string[] args)
		{
			new b4p(args);
		}
		/// <summary>
		/// A control that implements IEnhancedControl wires the event itself; any other object is
		/// handed with its name to CEnhancedObject to be hooked up.
		/// </summary>
		private void AddRuntimeEvent(string name, string eventName, string subName)
		{
			if (htControls[name] is IEnhancedControl)
				((IEnhancedControl)htControls[name]).AddRunTimeEvent(eventName, subName);
			else
				CEnhancedObject.AddRunTimeEvent(htControls[name], name, eventName, subName);
		}
		#endregion
		#region Constructor
		/// <summary>
		/// The order matters: culture, helpers and paths are set before initialize, _globals
		/// allocates the array fields before _app_start runs, and the message loop starts last.
		/// </summary>
		public b4p(string[] args)
		{
			try
			{
				// Every number and date of the program is read and written in the invariant culture.
				cul = CultureInfo.InvariantCulture;
				var_args = args;
				CEnhancedObject = new Dbasic.EnhancedControls.CEnhancedObject(this);
				this.Other = new Dbasic.Other(this);
				dateFormat = "MM/dd/yyyy";
				timeFormat = "HH:mm";
				tdRunning = Thread.CurrentThread;
				// Path.GetDirectoryName on the assembly's CodeBase can leave a "file:\" prefix,
				// which the next lines strip.
				b4pdir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
				cPPC = "true";
				// For example "file:\\Program Files\\App" loses its first six characters and
				// becomes "\\Program Files\\App".
				if (b4pdir.StartsWith("file:\\"))
				{
					b4pdir = b4pdir.Remove(0, 6);
					// cPPC becomes "false" only when the prefix was present and the platform is
					// not Windows CE; with no prefix it stays "true" on any platform.
					if (Environment.OSVersion.Platform != PlatformID.WinCE)
						cPPC = "false";
				}
				initialize();
				_globals();
				_app_start();
				// If the startup code chose no form, the constructor returns without a message
				// loop and the program ends.
				if (shownForm != null)
					Application.Run((Form)shownForm);
			}
			catch (Exception ex)
			{
				// Any exception that escapes startup or the message loop ends up here; after the
				// message the constructor returns and the program exits.
				MessageBox.Show("Error loading program.\n" + ex.Message, "Basic4ppc", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
		}
		#endregion
		#region CompareEqual Functions
		/// <summary>
		/// Treats an empty string and "0" as equal, in either order, so an unset value matches
		/// zero; every other pair is compared as plain strings, so "0.0" and "0" differ.
		/// </summary>
		public bool CompareEqual(string rSide, string lSide)
		{
			if((lSide == "" && rSide == "0") || (lSide == "0" && rSide == "")) return true;
			else return lSide == rSide;
		}
		#endregion
		#region Show Error Function
		/// <summary>
		/// Returns true when the program is quitting (already, or because the user answered No) and
		/// false when the user chose to continue.
		/// </summary>
		public bool ShowError(Exception ex, string subName)
		{
			Cursor.Current = Cursors.Default;
			if (quitFlag)
				return true;
			ArrayList tms = new ArrayList();
			// Only Windows Forms Timer entries that are running are stopped and remembered, so
			// their ticks cannot raise more errors while the message box is open.
			foreach (DictionaryEntry entry in htControls)
			{
				object o = entry.Value;
				if (o is Timer && ((Timer)o).Enabled)
				{
					((Timer)o).Enabled = false;
					tms.Add(o);
				}
			}
			if (MessageBox.Show("An error occurred on sub " + subName + ".\r\n\r\n" + ex.Message + 
			                    "\r\nContinue?", "Basic4ppc", MessageBoxButtons.YesNo, MessageBoxIcon.Error,MessageBoxDefaultButton.Button1) 
			    == DialogResult.No)
			{
				// Setting quitFlag first makes any error raised while the main form closes return
				// at once instead of prompting again.
				quitFlag = true;
				if (mainForm != null)
					mainForm.Close();
				return true;
			}
			else
			{
				// Only the timers stopped above are restarted; timers that were already off stay
				// off.
				foreach (Timer tm in tms)
					tm.Enabled = true;
				return false;
			}
		}
		#endregion
		#region CloseProgram

		/// <summary>
		/// Setting quitFlag first keeps ShowError silent for any error raised during teardown.
		/// </summary>
		public void CloseProgram()
		{
			quitFlag = true;
			shownForm = null;
			if (Dbasic.EnhancedControls.CEnhancedObject.htObjectNames != null)
				Dbasic.EnhancedControls.CEnhancedObject.htObjectNames.Clear();
			foreach (DictionaryEntry entry in htStreams)
				((IStream)entry.Value).Close();
			htStreams.Clear();
			foreach (DictionaryEntry entry in htControls)
			{ 
				object o = entry.Value;
				// The main form is not closed here, but the dispose step below still applies to it
				// if it is in the table, like every other non-null entry.
				if (o is CEnhancedForm && o != mainForm)
					((CEnhancedForm)o).Close();
				else
					if (o is Timer)
				{
					((Timer)o).Enabled = false;
				}
				// Dispose errors are swallowed so one failing control does not stop the rest from
				// being released.
				try
				{
					if (o != null && o is IDisposable)
						((IDisposable)o).Dispose(); 
				}
				catch
				{}
				
			}
			htControls.Clear();
			GC.Collect();
			Cursor.Current = Cursors.Default;
		}
		#endregion
		#region Globals
		/// <summary>
		/// The two chart arrays start empty, 0 by 0, and the med-type array starts with 100 rows of
		/// 3 columns.
		/// </summary>
		private string _globals()
		{
			try
			{
				var_amedtypes = new string[100,3];
				var_chartdata = new string[0,0];
				var_pendowndata = new string[0,0];
				
				return "";
			}
			catch (Exception ex)
			{
				ShowError(ex, "_globals");
				return "";
			}
		}
		#endregion
		#region MenuItemClick _mnustatsok
		/// <summary>
		/// The menu item does exactly what the OK button does on the statistics form.
		/// </summary>
		private string _mnustatsok_click()
		{
			try
			{
				_btnstatsok_click();
				return "";
			}
			catch (Exception ex)
			{
				ShowError(ex, "_mnustatsok_click");
				return "";
			}
		}
		#endregion
		#region MenuItemClick _mnudatadelete
		/// <summary>
		/// Deletes the diary row whose id sits in the hidden "Hdn" column of the current row, after
		/// a Yes answer, and then refills the table.
		/// </summary>
		private string _mnudatadelete_click()
		{
			string sSql = "";
			string sMessage;
			string sId;
			try
			{
				sId = _tbldiary.GetCell("Hdn", _tbldiary.CurrentCell.RowNumber, true);
				// When the current cell is in the hidden id column itself, no test is taken as
				// selected and nothing is deleted.
				if (_tbldiary.TableStyles[0].GridColumnStyles[_tbldiary.CurrentCell.ColumnNumber].MappingName ==
				    "Hdn")
				{
					MessageBox.Show("Please select Test to Delete", "0", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					return "";
				}
				sMessage = "Confirm Deletion of Test on " + _tbldiary.GetCell("Date/Time", _tbldiary.CurrentCell.RowNumber, true);
				// Only a Yes answer deletes the row.
				if (MessageBox.Show(sMessage, "4", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					// The id is parsed as a long and written back in the invariant culture, so
					// only a whole number reaches the SQL; for example "42" gives "DELETE FROM
					// DIARY WHERE ID=42", while a non-numeric id throws and is reported by
					// ShowError.
					sSql = "DELETE FROM DIARY WHERE ID=" + long.Parse(sId, cul).ToString(cul);
					_cmddiary.CommandText = sSql;
					_cmddiary.ExecuteNonQuery();
					// The table is refilled from the database so the deleted row disappears from
					// view.
					_filltable();
				}
				return "";
			}
			catch (Exception ex)
			{
				ShowError(ex, "_mnudatadelete_click");
				return "";
			}
		}
		#endregion
		#region Form frmmain_show
		/// <summary>
		/// Records the main form and control "1" before calling _fmsetcontrol, which runs after
		/// both values are set.
		/// </summary>
		private string _frmmain_show()
		{
			try
			{
				_btnnewtest.Focus();
				var_currentform = "Main";
				var_ifmcurcontrol = "1";
				_fmsetcontrol();

				// Lets pending messages such as painting run before the cursor is reset.
				Application.DoEvents();
				// Restores the default cursor after the wait cursor shown when the form was opened.
				Cursor.Current = Cursors.Default;
				return "";
			}
			catch (Exception ex)
			{
				ShowError(ex, "_frmmain_show");
				return "";
			}
		}
		#endregion
		#region Form frmtesttimes_show
		/// <summary>
		/// Fills the table, resets the two edit-state fields, and starts a one-shot 200 ms timer
		/// whose tick selects the first row after the form is shown.
		/// </summary>
		private string _frmtesttimes_show()
		{
			try
			{
				_filltesttimestable();
				var_itesttimeseditmode = "0";
				var_itesttimeediting = "-1";
				
				_tmrtesttimesselcell.Interval = 200;
				_tmrtesttimesselcell.Enabled = true;
				Application.DoEvents();
				
				// Clears the main form's title while this form is up.
				_frmmain.Text = "";
				Cursor.Current = Cursors.Default;
				return "";
			}
			catch (Exception ex)
			{
				ShowError(ex, "_frmtesttimes_show");
				return "";
			}
		}
		#endregion
		#region Form frmmeds_show
		/// <summary>
		/// Fills the meds table and starts the selection timer; its interval is not set here, so
		/// the one set elsewhere applies.
		/// </summary>
		private string _frmmeds_show()
		{
			try
			{
				_fillmedstable();
				
				_tmrselmedcell.Enabled = true;
				var_imedscreeneditmode = "0";
				
				Cursor.Current = Cursors.Default;
				_frmmain.Text = "";
				return "";
			}
			catch (Exception ex)
			{
				ShowError(ex, "_frmmeds_show");
				return "";
			}
		}
		#endregion
		#region TimerTick _tmrtestimesselcell
		/// <summary>
		/// Selects the hidden id cell of row 0; the column is found by its name "Hdn" in the data
		/// table, so it does not depend on column order.
		/// </summary>
		private string _tmrtesttimesselcell_tick()
		{
			try
			{
				// Turning the timer off first makes it fire only once per show, even if the
				// selection below throws.
				_tmrtesttimesselcell.Enabled = false;
				_tbltesttimes.CurrentCell = new DataGridCell(0, _tbltesttimes.dataTable.Columns["Hdn"].Ordinal);
				return "";
			}
			catch (Exception ex)
			{
				ShowError(ex, "_tmrtesttimesselcell_tick");
				return "";
			}
		}
		#endregion
		#region ButtonClick _btnprefs
		/// <summary>
		/// The wait cursor set here stays until a later handler resets it; the current form is set
		/// to "Prefs" and control "7" before the form is shown.
		/// </summary>
		private string _btnprefs_click()
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				_frmprefs.Text = "DiabeticDiary";
				var_currentform = "Prefs";
				var_ifmcurcontrol = "7";
				
				_frmprefs.show();
				
				return "";
			}
			catch (Exception ex)
			{
				ShowError(ex, "_btnprefs_click");
				return "";
			}
		}
		#endregion
		#region settestbuttons
		/// <summary>
		/// Shades all four period buttons in the normal colour, darkens the one matching the period
		/// code, from "0" for day to "3" for all, and refills the diary table.
		/// </summary>
		private string _settestbuttons()
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				_btntestday.BackColor = Color.FromArgb(212, 208, 200);
				_btntestweek.BackColor = Color.FromArgb(212, 208, 200);
				_btntestmonth.BackColor = Color.FromArgb(212, 208, 200);
				_btntestall.BackColor = Color.FromArgb(212, 208, 200);
				bool bPeriodDone = false;
				string sPeriod = var_prefitestperiod;
				// For example, an empty preference matches nothing on the first pass, so sPeriod
				// becomes "0" and the second pass darkens the day button; any other unknown
				// non-empty code leaves no button darkened. The preference field itself is never
				// changed.
				while (true)
				{
					if (sPeriod == "0")
					{
						_btntestday.BackColor = Color.FromArgb(170, 170, 170);
						bPeriodDone = true;
					}
					else if (sPeriod == "1")
					{
						_btntestweek.BackColor = Color.FromArgb(170, 170, 170);
						bPeriodDone = true;
					}
					else if (sPeriod == "2")
					{
						_btntestmonth.BackColor = Color.FromArgb(170, 170, 170);
						bPeriodDone = true;
					}
					else if (sPeriod == "3")
					{
						_btntestall.BackColor = Color.FromArgb(170, 170, 170);
						bPeriodDone = true;
					}
					if (bPeriodDone || sPeriod != "")
						break;
					sPeriod = "0";
				}
				
				// The table is refilled on every call, so a button click both changes the shading
				// and reloads the rows.
				_filltable();
				return ("");
			}
			catch (Exception ex)
			{
				ShowError(ex, "_settestbuttons");
				return "";
			}
		}
		#endregion
		#region Form frmstats_show
		/// <summary>
		/// Fills both combo boxes, sets the chart date ranges, and selects the stored test type and
		/// chart type before the form is used.
		/// </summary>
		private string _frmstats_show()
		{
			try
			{
				// The list is filled afresh each time the form is shown; the chart-type preference
				// below indexes this list by position, so the order of these four entries must stay
				// fixed.
				_cbocharttypes.Items.Clear();
				_cbocharttypes.Items.Add("Daily Average");
				_cbocharttypes.Items.Add("Weekly Average");
				_cbocharttypes.Items.Add("Daily Hi/Lo");
				_cbocharttypes.Items.Add("Weekly Hi/Lo");
				// Passes the control's propName without its first character, along with "ALL
				// TESTS", to _filltesttesttypes.
				_filltesttesttypes(_cbostatstesttype.propName.Substring(1, _cbostatstesttype.propName.Length - 1), "ALL TESTS");
				
				_setchartdateranges();
				
				// Each stored preference is parsed as a double and cut to an int index, with an
				// empty string taken as 0; for example "2" for the chart type selects "Daily
				// Hi/Lo".
				_cbostatstesttype.SelectedIndex = (int)((var_prefcharttesttype == "") ? 0 : double.Parse(var_prefcharttesttype, cul));
				_cbocharttypes.SelectedIndex = (int)((var_prefchartcharttype == "") ? 0 : double.Parse(var_prefchartcharttype, cul));
				
				Cursor.Current = Cursors.Default;
				_frmmain.Text = "";
				// The force-close flag is reset to "0" each time the form is shown.
				var_bforceformclose = "0";
				
				return "";
			}
			catch (Exception ex)
			{
				ShowError(ex, "_frmstats_show");
				return "";
			}
		}
		#endregion
	}
}
