/*
 * Loads preferences from a PREFS table and two registry values, refills the _tbldiary grid from a
 * Diary query, and gathers readings into per-day or per-week chart buckets. _loadprefs sets the
 * var_pref* fields that _filltable and _setupchartdata later read. The handlers change these
 * fields and then redraw, save or close. Database work shares the _cmddiary command, with
 * _rdrdiary as the reader, and each query sets CommandText before it runs. Numbers are kept as
 * strings and parsed with the format provider cul, an empty string counting as 0, and each method
 * returns an empty string.
 */
namespace Dbasic {
    
    
    public partial class b4p {
        
        /// <summary>
        /// Moves the keyboard focus to one of seven buttons chosen by var_ifmcurcontrol, "1"
        /// through "7" in the order tested below. Any other value, including empty, leaves the
        /// focus where it is. Exceptions go to ShowError with the method's name.
        /// </summary>
        private string _fmsetcontrol() {
            try {
                if (var_ifmcurcontrol == "1") {
                    this._btnnewtest.Focus();
                }
                else if (var_ifmcurcontrol == "2") {
                    this._btnmeds.Focus();
                }
                else if (var_ifmcurcontrol == "3") {
                    this._btnviewdiary.Focus();
                }
                else if (var_ifmcurcontrol == "4") {
                    this._btntesttimes.Focus();
                }
                else if (var_ifmcurcontrol == "5") {
                    this._btnstats.Focus();
                }
                else if (var_ifmcurcontrol == "6") {
                    this._btnexercises.Focus();
                }
                else if (var_ifmcurcontrol == "7") {
                    this._btnprefs.Focus();
                }
                return "";
            }
            catch (System.Exception __ex) {
                this.ShowError(__ex, "_fmsetcontrol");
                return "";
            }
        }
        
