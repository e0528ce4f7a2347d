/*
 * Event handlers and helpers for a diary of test results in Windows Forms. They validate and save
 * preferences, save test records with up to three medication doses, edit test-time ranges and draw
 * the chart axes, all through the shared command _cmddiary and reader _rdrdiary. Form switching
 * follows one pattern: the form being left has its Text blanked, the next form's Text is set to
 * the app title, var_currentform is updated, and a close handler can keep a form open by setting
 * its cancelClose. Numbers and flags live in string fields, parsed with the culture cul, with
 * flags held as "1"/"0" or "true"/"false". Every method returns a string, usually empty, and sends
 * any exception to ShowError under its own name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using Dbasic.EnhancedControls;

namespace Dbasic {
    public partial class b4p {
        /// <summary>
        /// Draws both axes, the highest and lowest value labels, and the two target-range lines
        /// onto the chart form's graphics. The plot origin is fixed at x = 30 and y = screen height
        /// − 52 − 30; on a 320-pixel-high screen that puts the x axis at y = 238.
        /// </summary>
        private string _drawaxis() { string functionReturnValue = "";
            string lineposition = "";
            try { 
                //'Draw the Axis
                var_ichartleft = "30";
                // The bottom edge is stored as text so the later drawing calls can parse it like
                // every other chart field; an empty string would parse to 0 under the guards
                // below.
                var_ichartbottom = ((double)(Screen.PrimaryScreen.Bounds.Height - 52) - 30).ToString(cul);
                //'vertical (y axis)
                _frmchart.line(_frmchart.graphics, ((var_ichartleft == "") ? 0 : (int)(double.Parse(var_ichartleft, cul))), 0, ((var_ichartleft == "") ? 0 : (int)(double.Parse(var_ichartleft, cul))), ((var_ichartbottom == "") ? 0 : (int)(double.Parse(var_ichartbottom, cul))), Color.Black, false, false);
                //'horizontal bottom (x axis)
                _frmchart.line(_frmchart.graphics, ((var_ichartleft == "") ? 0 : (int)(double.Parse(var_ichartleft, cul))), ((var_ichartbottom == "") ? 0 : (int)(double.Parse(var_ichartbottom, cul))), Screen.PrimaryScreen.Bounds.Width, ((var_ichartbottom == "") ? 0 : (int)(double.Parse(var_ichartbottom, cul))), Color.Black, false, false);
                //'y axis values
                 
                // Under "n0" a highest value of 12.6 is shown as "13".
                lineposition = (var_chartshighestval == "" ? 0d : double.Parse(var_chartshighestval, cul)).ToString("n0", cul);
                // The top label sits at y = 2, just left of the y axis, with the left edge minus
                // one passed as a bound.
                _frmchart.drawString(_frmchart.graphics, lineposition, 7, 2, 2, ((var_ichartleft == "") ? 0 : (int)(double.Parse(var_ichartleft, cul))) - 1, 100, Color.Black);
                 
                // The lowest value gets the same "n0" formatting as the highest, so both labels
                // are whole numbers.
                lineposition = (var_chartslowestval == "" ? 0d : double.Parse(var_chartslowestval, cul)).ToString("n0", cul);
                // The bottom label is lifted 10 pixels above the x axis so it sits inside the plot
                // area.
                _frmchart.drawString(_frmchart.graphics, lineposition, 7, 2, ((var_ichartbottom == "") ? 0 : (int)(double.Parse(var_ichartbottom, cul))) - 10, ((var_ichartleft == "") ? 0 : (int)(double.Parse(var_ichartleft, cul))) - 1, 400, Color.Black);
                //'draw the target range lines
                lineposition = _convertresulttoyvalue(var_prefstargetlow);
                // _convertresulttoyvalue maps the low target result to a pixel row. The line is
                // drawn from the y axis to the right screen edge in a fixed ARGB colour.
                _frmchart.line(_frmchart.graphics, ((var_ichartleft == "") ? 0 : (int)(double.Parse(var_ichartleft, cul))), ((lineposition == "") ? 0 : (int)(double.Parse(lineposition, cul))), Screen.PrimaryScreen.Bounds.Width, ((lineposition == "") ? 0 : (int)(double.Parse(lineposition, cul))), Color.FromArgb(-16743936), false, false);
                // The high target goes through the same conversion, so both lines share one scale
                // with the plotted points.
                lineposition = _convertresulttoyvalue(var_prefstargethigh);
                // The high target line is drawn in red to set it apart from the low line.
                _frmchart.line(_frmchart.graphics, ((var_ichartleft == "") ? 0 : (int)(double.Parse(var_ichartleft, cul))), ((lineposition == "") ? 0 : (int)(double.Parse(lineposition, cul))), Screen.PrimaryScreen.Bounds.Width, ((lineposition == "") ? 0 : (int)(double.Parse(lineposition, cul))), Color.Red, false, false);
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_drawaxis");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// var_bshow must be "true" or "false" in any case. Any other text makes bool.Parse throw,
        /// and the catch reports it through ShowError.
        /// </summary>
        private string _showmededitfields(string var_bshow) { string functionReturnValue = "";
            try { 
                //'Functionality
                //'Hide/show the Med edit/add objects
                
                _lblmedname.Visible = bool.Parse(var_bshow.ToLower(cul));
                   
                // Each visibility is set from the same parse, so the labels, text boxes and cancel
                // button always appear or hide together.
                _lblmeddose.Visible = bool.Parse(var_bshow.ToLower(cul));
                   
                _txtmedname.Visible = bool.Parse(var_bshow.ToLower(cul));
                   
                _txtmeddose.Visible = bool.Parse(var_bshow.ToLower(cul));
                   
                _btnmedcancel.Visible = bool.Parse(var_bshow.ToLower(cul));
                // The string comparison here matches the parsed value above, since bool.Parse
                // accepts only true/false text.
                if (var_bshow.ToLower(cul) == "true") {
                    // Focus moves straight into the name field when editing starts.
                    _txtmedname.Focus();
                       
                    // The meds table is disabled while the edit fields are shown so its selection
                    // can't change under an edit in progress.
                    _tblmeds.Enabled = false;
                    
                }
                else {
                    // Hiding the fields re-enables the table so a row can be picked again.
                    _tblmeds.Enabled = true;
                    
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_showmededitfields");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// The prefs form's close handler. The close is cancelled unless both target fields are
        /// filled and From ≤ To; only then are the prefs copied to the string fields, saved, and
        /// control handed back to the main form.
        /// </summary>
        private string _frmprefs_close() { string functionReturnValue = "";
            try { 
                // Each failed check shows a message, focuses the offending field and drops through
                // to the cancelClose line after the if chain.
                if (_txtpreftargetfrom.Text.Length == 0) {
                    MessageBox.Show("Please enter a valid From result", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    _txtpreftargetfrom.Focus();
                    
                }
                else {
                    if (_txtpreftargetto.Text.Length == 0) {
                        MessageBox.Show("Please enter a valid To result", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        _txtpreftargetto.Focus();
                        
                    }
                    else {
                        // Equal values pass, so a range such as 5 to 5 is accepted. Text that
                        // doesn't parse as a number, such as two dots, throws here and the catch
                        // also cancels the close.
                        if (double.Parse(_txtpreftargetto.Text, cul) < double.Parse(_txtpreftargetfrom.Text, cul)) {
                            MessageBox.Show("From Cannot be Greater than To Value", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            _txtpreftargetfrom.Focus();
                            
                        }
                        else {
                            // Checkbox states are stored as "1"/"0" because _saveprefs writes them
                            // into the SQL unquoted as numbers.
                            if (_chkprefsdiaryreverse.Checked) {
                                var_prefdiaryreverse = "1";
                                
                            }
                            else {
                                var_prefdiaryreverse = "0";
                                
                            }
                            if (_chkprefemptytests.Checked) {
                                var_prefsshowemptyseriesonchart = "1";
                                
                            }
                            else {
                                var_prefsshowemptyseriesonchart = "0";
                                
                            }
                            // The target limits are kept as the raw box text, and _saveprefs also
                            // writes them unquoted, so they must be numeric text; the checks above
                            // parse them for that reason.
                            var_prefstargetlow = _txtpreftargetfrom.Text;
                            var_prefstargethigh = _txtpreftargetto.Text;
                            // _saveprefs runs only after every field above is set, since it writes
                            // all the pref fields in one INSERT.
                            _saveprefs();
                            _frmmain.Text = "DiabeticDiary";
                            _frmprefs.Text = "";
                            var_currentform = "Main";
                            
                            _frmmain.Focus();
                            // Returning here skips the cancelClose line below, which is what lets
                            // the form actually close.
                            return functionReturnValue;
                        }
                    }
                }
                // Reached only by a failed check; it keeps the prefs form open for correction.
                _frmprefs.cancelClose = true;
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_frmprefs_close");
			    // An error while saving also keeps the form open, so entered values aren't lost.
			    _frmprefs.cancelClose = true;
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// The stats form closes only when var_bforceformclose is "1". Any other close goes through
        /// the OK button handler instead and is cancelled here.
        /// </summary>
        private string _frmstats_close() { string functionReturnValue = "";
            try { 
                if (CompareEqual(var_bforceformclose, "1")) {
                    _frmstats.Text = "";
                    _frmmain.Text = "DiabeticDiary";
                    var_currentform = "Main";
                    
                    _frmmain.Focus();
                    
                }
                else {
                    // _btnstatsok_click is called before cancelClose is set, so whatever that
                    // handler does happens before this close attempt is refused.
                    _btnstatsok_click();
                    _frmstats.cancelClose = true;
                    
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_frmstats_close");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Closing About always succeeds and hands the title and current-form marker back to the
        /// main form.
        /// </summary>
        private string _frmabout_close() { string functionReturnValue = "";
            try { 
                _frmabout.Text = "";
                _frmmain.Text = "DiabeticDiary";
                var_currentform = "Main";
                
                _frmmain.Focus();
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_frmabout_close");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// The From box swallows any key that _numerickey rejects by marking the key press as
        /// handled.
        /// </summary>
        private string _txtpreftargetfrom_keypress(string var_key) { string functionReturnValue = "";
            try { 
                if (_numerickey(var_key) == "0") {
                    _txtpreftargetfrom.handled = true;
                    
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_txtpreftargetfrom_keypress");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Rounds the value to the nearest whole number and steps down by one if that overshoots,
        /// which gives the floor. For 28.857 it rounds to 29, finds 29 &gt; 28.857, and returns
        /// "28". For -2.4 it rounds to -2 and returns "-3". Empty input counts as 0.
        /// </summary>
        private string _rounddown(string var_iarg) { string functionReturnValue = "";
            string ioutt = "";
            try { 
                //'Functionality
                //'Round off decimal place and round down to whole value.
                ioutt = Math.Round((var_iarg == "" ? 0d : double.Parse(var_iarg, cul)), 0).ToString(cul);
                // Math.Round uses banker's rounding, so 2.5 becomes 2. That is not greater than
                // 2.5, so no step down is needed for that case.
                if ((ioutt == "" ? 0d : double.Parse(ioutt, cul)) > (var_iarg == "" ? 0d : double.Parse(var_iarg, cul))) {
                    ioutt = ((ioutt == "" ? 0d : double.Parse(ioutt, cul)) - 1).ToString(cul);
                    
                }
                functionReturnValue = ioutt;
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_rounddown");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Reloads the visible test-times table from TestTypes, ordered by start time. The query
        /// lands first in the hidden grid tblTestTimesH, then each row's four columns are copied
        /// across with AddRow.
        /// </summary>
        private string _filltesttimestable() { string functionReturnValue = "";
            string intt = "";
            try { 
                // Clear plus AcceptChanges empties the visible table before the copy, so a reload
                // doesn't duplicate rows.
                _tbltesttimes.dataTable.Clear();
                   
                _tbltesttimes.dataTable.AcceptChanges();
                   
                _cmddiary.CommandText = "Select * from TestTypes order by datetime(TimeFrom) asc";
                   
                // ExecuteTable fills the hidden grid, fetched by its name through CEnhancedObject.
                _cmddiary.ExecuteTable((DataGrid)CEnhancedObject.GetControlStringOrRef("tblTestTimesH"), 0);
                   

                // The counter is held as text and re-parsed each pass. It runs from 0 to the
                // hidden view's row count minus one, so an empty result adds no rows.
                for (intt = "0"; (double.Parse(intt, cul) <= (_tbltesttimesh.dataTable.DefaultView.Count - 1)); intt = (double.Parse(intt, cul) + 1).ToString(cul)) {
                    _tbltesttimes.AddRow(_tbltesttimesh.GetCell("TestID", (intt == "" ? 0 : (int)(double.Parse(intt, cul))), true), _tbltesttimesh.GetCell("TestName", (intt == "" ? 0 : (int)(double.Parse(intt, cul))), true), _tbltesttimesh.GetCell("TimeFrom", (intt == "" ? 0 : (int)(double.Parse(intt, cul))), true), _tbltesttimesh.GetCell("TimeTo", (intt == "" ? 0 : (int)(double.Parse(intt, cul))), true));
                       
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_filltesttimestable");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Writes the edited name and time range back to the TestTypes row whose ID is in
        /// var_itesttimeediting.
        /// </summary>
        private string _savetesttimes() { string functionReturnValue = "";
            string sqlstr = "";
            string idbtimestart = "";
            string idbtimeend = "";
            try { 
                // Both picker values are turned into the stored time format by
                // _tickstodbtimeformat before they go into the SQL.
                idbtimestart = _tickstodbtimeformat(_dtptesttimefrom.Value.ToString(cul));
                   
                idbtimeend = _tickstodbtimeformat(_dtptesttimeto.Value.ToString(cul));
                   
                // Single quotes in the name are doubled so an apostrophe stays inside the string
                // literal. The times are quoted, and the ID is appended bare as a number.
                sqlstr = "UPDATE TESTTYPES SET TESTNAME='" + _txttesttimesname.Text.Replace("'", "''") + "', TIMEFROM='" + idbtimestart + "', TIMETO='" + idbtimeend + "' WHERE TESTID=" + var_itesttimeediting;
                
                _cmddiary.CommandText = sqlstr;
                   
                _cmddiary.ExecuteNonQuery();
                   
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_savetesttimes");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Marks the chart end date as changed only while var_icharttimeschanging is "0". Value
        /// changes made while that flag holds anything else leave var_dchartenddatechanged
        /// untouched.
        /// </summary>
        private string _dtpcharttimeto_valuechanged() { string functionReturnValue = "";
            try { 
                //'Functionality
                //'Sets the chart times dirty bit
                
                if (CompareEqual(var_icharttimeschanging, "0")) {
                    var_dchartenddatechanged = "1";
                    
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_dtpcharttimeto_valuechanged");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// The meds form closes normally only outside edit mode. In edit mode the close is
        /// cancelled and the OK handler runs in its place.
        /// </summary>
        private string _frmmeds_close() { string functionReturnValue = "";
            try { 
                
                if (CompareEqual(var_imedscreeneditmode, "0")) {
                    _frmmeds.Text = "";
                    _frmmain.Text = "DiabeticDiary";
                    var_currentform = "Main";
                    
                    _frmmain.Focus();
                    
                }
                else {
                    // cancelClose is set before _btnmedok_click runs, so the close stays cancelled
                    // whatever that handler does.
                    _frmmeds.cancelClose = true;
                    _btnmedok_click();
                    
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_frmmeds_close");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// var_bforceformclose is reset to "0" before closing the test form, so the flag reads "0"
        /// while that form's close handling runs.
        /// </summary>
        private string _btntestok_click() { string functionReturnValue = "";
            try { 
                var_bforceformclose = "0";
                   
                _frmtest.close();
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_btntestok_click");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Closing About goes through _frmabout_close, which restores the main form.
        /// </summary>
        private string _btnaboutok_click() { string functionReturnValue = "";
            try { 
                _frmabout.close();
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_btnaboutok_click");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Same digit filter as the From box, applied to the To box.
        /// </summary>
        private string _txtpreftargetto_keypress(string var_key) { string functionReturnValue = "";
            try { 
                if (_numerickey(var_key) == "0") {
                    _txtpreftargetto.handled = true;
                    
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_txtpreftargetto_keypress");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Refills a combo, found in htControls by "_" plus its lower-cased name, with test type
        /// names ordered by start time. A non-empty var_sprefix is added first, which shifts every
        /// test type's index up by one.
        /// </summary>
        private string _filltesttesttypes(string var_cboit, string var_sprefix) { string functionReturnValue = "";
            try { 
                ((Dbasic.EnhancedControls.CEnhancedCombo)htControls["_" + var_cboit.ToLower(cul)]).Items.Clear();
                if (!(CompareEqual(var_sprefix, ""))) {
                    ((Dbasic.EnhancedControls.CEnhancedCombo)htControls["_" + var_cboit.ToLower(cul)]).Items.Add(var_sprefix);
                    
                }
                _cmddiary.CommandText = "Select * from TestTypes order by datetime(TimeFrom) asc";
                   
                // The shared reader is reused here. It is closed after the loop so _rdrdiary is
                // free for the next query.
                _rdrdiary.Value = _cmddiary.ExecuteReader();
                   
                // Column 1 of each TestTypes row is the value shown in the combo.
                while (_rdrdiary.ReadNextRow()) {
                    ((Dbasic.EnhancedControls.CEnhancedCombo)htControls["_" + var_cboit.ToLower(cul)]).Items.Add(_rdrdiary.GetValue(1));
                       
                }
                _rdrdiary.Close();
                   
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_filltesttesttypes");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// The search compares as text, so "3" matches only a column value exactly equal to "3".
        /// </summary>
        private string _findmedinarraybytype(string var_iidtofind) { string functionReturnValue = "";
            string irow = "";
            string smedid = "";
            try { 
                // This scans every row of column 1 of var_amedtypes and returns the first
                // matching row index as text, or "-1".
                for (irow = "0"; (double.Parse(irow, cul) <= ((string[,])var_amedtypes).GetUpperBound(0)); irow = (double.Parse(irow, cul) + 1).ToString(cul)) {
                    // Null cells are treated as "", so an unfilled row matches only an empty
                    // search id.
                    smedid = ((string[,])var_amedtypes)[(irow == "" ? 0 : (int)(double.Parse(irow, cul))), 1];
                    if (CompareEqual((smedid == null ? "" : smedid), var_iidtofind)) {
                        
                        // The index goes back as text, for example "2" for the third row.
                        return irow;
                    }
                    
                }
                functionReturnValue = "-1";
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_findmedinarraybytype");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// The register form is closed through its own close method.
        /// </summary>
        private string _btnregisterok_click() { string functionReturnValue = "";
            try { 
                _frmregister.close();
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_btnregisterok_click");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Saves the test form as a Diary row and rebuilds its MEDSTAKEN rows. var_inewtestid "-1"
        /// means insert; any other value is the ID of the row to update. TestType is the combo's
        /// SelectedIndex, so it relies on the combo order matching the test type IDs.
        /// </summary>
        private string _savetestrecord() { string functionReturnValue = "";
            string intt = "";
            string strinsert = "";
            string idbdate = "";
            string ctlname = "";
            string medtype = "";
            string strmed = "";
            string strdose = "";
            try { 
                // A new record gets an INSERT with a fixed note text. The date passes through
                // _tickstodbdateformat and the result is re-formatted with cul.
                if (CompareEqual(var_inewtestid, "-1")) {
                    idbdate = _dtptest.Value.ToString(cul);
                    idbdate = _tickstodbdateformat(idbdate);
                    strinsert = "Insert into Diary (TestDateTime, Result, Notes, TestType) values ('" + idbdate + "', " + double.Parse(_txttestresult.Text, cul).ToString(cul) + ", 'A note', " + _cbotesttesttype.SelectedIndex.ToString(cul) + ")";
                    
                }
                else {
                    idbdate = _dtptest.Value.ToString(cul);
                    idbdate = _tickstodbdateformat(idbdate);
                    // An existing record is overwritten in place, and its note is set to a fixed
                    // text as well.
                    strinsert = "Update Diary SET TestDateTime='" + idbdate + "', Result=" + double.Parse(_txttestresult.Text, cul).ToString(cul) + ", Notes='A test', TestType=" + _cbotesttesttype.SelectedIndex.ToString(cul) + "  WHERE ID=" + var_inewtestid;
                    
                }
                _cmddiary.CommandText = strinsert;
                   
                _cmddiary.ExecuteNonQuery();
                   
                // Old doses for an existing record are deleted first, so the loop below rebuilds
                // the full set instead of adding duplicates.
                if (!(CompareEqual(var_inewtestid, "-1"))) {
                    strinsert = "DELETE FROM MEDSTAKEN WHERE DIARYID=" + var_inewtestid;
                    
                    _cmddiary.CommandText = strinsert;
                       
                    _cmddiary.ExecuteNonQuery();
                       
                }
                // The med section runs only if at least one of the three dose boxes has text.
                if ((_txttestdose1.Text != "" || _txttestdose2.Text != "" || _txttestdose3.Text != "")) {
                    // A new record's ID is not known yet, so it is read back as MAX(ID) of Diary.
                    // That assumes the row just inserted has the highest ID.
                    if (CompareEqual(var_inewtestid, "-1")) {
                        strinsert = "SELECT MAX(ID) FROM DIARY";
                        
                        _cmddiary.CommandText = strinsert;
                           
                        _rdrdiary.Value = _cmddiary.ExecuteReader();
                           
                        // The loop keeps the last value read. The query yields one row, so
                        // var_inewtestid ends up holding the new ID and no longer "-1".
                        while (_rdrdiary.ReadNextRow()) {
                            var_inewtestid = _rdrdiary.GetValue(0);
                            
                        }
                        _rdrdiary.Close();
                           
                    }
                    // Doses 1 to 3 pair txtTestDoseN with cboTestMedTypeN, found by building the
                    // control name from the counter.
                    for (intt = "1"; (double.Parse(intt, cul) <= 3); intt = (double.Parse(intt, cul) + 1).ToString(cul)) {
                        //'for each dose
                        ctlname = "txtTestDose" + intt;
                        
                        strdose = ((CEnhancedTextBox)htControls[("_" + ctlname.ToLower(cul))]).Text;
                           
                        if (!(CompareEqual(strdose, ""))) {
                            ctlname = "cboTestMedType" + intt;
                            
                            // The combo's selected index picks a row of var_amedtypes, whose
                            // column 1 holds the med id. With no selection the index is -1, which
                            // is out of range and lands in the catch.
                            medtype = ((CEnhancedCombo)htControls[("_" + ctlname.ToLower(cul))]).SelectedIndex.ToString(cul);
                               
                            medtype = ((string[,])var_amedtypes)[(medtype == "" ? 0 : (int)(double.Parse(medtype, cul))), 1];
                               
                            strmed = (medtype == null ? "" : medtype);
                            // The diary id, med id and dose are all written as bare numbers. The
                            // dose is parsed and reformatted with cul so it uses the culture's
                            // decimal form.
                            strinsert = "INSERT INTO MEDSTAKEN (DIARYID, MEDID, DOSE) VALUES (" + var_inewtestid + ", " + strmed + ", " + double.Parse(strdose, cul).ToString(cul) + ")";
                            
                            _cmddiary.CommandText = strinsert;
                               
                            _cmddiary.ExecuteNonQuery();
                               
                        }
                    }
                    
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_savetestrecord");
			    // Any failure keeps the test form open so the entry isn't lost.
			    _frmtest.cancelClose = true;
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Replaces the whole PREFS table with a single row built from the pref string fields, then
        /// stores the registration key and name under Software\DiabeticDiary through _reg.
        /// </summary>
        private string _saveprefs() { string functionReturnValue = "";
            string strkeyname = "";
            string strinsert = "";
            try { 
                strkeyname = "Software\\DiabeticDiary";
                // Deleting first keeps PREFS at exactly one row after the INSERT below.
                strinsert = "DELETE FROM PREFS";
                
                _cmddiary.CommandText = strinsert;
                   
                _cmddiary.ExecuteNonQuery();
                   
                // Every value is spliced in unquoted, so each field must hold numeric text; the
                // dates are included this way too. An empty field would leave a gap in the VALUES
                // list and make the statement fail.
                strinsert = "INSERT INTO PREFS (DIARYREVERSE, DIARYPERIOD, CHARTTESTTYPE, CHARTCHARTTYPE, CHARTSTARTDATE, CHARTENDDATE, TARGETFROM, TARGETTO, SHOWEMPTYTESTSONCHART )VALUES( " + var_prefdiaryreverse + ", " + var_prefitestperiod + ", " + var_prefcharttesttype + ", " + var_prefchartcharttype + ", " + var_prefchartstartdate + ", " + var_prefchartenddate + ", " + var_prefstargetlow + ", " + var_prefstargethigh + ", " + var_prefsshowemptyseriesonchart + ")";
                
                _cmddiary.CommandText = strinsert;
                   
                _cmddiary.ExecuteNonQuery();
                   
                // The registration values are written after the database step. If the SQL fails,
                // the catch skips these two writes.
                _reg.SetStringValue(strkeyname, "Key", var_gregkey);
                   
                _reg.SetStringValue(strkeyname, "Name", var_gregname);
                   
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_saveprefs");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Edit mode "1" shrinks the test-times table from 230 to 120 pixels to make room for the
        /// edit fields below it, shows those fields and disables the table. Any other mode reverses
        /// all of this.
        /// </summary>
        private string _showtesttimeedits() { string functionReturnValue = "";
            string stredit = "";
            try { 
                if (CompareEqual(var_itesttimeseditmode, "1")) {
                    stredit = "true";
                    
                    _tbltesttimes.Height = 120;
                    
                }
                else {
                    stredit = "false";
                    
                    _tbltesttimes.Height = 230;
                    
                }
                // The flag is built as "true"/"false" text so each control's visibility comes from
                // the same parse.
                _btntesttimescancel.Visible = bool.Parse(stredit.ToLower(cul));
                   
                _txttesttimesname.Visible = bool.Parse(stredit.ToLower(cul));
                   
                _lbltesttimesname.Visible = bool.Parse(stredit.ToLower(cul));
                   
                _dtptesttimefrom.Visible = bool.Parse(stredit.ToLower(cul));
                   
                _dtptesttimeto.Visible = bool.Parse(stredit.ToLower(cul));
                   
                _lbltesttimesfrom.Visible = bool.Parse(stredit.ToLower(cul));
                   
                _lbltesttimesto.Visible = bool.Parse(stredit.ToLower(cul));
                   
                // The table's enabled state is the inverse of the edit fields' visibility, so the
                // selected row can't change mid-edit.
                _tbltesttimes.Enabled = !bool.Parse(stredit.ToLower(cul));
                   
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_showtesttimeedits");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Once var_bregistered reads "true" in any case, only a message is shown. Otherwise the
        /// register form takes over as the current form.
        /// </summary>
        private string _mnuregister_click() { string functionReturnValue = "";
            try { 
                //'Functionality
                //'Register the software
                if ((var_bregistered.ToLower(cul) == "true")) {
                    (MessageBox.Show("Diabetic Diary is already registered!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1)).ToString(cul);
                    
                    // The early return leaves the main form's title and var_currentform as they
                    // were.
                    return functionReturnValue;
                }
                // The wait cursor covers the time it takes the register form to open.
                Cursor.Current = Cursors.WaitCursor;
                   
                _frmmain.Text = "";
                
                _frmregister.Text = "DiabeticDiary";
                
                var_currentform = "Register";
                
                _frmregister.show();
                
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_mnuregister_click");
		    }return functionReturnValue;
        }
        
        private string _txttestdose3_keypress(string var_key) { string functionReturnValue = "";
            try { 
                if (_numerickey(var_key) == "0") {
                    _txttestdose3.handled = true;
                    
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_txttestdose3_keypress");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Opens the test form for a new entry. var_inewtestid "-1" is what tells _savetestrecord
        /// to INSERT rather than UPDATE.
        /// </summary>
        private string _btnnewtest_click() { string functionReturnValue = "";
            try { 
                //'Functionality
                //':Show the new results entry frm
                Cursor.Current = Cursors.WaitCursor;
                   
                // var_ifrommainform and var_ifmcurcontrol are set to "1" before the form shows, so
                // its handlers see them from the start.
                var_inewtestid = "-1";
                var_ifrommainform = "1";
                var_ifmcurcontrol = "1";
                
                _frmtest.Text = "DiabeticDiary";
                
                _frmtest.show();
                   
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_btnnewtest_click");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Returns "1" for keys allowed in a number field and "0" for anything else. The allowed
        /// keys are the digits, '.', backspace, carriage return and DEL. The check is per key, so
        /// text with several dots can still be typed.
        /// </summary>
        private string _numerickey(string var_key) { string functionReturnValue = "";
            try { 
                if(!(CompareEqual(var_key, "0") || CompareEqual(var_key, "1") || CompareEqual(var_key, "2") || CompareEqual(var_key, "3") || CompareEqual(var_key, "4") || CompareEqual(var_key, "5") || CompareEqual(var_key, "6") || CompareEqual(var_key, "7") || CompareEqual(var_key, "8") || CompareEqual(var_key, "9") || CompareEqual(var_key, "\b") || CompareEqual(var_key, "\r") || CompareEqual(var_key, "\u007F") || CompareEqual(var_key, "."))) {
                    // "0" tells the keypress handlers to mark the key as handled, which drops it.
                    return "0";
                }
                else {
                    return "1";
                    
                }
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_numerickey");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// The second dose box uses the same digit filter as the other number fields.
        /// </summary>
        private string _txttestdose2_keypress(string var_key) { string functionReturnValue = "";
            try { 
                if (_numerickey(var_key) == "0") {
                    _txttestdose2.handled = true;
                    
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_txttestdose2_keypress");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Sets up paging for the chart and draws page 1. Plots per page is (screen width − 38) /
        /// 7, rounded down; on a 240-pixel-wide screen that is 202 / 7 = 28.857, so 28. The series
        /// count divided by that figure is passed through _roundup to get the page count.
        /// </summary>
        private string _showchart() { string functionReturnValue = "";
            try { 
                var_iplotsperpage = (((double)Screen.PrimaryScreen.Bounds.Width - 38) / 7).ToString(cul);
                   
                var_iplotsperpage = _rounddown(var_iplotsperpage);
                
                // Plots per page must be non-zero here. A value of "0" would make this a division
                // by zero on doubles, giving infinity or NaN text instead of an exception.
                var_chartpages = ((var_iseries == "" ? 0d : double.Parse(var_iseries, cul)) / (var_iplotsperpage == "" ? 0d : double.Parse(var_iplotsperpage, cul))).ToString(cul);
                   
                var_chartpages = _roundup(var_chartpages);
                
                var_chartpage = "1";
                
                // Two rows by one column per series, so each series has a slot in var_pendowndata.
                var_pendowndata = new string [2, (int)(var_iseries == "" ? 0d : double.Parse(var_iseries, cul))];
                //'Draw the page
                _drawchartpage();
                //'Position the page label and buttons
                _lblchartpage.Top = Screen.PrimaryScreen.Bounds.Height - 52 - 23;
                   
                // The labels sit 23 pixels above the 52-pixel band at the bottom of the screen,
                // and the buttons one pixel higher.
                _lblchartpressedpoint.Top = Screen.PrimaryScreen.Bounds.Height - 52 - 23;
                   
                _lblchartpage.Top = Screen.PrimaryScreen.Bounds.Height - 52 - 23;
                
                _btnchartprev.Top = Screen.PrimaryScreen.Bounds.Height - 52 - 24;
                   
                _bntchartnext.Top = Screen.PrimaryScreen.Bounds.Height - 52 - 24;
                   
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_showchart");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Picking a med in slot 2 fills the dose box with column 2 of that med's row, used as its
        /// default dose. This happens only while the box is empty, so a typed dose is never
        /// replaced; a null cell gives "".
        /// </summary>
        private string _cbotestmedtype2_selectionchanged(string var_index, string var_value) { string functionReturnValue = "";
            try { 
                if (_txttestdose2.Text.Length == 0) {
                    _txttestdose2.Text = ((string[,])var_amedtypes)[(var_index == "" ? 0 : (int)(double.Parse(var_index, cul))), 2] ?? "";
                       
                }
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_cbotestmedtype2_selectionchanged");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Closing the chart returns to the stats form rather than to the main form, so
        /// var_currentform is left alone.
        /// </summary>
        private string _frmchart_close() { string functionReturnValue = "";
            try { 
                _frmchart.Text = "";
                _frmstats.Text = "DiabeticDiary";
                _frmstats.Focus();
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_frmchart_close");
		    }return functionReturnValue;
        }
        
        /// <summary>
        /// Copies the pref string fields into the prefs form, the reverse of what _frmprefs_close
        /// saves. A flag is checked only when it is exactly "1".
        /// </summary>
        private string _setfields() { string functionReturnValue = "";
            try { 
                //'Functionality
                //'Sets the value of preferences in screen fields from the string variables
                if (CompareEqual(var_prefdiaryreverse, "1")) {
                    _chkprefsdiaryreverse.Checked = true;
                    
                }
                else {
                    _chkprefsdiaryreverse.Checked = false;
                    
                }
                if (CompareEqual(var_prefsshowemptyseriesonchart, "1")) {
                    _chkprefemptytests.Checked = true;
                    
                }
                else {
                    _chkprefemptytests.Checked = false;
                    
                }
                // The target limits go into the boxes unchanged, so they show whatever text was
                // last saved.
                _txtpreftargetfrom.Text = var_prefstargetlow;
                   
                _txtpreftargetto.Text = var_prefstargethigh;
                   
                return functionReturnValue;
            }
            catch(Exception __ex__) {
			    ShowError(__ex__, "_setfields");
		    }return functionReturnValue;
        }
    }
}
