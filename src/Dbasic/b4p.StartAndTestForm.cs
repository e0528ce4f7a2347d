/*
 * Sets up the diary program and handles its forms. The start-up routine builds the form libraries,
 * date pickers, tab control, SQL connection, registry, hard-key and hardware objects, and
 * registers each one under its name. It then loads preferences and checks registration. The other
 * methods are form and menu handlers, plus helpers that convert between "yyyy-MM-dd HH:mm"
 * database text, display text, tick counts and chart coordinates. Values are passed as strings and
 * read as numbers with `s == "" ? 0 : double.Parse(s, cul)`, so an empty string counts as zero.
 * Every method catches its exceptions, reports them through ShowError and returns "" instead of
 * throwing.
 */
namespace Dbasic
{
    using System;
    using System.Data;
    using System.Windows.Forms;
    using System.Drawing;
    using Dbasic.EnhancedControls;

    public partial class b4p
    {
        #region "::::: App.Start :::::"
        /// <summary>
        /// Creates every run-time object in a fixed order. It returns "" whether it finished or an
        /// exception was caught and shown, so callers cannot tell the two apart from the result.
        /// </summary>
        private string _app_start()
        {
            try
            {
                // The wait cursor is not reset in this method; it stays until a later handler sets
                // Cursors.Default.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                var_gversion = "0.1Beta";
                // The main form is shown first, and DoEvents lets it process pending messages
                // before the slower set-up below runs.
                _frmmain.show();
                Application.DoEvents();
                inputPanel.Enabled = false;
                // Each object follows the same pattern. Its name is removed from htControls, a new
                // instance is created and added under that name, and it is recorded in
                // htObjectNames. A repeated start-up therefore rebinds the name to the new
                // instance.
                htControls.Remove("_flb");
                // GetControlStringOrRef returns the form looked up by name, and it is cast to Form
                // for the FormLib constructor.
                _flb = new FormLib.FormLib((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmMain"), this);
                htControls.Add("_flb", _flb);
                // htObjectNames maps each object back to its name. The Contains check keeps a
                // second run from adding a duplicate key.
                if (!CEnhancedObject.htObjectNames.Contains(_flb))
                    CEnhancedObject.htObjectNames.Add(_flb, "_flb");
                // Resize, ValueChanged, HardKeyPressed and SIPChanged all go through the one
                // CEnhancedObject.OnObjectEvent dispatcher.
                _flb.Resize += new System.EventHandler(CEnhancedObject.OnObjectEvent);
                htControls.Remove("_flbchart");
                _flbchart = new FormLib.FormLib((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmChart"), this);
                htControls.Add("_flbchart", _flbchart);
                if (!CEnhancedObject.htObjectNames.Contains(_flbchart))
                    CEnhancedObject.htObjectNames.Add(_flbchart, "_flbchart");
                _flbchart.Resize += new System.EventHandler(CEnhancedObject.OnObjectEvent);
                htControls.Remove("_flbdiary");
                _flbdiary = new FormLib.FormLib((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmDiary"), this);
                htControls.Add("_flbdiary", _flbdiary);
                if (!CEnhancedObject.htObjectNames.Contains(_flbdiary))
                    CEnhancedObject.htObjectNames.Add(_flbdiary, "_flbdiary");
                _flb.MinimizeBox = true;
                // Each table begins with an "Hdn" numeric column of width 0, so it holds a value
                // the user does not see. The columns after it are the visible ones.
                _tbldiary.AddCol(typeof(double), "Hdn", 0, false);
                _tbldiary.AddCol(typeof(string), "Date/Time", 90, false);
                _tbldiary.AddCol(typeof(double), "Result", 31, false);
                _tbldiary.AddCol(typeof(string), "Type", 100, false);
                _tblmeds.AddCol(typeof(double), "Hdn", 0, false);
                _tblmeds.AddCol(typeof(string), "Name", 160, false);
                _tblmeds.AddCol(typeof(double), "Usual Dose", 70, false);
                _tbltesttimes.AddCol(typeof(double), "Hdn", 0, false);
                _tbltesttimes.AddCol(typeof(string), "Type", 100, false);
                _tbltesttimes.AddCol(typeof(string), "From", 70, false);
                _tbltesttimes.AddCol(typeof(string), "To", 70, false);
                // Both chart date-change flags start at "0" on every start-up.
                var_dchartstartdatechanged = "0";
                var_dchartenddatechanged = "0";
                htControls.Remove("_dtptest");
                _dtptest = new ControlsExDevice.DateTimePicker((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmTest"), 60, 5, 150);
                htControls.Add("_dtptest", _dtptest);
                if (!CEnhancedObject.htObjectNames.Contains(_dtptest))
                    CEnhancedObject.htObjectNames.Add(_dtptest, "_dtptest");
                htControls.Remove("_dtptesttimefrom");
                _dtptesttimefrom = new ControlsExDevice.DateTimePicker((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmTestTimes"), 55, 160, 100);
                htControls.Add("_dtptesttimefrom", _dtptesttimefrom);
                if (!CEnhancedObject.htObjectNames.Contains(_dtptesttimefrom))
                    CEnhancedObject.htObjectNames.Add(_dtptesttimefrom, "_dtptesttimefrom");
                htControls.Remove("_dtptesttimeto");
                _dtptesttimeto = new ControlsExDevice.DateTimePicker((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmTestTimes"), 55, 185, 100);
                htControls.Add("_dtptesttimeto", _dtptesttimeto);
                if (!CEnhancedObject.htObjectNames.Contains(_dtptesttimeto))
                    CEnhancedObject.htObjectNames.Add(_dtptesttimeto, "_dtptesttimeto");
                // The two time-of-day pickers on frmTestTimes start hidden. The device picker's
                // Format takes an int, so the WinForms DateTimePickerFormat values are cast.
                // ShowUpDown gives spin buttons instead of a calendar.
                _dtptesttimefrom.Visible = false;
                _dtptesttimeto.Visible = false;
                _dtptesttimefrom.Format = (int)DateTimePickerFormat.Time;
                _dtptesttimefrom.ShowUpDown = true;
                _dtptesttimeto.Format = (int)DateTimePickerFormat.Time;
                _dtptesttimeto.ShowUpDown = true;
                // The test picker shows date and 24-hour time as "MM/dd/yy HH:mm". This is the
                // same layout _dbdatetodisplaydate produces when it includes the time.
                _dtptest.Format = (int)DateTimePickerFormat.Custom;
                _dtptest.CustomFormat = "MM/dd/yy HH:mm";
                htControls.Remove("_dtpcharttimefrom");
                _dtpcharttimefrom = new ControlsExDevice.DateTimePicker((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmStats"), 5, 70, 90);
                htControls.Add("_dtpcharttimefrom", _dtpcharttimefrom);
                if (!CEnhancedObject.htObjectNames.Contains(_dtpcharttimefrom))
                    CEnhancedObject.htObjectNames.Add(_dtpcharttimefrom, "_dtpcharttimefrom");
                // Of the pickers, only the two chart pickers forward ValueChanged to the shared
                // dispatcher.
                _dtpcharttimefrom.ValueChanged += new System.EventHandler(CEnhancedObject.OnObjectEvent);
                htControls.Remove("_dtpcharttimeto");
                _dtpcharttimeto = new ControlsExDevice.DateTimePicker((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmStats"), 145, 70, 90);
                htControls.Add("_dtpcharttimeto", _dtpcharttimeto);
                if (!CEnhancedObject.htObjectNames.Contains(_dtpcharttimeto))
                    CEnhancedObject.htObjectNames.Add(_dtpcharttimeto, "_dtpcharttimeto");
                _dtpcharttimeto.ValueChanged += new System.EventHandler(CEnhancedObject.OnObjectEvent);
                // The chart pickers show the date only ("MM/dd/yy") and keep the drop-down
                // calendar because ShowUpDown is false.
                _dtpcharttimefrom.Format = (int)DateTimePickerFormat.Custom;
                _dtpcharttimefrom.CustomFormat = "MM/dd/yy";
                _dtpcharttimefrom.ShowUpDown = false;
                _dtpcharttimeto.Format = (int)DateTimePickerFormat.Custom;
                _dtpcharttimeto.CustomFormat = "MM/dd/yy";
                _dtpcharttimeto.ShowUpDown = false;
                htControls.Remove("_tabtest");
                _tabtest = new global::TabControl.TabControl(CEnhancedObject.GetControlStringOrRef("frmTest"), 2, 2, 232, 230);
                htControls.Add("_tabtest", _tabtest);
                if (!CEnhancedObject.htObjectNames.Contains(_tabtest))
                    CEnhancedObject.htObjectNames.Add(_tabtest, "_tabtest");
                // Pages are added in the order Main, Medications, Notes. The second argument of
                // each AddControl call below matches that order: 0 for the main fields, 1 for the
                // medication rows, and 2 for the notes box.
                _tabtest.AddTabPage("Main");
                _tabtest.AddTabPage("Medications");
                _tabtest.AddTabPage("Notes");
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("lblDateTime"), 0, 1, 5);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("lblType"), 0, 1, 28);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("lblTestResult"), 0, 1, 51);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("cbotesttesttype"), 0, 55, 28);
                // The test picker was created in code above, so it is looked up through its
                // ControlRef rather than a form-control name.
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef(_dtptest.ControlRef), 0, 55, 5);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("txtTestResult"), 0, 55, 51);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("txtTestNotes"), 2, 1, 1);
                // The medication controls form three groups. Name labels and type combos use the
                // values 5, 55 and 105, and dose labels and dose boxes use 30, 80 and 130, so each
                // group repeats 50 further on.
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("lblTestMedName1"), 1, 1, 5);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("lblTestMedName2"), 1, 1, 55);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("lblTestMedName3"), 1, 1, 105);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("lblTestDose1"), 1, 1, 30);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("lblTestDose2"), 1, 1, 80);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("lblTestDose3"), 1, 1, 130);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("cboTestMedType1"), 1, 42, 5);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("cboTestMedType2"), 1, 42, 55);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("cboTestMedType3"), 1, 42, 105);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("txtTestDose1"), 1, 42, 30);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("txtTestDose2"), 1, 42, 80);
                _tabtest.AddControl(CEnhancedObject.GetControlStringOrRef("txtTestDose3"), 1, 42, 130);
                // Color.FromArgb(0) is the ARGB value 0, which has zero alpha. It is applied to
                // every label placed on the tabs and to tab page 0.
                _lbltestdose1.BackColor = Color.FromArgb(0);
                _lbltestdose2.BackColor = Color.FromArgb(0);
                _lbltestdose3.BackColor = Color.FromArgb(0);
                _lbltestmedname1.BackColor = Color.FromArgb(0);
                _lbltestmedname2.BackColor = Color.FromArgb(0);
                _lbltestmedname3.BackColor = Color.FromArgb(0);
                _tabtest.SetColor(0, Color.FromArgb(0));
                _lbldatetime.BackColor = Color.FromArgb(0);
                _lbltype.BackColor = Color.FromArgb(0);
                _lbltestresult.BackColor = Color.FromArgb(0);
                htControls.Remove("_condiary");
                // The command is created with empty text on _condiary.Value before the connection
                // is opened. Its CommandText is set before each query, as _guesstesttype does.
                _condiary = new B4PSQL.Connection();
                htControls.Add("_condiary", _condiary);
                if (!CEnhancedObject.htObjectNames.Contains(_condiary))
                    CEnhancedObject.htObjectNames.Add(_condiary, "_condiary");
                htControls.Remove("_cmddiary");
                _cmddiary = new B4PSQL.Command("", _condiary.Value);
                htControls.Add("_cmddiary", _cmddiary);
                if (!CEnhancedObject.htObjectNames.Contains(_cmddiary))
                    CEnhancedObject.htObjectNames.Add(_cmddiary, "_cmddiary");
                // The diary database is the file Diary.s3db in the b4pdir folder.
                _condiary.Open("Data Source = " + b4pdir + "\\Diary.s3db");
                htControls.Remove("_rdrdiary");
                // Two separate readers are kept. _guesstesttype uses _rdrdiary and closes it on
                // each of its exit paths.
                _rdrdiary = new B4PSQL.DataReader();
                htControls.Add("_rdrdiary", _rdrdiary);
                if (!CEnhancedObject.htObjectNames.Contains(_rdrdiary))
                    CEnhancedObject.htObjectNames.Add(_rdrdiary, "_rdrdiary");
                htControls.Remove("_rdrwork");
                _rdrwork = new B4PSQL.DataReader();
                htControls.Add("_rdrwork", _rdrwork);
                if (!CEnhancedObject.htObjectNames.Contains(_rdrwork))
                    CEnhancedObject.htObjectNames.Add(_rdrwork, "_rdrwork");
                htControls.Remove("_reg");
                _reg = new Registry.Registry();
                htControls.Add("_reg", _reg);
                if (!CEnhancedObject.htObjectNames.Contains(_reg))
                    CEnhancedObject.htObjectNames.Add(_reg, "_reg");
                htControls.Remove("_hk1");
                // The hard-key object is bound to frmMain, and its HardKeyPressed event goes to
                // the dispatcher.
                _hk1 = new HardKeys((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmMain"), false, true, true);
                htControls.Add("_hk1", _hk1);
                if (!CEnhancedObject.htObjectNames.Contains(_hk1))
                    CEnhancedObject.htObjectNames.Add(_hk1, "_hk1");
                _hk1.HardKeyPressed += new System.EventHandler(CEnhancedObject.OnObjectEvent);
                // _loadprefs is called only after the database connection, _reg and _hk1 exist.
                _loadprefs();
                htControls.Remove("_hardw");
                _hardw = new Hardware();
                htControls.Add("_hardw", _hardw);
                if (!CEnhancedObject.htObjectNames.Contains(_hardw))
                    CEnhancedObject.htObjectNames.Add(_hardw, "_hardw");
                _hardw.SIPChanged += new System.EventHandler(CEnhancedObject.OnObjectEvent);
                htControls.Remove("_flbregister");
                _flbregister = new FormLib.FormLib((System.Windows.Forms.Form)CEnhancedObject.GetControlStringOrRef("frmRegister"), this);
                htControls.Add("_flbregister", _flbregister);
                if (!CEnhancedObject.htObjectNames.Contains(_flbregister))
                    CEnhancedObject.htObjectNames.Add(_flbregister, "_flbregister");
                // var_bregistered receives "true" or "false", or "" if the check threw.
                var_bregistered = _isprogregistered();
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_app_start");
                return "";
            }

        }