        /// <summary>
        /// Rebuilds _tbldiary from the Diary table. It builds a SQL string from the test-period and
        /// sort-order preferences and runs it into the tbldiaryh grid. It then copies each of those
        /// rows into _tbldiary, converting the date and test type on the way while ID and Result
        /// are copied as read.
        /// </summary>
        private string _filltable() {
            string testtype;
            string displaydate;
            string testdatetime;
            string i;
            try {
                // Clearing and then accepting changes leaves the table empty with no pending row
                // states before the new rows are added.
                this._tbldiary.dataTable.Clear();
                this._tbldiary.dataTable.AcceptChanges();
                // The cutoff starts as the current time in ticks. A period value other than "0" to
                // "3" keeps it, so only entries later than now would match.
                System.DateTime now = System.DateTime.Now;
                testdatetime = now.Ticks.ToString(cul);
                // Period "3" clears the cutoff, "2" goes back one calendar month, "1" seven days
                // and "0" one day. For example, with period "1" on the 10th at noon, the cutoff is
                // the 3rd at noon.
                if (this.var_prefitestperiod == "3") {
                    testdatetime = "";
                }
                else if (this.var_prefitestperiod == "2") {
                    now = System.DateTime.Now;
                    now = now.AddMonths(-1);
                    testdatetime = now.Ticks.ToString(cul);
                }
                else if (this.var_prefitestperiod == "1") {
                    now = System.DateTime.Now;
                    now = now.AddDays(-7);
                    testdatetime = now.Ticks.ToString(cul);
                }
                else if (this.var_prefitestperiod == "0") {
                    now = System.DateTime.Now;
                    now = now.AddDays(-1);
                    testdatetime = now.Ticks.ToString(cul);
                }
                // The tick string is turned into the database date text. Only a non-empty result
                // adds the WHERE filter below, and that filter compares against the stored text.
                testdatetime = this._tickstodbdateformat(testdatetime);
                string sqlstr = "SELECT * FROM Diary ";
                if (!CompareEqual(testdatetime, "")) {
                    sqlstr = (("SELECT * FROM Diary WHERE TestDateTime > \'" + testdatetime) 
                                + "\' ");
                }
                // A reverse value of exactly "1" sorts newest first. Any other value, including
                // the "0" default from _loadprefs, sorts oldest first. Sorting goes through
                // datetime() on the column, not through its raw text.
                if (CompareEqual(this.var_prefdiaryreverse, "1")) {
                    sqlstr = (sqlstr + " Order by datetime (TestDateTime) desc");
                }
                else {
                    sqlstr = (sqlstr + " Order by datetime (TestDateTime) asc");
                }
                this._cmddiary.CommandText = sqlstr;
                // Results go into the grid fetched by the name tbldiaryh. The loop below reads
                // them back through _tbldiaryh and its default view.
                this._cmddiary.ExecuteTable(((System.Windows.Forms.DataGrid)(this.CEnhancedObject.GetControlStringOrRef("tbldiaryh"))), 0);
                // The counter is a string parsed on each pass. The bound is the view count minus
                // one, so an empty result gives -1 and the body never runs.
                i = "0";
                for (double _FlooptoValue = (this._tbldiaryh.dataTable.DefaultView.Count - 1);
                    (double.Parse(i, cul) <= _FlooptoValue); 
                    i = (double.Parse(i, cul) + 1).ToString(cul)) {
                    // Each row's date goes through _dbdatetodisplaydate with the string "true",
                    // and its test type goes through _decodetesttype, before the row is added.
                    displaydate = this._dbdatetodisplaydate(this._tbldiaryh.GetCell("TestDateTime", ((int)(((i == "") 
                                            ? 0 : double.Parse(i, cul)))), true), "true");
                    testtype = this._decodetesttype(this._tbldiaryh.GetCell("TestType", ((int)(((i == "") 
                                        ? 0 : double.Parse(i, cul)))), true));
                    // The array order must match the column order of _tbldiary: ID, formatted
                    // date, Result, test type.
                    this._tbldiary.AddRow(new System.Object[] {
                                this._tbldiaryh.GetCell("ID", ((int)(((i == "") 
                                                ? 0 : double.Parse(i, cul)))), true),
                                displaydate,
                                this._tbldiaryh.GetCell("Result", ((int)(((i == "") 
                                                ? 0 : double.Parse(i, cul)))), true),
                                testtype});
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return "";
            }
            catch (System.Exception __ex) {
                this.ShowError(__ex, "_filltable");
                return "";
            }
        }
        
        /// <summary>
        /// Closes the test form after setting var_bforceformclose to "1". Because the flag is set
        /// first, it already holds "1" while the form is closing.
        /// </summary>
        private string _mnutestcancel_click() {
            try {
                this.var_bforceformclose = "1";
                this._frmtest.close();
                return "";
            }
            catch (System.Exception __ex) {
                this.ShowError(__ex, "_mnutestcancel_click");
                return "";
            }
        }
        
        /// <summary>
        /// Advances the chart by one page and redraws it. An empty var_chartpage counts as 0, so
        /// the first click gives "1". No upper limit is checked here.
        /// </summary>
        private string _bntchartnext_click() {
            try {
                this.var_chartpage = ((((this.var_chartpage == "") 
                            ? 0 : double.Parse(this.var_chartpage, cul)) + 1)).ToString(cul);
                this._drawchartpage();
                return "";
            }
            catch (System.Exception __ex) {
                this.ShowError(__ex, "_bntchartnext_click");
                return "";
            }
        }
        
        /// <summary>
        /// Loads the stored preferences and the registry values Key and Name. It reads every PREFS
        /// row into the var_pref* fields by column position, then selects a registry root and reads
        /// both values from the subkey. If those registry reads fail, the catch sends control back
        /// into this method with err_loadprefs set. That second call creates the subkey and blanks
        /// both values instead of reporting the error.
        /// </summary>
        private string _loadprefs() {
            string key;
            int errProne;
            key = "";
            errProne = 0;
            try {
                // Re-entry path: err_loadprefs is non-zero only after the catch below has stored
                // it, and the key to create arrives in localVars[0].
                if ((this.err_loadprefs > 0)) {
                    key = this.localVars[0];
                    if ((this.err_loadprefs == 1)) {
                        // The flag is cleared before CreateSubKey, so if that call throws,
                        // errProne is still 0 in this call and the error goes to ShowError instead
                        // of recursing again. This path returns without reading PREFS again, and
                        // the fields keep what the failed call had loaded.
                        this.err_loadprefs = 0;
                        this._reg.CreateSubKey("", key);
                        this.var_gregkey = "";
                        this.var_gregname = "";
                        return "";
                    }
                }
                key = "Software\\DiabeticDiary";
                this._cmddiary.CommandText = "SELECT * FROM PREFS";
                this._rdrdiary.Value = this._cmddiary.ExecuteReader();
                // Seven fields get "0" defaults before reading, so an empty PREFS table still
                // leaves usable values. The two target fields are not reset here; they keep their
                // previous values until the empty checks below.
                this.var_prefdiaryreverse = "0";
                this.var_prefitestperiod = "0";
                this.var_prefchartstartdate = "0";
                this.var_prefchartenddate = "0";
                this.var_prefcharttesttype = "0";
                this.var_prefchartcharttype = "0";
                this.var_prefsshowemptyseriesonchart = "0";
                // Each row overwrites all nine fields, so with several rows the last one read
                // wins. Position fixes meaning: 0 reverse, 1 test period, 2 and 3 chart dates, 4
                // test type, 5 chart type, 6 and 7 targets, 8 empty-series flag.
                while (this._rdrdiary.ReadNextRow()) {
                    this.var_prefdiaryreverse = this._rdrdiary.GetValue(0);
                    this.var_prefitestperiod = this._rdrdiary.GetValue(1);
                    this.var_prefchartstartdate = this._rdrdiary.GetValue(2);
                    this.var_prefchartenddate = this._rdrdiary.GetValue(3);
                    this.var_prefcharttesttype = this._rdrdiary.GetValue(4);
                    this.var_prefchartcharttype = this._rdrdiary.GetValue(5);
                    this.var_prefstargetlow = this._rdrdiary.GetValue(6);
                    this.var_prefstargethigh = this._rdrdiary.GetValue(7);
                    this.var_prefsshowemptyseriesonchart = this._rdrdiary.GetValue(8);
                }
                this._rdrdiary.Close();
                // Empty targets are stored as "0", and _setupchartdata compares against them as
                // numbers.
                if (CompareEqual(this.var_prefstargetlow, "")) {
                    this.var_prefstargetlow = "0";
                }
                if (CompareEqual(this.var_prefstargethigh, "")) {
                    this.var_prefstargethigh = "0";
                }
                // The root key is chosen by a fixed numeric value before any value is read.
                // errProne is raised only after this line, so a failure here or in the database
                // steps goes to ShowError rather than being retried.
                this._reg.RootKey(2147483649u);
                errProne = 1;
                this.var_gregkey = Other.GetStringFromObject(this._reg.GetValue(key, "Key"));
                this.var_gregname = Other.GetStringFromObject(this._reg.GetValue(key, "Name"));
                return "";
            }
            catch (System.Exception __ex) {
                // Only a failure after errProne is set, that is in reading Key or Name, takes this
                // branch. It saves the exception in lastError, records the stage in err_loadprefs,
                // passes the key path through localVars and calls this method again. That call
                // returns at once through the re-entry path.
                if ((errProne > 0)) {
                    this.lastError = __ex;
                    this.err_loadprefs = errProne;
                    localVars = new string[] {
                            key};
                    return this._loadprefs();
                }
                this.ShowError(__ex, "_loadprefs");
                return "";
            }
        }
        
        /// <summary>
        /// Gathers readings between var_dchartstart and var_dchartend, both tick strings, into
        /// var_chartdata, a 5-row string array with one column per bucket. Row 0 holds the lowest
        /// non-zero reading, row 1 the highest, row 2 the count, row 3 the running total and row 4
        /// the bucket start in ticks. Chart types "0" and "2" use daily buckets and the rest weekly
        /// ones. Types "0" and "1" scale the axis by bucket averages, the rest by extremes. It ends
        /// by setting var_chartshighestval and var_chartslowestval as padded axis limits.
        /// </summary>
        private string _setupchartdata() {
            string cnt;
            string cavg;
            string ttotal;
            string sdate;
            string edate;
            string i;
            string csetdata;
            string leaddays;
            string rowdate;
            string xt1;
            string xt3;
            string tcnt;
            string rowavg;
            string reading;
            string rowans;
            try {
                // Chart span in whole days including both ends.
                // For example, start and end on the same day give 0 + 1 = 1 series.
                leaddays = ((((this.var_dchartend == "") 
                                ? 0 : double.Parse(this.var_dchartend, cul))  - ((this.var_dchartstart == "") 
                                ? 0 : double.Parse(this.var_dchartstart, cul)))  / System.TimeSpan.TicksPerDay).ToString(cul);
                // The tick difference is divided as a double, so a span that does not fall on
                // whole days leaves a fraction here. For daily charts the (int) cast at the array
                // size drops it.
                leaddays = ((((leaddays == "") 
                                ? 0 : double.Parse(leaddays, cul)) + 1)).ToString(cul);
                if (CompareEqual(this.var_prefchartcharttype, "0")
                            || CompareEqual(this.var_prefchartcharttype, "2")) {
                    this.var_iseries = leaddays;
                }
                else {
                    // Weekly buckets: the day count is divided by 7 and rounded up, so a partial
                    // week gets its own bucket. For example, 10 days give 1.43, which rounds to 1;
                    // 1 - 1.43 is below zero, so the count becomes 2. 14 days give exactly 2 and
                    // stay 2.
                    leaddays = ((((leaddays == "") 
                                    ? 0 : double.Parse(leaddays, cul)) / 7)).ToString(cul);
                    // "n0" rounds to the nearest whole number.
                    this.var_iseries = ((leaddays == "") 
                                    ? 0 : double.Parse(leaddays, cul)).ToString("n0", cul);
                    if (((((this.var_iseries == "") 
                                    ? 0 : double.Parse(this.var_iseries, cul))  - ((leaddays == "") 
                                    ? 0 : double.Parse(leaddays, cul))) < 0)) {
                        this.var_iseries = ((((this.var_iseries == "") 
                                        ? 0 : double.Parse(this.var_iseries, cul)) + 1)).ToString(cul);
                    }
                }
                // Every cell starts null. The first reading in a bucket sets the sentinels below,
                // and buckets with no readings stay null in rows 0 to 3.
                this.var_chartdata = new string[5,((int)(((this.var_iseries == "") 
                            ? 0 : double.Parse(this.var_iseries, cul))))];
                // The query bounds are widened by one minute. The end bound is moved
                // to the end of the last day, so readings taken during that day are included.
                sdate = this._tickstodbdateformat((((this.var_dchartstart == "") 
                                ? 0 : double.Parse(this.var_dchartstart, cul)) + System.TimeSpan.TicksPerMinute).ToString(cul));
                // For example, an end at midnight on the 5th gives 23:59 on the 5th as the upper
                // bound.
                edate = this._tickstodbdateformat((((((this.var_dchartend == "") 
                                    ? 0 : double.Parse(this.var_dchartend, cul)) - System.TimeSpan.TicksPerMinute) + System.TimeSpan.TicksPerDay).ToString(cul)));
                this._cmddiary.CommandText = (((("SELECT * FROM DIARY WHERE DATETIME(TESTDATETIME) >= " +
                        "\'" + sdate) 
                            + ("\' AND DATETIME(TESTDATETIME) <= \'" 
                            + (edate + "\'")))));
                // Both bounds are compared through DATETIME on the stored column, with the
                // converted bound strings placed in quotes.
                this._rdrdiary.Value = this._cmddiary.ExecuteReader();
                // The reading loop does not use i; this "0" is the start value of the bucket loop
                // further down.
                i = "0";
                while (this._rdrdiary.ReadNextRow()) {
                    // Columns are read by position: column 1 is converted to ticks as the reading
                    // time, and column 2 is the reading itself.
                    rowdate = this._dbdateformattoticks(this._rdrdiary.GetValue(1));
                    reading = this._rdrdiary.GetValue(2);
                    if (CompareEqual(this.var_prefchartcharttype, "0")
                                || CompareEqual(this.var_prefchartcharttype, "2")) {
                        // Daily slot: days since the start plus one, floored by rounding and then
                        // stepping back when rounding went up. For example, a reading 1.7 days
                        // after the start gives 2.7, which rounds to 3; 3 is above 2.7, so the
                        // 1-based slot is 2.
                        xt1 = ((((((rowdate == "") 
                                                ? 0 : double.Parse(rowdate, cul)) - ((this.var_dchartstart == "") 
                                                ? 0 : double.Parse(this.var_dchartstart, cul))) / System.TimeSpan.TicksPerDay) + 1)).ToString(cul);
                        xt3 = ((xt1 == "") 
                                    ? 0 : double.Parse(xt1, cul)).ToString("n0", cul);
                        if (((((xt3 == "") 
                                        ? 0 : double.Parse(xt3, cul))  - ((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul))) > 0)) {
                            xt1 = ((((xt3 == "") 
                                            ? 0 : double.Parse(xt3, cul))  - 1)).ToString(cul);
                        }
                        else {
                            xt1 = xt3;
                        }
                    }
                    else {
                        // Weekly slot: the same floor gives a 1-based day, which is then divided
                        // by 7 and rounded up. For example, 9.2 days after the start give day 10;
                        // 10 / 7 = 1.43, which rounds to 1 and is raised to 2, so the reading
                        // falls in week 2.
                        xt1 = ((((((rowdate == "") 
                                                ? 0 : double.Parse(rowdate, cul)) - ((this.var_dchartstart == "") 
                                                ? 0 : double.Parse(this.var_dchartstart, cul))) / System.TimeSpan.TicksPerDay) + 1)).ToString(cul);
                        xt3 = ((xt1 == "") 
                                    ? 0 : double.Parse(xt1, cul)).ToString("n0", cul);
                        if (((((xt3 == "") 
                                        ? 0 : double.Parse(xt3, cul))  - ((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul))) > 0)) {
                            xt1 = ((((xt3 == "") 
                                            ? 0 : double.Parse(xt3, cul))  - 1)).ToString(cul);
                        }
                        else {
                            xt1 = xt3;
                        }
                        xt1 = ((((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul)) / 7)).ToString(cul);
                        xt3 = ((xt1 == "") 
                                    ? 0 : double.Parse(xt1, cul)).ToString("n0", cul);
                        if ((((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul))  > ((xt3 == "") 
                                        ? 0 : double.Parse(xt3, cul)))) {
                            xt1 = ((((xt3 == "") 
                                            ? 0 : double.Parse(xt3, cul)) + 1)).ToString(cul);
                        }
                        else {
                            xt1 = xt3;
                        }
                    }
                    // Converts the 1-based slot to the array column. A column outside 0 to iseries
                    // - 1 makes the array access throw, and the catch then closes the reader and
                    // reports the error.
                    xt1 = ((((xt1 == "") 
                                    ? 0 : double.Parse(xt1, cul)) - 1)).ToString(cul);
                    // Row 1 (highest) starts at "0" for a new bucket, so any positive reading
                    // replaces it.
                    rowans = ((string[,])(this.var_chartdata))[1, ((int)((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul)))];
                    if ((object.ReferenceEquals(rowans, null) 
                                || (rowans.CompareTo("") == 0))) {
                        ((string[,])(this.var_chartdata))[1, ((int)((xt1 == "") 
                                            ? 0 : double.Parse(xt1, cul)))] = "0";
                    }
                    // Row 0 (lowest) starts at the sentinel "999", so the first non-zero reading
                    // below it replaces it. A reading of 999 or more never does.
                    rowans = ((string[,])(this.var_chartdata))[0, ((int)((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul)))];
                    if ((object.ReferenceEquals(rowans, null) 
                                || (rowans.CompareTo("") == 0))) {
                        ((string[,])(this.var_chartdata))[0, ((int)((xt1 == "") 
                                            ? 0 : double.Parse(xt1, cul)))] = "999";
                    }
                    rowans = ((string[,])(this.var_chartdata))[0, ((int)((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul)))];
                    // A reading of "0" is skipped for the lowest value, but it still counts toward
                    // the highest, the count and the total.
                    if ((((rowans == null) 
                                ? 0 : double.Parse(((rowans == "") ? "0" : rowans), cul)) > ((reading == "") 
                                    ? 0 : double.Parse(reading, cul)))
                                && !CompareEqual(reading, "0")) {
                        ((string[,])(this.var_chartdata))[0, ((int)((xt1 == "") 
                                            ? 0 : double.Parse(xt1, cul)))] = reading;
                    }
                    rowans = ((string[,])(this.var_chartdata))[1, ((int)((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul)))];
                    if ((((rowans == null) 
                                ? 0 : double.Parse(((rowans == "") ? "0" : rowans), cul)) < ((reading == "") 
                                ? 0 : double.Parse(reading, cul)))) {
                        ((string[,])(this.var_chartdata))[1, ((int)((xt1 == "") 
                                            ? 0 : double.Parse(xt1, cul)))] = reading;
                    }
                    // Row 4 gets the bucket start: the chart start plus the column index times one
                    // day, or times seven days for weekly buckets. For example, column 2 of a
                    // weekly chart starts 14 days after the start.
                    if (CompareEqual(this.var_prefchartcharttype, "0")
                                || CompareEqual(this.var_prefchartcharttype, "2")) {
                        ((string[,])(this.var_chartdata))[4, ((int)((xt1 == "") 
                                            ? 0 : double.Parse(xt1, cul)))] = ((((this.var_dchartstart == "") 
                                        ? 0 : double.Parse(this.var_dchartstart, cul)) + (System.TimeSpan.TicksPerDay * ((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul))))).ToString(cul);
                    }
                    else {
                        ((string[,])(this.var_chartdata))[4, ((int)((xt1 == "") 
                                            ? 0 : double.Parse(xt1, cul)))] = ((((this.var_dchartstart == "") 
                                        ? 0 : double.Parse(this.var_dchartstart, cul)) + ((System.TimeSpan.TicksPerDay * ((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul))) * 7))).ToString(cul);
                    }
                    // Row 2 counts readings and row 3 sums them. A null cell counts as 0, so the
                    // first reading gives a count of 1 and a total equal to that reading.
                    cnt = ((string[,])(this.var_chartdata))[2, ((int)((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul)))];
                    ((string[,])(this.var_chartdata))[2, ((int)((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul)))] = ((((cnt == null) 
                                        ? 0 : double.Parse(((cnt == "") ? "0" : cnt), cul)) + 1)).ToString(cul);
                    tcnt = ((string[,])(this.var_chartdata))[3, ((int)((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul)))];
                    ((string[,])(this.var_chartdata))[3, ((int)((xt1 == "") 
                                        ? 0 : double.Parse(xt1, cul)))] = ((((tcnt == null) 
                                        ? 0 : double.Parse(((tcnt == "") ? "0" : tcnt), cul)) + ((reading == "") 
                                        ? 0 : double.Parse(reading, cul)))).ToString(cul);
                }
                this._rdrdiary.Close();
                // The limits start at opposite extremes, "0" for the highest and "999999" for the
                // lowest, so a bucket value normally replaces each.
                this.var_chartshighestval = "0";
                this.var_chartslowestval = "999999";
                // Runs over bucket columns 0 to iseries - 1, starting from the "0" that i was
                // given before the reading loop.
                for (double _FlooptoValue = ((((this.var_iseries == "") 
                                        ? 0 : double.Parse(this.var_iseries, cul))  - 1));
                    ((((i == "") 
                    ? 0 : double.Parse(i, cul)) <= _FlooptoValue)); 
                    i = ((((i == "") 
                                ? 0 : double.Parse(i, cul)) + 1)).ToString(cul)) {
                    // Types "0" and "1" use each bucket's average, total divided by count, and
                    // skip buckets without readings. For example, a count of 4 and a total of 520
                    // give 130.
                    if (CompareEqual(this.var_prefchartcharttype, "0")
                                || CompareEqual(this.var_prefchartcharttype, "1")) {
                        rowavg = ((string[,])(this.var_chartdata))[2, ((int)((i == "") 
                                            ? 0 : double.Parse(i, cul)))];
                        if ((((rowavg == null) 
                                    ? 0 : double.Parse(((rowavg == "") ? "0" : rowavg), cul)) > 0)) {
                            ttotal = ((string[,])(this.var_chartdata))[3, ((int)((i == "") 
                                                ? 0 : double.Parse(i, cul)))];
                            cavg = (((ttotal == null) 
                                                    ? 0 : double.Parse(((ttotal == "") ? "0" : ttotal), cul)) / ((rowavg == null) 
                                                    ? 0 : double.Parse(((rowavg == "") ? "0" : rowavg), cul))).ToString(cul);
                            if ((((this.var_chartshighestval == "") 
                                            ? 0 : double.Parse(this.var_chartshighestval, cul))  < ((cavg == "") 
                                            ? 0 : double.Parse(cavg, cul)))) {
                                this.var_chartshighestval = cavg;
                            }
                            if ((((this.var_chartslowestval == "") 
                                            ? 0 : double.Parse(this.var_chartslowestval, cul))  > ((cavg == "") 
                                            ? 0 : double.Parse(cavg, cul)))) {
                                this.var_chartslowestval = cavg;
                            }
                        }
                    }
                    else {
                        // Other types take the highest of the row 1 maxima and the lowest of the
                        // row 0 minima, leaving out minima of "0".
                        rowans = ((string[,])(this.var_chartdata))[1, ((int)((i == "") 
                                            ? 0 : double.Parse(i, cul)))];
                        if ((((this.var_chartshighestval == "") 
                                        ? 0 : double.Parse(this.var_chartshighestval, cul)) < ((rowans == null) 
                                        ? 0 : double.Parse(((rowans == "") ? "0" : rowans), cul)))) {
                            this.var_chartshighestval = ((rowans == null) ? "" : rowans);
                        }
                        rowans = ((string[,])(this.var_chartdata))[0, ((int)((i == "") 
                                            ? 0 : double.Parse(i, cul)))];
                        if ((((this.var_chartslowestval == "") 
                                        ? 0 : double.Parse(this.var_chartslowestval, cul)) > ((rowans == null) 
                                        ? 0 : double.Parse(((rowans == "") ? "0" : rowans), cul)))
                                    && !CompareEqual(((rowans == null) ? "" : rowans), "0")) {
                            this.var_chartslowestval = ((rowans == null) ? "" : rowans);
                        }
                    }
                    // Buckets without readings have no start in row 4 yet. They get the same start
                    // computation as above, taken from the loop index, so each column ends up with
                    // a start tick.
                    csetdata = ((string[,])(this.var_chartdata))[4, ((int)((i == "") 
                                        ? 0 : double.Parse(i, cul)))];
                    if ((CompareEqual(((csetdata == null) ? "" : csetdata), "0")
                                    || CompareEqual(((csetdata == null) ? "" : csetdata), ""))) {
                        if (CompareEqual(this.var_prefchartcharttype, "0")
                                    || CompareEqual(this.var_prefchartcharttype, "2")) {
                            ((string[,])(this.var_chartdata))[4, ((int)((i == "") 
                                                ? 0 : double.Parse(i, cul)))] = ((((this.var_dchartstart == "") 
                                            ? 0 : double.Parse(this.var_dchartstart, cul)) + (((i == "") 
                                            ? 0 : double.Parse(i, cul)) * System.TimeSpan.TicksPerDay))).ToString(cul);
                        }
                        else {
                            ((string[,])(this.var_chartdata))[4, ((int)((i == "") 
                                                ? 0 : double.Parse(i, cul)))] = ((((this.var_dchartstart == "") 
                                            ? 0 : double.Parse(this.var_dchartstart, cul)) + ((((i == "") 
                                            ? 0 : double.Parse(i, cul)) * System.TimeSpan.TicksPerDay) * 7))).ToString(cul);
                        }
                    }
                }
                // The limits are stretched to take in the target range, so the targets lie inside
                // the axis.
                if (((this.var_chartshighestval == "") 
                            ? 0 : double.Parse(this.var_chartshighestval, cul)) < ((this.var_prefstargethigh == "") 
                            ? 0 : double.Parse(this.var_prefstargethigh, cul))) {
                    this.var_chartshighestval = this.var_prefstargethigh;
                }
                if (((this.var_chartslowestval == "") 
                            ? 0 : double.Parse(this.var_chartslowestval, cul)) > ((this.var_prefstargetlow == "") 
                            ? 0 : double.Parse(this.var_prefstargetlow, cul))) {
                    this.var_chartslowestval = this.var_prefstargetlow;
                }
                // Ten percent padding: for example, a highest of 180 becomes 198 and a lowest of
                // 70 becomes 63.
                this.var_chartshighestval = ((((this.var_chartshighestval == "") 
                            ? 0 : double.Parse(this.var_chartshighestval, cul)) * 1.1)).ToString(cul);
                this.var_chartslowestval = ((((this.var_chartslowestval == "") 
                            ? 0 : double.Parse(this.var_chartslowestval, cul)) * 0.9)).ToString(cul);
                return "";
            }
            catch (System.Exception __ex) {
                // The shared reader is closed before reporting, so a failure in the loops does not
                // leave it open for the next query.
                this._rdrdiary.Close();
                this.ShowError(__ex, "_setupchartdata");
                return "";
            }
        }
        
        /// <summary>
        /// Sets the test period to "1", the seven-day cutoff in _filltable, then updates the period
        /// buttons and saves the preferences. The table is not refilled here.
        /// </summary>
        private string _btntestweek_click() {
            try {
                this.var_prefitestperiod = "1";
                this._settestbuttons();
                this._saveprefs();
                return "";
            }
            catch (System.Exception __ex) {
                this.ShowError(__ex, "_btntestweek_click");
                return "";
            }
        }
        
        private string _tmrselcell_tick() {
            try {
                // The timer is disabled first, so each enabling gives a single tick even when the
                // cell selection below throws.
                this._tmrselcell.Enabled = false;
                // This selects row 0 in the "Hdn" column; a table without rows takes no cell. It
                // throws if there is no such column; that is caught and shown.
                this._tbldiary.CurrentCell = new System.Windows.Forms.DataGridCell(0, this._tbldiary.dataTable.Columns["Hdn"].Ordinal);
                return "";
            }
            catch (System.Exception __ex) {
                this.ShowError(__ex, "_tmrselcell_tick");
                return "";
            }
        }
    }
}
