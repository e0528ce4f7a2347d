/*
 * Handles menu, button, hardware-key and timer events for the diary's forms, and moves data
 * between the DIARY, MEDSTAKEN and MEDICATIONS tables and the on-screen controls. State passes
 * through shared string fields rather than parameters. Handlers set values such as var_inewtestid,
 * var_currentform, var_imedscreeneditmode or the chart preference fields, and later calls such as
 * _filltestfields, _hk1_hardkeypressed or _btnmedcancel_click branch on them. Queries share the
 * _cmddiary command and the _rdrdiary reader, which is closed after each read. Numbers are kept as
 * strings formatted with cul, and an empty string is read as 0. Every method returns an empty
 * string and passes any exception to ShowError with its own name.
 */
namespace Dbasic
{
    using System;
    using System.Data;
    using System.Windows.Forms;
    using Dbasic;
    using Dbasic.EnhancedControls;

    public partial class b4p
    {
        /// <summary>
        /// Reuses the new-test button handler, so the menu item and the button run the same code.
        /// </summary>
        string _mnunewtest_click()
        {
            try
            {
                _btnnewtest_click();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_mnunewtest_click");
            }

            return "";
        }

        string _mnuprefsok_click()
        {
            try
            {
                _frmprefs.close();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_mnuprefsok_click");
            }

            return "";
        }

        /// <summary>
        /// Opens the test form for a new entry; _mnuedittest_click takes the same path but with the
        /// ID of a selected row.
        /// </summary>
        string _mnudiarynewtest_click()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // -1 marks a new test, in contrast to _mnuedittest_click, which stores the Hdn ID
                // of the current diary row here.
                var_inewtestid = "-1";
                var_ifrommainform = "0";
                _frmmain.Text = "";
                _frmtest.Text = "DiabeticDiary";
                _frmtest.show();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_mnudiarynewtest_click");
            }