        #endregion

        #region "::::: frmChart.Show :::::"
        /// <summary>
        /// Fills the chart data before drawing the chart, then returns the cursor to default and
        /// clears the stats form's title.
        /// </summary>
        private string _frmchart_show()
        {
            try
            {
                // The BackColor is rebuilt from its own ARGB value, so the visible color stays the
                // same.
                _frmchart.BackColor = Color.FromArgb(_frmchart.BackColor.ToArgb());
                _frmchart.Text = "DiabeticDiary";
                _setupchartdata();
                _showchart();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                _frmstats.Text = "";
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_frmchart_show");
                return "";
            }

        }

        #endregion

        #region "::::: mnuTestOK.Click :::::"
        /// <summary>
        /// Setting the flag to "0" makes _frmtest_close validate and save the test before it lets
        /// the form close.
        /// </summary>
        private string _mnutestok_click()
        {
            try
            {
                var_bforceformclose = "0";
                _frmtest.close();
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_mnutestok_click");
                return "";
            }

        }

        #endregion

        #region "::::: frmTest.Show :::::"
        /// <summary>
        /// Prepares the test form. It fills the type combos, selects the Main tab, and then either
        /// sets up a blank new test or loads an existing one. It then clears the title of the form
        /// the test was opened from, which _frmtest_close restores.
        /// </summary>
        private string _frmtest_show()
        {
            string var_sguessedtype = "";
            try
            {
                var_bforceformclose = "0";
                var_currentform = "Test";
                // The first character of each combo's propName is dropped before it is passed on;
                // a propName "_x" passes "x".
                _filltesttesttypes(_cbotesttesttype.propName.Substring(1, _cbotesttesttype.propName.Length - 1), "");
                _fillmedtypes(_cbotestmedtype1.propName.Substring(1, _cbotestmedtype1.propName.Length - 1));
                _fillmedtypes(_cbotestmedtype2.propName.Substring(1, _cbotestmedtype2.propName.Length - 1));
                _fillmedtypes(_cbotestmedtype3.propName.Substring(1, _cbotestmedtype3.propName.Length - 1));
                _tabtest.SelectedIndex = 0;
                // var_inewtestid "-1" marks a new test. Any other value loads an existing record
                // through _filltestfields.
                if (CompareEqual(var_inewtestid, "-1"))
                {
                    // The picker is set to the current time in ticks. _guesstesttype reads it
                    // back, so this assignment has to come first.
                    _dtptest.Value = System.DateTime.Now.Ticks;
                    var_sguessedtype = _guesstesttype();
                    // A guess of "-1" leaves the type selection unchanged. An error result ""
                    // parses as 0, so the first type is selected.
                    if ((var_sguessedtype == "" ? 0 : double.Parse(var_sguessedtype, cul)) > -1d)
                    {
                        _cbotesttesttype.SelectedIndex = (Int32)(var_sguessedtype == "" ? 0 : double.Parse(var_sguessedtype, cul));
                    }
                    _txttestresult.Text = "";
                    _txttestnotes.Text = "";
                    _txttestdose1.Text = "";
                    _txttestdose2.Text = "";
                    _txttestdose3.Text = "";
                    _cbotestmedtype1.SelectedIndex = 0;
                    _cbotestmedtype2.SelectedIndex = 0;
                    _cbotestmedtype3.SelectedIndex = 0;
                }
                else
                {
                    // The medication fields are blanked before _filltestfields, so values from an
                    // earlier record remain only if that call overwrites them.
                    _txttestdose1.Text = "";
                    _txttestdose2.Text = "";
                    _txttestdose3.Text = "";
                    _cbotestmedtype1.SelectedIndex = 0;
                    _cbotestmedtype2.SelectedIndex = 0;
                    _cbotestmedtype3.SelectedIndex = 0;
                    _filltestfields();
                }
                // var_ifrommainform "1" means the test form was opened from the main form; any
                // other value means it came from the diary form.
                if (CompareEqual(var_ifrommainform, "1"))
                {
                    _frmmain.Text = "";
                }
                else
                {
                    _frmdiary.Text = "";
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_frmtest_show");
                return "";
            }

        }

        #endregion

        #region "::::: mnuExit.Click :::::"
        private string _mnuexit_click()
        {
            try
            {
                _frmmain.close();
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_mnuexit_click");
                return "";
            }

        }

        #endregion

        #region "::::: ConvertResultToYValue :::::"
        /// <summary>
        /// Maps a test result to a chart y coordinate. The lowest value maps to var_ichartbottom
        /// and the highest value maps to 0, so larger results are drawn higher. Example: with
        /// bottom 200, lowest 50 and highest 250, the step is 200/200 = 1, so a result of 150 gives
        /// 200 - 1*(150-50) = 100.
        /// </summary>
        private string _convertresulttoyvalue(string var_result)
        {
            string var_istep = "";
            try
            {
                // var_istep is the number of y units per unit of result: the chart bottom divided
                // by the range between the highest and lowest values.
                var_istep = (((var_ichartbottom == "" ? 0 : double.Parse(var_ichartbottom, cul)) - 0d) / ((var_chartshighestval == "" ? 0 : double.Parse(var_chartshighestval, cul)) - (var_chartslowestval == "" ? 0 : double.Parse(var_chartslowestval, cul)))).ToString(cul);
                return ((var_ichartbottom == "" ? 0 : double.Parse(var_ichartbottom, cul)) - (var_istep == "" ? 0 : double.Parse(var_istep, cul)) * ((var_result == "" ? 0 : double.Parse(var_result, cul)) - (var_chartslowestval == "" ? 0 : double.Parse(var_chartslowestval, cul)))).ToString(cul);
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_convertresulttoyvalue");
                return "";
            }

        }

        #endregion

        #region "::::: btnPrefsCancel.Click :::::"
        /// <summary>
        /// Restores the main form's title, clears the preferences title and closes the preferences
        /// form.
        /// </summary>
        private string _btnprefscancel_click()
        {
            try
            {
                _frmmain.Text = "DiabeticDiary";
                _frmprefs.Text = "";
                _frmprefs.close();
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_btnprefscancel_click");
                return "";
            }

        }

        #endregion

        #region "::::: btnPrefsOK.Click :::::"
        private string _btnprefsok_click()
        {
            try
            {
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_btnprefsok_click");
                return "";
            }

        }

        #endregion

        #region "::::: IsProgRegistered :::::"
        /// <summary>
        /// Returns "true" when var_gregkey equals a sum built from var_gregname, and "false"
        /// otherwise. For each character at index i, the sum gains the character code plus 3 plus
        /// i. Example: for "AB" the sum is 0+65+3+0 = 68, then 68+66+3+1 = 138.
        /// </summary>
        private string _isprogregistered()
        {
            string var_ichar = "";
            string var_iname = "";
            string var_iregkeytest = "";
            try
            {
                var_iregkeytest = "0";
                // An empty name or an empty key returns "false" before any sum is computed.
                if (((String)var_gregname.Length.ToString(cul)) == "0" || ((String)var_gregkey.Length.ToString(cul)) == "0")
                {
                    return "false";
                }
                var_ichar = "0";
                // The loop counter runs from 0 to Length-1. var_ichar keeps the same index as a
                // string for the substring call and for the sum.
                for (double I = (var_ichar == "" ? 0 : double.Parse(var_ichar, cul)); I <= var_gregname.Length - 1d; I++)
                {
                    var_ichar = I.ToString(cul);
                    var_iname = this.Other.SubString((String)var_gregname, (Int32)(var_ichar == "" ? 0 : double.Parse(var_ichar, cul)), 1);
                    // var_iname[0] is a char. Adding it to a double uses its numeric code, not its
                    // text.
                    var_iregkeytest = ((var_iregkeytest == "" ? 0 : double.Parse(var_iregkeytest, cul)) + var_iname[0] + 3d + (var_ichar == "" ? 0 : double.Parse(var_ichar, cul))).ToString(cul);
                }
                // The sum is formatted with cul and compared as text to the stored key.
                if (CompareEqual(var_iregkeytest, ((String)var_gregkey)))
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_isprogregistered");
                return "";
            }

        }

        #endregion

        #region "::::: mnuAbout.Click :::::"
        /// <summary>
        /// Shows the About form. Its title takes "DiabeticDiary" and the main form's title is
        /// cleared, the same title handover the other forms use.
        /// </summary>
        private string _mnuabout_click()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                _frmmain.Text = "";
                _frmabout.Text = "DiabeticDiary";
                var_currentform = "About";
                _frmabout.show();
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_mnuabout_click");
                return "";
            }

        }

