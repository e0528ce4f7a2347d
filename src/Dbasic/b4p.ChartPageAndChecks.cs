/*
 * Validates test and test-time entries, draws one page of the results chart, fills the medications
 * table and routes the main-screen buttons for the b4p class. Its methods share state through
 * string fields: numbers are held as text, parsed with the culture `cul`, and an empty string
 * counts as zero. Each method catches its own exceptions, reports them through ShowError and
 * returns "". The validators return "true" or "false". The chart's page buttons change
 * var_chartpage and then call _drawchartpage, which reads var_chartdata for that page and writes
 * each plotted position into var_pendowndata. Button handlers record their number in
 * var_ifmcurcontrol, and _fmpresscontrol later uses it to run the same handler again.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using B4PSQL;
using ControlsExDevice;
using Dbasic.EnhancedControls;

namespace Dbasic
{
    /// <summary>b4p Application class.</summary>
    public partial class b4p
    {
        #region Class local functions

        /// <summary>Local function testdataok.</summary>
        private string _testdataok()
        {
            // The checks run in a fixed order: the test result first, then a dose with no type for
            // rows 1 to 3, then a type with no dose for rows 1 to 3. The first failure shows a
            // warning, moves focus to the field at fault, selects a tab and returns "false". After
            // an exception the method returns "", which does not equal "true".
            try {
                // An empty result fails at once. This check selects tab index 0, while every
                // medication check below selects tab index 1.
                if ((_txttestresult.Text == "")) {
                    MessageBox.Show("Please enter a valid Test Result", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    _txttestresult.Focus();
                    this._tabtest.SelectedIndex = 0;
                    return "false";
                };
                // `&` evaluates both sides. A SelectedIndex below 1 (0, or -1 when nothing is
                // selected) counts as no type chosen. For example, a dose of "5" with
                // SelectedIndex 0 fails here.
                if (!(_txttestdose1.Text == "") & _cbotestmedtype1.SelectedIndex < 1) {
                    MessageBox.Show("You have entered a Medication dose but not indicated its type", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    _cbotestmedtype1.Focus();
                    this._tabtest.SelectedIndex = 1;
                    return "false";
                };
                if (!(_txttestdose2.Text == "") & _cbotestmedtype2.SelectedIndex < 1) {
                    MessageBox.Show("You have entered a Medication dose but not indicated its type", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    _cbotestmedtype2.Focus();
                    this._tabtest.SelectedIndex = 1;
                    return "false";
                };
                if (!(_txttestdose3.Text == "") & _cbotestmedtype3.SelectedIndex < 1) {
                    MessageBox.Show("You have entered a Medication dose but not indicated its type", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    _cbotestmedtype3.Focus();
                    this._tabtest.SelectedIndex = 1;
                    return "false";
                };
                // This is the reverse case: a type above index 0 with an empty dose. These checks
                // only run once all three dose-without-type checks have passed.
                if ((_txttestdose1.Text == "") & _cbotestmedtype1.SelectedIndex > 0) {
                    MessageBox.Show("You have entered a Medication Type but not indicated its dose", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    _txttestdose1.Focus();
                    this._tabtest.SelectedIndex = 1;
                    return "false";
                };
                if ((_txttestdose2.Text == "") & _cbotestmedtype2.SelectedIndex > 0) {
                    MessageBox.Show("You have entered a Medication Type but not indicated its dose", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    _txttestdose2.Focus();
                    this._tabtest.SelectedIndex = 1;
                    return "false";
                };
                if ((_txttestdose3.Text == "") & _cbotestmedtype3.SelectedIndex > 0) {
                    MessageBox.Show("You have entered a Medication Type but not indicated its dose", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    _txttestdose3.Focus();
                    this._tabtest.SelectedIndex = 1;
                    return "false";
                };
                return "true";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_testdataok");
                return "";
            };
        }

        /// <summary>Local function btntesttimes_click.</summary>
        private string _btntesttimes_click()
        {
            try {
                // The wait cursor stays until another handler resets it; _frmregister_show sets it
                // back to Default.
                Cursor.Current = Cursors.WaitCursor;
                // The new-test id "-1" is stored before the form opens.
                var_inewtestid = "-1";
                // Control "4" matches the case in _fmpresscontrol that calls this handler again.
                var_ifmcurcontrol = "4";
                var_ifrommainform = "1";
                // var_currentform is read by _flb_resize, which responds only to "Register" or
                // "Main", so resizing on this form does nothing.
                var_currentform = "TestTimes";
                _frmtesttimes.Text = "DiabeticDiary";
                _frmtesttimes.show();
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_btntesttimes_click");
                return "";
            };
        }

        /// <summary>Local function btntesttimescancel_click.</summary>
        private string _btntesttimescancel_click()
        {
            try {
                // Setting edit mode to "0" makes the next _frmtesttimes_close take its
                // return-to-Main branch instead of keeping the form open.
                var_itesttimeseditmode = "0";
                _showtesttimeedits();
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_btntesttimescancel_click");
                return "";
            };
        }

        /// <summary>Local function frmtesttimes_close.</summary>
        private string _frmtesttimes_close()
        {
            // In edit mode ("1") the close is cancelled on both paths. Valid edits are saved, edit
            // mode is cleared, the edit controls are refreshed and the table is refilled. Invalid
            // edits leave the form open, and _testtimesvalid has already shown its warning. Only
            // outside edit mode does closing hand control back to the main form.
            try {
                if (CompareEqual(var_itesttimeseditmode, "1")) {
                    // _testtimesvalid returns "" after an exception, so an error counts as invalid
                    // here and nothing is saved.
                    if (_testtimesvalid().ToLower(cul) == "true") {
                        _frmtesttimes.cancelClose = true;
                        _savetesttimes();
                        var_itesttimeseditmode = "0";
                        _showtesttimeedits();
                        _filltesttimestable();
                        _frmtesttimes.cancelClose = true;
                        return "";
                    };
                    _frmtesttimes.cancelClose = true;
                    return "";
                }
                else
                {
                    // var_currentform is set back to "Main", so _flb_resize handles resizes again.
                    var_currentform = "Main";
                    _frmmain.Text = "DiabeticDiary";
                    _frmmain.Focus();
                    return "";
                };
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_frmtesttimes_close");
                return "";
            };
        }

        /// <summary>Local function btnchartprev_click.</summary>
        private string _btnchartprev_click()
        {
            try {
                // The page number drops by one: "3" becomes "2", and an empty page gives 0 - 1 =
                // -1. There is no lower bound here. The button is only made visible by
                // _drawchartpage when the page is above 1.
                var_chartpage = ((var_chartpage == "" ? 0 : double.Parse(var_chartpage, cul)) - 1).ToString(cul);
                _drawchartpage();
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_btnchartprev_click");
                return "";
            };
        }

        /// <summary>Local function txttestdose1_keypress.</summary>
        private string _txttestdose1_keypress(string var_key)
        {
            try {
                // When _numerickey returns "0" the keystroke is marked handled. Any other return
                // value lets it through.
                if (_numerickey(var_key) == "0") {
                    _txttestdose1.handled = true;
                };
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_txttestdose1_keypress");
                return "";
            };
        }

        /// <summary>Local function btnregistercancel_click.</summary>
        private string _btnregistercancel_click()
        {
            try {
                // The force-close flag is set before close() is called, so it is already "true"
                // while the form closes. _frmregister_show resets it to "false".
                var_bforceformclose = "true";
                _frmregister.close();
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_btnregistercancel_click");
                return "";
            };
        }

        /// <summary>Local function decodetesttype.</summary>
        private string _decodetesttype(string var_itesttype)
        {
            string var__decodetesttype = "";
            double var_testid;
            try {
                // Text that is not numeric returns "" without running a query. Because the parsed
                // double is formatted back into the SQL, only a number reaches the WHERE clause.
                // For example, "3" gives "Select * from TestTypes WHERE TestID=3".
                if (!double.TryParse(var_itesttype, NumberStyles.Float, cul, out var_testid)) {
                    return var__decodetesttype;
                };
                _cmddiary.CommandText = "Select * from TestTypes WHERE TestID=" + var_testid.ToString(cul);
                _rdrwork.Value = _cmddiary.ExecuteReader();
                // Each matching row overwrites the result with its column 1, so the last row wins.
                // With no rows the result stays "".
                while (_rdrwork.ReadNextRow()) {
                    var__decodetesttype = _rdrwork.GetValue(1);
                };
                // The reader is closed before returning so _rdrwork can be reused by the next
                // query.
                _rdrwork.Close();
                return var__decodetesttype;
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_decodetesttype");
                return "";
            };
        }

        /// <summary>Local function drawchartpage.</summary>
        private string _drawchartpage()
        {
            string varpagfirst = "";
            string varprevx = "";
            string varresult = "";
            string varstrokey = "";
            string varyvalue = "";
            string varxvalue = "";
            string varpagtop = "";
            string varcount = "";
            string varprevy = "";
            string varintresult = "";
            string varintcount = "";
            try {
                // The form's background is reassigned to its own current colour, and then
                // _drawaxis draws the axes before any series is plotted.
                _frmchart.BackColor = Color.FromArgb(_frmchart.BackColor.ToArgb());
                _drawaxis();
                // A previous point of "0" means there is no point yet, so the first plotted series
                // gets no connecting line (see the check before the line join).
                varprevy = "0";
                varprevx = "0";
                // varpagfirst is the index of the first series on this page, and varpagtop the
                // last. With 20 plots per page on page 3, varpagfirst is 20 * (3 - 1) = 40 and
                // varpagtop is 40 + 20 - 1 = 59.
                varpagfirst = ((var_iplotsperpage == "" ? 0 : double.Parse(var_iplotsperpage, cul)) * ((var_chartpage == "" ? 0 : double.Parse(var_chartpage, cul)) - 1)).ToString(cul);
                varpagtop = ((varpagfirst == "" ? 0 : double.Parse(varpagfirst, cul)) + (var_iplotsperpage == "" ? 0 : double.Parse(var_iplotsperpage, cul)) - 1).ToString(cul);
                // The last index is clamped to the final series. With var_iseries 50 on page 3,
                // varpagtop drops from 59 to 49.
                if ((varpagtop == "" ? 0 : double.Parse(varpagtop, cul)) > (var_iseries == "" ? 0 : double.Parse(var_iseries, cul)) - 1) {
                    varpagtop = ((var_iseries == "" ? 0 : double.Parse(var_iseries, cul)) - 1).ToString(cul);
                };
                // Chart types "0" and "1" draw markers joined by lines. Every other type draws
                // markers with vertical strokes and no joins.
                if ((CompareEqual(var_prefchartcharttype, "0") | CompareEqual(var_prefchartcharttype, "1"))) {
                    varcount = varpagfirst;
                    for (double index = double.Parse(varcount, cul); index <= (varpagtop == "" ? 0 : double.Parse(varpagtop, cul)); index++) {
                        varcount = index.ToString(cul);
                        // Row 3 of var_chartdata is the series total and row 2 its count, so the
                        // plotted value is their average. For example, 30 / 5 = 6. A total of "0"
                        // or "" puts the point on the chart bottom with a result of "0".
                        varintresult = ((string[,])var_chartdata)[3, (int)index] ?? "";
                        if (CompareEqual(varintresult, "0") || CompareEqual(varintresult, "")) {
                            varyvalue = var_ichartbottom;
                            varresult = "0";
                        }
                        else
                        {
                            varintcount = ((string[,])var_chartdata)[2, (int)index] ?? "";
                            varresult = (double.Parse(varintresult, cul) / (varintcount == "" ? 0 : double.Parse(varintcount, cul))).ToString(cul);
                            varyvalue = _convertresulttoyvalue(varresult);
                        };
                        // A series is drawn if the show-empty preference is "1" or its result is
                        // not "0". Otherwise it is skipped, and var_pendowndata keeps whatever it
                        // held for that index.
                        if ((CompareEqual(var_prefsshowemptyseriesonchart, "1") | !CompareEqual(varresult, "0"))) {
                            // Each slot on the page is 6 pixels wide and the marker is centred 3
                            // pixels in. With varpagfirst 40, series 41 sits at var_ichartleft +
                            // 1 * 6 + 3 = var_ichartleft + 9.
                            varxvalue = ((var_ichartleft == "" ? 0 : double.Parse(var_ichartleft, cul)) + (index - double.Parse(varpagfirst, cul)) * 6 + 3).ToString(cul);
                            // Results from var_prefstargetlow to var_prefstargethigh inclusive get
                            // a black marker, and anything outside gets red. The marker is a short
                            // diagonal from (x-2, y-2) to (x+2, y+2).
                            if ((!((varresult == "" ? 0 : double.Parse(varresult, cul)) > (var_prefstargethigh == "" ? 0 : double.Parse(var_prefstargethigh, cul))) & !((varresult == "" ? 0 : double.Parse(varresult, cul)) < (var_prefstargetlow == "" ? 0 : double.Parse(var_prefstargetlow, cul))))) {
                                _frmchart.line(_frmchart.graphics, (int)(double.Parse(varxvalue, cul) - 2), (int)((varyvalue == "" ? 0 : double.Parse(varyvalue, cul)) - 2), (int)(double.Parse(varxvalue, cul) + 2), (int)((varyvalue == "" ? 0 : double.Parse(varyvalue, cul)) + 2), Color.Black, true, true);
                            }
                            else
                            {
                                _frmchart.line(_frmchart.graphics, (int)(double.Parse(varxvalue, cul) - 2), (int)((varyvalue == "" ? 0 : double.Parse(varyvalue, cul)) - 2), (int)(double.Parse(varxvalue, cul) + 2), (int)((varyvalue == "" ? 0 : double.Parse(varyvalue, cul)) + 2), Color.Red, true, true);
                            };
                            ((string[,])var_pendowndata)[0, (int)index] = varxvalue;
                            ((string[,])var_pendowndata)[1, (int)index] = varyvalue;
                            // A join is drawn only when both the previous and current points are
                            // real, meaning neither is "0" nor the chart bottom.
                            if ((!CompareEqual(varprevy, var_ichartbottom) & !CompareEqual(varprevy, "0") & !CompareEqual(varyvalue, "0") & !CompareEqual(varyvalue, var_ichartbottom))) {
                                _frmchart.line(_frmchart.graphics, (int)(varprevx == "" ? 0 : double.Parse(varprevx, cul)), (int)(varprevy == "" ? 0 : double.Parse(varprevy, cul)), (int)double.Parse(varxvalue, cul), (int)(varyvalue == "" ? 0 : double.Parse(varyvalue, cul)), Color.Black, false, false);
                            };
                            // Empty points do not replace the previous point. The next real point
                            // therefore joins back to the last real one and bridges the gap.
                            if (!(CompareEqual(varyvalue, "0") | CompareEqual(varyvalue, var_ichartbottom))) {
                                varprevx = varxvalue;
                                varprevy = varyvalue;
                            };
                        };
                    };
                }
                else
                {
                    // In this branch each series gets the same average marker and colour rule, but
                    // no joining line.
                    varcount = varpagfirst;
                    for (double index = double.Parse(varcount, cul); index <= (varpagtop == "" ? 0 : double.Parse(varpagtop, cul)); index++) {
                        varcount = index.ToString(cul);
                        varintresult = ((string[,])var_chartdata)[3, (int)index] ?? "";
                        if (CompareEqual(varintresult, "0") || CompareEqual(varintresult, "")) {
                            varyvalue = var_ichartbottom;
                            varresult = "0";
                        }
                        else
                        {
                            // The average is computed as total / count, the same way as in the
                            // first branch.
                            varintcount = ((string[,])var_chartdata)[2, (int)index] ?? "";
                            varresult = (double.Parse(varintresult, cul) / (varintcount == "" ? 0 : double.Parse(varintcount, cul))).ToString(cul);
                            varyvalue = _convertresulttoyvalue(varresult);
                        };
                        if ((CompareEqual(var_prefsshowemptyseriesonchart, "1") | !CompareEqual(varresult, "0"))) {
                            varxvalue = ((var_ichartleft == "" ? 0 : double.Parse(var_ichartleft, cul)) + (index - double.Parse(varpagfirst, cul)) * 6 + 3).ToString(cul);
                            if ((!((varresult == "" ? 0 : double.Parse(varresult, cul)) > (var_prefstargethigh == "" ? 0 : double.Parse(var_prefstargethigh, cul))) & !((varresult == "" ? 0 : double.Parse(varresult, cul)) < (var_prefstargetlow == "" ? 0 : double.Parse(var_prefstargetlow, cul))))) {
                                _frmchart.line(_frmchart.graphics, (int)(double.Parse(varxvalue, cul) - 2), (int)((varyvalue == "" ? 0 : double.Parse(varyvalue, cul)) - 2), (int)(double.Parse(varxvalue, cul) + 2), (int)((varyvalue == "" ? 0 : double.Parse(varyvalue, cul)) + 2), Color.Black, true, true);
                            }
                            else
                            {
                                _frmchart.line(_frmchart.graphics, (int)(double.Parse(varxvalue, cul) - 2), (int)((varyvalue == "" ? 0 : double.Parse(varyvalue, cul)) - 2), (int)(double.Parse(varxvalue, cul) + 2), (int)((varyvalue == "" ? 0 : double.Parse(varyvalue, cul)) + 2), Color.Red, true, true);
                            };
                            // For a non-zero result, rows 0 and 1 of the series are converted with
                            // _convertresulttoyvalue. A vertical stroke is then drawn from the
                            // average's y to each of them at the same x.
                            if ((!(CompareEqual(varresult, "0")))) {
                                varstrokey = _convertresulttoyvalue(((string[,])var_chartdata)[0, (int)index] ?? "");
                                _frmchart.line(_frmchart.graphics, (int)double.Parse(varxvalue, cul), (int)(varyvalue == "" ? 0 : double.Parse(varyvalue, cul)), (int)double.Parse(varxvalue, cul), (int)(varstrokey == "" ? 0 : double.Parse(varstrokey, cul)), Color.Black, false, false);
                                varstrokey = _convertresulttoyvalue(((string[,])var_chartdata)[1, (int)index] ?? "");
                                _frmchart.line(_frmchart.graphics, (int)double.Parse(varxvalue, cul), (int)(varyvalue == "" ? 0 : double.Parse(varyvalue, cul)), (int)double.Parse(varxvalue, cul), (int)(varstrokey == "" ? 0 : double.Parse(varstrokey, cul)), Color.Black, false, false);
                            };
                            ((string[,])var_pendowndata)[0, (int)index] = varxvalue;
                            ((string[,])var_pendowndata)[1, (int)index] = varyvalue;
                        };
                    };
                };
                // Previous is shown only from page 2 upward.
                if ((var_chartpage == "" ? 0 : double.Parse(var_chartpage, cul)) > 1) {
                    _btnchartprev.Visible = true;
                }
                else
                {
                    _btnchartprev.Visible = false;
                };
                // Next is shown only while the page is below var_chartpages.
                if ((var_chartpage == "" ? 0 : double.Parse(var_chartpage, cul)) < (var_chartpages == "" ? 0 : double.Parse(var_chartpages, cul))) {
                    _bntchartnext.Visible = true;
                }
                else
                {
                    _bntchartnext.Visible = false;
                };
                // The label reads, for example, "2/5" for page 2 of 5.
                _lblchartpage.Text = var_chartpage + "/" + var_chartpages;
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_drawchartpage");
                return "";
            };
        }

        /// <summary>Local function btnmeds_click.</summary>
        private string _btnmeds_click()
        {
            try {
                Cursor.Current = Cursors.WaitCursor;
                // Control "2" matches the _fmpresscontrol case that calls this handler again.
                var_ifmcurcontrol = "2";
                _frmmeds.Text = "DiabeticDiary";
                var_currentform = "Meds";
                _frmmeds.show();
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_btnmeds_click");
                return "";
            };
        }

        /// <summary>Local function dtpcharttimefrom_valuechanged.</summary>
        private string _dtpcharttimefrom_valuechanged()
        {
            try {
                // The start date is marked as changed by the user only while
                // var_icharttimeschanging is "0". Changes made while that flag holds another value
                // are not recorded.
                if (CompareEqual(var_icharttimeschanging, "0")) {
                    var_dchartstartdatechanged = "1";
                };
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_dtpcharttimefrom_valuechanged");
                return "";
            };
        }

        /// <summary>Local function mnuprefscancel_click.</summary>
        private string _mnuprefscancel_click()
        {
            try {
                // The menu item runs the same code as the preferences Cancel button.
                _btnprefscancel_click();
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_mnuprefscancel_click");
                return "";
            };
        }

        /// <summary>Local function frmregister_show.</summary>
        private string _frmregister_show()
        {
            try {
                // The retry counter starts at "0" each time the form is shown. The current form
                // becomes "Register", which lets _flb_resize respond. Force-close starts as
                // "false".
                var_iregtries = "0";
                var_currentform = "Register";
                var_bforceformclose = "false";
                Cursor.Current = Cursors.Default;
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_frmregister_show");
                return "";
            };
        }

        /// <summary>Local function fillmedstable.</summary>
        private string _fillmedstable()
        {
            string varentries = "";
            string varsql = "";
            try {
                // Existing rows are cleared and the removal committed before rows are copied in
                // again, so a refill never duplicates entries.
                this._tblmeds.dataTable.Clear();
                this._tblmeds.dataTable.AcceptChanges();
                // The query keeps rows whose DELETED is not 1, including NULL, and sorts them by
                // name.
                varsql = "Select * FROM Medications WHERE DELETED <> 1 or DELETED IS NULL ORDER BY Name ASC";
                _cmddiary.CommandText = varsql;
                // The query result goes into the tblmedsh grid, found by name, and is then copied
                // into _tblmeds column by column.
                _cmddiary.ExecuteTable((System.Windows.Forms.DataGrid)CEnhancedObject.GetControlStringOrRef("tblmedsh"), 0);
                varentries = "0";
                // The loop runs from 0 to the view's Count - 1, so an empty result adds no rows.
                // Each new row holds ID, Name and UsualDose.
                for (double index = double.Parse(varentries, cul); index <= _tblmedsh.dataTable.DefaultView.Count - 1; index++) {
                    varentries = index.ToString(cul);
                    this._tblmeds.AddRow(new object[] { _tblmedsh.GetCell("ID", (int)double.Parse(varentries, cul), true), _tblmedsh.GetCell("Name", (int)double.Parse(varentries, cul), true), _tblmedsh.GetCell("UsualDose", (int)double.Parse(varentries, cul), true) });
                };
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_fillmedstable");
                return "";
            };
        }

        /// <summary>Local function cbotestmedtype3_selectionchanged.</summary>
        private string _cbotestmedtype3_selectionchanged(string var_index, string var_value)
        {
            string varusualdose = "";
            try {
                // The usual dose is filled in only when the dose box is empty, so a dose the user
                // typed is never overwritten.
                if (_txttestdose3.Text.Length == 0) {
                    // Column 2 of the selected row in var_amedtypes holds the usual dose. An empty
                    // index counts as row 0, and a null entry leaves the box empty.
                    varusualdose = ((string[,])var_amedtypes)[(int)(var_index == "" ? 0 : double.Parse(var_index, cul)), 2];
                    _txttestdose3.Text = varusualdose ?? "";
                };
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_cbotestmedtype3_selectionchanged");
                return "";
            };
        }

        /// <summary>Local function btnexercises_click.</summary>
        private string _btnexercises_click()
        {
            try {
                // _fmpresscontrol has no case for "6", so the press control does nothing after
                // this button.
                var_ifmcurcontrol = "6";
                MessageBox.Show("Feature noy yet supported", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_btnexercises_click");
                return "";
            };
        }

        /// <summary>Local function btnstatsdatereset_click.</summary>
        private string _btnstatsdatereset_click()
        {
            try {
                // "0" is stored for both chart dates, and the dates count as unchanged by the
                // user. The preferences are saved before the ranges are recomputed from them.
                var_prefchartstartdate = "0";
                var_prefchartenddate = "0";
                var_dchartstartdatechanged = "0";
                var_dchartenddatechanged = "0";
                _saveprefs();
                _setchartdateranges();
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_btnstatsdatereset_click");
                return "";
            };
        }

        /// <summary>Local function testtimesvalid.</summary>
        private string _testtimesvalid()
        {
            try {
                // The name is checked first and focused when empty.
                if (_txttesttimesname.Text.Length == 0) {
                    MessageBox.Show("Please enter a Type for this test", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    _txttesttimesname.Focus();
                    return "false";
                };
                // Only a From time later than the To time fails; equal times pass. This check
                // moves focus nowhere.
                if (_dtptesttimefrom.Value > _dtptesttimeto.Value) {
                    MessageBox.Show("From Time must be before To Time", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return "false";
                };
                return "true";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_testtimesvalid");
                return "";
            };
        }

        /// <summary>Local function flb_resize.</summary>
        private string _flb_resize()
        {
            try {
                // The resize is passed on to _hardw_sipchanged only on the Register or Main form.
                if (CompareEqual(var_currentform, "Register") | CompareEqual(var_currentform, "Main")) {
                    _hardw_sipchanged();
                };
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_flb_resize");
                return "";
            };
        }

        /// <summary>Local function btntestmonth_click.</summary>
        private string _btntestmonth_click()
        {
            try {
                // Period "2" is stored first so that _settestbuttons can read it, and the
                // preferences are saved afterwards.
                var_prefitestperiod = "2";
                _settestbuttons();
                _saveprefs();
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_btntestmonth_click");
                return "";
            };
        }

        /// <summary>Local function fmpresscontrol.</summary>
        private string _fmpresscontrol()
        {
            try {
                // The handler is chosen by the number the last button handler stored. "6", or any
                // other value with no case, does nothing.
                switch (var_ifmcurcontrol) {
                    case "1" : {
                        _btnnewtest_click();
                        break;
                    }
                    case "2" : {
                        _btnmeds_click();
                        break;
                    }
                    case "3" : {
                        _btnviewdiary_click();
                        break;
                    }
                    case "4" : {
                        _btntesttimes_click();
                        break;
                    }
                    case "5" : {
                        _btnstats_click();
                        break;
                    }
                    case "7" : {
                        _btnprefs_click();
                        break;
                    }
                };
                return "";
            }
            catch (Exception __ex__) {
                ShowError(__ex__, "_fmpresscontrol");
                return "";
            };
        }
        #endregion Class local functions

    }
}