            return "";
        }

        /// <summary>
        /// Stores period "0" in the test-period preference, redraws the period buttons from it and
        /// then saves it; _btntestall_click does the same with "3".
        /// </summary>
        string _btntestday_click()
        {
            try
            {
                var_prefitestperiod = "0";
                _settestbuttons();
                _saveprefs();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_btntestday_click");
            }

            return "";
        }

        string _btnviewdiary_click()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // Records position 3 in the 1 to 7 control cycle that _hk1_hardkeypressed walks on
                // the main form.
                var_ifmcurcontrol = "3";
                _frmdiary.Text = "DiabeticDiary";
                _frmdiary.show();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_btnviewdiary_click");
            }

            return "";
        }

        /// <summary>
        /// Loads the test whose ID is in var_inewtestid into the test form: first the DIARY row,
        /// then up to three MEDSTAKEN rows into the three medication slots. The ID is parsed as
        /// Int64 and written back, so only a number reaches the SQL; a non-numeric ID throws and
        /// ends in ShowError.
        /// </summary>
        string _filltestfields()
        {
            string sMedIndex = "";
            string sTestType = "";
            string ifieldloop = "";
            try
            {
                _cmddiary.CommandText = "SELECT * FROM DIARY WHERE ID =" + System.Int64.Parse(var_inewtestid, cul).ToString(cul);
                _rdrdiary.Value = _cmddiary.ExecuteReader();
                // Columns are read by position: 1 is the test time in the database date format, 2
                // the result, 3 the notes and 4 the test type index. If several rows came back,
                // the last one would win.
                while (_rdrdiary.ReadNextRow())
                {
                    _dtptest.Value = System.Double.Parse(_dbdateformattoticks(_rdrdiary.GetValue(1)), cul);
                    _txttestresult.Text = _rdrdiary.GetValue(2);
                    sTestType = _rdrdiary.GetValue(4);
                    _txttestnotes.Text = _rdrdiary.GetValue(3);
                }

                // An empty or missing test type selects index 0.
                _cbotesttesttype.SelectedIndex = (int)((sTestType == "") ? 0 : System.Double.Parse(sTestType, cul));
                _rdrdiary.Close();
                // Ordering by ID fills the slots in the order the medications were stored.
                _cmddiary.CommandText = "SELECT * FROM MEDSTAKEN WHERE DIARYID =" + System.Int64.Parse(var_inewtestid, cul).ToString(cul) + " ORDER BY ID ASC";
                ifieldloop = "0";
                _rdrdiary.Value = _cmddiary.ExecuteReader();
                while (_rdrdiary.ReadNextRow())
                {
                    // _findmedinarraybytype maps the stored medication value to its combo index;
                    // an empty result counts as 0, and a result of -1 or lower leaves the slot
                    // untouched.
                    sMedIndex = _findmedinarraybytype(_rdrdiary.GetValue(2));
                    if (((sMedIndex == "") ? 0 : System.Double.Parse(sMedIndex, cul)) > -1)
                    {
                        switch (ifieldloop)
                        {
                            case "0":
                                _cbotestmedtype1.SelectedIndex = (int)((sMedIndex == "") ? 0 : System.Double.Parse(sMedIndex, cul));
                                _txttestdose1.Text = _rdrdiary.GetValue(3);
                                break;

                            case "1":
                                _cbotestmedtype2.SelectedIndex = (int)((sMedIndex == "") ? 0 : System.Double.Parse(sMedIndex, cul));
                                _txttestdose2.Text = _rdrdiary.GetValue(3);
                                break;

                            case "2":
                                _cbotestmedtype3.SelectedIndex = (int)((sMedIndex == "") ? 0 : System.Double.Parse(sMedIndex, cul));
                                _txttestdose3.Text = _rdrdiary.GetValue(3);
                                break;
                        }

                    }

                    // The slot counter moves on even when the medication was not found, so that
                    // slot stays blank rather than being taken by the next row. Example: rows A,
                    // unknown, C fill the first and third slots.
                    ifieldloop = ((((ifieldloop == "") ? 0 : System.Double.Parse(ifieldloop, cul)) + 1)).ToString(cul);
                    // Reading stops after three rows because there are only three slots.
                    if (((ifieldloop == "") ? 0 : System.Double.Parse(ifieldloop, cul)) == 3)
                    {
                        break;
                    }

                }

                _rdrdiary.Close();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_filltestfields");
            }

            return "";
        }

        /// <summary>
        /// Checks the chart type first and then the time order; only when both pass are the
        /// preferences saved and the chart shown.
        /// </summary>
        string _btnstatsok_click()
        {
            try
            {
                if (_cbocharttypes.SelectedIndex == -1)
                {
                    MessageBox.Show("Please indeicate required Chart Type", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                }

                else if (_dtpcharttimeto.Value < _dtpcharttimefrom.Value)
                {
                    MessageBox.Show("From Time must be before To Time", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                }

                else
                {
                    // Start and end go into the preferences only when their change flags are "1".
                    // An untouched picker keeps the earlier preference, including "0", which makes
                    // _setchartdateranges take the range from the data again.
                    if (CompareEqual(var_dchartstartdatechanged, "1"))
                    {
                        var_prefchartstartdate = _dtpcharttimefrom.Value.ToString(cul);
                    }

                    if (CompareEqual(var_dchartenddatechanged, "1"))
                    {
                        var_prefchartenddate = _dtpcharttimeto.Value.ToString(cul);
                    }

                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    var_prefcharttesttype = _cbostatstesttype.SelectedIndex.ToString(cul);
                    var_prefchartcharttype = _cbocharttypes.SelectedIndex.ToString(cul);
                    _saveprefs();
                    _frmchart.Text = "DiabeticDiary";
                    // The chart form always gets both picker values, whether or not they were
                    // saved as preferences.
                    var_dchartstart = _dtpcharttimefrom.Value.ToString(cul);
                    var_dchartend = _dtpcharttimeto.Value.ToString(cul);
                    _frmchart.show();
                }

                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_btnstatsok_click");
            }

            return "";
        }

        /// <summary>
        /// Deletes the selected medication only when the grid has rows, the current cell is in the
        /// hidden Hdn column that holds the ID, and the user answers Yes. It then reloads the grid
        /// with _fillmedstable.
        /// </summary>
        string _mnumededitdelete_click()
        {
            string ssql = "";
            string smessage = "";
            try
            {
                if (_tblmeds.dataTable.DefaultView.Count == 0)
                {
                    MessageBox.Show("Please select Medication to Delete", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                }

                else
                {
                    // The ID is read before the column check but used only once the check passes.
                    var_imededitid = _tblmeds.GetCell("Hdn", _tblmeds.CurrentCell.RowNumber, true);
                    if (_tblmeds.TableStyles[0].GridColumnStyles[_tblmeds.CurrentCell.ColumnNumber].MappingName != "Hdn")
                    {
                        MessageBox.Show("Please select Medication to Delete", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                    }

                    else
                    {
                        smessage = "Confirm Deletion of Medication '" + _tblmeds.GetCell("Name", _tblmeds.CurrentCell.RowNumber, true);
                        if (MessageBox.Show(smessage, "4", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Parsing through Int64 and back keeps the statement numeric; a
                            // non-numeric ID throws before anything is deleted.
                            ssql = "DELETE FROM MEDICATIONS WHERE ID=" + System.Int64.Parse(var_imededitid, cul).ToString(cul);
                            _cmddiary.CommandText = ssql;
                            _cmddiary.ExecuteNonQuery();
                            _fillmedstable();
                        }

                    }

                }

                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_mnumededitdelete_click");
            }

            return "";
        }

        /// <summary>
        /// A key for which _numerickey returns "0" is marked handled, which keeps it out of the
        /// registration box.
        /// </summary>
        string _txtregisterkey_keypress(string var_key)
        {
            try
            {
                if (_numerickey(var_key) == "0")
                {
                    _txtregisterkey.handled = true;
                }

                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_txtregisterkey_keypress");
            }

            return "";
        }

        string _btntestall_click()
        {
            try
            {
                var_prefitestperiod = "3";
                _settestbuttons();
                _saveprefs();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_btntestall_click");
            }

            return "";
        }

        /// <summary>
        /// Turns a database date that starts with YYYY-MM-DD into MM/DD/YYYY, parses that with
        /// dateFormat and returns the result as a culture string; callers parse it as a double and
        /// use it as a picker value. Anything after the tenth character, such as a time, is
        /// ignored.
        /// </summary>
        string _dbdateformattoticksnotime(string var_sdate)
        {
            string sdatetext = "";
            try
            {
                sdatetext = System.String.Concat(new object[] { this.Other.SubString(var_sdate, 5, 2), @"/", this.Other.SubString(var_sdate, 8, 2), "/", this.Other.SubString(var_sdate, 0, 4) });
                return this.Other.DateTimeParse(sdatetext, dateFormat).ToString(cul);
            }

            catch (Exception ex)
            {
                ShowError(ex, "_dbdateformattoticksnotime");
            }

            return "";
        }

        /// <summary>
        /// Converts the other way and keeps the time. The tick count becomes a DateTime, which is
        /// formatted once with dateFormat and once with timeFormat. The date text is rearranged by
        /// position: characters 6 to 9 give the year, 0 and 1 the month and 3 and 4 the day, so
        /// dateFormat must lay out month, day and year in those places. The result is YYYY-MM-DD, a
        /// space and the time. An empty input counts as tick 0.
        /// </summary>
        string _tickstodbdateformat(string var_tdate)
        {
            string sdbdate = "";
            string stime = "";
            string sdate = "";
            try
            {
                sdate = (new System.DateTime((long)(((var_tdate == "") ? 0 : System.Double.Parse(var_tdate, cul))))).ToString(dateFormat, cul);
                stime = (new System.DateTime((long)(((var_tdate == "") ? 0 : System.Double.Parse(var_tdate, cul))))).ToString(timeFormat, cul);
                sdbdate = System.String.Concat(new object[] { this.Other.SubString(sdate, 6, 4), "-", this.Other.SubString(sdate, 0, 2), "-", this.Other.SubString(sdate, 3, 2), " ", stime });
                return sdbdate;
            }

            catch (Exception ex)
            {
                ShowError(ex, "_tickstodbdateformat");
            }

            return "";
        }

        string _mnustatscancel_click()
        {
            try
            {
                // The force-close flag is set before close is called, so it already reads "1"
                // while the form closes.
                var_bforceformclose = "1";
                _frmstats.close();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_mnustatscancel_click");
            }

            return "";
        }

        /// <summary>
        /// Modes 1 (edit) and 2 (new) come from _mnumededitedit_click and _mnumededitnew_click,
        /// which shrink the grid to 120. Cancelling either mode hides the edit fields, returns to
        /// mode 0 and restores the height of 230. In mode 0 the cancel closes the medication form.
        /// </summary>
        string _btnmedcancel_click()
        {
            try
            {
                if ((CompareEqual(var_imedscreeneditmode, "1") || CompareEqual(var_imedscreeneditmode, "2")))
                {
                    _showmededitfields("false");
                    var_imedscreeneditmode = "0";
                    _tblmeds.Height = 230;
                }

                else
                {
                    _frmmeds.close();
                }

                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_btnmedcancel_click");
            }

            return "";
        }

        /// <summary>
        /// Routes a hardware key by var_currentform. On the diary form, Enter opens the selected
        /// test, and Up and Down move the grid selection by one row. On the main form the arrows
        /// step var_ifmcurcontrol through positions 1 to 7, and Enter presses the current control
        /// through _fmpresscontrol. On any other form the key does nothing.
        /// </summary>
        string _hk1_hardkeypressed()
        {
            string isdone = "";
            try
            {
                isdone = "False";
                string keyloop = "";
                if (CompareEqual(var_currentform, "Diary"))
                {
                    bool keydone = false;
                    // The key is compared as culture text against the text of each key code.
                    keyloop = _hk1.KeyPressed.ToString(cul);
                    while (true)
                    {
                        if (keyloop == (_hk1.KeyEnter.ToString(cul)))
                        {
                            _mnuedittest_click();
                            keydone = true;
                        }

                        else if (keyloop == (_hk1.KeyDown.ToString(cul)))
                        {
                            _tbldiary.Focus();
                            // The current column number is used as an index into the grid's column
                            // styles. If it is the first style's column, the selection moves to
                            // the second style's column, and isdone keeps the same press from also
                            // moving down a row.
                            if (_tbldiary.TableStyles[0].GridColumnStyles[_tbldiary.CurrentCell.ColumnNumber].MappingName == _tbldiary.TableStyles[0].GridColumnStyles[0].MappingName)
                            {
                                isdone = "True";
                                // DataGridCell needs a column number, so the style's mapping name
                                // is turned into the data table ordinal.
                                _tbldiary.CurrentCell = new System.Windows.Forms.DataGridCell(_tbldiary.CurrentCell.RowNumber, _tbldiary.dataTable.Columns[_tbldiary.TableStyles[0].GridColumnStyles[1].MappingName].Ordinal);
                            }

                            // Moves down only when the row is not the last visible one, and keeps
                            // the same column.
                            if ((_tbldiary.CurrentCell.RowNumber < _tbldiary.dataTable.DefaultView.Count - 1) && (CompareEqual(isdone, "False")))
                            {
                                _tbldiary.CurrentCell = new System.Windows.Forms.DataGridCell(_tbldiary.CurrentCell.RowNumber + 1, _tbldiary.dataTable.Columns[_tbldiary.TableStyles[0].GridColumnStyles[_tbldiary.CurrentCell.ColumnNumber].MappingName].Ordinal);
                            }

                            keydone = true;
                        }
                        else if (keyloop == (_hk1.KeyUp.ToString(cul)))
                        {
                            // Unlike Down, Up still moves a row after leaving the first column.
                            if (_tbldiary.TableStyles[0].GridColumnStyles[_tbldiary.CurrentCell.ColumnNumber].MappingName == _tbldiary.TableStyles[0].GridColumnStyles[0].MappingName)
                            {
                                _tbldiary.CurrentCell = new System.Windows.Forms.DataGridCell(_tbldiary.CurrentCell.RowNumber, _tbldiary.dataTable.Columns[_tbldiary.TableStyles[0].GridColumnStyles[1].MappingName].Ordinal);
                            }

                            // Row 0 is the top, so Up stops there.
                            if (_tbldiary.CurrentCell.RowNumber > 0)
                            {
                                _tbldiary.CurrentCell = new System.Windows.Forms.DataGridCell(_tbldiary.CurrentCell.RowNumber - 1, _tbldiary.dataTable.Columns[_tbldiary.TableStyles[0].GridColumnStyles[_tbldiary.CurrentCell.ColumnNumber].MappingName].Ordinal);
                            }

                            keydone = true;
                        }

                        // The loop ends on its first pass once a key branch has run or keyloop
                        // holds text, as it does after being set from KeyPressed.
                        if (keydone || keyloop != "") break;
                        keyloop = "0";
                    }
                }

                else if (CompareEqual(var_currentform, "Main"))
                {
                    // Up moves two places back, with wrapping: from 7 it goes to 6, from 5 to 3,
                    // from 2 it reaches 0 and becomes 7, and from 1 it reaches -1 and becomes 6.
                    if (_hk1.KeyPressed == _hk1.KeyUp)
                    {
                        if (CompareEqual(var_ifmcurcontrol, "7"))
                        {
                            var_ifmcurcontrol = (((var_ifmcurcontrol == "") ? 0 : System.Double.Parse(var_ifmcurcontrol, cul)) - 1).ToString(cul);
                        }

                        else
                        {
                            var_ifmcurcontrol = (((var_ifmcurcontrol == "") ? 0 : System.Double.Parse(var_ifmcurcontrol, cul)) - 2).ToString(cul);
                            if (CompareEqual(var_ifmcurcontrol, "0"))
                            {
                                var_ifmcurcontrol = "7";
                            }

                            else if (CompareEqual(var_ifmcurcontrol, "-1"))
                            {
                                var_ifmcurcontrol = "6";
                            }

                        }

                        _fmsetcontrol();
                    }

                    else if (_hk1.KeyPressed == _hk1.KeyDown)
                    {
                        // From 6, Down goes straight to 7.
                        if (CompareEqual(var_ifmcurcontrol, "6"))
                        {
                            var_ifmcurcontrol = "7";
                        }

                        else
                        {
                            // Down moves two places and wraps to the top. 5 plus 2 gives 7, which
                            // becomes 1. 6 plus 2 gives 8 and 7 plus 2 gives 9, which become 2.
                            var_ifmcurcontrol = (((var_ifmcurcontrol == "") ? 0 : System.Double.Parse(var_ifmcurcontrol, cul)) + 2).ToString(cul);
                            if (CompareEqual(var_ifmcurcontrol, "7"))
                            {
                                var_ifmcurcontrol = "1";
                            }

                            else if (CompareEqual(var_ifmcurcontrol, "8") || CompareEqual(var_ifmcurcontrol, "9"))
                            {
                                var_ifmcurcontrol = "2";
                            }

                        }

                        _fmsetcontrol();
                    }
                    else if (_hk1.KeyPressed == _hk1.KeyLeft)
                    {
                        // Left steps back by one and wraps: 1 minus 1 gives 0, which becomes 7.
                        var_ifmcurcontrol = (((var_ifmcurcontrol == "") ? 0 : System.Double.Parse(var_ifmcurcontrol, cul)) - 1).ToString(cul);
                        if (CompareEqual(var_ifmcurcontrol, "0"))
                        {
                            var_ifmcurcontrol = "7";
                        }

                        _fmsetcontrol();
                    }
                    else if (_hk1.KeyPressed == _hk1.KeyRight)
                    {
                        // Right steps forward by one and wraps: 7 plus 1 gives 8, which becomes 1.
                        var_ifmcurcontrol = (((var_ifmcurcontrol == "") ? 0 : System.Double.Parse(var_ifmcurcontrol, cul)) + 1).ToString(cul);
                        if (CompareEqual(var_ifmcurcontrol, "8"))
                        {
                            var_ifmcurcontrol = "1";
                        }

                        _fmsetcontrol();
                    }
                    else if (_hk1.KeyPressed == _hk1.KeyEnter)
                    {
                        _fmpresscontrol();
                    }

                }

                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_hk1_hardkeypressed");
            }

            return "";
        }

        /// <summary>
        /// Applies the same selection checks as the delete handler. When they pass, the grid
        /// shrinks to 120, mode 1 tells _btnmedcancel_click that an edit is open, and the Name and
        /// Usual Dose cells of the selected row fill the edit boxes. The row's ID stays in
        /// var_imededitid.
        /// </summary>
        string _mnumededitedit_click()
        {
            try
            {
                if (_tblmeds.dataTable.DefaultView.Count == 0)
                {
                    MessageBox.Show("Please select Medication to Delete", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                }

                else
                {
                    var_imededitid = _tblmeds.GetCell("Hdn", _tblmeds.CurrentCell.RowNumber, true);
                    if (_tblmeds.TableStyles[0].GridColumnStyles[_tblmeds.CurrentCell.ColumnNumber].MappingName != "Hdn")
                    {
                        MessageBox.Show("Please select Medication to Delete", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                    }

                    else
                    {
                        _tblmeds.Height = 120;
                        var_imedscreeneditmode = "1";
                        _txtmedname.Text = _tblmeds.GetCell("Name", _tblmeds.CurrentCell.RowNumber, true);
                        _txtmeddose.Text = _tblmeds.GetCell("Usual Dose", _tblmeds.CurrentCell.RowNumber, true);
                        _showmededitfields("true");
                    }

                }

                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_mnumededitedit_click");
            }

            return "";
        }

        /// <summary>
        /// Fills the first dose box with the medication's stored dose only while the box is empty,
        /// so a dose that was typed or loaded by _filltestfields is not overwritten. The combo
        /// index is used as the row of var_amedtypes; row i matches combo item i because
        /// _fillmedtypes puts a blank item first and starts the array at row 1.
        /// </summary>
        string _cbotestmedtype1_selectionchanged(string var_index, string var_value)
        {
            try
            {
                if (_txttestdose1.Text.Length == 0)
                {
                    _txttestdose1.Text = ((System.String[,])(var_amedtypes))[(int)((var_index == "") ? 0 : System.Double.Parse(var_index, cul)), 2];
                }

                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_cbotestmedtype1_selectionchanged");
            }

            return "";
        }

        /// <summary>
        /// Mode 2 marks a new medication; the edit boxes start empty and the grid shrinks to 120,
        /// as in edit mode.
        /// </summary>
        string _mnumededitnew_click()
        {
            try
            {
                _tblmeds.Height = 120;
                var_imedscreeneditmode = "2";
                _txtmedname.Text = "";
                _txtmeddose.Text = "";
                _showmededitfields("true");
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_mnumededitnew_click");
            }

            return "";
        }

        /// <summary>
        /// Runs once: the timer turns itself off and then makes the Hdn cell of row 0 current,
        /// which is the column the delete and edit checks require.
        /// </summary>
        string _tmrselmedcell_tick()
        {
            try
            {
                _tmrselmedcell.Enabled = false;
                _tblmeds.CurrentCell = new System.Windows.Forms.DataGridCell(0, _tblmeds.dataTable.Columns["Hdn"].Ordinal);
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_tmrselmedcell_tick");
            }

            return "";
        }

        /// <summary>
        /// Setting var_currentform to "Diary" makes _hk1_hardkeypressed use its grid branch. The
        /// cursor goes back to normal after the wait cursor set by _btnviewdiary_click.
        /// </summary>
        string _frmdiary_show()
        {
            try
            {
                var_currentform = "Diary";
                _tmrselcell.Enabled = true;
                _settestbuttons();
                _frmmain.Text = "";
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_frmdiary_show");
            }

            return "";
        }

        /// <summary>
        /// Takes the hidden Hdn cell of the current diary row as the test ID, then opens the test
        /// form the same way as for a new test.
        /// </summary>
        string _mnuedittest_click()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                var_inewtestid = _tbldiary.GetCell("Hdn", _tbldiary.CurrentCell.RowNumber, true);
                var_ifrommainform = "0";
                _frmmain.Text = "";
                _frmtest.Text = "DiabeticDiary";
                _frmtest.show();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_mnuedittest_click");
            }

            return "";
        }

        string _btntestcancel_click()
        {
            try
            {
                var_bforceformclose = "1";
                _frmtest.close();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_btntestcancel_click");
            }

            return "";
        }

        /// <summary>
        /// Fills the combo named by var_cboit, found in htControls under "_" plus the lower-case
        /// name, with a blank first item and then every medication sorted by name. In step with the
        /// combo, each row of var_amedtypes gets the name in column 0, the ID in column 1 and the
        /// third Medications field in column 2. Rows start at 1, so row numbers match combo
        /// indexes; row 0 and rows past the current count are not cleared here.
        /// </summary>
        string _fillmedtypes(string var_cboit)
        {
            string iloop = "";
            try
            {
                ((CEnhancedCombo)(htControls["_" + var_cboit.ToLower(cul)])).Items.Clear();
                ((CEnhancedCombo)(htControls["_" + var_cboit.ToLower(cul)])).Items.Add("");
                _cmddiary.CommandText = "Select * from Medications order by NAME asc";
                _rdrdiary.Value = _cmddiary.ExecuteReader();
                iloop = "1";
                while (_rdrdiary.ReadNextRow())
                {
                    ((CEnhancedCombo)(htControls["_" + var_cboit.ToLower(cul)])).Items.Add(_rdrdiary.GetValue(1));
                    ((System.String[,])(var_amedtypes))[(int)((iloop == "") ? 0 : System.Double.Parse(iloop, cul)), 0] = _rdrdiary.GetValue(1);
                    ((System.String[,])(var_amedtypes))[(int)((iloop == "") ? 0 : System.Double.Parse(iloop, cul)), 1] = _rdrdiary.GetValue(0);
                    ((System.String[,])(var_amedtypes))[(int)((iloop == "") ? 0 : System.Double.Parse(iloop, cul)), 2] = _rdrdiary.GetValue(2);
                    iloop = (((iloop == "") ? 0 : System.Double.Parse(iloop, cul)) + 1).ToString(cul);
                }

                _rdrdiary.Close();
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_fillmedtypes");
            }

            return "";
        }

        /// <summary>
        /// Sets the two chart pickers from the saved preferences. A preference of "0" means none is
        /// saved, so the earliest or latest TESTDATETIME in DIARY is used instead, cut to its date
        /// part, and an empty diary falls back to the current time. var_icharttimeschanging reads
        /// "1" while the pickers are being set and "0" afterwards.
        /// </summary>
        string _setchartdateranges()
        {
            string ssql = "";
            string returnval = "";
            try
            {
                var_icharttimeschanging = "1";
                if (CompareEqual(var_prefchartstartdate, "0"))
                {
                    // Only the first row is read, which is the earliest by DATETIME.
                    ssql = "SELECT  TESTDATETIME FROM DIARY ORDER BY DATETIME(TESTDATETIME) ASC";
                    _cmddiary.CommandText = ssql;
                    _rdrdiary.Value = _cmddiary.ExecuteReader();
                    while (_rdrdiary.ReadNextRow())
                    {
                        returnval = _rdrdiary.GetValue(0);
                        break;
                    }

                    _rdrdiary.Close();
                    if (returnval.Length == 0)
                    {
                        _dtpcharttimefrom.Value = System.DateTime.Now.Ticks;
                    }

                    else
                    {
                        // The first ten characters are the YYYY-MM-DD part that
                        // _dbdateformattoticksnotime expects.
                        returnval = this.Other.SubString(returnval, 0, 10);
                        _dtpcharttimefrom.Value = System.Double.Parse(_dbdateformattoticksnotime(returnval), cul);
                    }

                }

                else
                {
                    _dtpcharttimefrom.Value = (var_prefchartstartdate == "") ? 0 : System.Double.Parse(var_prefchartstartdate, cul);
                }

                // Cleared so that an empty end query is not mistaken for the start value.
                returnval = "";
                if (CompareEqual(var_prefchartenddate, "0"))
                {
                    ssql = "SELECT  TESTDATETIME FROM DIARY ORDER BY DATETIME(TESTDATETIME) DESC";
                    _cmddiary.CommandText = ssql;
                    _rdrdiary.Value = _cmddiary.ExecuteReader();
                    while (_rdrdiary.ReadNextRow())
                    {
                        returnval = _rdrdiary.GetValue(0);
                        break;
                    }

                    _rdrdiary.Close();
                    if (returnval.Length == 0)
                    {
                        _dtpcharttimeto.Value = System.DateTime.Now.Ticks;
                    }

                    else
                    {
                        returnval = this.Other.SubString(returnval, 0, 10);
                        _dtpcharttimeto.Value = System.Double.Parse(_dbdateformattoticksnotime(returnval), cul);
                    }

                }

                else
                {
                    _dtpcharttimeto.Value = (var_prefchartenddate == "") ? 0 : System.Double.Parse(var_prefchartenddate, cul);
                }

                var_icharttimeschanging = "0";
                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_setchartdateranges");
            }

            return "";
        }

        /// <summary>
        /// Places buttons by the SIP height, which counts as 0 when the SIP is disabled. The top is
        /// screen height minus 52, minus the SIP height, minus 24; a 320 screen with an 80 SIP
        /// gives 164. On the register form both buttons take that top. On the main form _btnprefs
        /// moves only if that top still lies below the bottom of _btnexercises.
        /// </summary>
        string _hardw_sipchanged()
        {
            string sizeit = "";
            try
            {
                if (_hardw.SIPEnabled)
                {
                    sizeit = (_hardw.SIPHeight).ToString(cul);
                }

                else
                {
                    sizeit = "0";
                }

                if (CompareEqual(var_currentform, "Register"))
                {
                    _btnregisterok.Top = (int)(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52 - (sizeit == "" ? 0 : System.Double.Parse(sizeit, cul)) - 24);
                    _btnregistercancel.Top = _btnregisterok.Top;
                }

                if (CompareEqual(var_currentform, "Main"))
                {
                    if ((System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52 - (sizeit == "" ? 0 : System.Double.Parse(sizeit, cul)) - 24 > _btnexercises.Top + _btnexercises.Height))
                    {
                        _btnprefs.Top = (int)(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52 - (sizeit == "" ? 0 : System.Double.Parse(sizeit, cul)) - 24);
                    }

                }

                return "";
            }

            catch (Exception ex)
            {
                ShowError(ex, "_hardw_sipchanged");
            }

            return "";
        }
    }
}