        #endregion

        #region "::::: DbDateFormatToTicks :::::"
        /// <summary>
        /// Turns "yyyy-MM-dd HH:mm" text into a single number: the parsed date plus the time-of-day
        /// offset. It relies on fixed character positions, so text in any other layout gives wrong
        /// parts or a parse error, and an error returns "".
        /// </summary>
        private string _dbdateformattoticks(string var_sdate)
        {
            string var_sdate0 = "";
            string var_timestr = "";
            string var_timestrholder = "";
            string var_today = "";
            string var_newdate = "";
            try
            {
                // Year (index 0, 4 chars), month (index 5) and day (index 8) are reordered into
                // "MM/dd/yyyy" for parsing with the shared dateFormat.
                var_sdate0 = this.Other.SubString(var_sdate, 5, 2) + "/" + this.Other.SubString(var_sdate, 8, 2) + "/" + this.Other.SubString(var_sdate, 0, 4);
                var_sdate0 = this.Other.DateTimeParse(var_sdate0, dateFormat).ToString(cul);
                // The 5 characters from index 11 are the "HH:mm" time part.
                var_timestr = this.Other.SubString(var_sdate, 11, 5);
                // Today's date is parsed the same way, giving the value for today's midnight.
                var_today = this.Other.DateTimeParse(System.DateTime.Now.Month.ToString("d2", cul) + "/" + System.DateTime.Now.Day.ToString("d2", cul) + "/" + System.DateTime.Now.Year.ToString("d4", cul), dateFormat).ToString(cul);
                var_timestrholder = this.Other.DateTimeParse(var_timestr, timeFormat).ToString(cul);
                // Subtracting today's midnight from the parsed time leaves only the time-of-day
                // offset, which is then added to the parsed date.
                var_timestrholder = ((var_timestrholder == "" ? 0 : double.Parse(var_timestrholder, cul)) - (var_today == "" ? 0 : double.Parse(var_today, cul))).ToString(cul);
                var_newdate = ((var_sdate0 == "" ? 0 : double.Parse(var_sdate0, cul)) + (var_timestrholder == "" ? 0 : double.Parse(var_timestrholder, cul))).ToString(cul);
                return var_newdate;
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_dbdateformattoticks");
                return "";
            }

        }

        #endregion

        #region "::::: RoundUp :::::"
        /// <summary>
        /// Rounds up to the next whole number. Example: 2.3 rounds to 2, which is less than 2.3, so
        /// the result is 3. For 2.5, Math.Round's default to-even rounding gives 2 and the check
        /// lifts it to 3. For 3.0 or -2.3 the rounded value is not below the input, so it is kept
        /// (3 and -2).
        /// </summary>
        private string _roundup(string var_iarg)
        {
            string var_num = "";
            try
            {
                var_num = System.Math.Round((var_iarg == "" ? 0 : double.Parse(var_iarg, cul)), 0).ToString(cul);
                if ((var_num == "" ? 0 : double.Parse(var_num, cul)) < (var_iarg == "" ? 0 : double.Parse(var_iarg, cul)))
                {
                    var_num = ((var_num == "" ? 0 : double.Parse(var_num, cul)) + 1d).ToString(cul);
                }
                return var_num;
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_roundup");
                return "";
            }

        }

        #endregion

        #region "::::: frmRegister.Close :::::"
        /// <summary>
        /// Runs when the register form closes. When the force flag equals "false" and
        /// _bregisterisok returns "0", the close is cancelled and the failed try is counted.
        /// </summary>
        private string _frmregister_close()
        {
            try
            {
                if (CompareEqual(var_bforceformclose, "false"))
                {
                    if (((String)_bregisterisok()) == "0")
                    {
                        _frmregister.cancelClose = true;
                        // var_iregtries starts empty, which counts as 0, and goes up to 1, 2, 3.
                        // When it passes 2, on the third failure, the main form is closed.
                        var_iregtries = ((var_iregtries == "" ? 0 : double.Parse(var_iregtries, cul)) + 1d).ToString(cul);
                        if ((var_iregtries == "" ? 0 : double.Parse(var_iregtries, cul)) > 2d)
                        {
                            _frmmain.close();
                        }
                        return "";
                    }
                }
                // On a successful or unchecked close, the register form's title is cleared and
                // focus and title go back to the main form.
                _frmregister.Text = "";
                var_currentform = "Main";
                _frmmain.Text = "DiabeticDiary";
                _frmmain.Focus();
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_frmregister_close");
                return "";
            }

        }

        #endregion

        #region "::::: frmTest.Close :::::"
        /// <summary>
        /// When the force flag is "0", the test is validated and saved before the form may close.
        /// Invalid data, or a save that sets cancelClose, keeps the form open. Any other flag value
        /// skips validation and saving. The form then returns control to whichever form opened it.
        /// </summary>
        private string _frmtest_close()
        {
            try
            {
                if (CompareEqual(var_bforceformclose, "0"))
                {
                    if ((_testdataok().ToLower(cul)) == "true")
                    {
                        _savetestrecord();
                        // A record that failed to save keeps the form open, as invalid data does.
                        if (_frmtest.cancelClose)
                        {
                            return "";
                        }
                    }
                    else
                    {
                        // _testdataok returned something other than "true" (compared
                        // case-insensitively), so the close is cancelled.
                        _frmtest.cancelClose = true;
                        return "";
                    }
                }
                _frmtest.Text = "";
                if (CompareEqual(var_ifrommainform, "1"))
                {
                    _frmmain.Text = "DiabeticDiary";
                    var_currentform = "Main";
                    _frmmain.Focus();
                }
                else
                {
                    _frmdiary.Text = "DiabeticDiary";
                    // Returning to the diary empties both diary tables and commits the changes,
                    // then _filltable refills them so the diary shows the saved test.
                    _tbldiaryh.dataTable.Clear();
                    _tbldiaryh.dataTable.AcceptChanges();
                    _tbldiary.dataTable.Clear();
                    _tbldiary.dataTable.AcceptChanges();
                    _filltable();
                    // The _tmrselcell timer is enabled again after the table is refilled.
                    _tmrselcell.Enabled = true;
                    var_currentform = "Diary";
                    _frmdiary.Focus();
                }
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_frmtest_close");
                return "";
            }

        }

        #endregion

        #region "::::: TicksToDBTimeFormat :::::"
        /// <summary>
        /// Formats a tick count as "HH:mm:ss" 24-hour time. It sets the shared timeFormat to that
        /// pattern for the call and sets it back to "HH:mm" before returning.
        /// </summary>
        private string _tickstodbtimeformat(string var_tdate)
        {
            string var_sdate = "";
            try
            {
                timeFormat = "HH:mm:ss";
                // The value is read as DateTime ticks. Any fractional part is dropped by the cast
                // to long.
                var_sdate = new System.DateTime((long)(var_tdate == "" ? 0 : double.Parse(var_tdate, cul))).ToString(timeFormat, cul);
                timeFormat = "HH:mm";
                return var_sdate;
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_tickstodbtimeformat");
                return "";
            }

        }

        #endregion

        #region "::::: DbDateToDisplayDate :::::"
        /// <summary>
        /// Converts "yyyy-MM-dd HH:mm" text to "MM/dd/yy", using the last two year digits from
        /// index 2. The " HH:mm" part is appended unless var_bandtime equals "false".
        /// </summary>
        private string _dbdatetodisplaydate(string var_sdate, string var_bandtime)
        {
            string var_sdate1 = "";
            try
            {
                if (CompareEqual(var_bandtime, "false"))
                {
                    var_sdate1 = this.Other.SubString(var_sdate, 5, 2) + "/" + this.Other.SubString(var_sdate, 8, 2) + "/" + this.Other.SubString(var_sdate, 2, 2);
                }
                else
                {
                    var_sdate1 = this.Other.SubString(var_sdate, 5, 2) + "/" + this.Other.SubString(var_sdate, 8, 2) + "/" + this.Other.SubString(var_sdate, 2, 2) + " " + this.Other.SubString(var_sdate, 11, 2) + ":" + this.Other.SubString(var_sdate, 14, 2);
                }
                return var_sdate1;
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_dbdatetodisplaydate");
                return "";
            }

        }

        #endregion

        #region "::::: GuessTestType :::::"
        /// <summary>
        /// Returns the first value of the first TestTypes row whose TimeFrom to TimeTo window
        /// contains the time of day on _dtptest. Rows are read in ascending TimeFrom order. It
        /// returns "-1" when no row matches and "" on an error.
        /// </summary>
        private string _guesstesttype()
        {
            string var_sholder1 = "";
            string var_thetime1 = "";
            string var_sholder2 = "";
            string var_iholder2 = "";
            try
            {
                // timeFormat is shared state. It is switched to include seconds here and restored
                // to "HH:mm" on every exit path below, because other date parsing reads it.
                timeFormat = "HH:mm:ss";
                // Only the time of day of the picker's ticks is kept. It is re-parsed with the
                // same pattern, so it is on the same footing as the row times parsed below.
                var_sholder1 = new System.DateTime((long)_dtptest.Value).ToString(timeFormat, cul);
                var_thetime1 = this.Other.DateTimeParse(var_sholder1, timeFormat).ToString(cul);
                _cmddiary.CommandText = "Select * from TestTypes order by datetime(TimeFrom) asc";
                _rdrdiary.Value = _cmddiary.ExecuteReader();
                while (_rdrdiary.ReadNextRow())
                {
                    var_sholder1 = _rdrdiary.GetValue(2);
                    var_sholder2 = this.Other.DateTimeParse(var_sholder1, timeFormat).ToString(cul);
                    var_sholder1 = _rdrdiary.GetValue(3);
                    var_iholder2 = this.Other.DateTimeParse(var_sholder1, timeFormat).ToString(cul);
                    // Both comparisons are strict, so a time exactly equal to TimeFrom or TimeTo
                    // does not match that row.
                    if (((var_sholder2 == "" ? 0 : double.Parse(var_sholder2, cul)) < (var_thetime1 == "" ? 0 : double.Parse(var_thetime1, cul))) && ((var_iholder2 == "" ? 0 : double.Parse(var_iholder2, cul)) > (var_thetime1 == "" ? 0 : double.Parse(var_thetime1, cul))))
                    {
                        // Column 0 of the matching row is returned. _frmtest_show uses it directly
                        // as the SelectedIndex of the test-type combo.
                        var_sholder2 = _rdrdiary.GetValue(0);
                        _rdrdiary.Close();
                        timeFormat = "HH:mm";
                        return var_sholder2;
                    }
                }
                timeFormat = "HH:mm";
                _rdrdiary.Close();
                return "-1";
            }

            catch (System.Exception __ex)
            {
                timeFormat = "HH:mm";
                _rdrdiary.Close();
                ShowError(__ex, "_guesstesttype");
                return "";
            }

        }

        #endregion

        #region "::::: txtTestResult.KeyPress :::::"
        /// <summary>
        /// Filters the result box's key presses. When _numerickey returns "0", the key is marked
        /// handled so the text box does not take it.
        /// </summary>
        private string _txttestresult_keypress(string var_key)
        {
            try
            {
                if (_numerickey(var_key) == "0")
                {
                    _txttestresult.handled = true;
                }
                return "";
            }

            catch (System.Exception __ex)
            {
                ShowError(__ex, "_txttestresult_keypress");
                return "";
            }

        }

        #endregion

    }

}
