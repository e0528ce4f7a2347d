using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using B4PSQL;
using System.Data.SQLite;
using ControlsExDevice;
namespace Dbasic {
	public partial class b4p {
		/// <summary>
		/// Each handler in this class returns an empty string and sends any exception to ShowError
		/// together with its own name, so a failure shows an error instead of escaping the event.
		/// Setting var_bforceformclose to "1" before close marks this close of the stats form as a
		/// forced close.
		/// </summary>
		private string _btnstatscancel_click() {
			try {
				var_bforceformclose = "1";
				_frmstats.close();
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_btnstatscancel_click");
				return "";
			}
		}
		private string _frmabout_show() {
			try {
				this._lblversion.Text = var_gversion;
				// The default cursor clears any wait cursor left from opening the form.
				Cursor.Current = Cursors.Default;
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_frmabout_show");
				return "";
			}
		}
		private string _flbchart_resize() {
			try {
				// The back colour is rebuilt from its own ARGB value, so the colour seen does not
				// change, and the chart is then drawn again at the new size.
				this._frmchart.BackColor = Color.FromArgb(this._frmchart.BackColor.ToArgb());
				_showchart();
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_flbchart_resize");
				return "";
			}
		}
		private string _mnuprefs_click() {
			try {
				_btnprefs_click();
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_mnuprefs_click");
				return "";
			}
		}
		private string _frmdiary_close() {
			try {
				// AcceptChanges after each Clear leaves both diary tables empty with no pending
				// changes before control goes back to the main form.
				this._tbldiary.dataTable.Clear();
				this._tbldiary.dataTable.AcceptChanges();
				this._tbldiaryh.dataTable.Clear();
				this._tbldiaryh.dataTable.AcceptChanges();
				this._frmdiary.Text = "";
				var_currentform = "Main";
				this._frmmain.Text = "DiabeticDiary";
				this._frmmain.Focus();
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_frmdiary_close");
				return "";
			}
		}
		private string _tblmeds_selectionchanged(string var_col, string var_row) {
			try {
				// Any selection change in the medications table leads straight to the edit
				// handler, whatever column or row was picked.
				_mnumededitedit_click();
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_tblmeds_selectionchanged");
				return "";
			}
		}
		private string _frmprefs_show() {
			try {
				Cursor.Current = Cursors.Default;
				_setfields();
				// The main form's title is blanked while preferences are open.
				this._frmmain.Text = "";
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_frmprefs_show");
				return "";
			}
		}
		private string _tbltesttimes_selectionchanged(string var_col, string var_row) {
			string var_sdatestring = "", var_sdate = "";
			try {
				// Loading happens only in mode "0". Mode becomes "1" before the current cell moves
				// back to row 0, so any selection event raised by that move finds the guard
				// closed.
				if (CompareEqual(var_itesttimeseditmode, "0")) {
					var_itesttimeediting = this._tbltesttimes.GetCell("Hdn", this._tbltesttimes.CurrentCell.RowNumber, true);
					var_itesttimeseditmode = "1";
					this._txttesttimesname.Text = this._tbltesttimes.GetCell("Type", this._tbltesttimes.CurrentCell.RowNumber, true);
					var_sdate = this._tbltesttimes.GetCell("From", this._tbltesttimes.CurrentCell.RowNumber, true);
					// The "From" and "To" cells are read with seconds using HH:mm:ss. The shared
					// timeFormat is then set back to HH:mm for the code that runs later.
					this.timeFormat = "HH:mm:ss";
					var_sdatestring = Other.DateTimeParse(var_sdate, timeFormat).ToString(cul);
					// An empty parsed string sets the picker to 0. Any other string is parsed as a
					// double under cul.
					this._dtptesttimefrom.Value = ((var_sdatestring == "") ? 0 : double.Parse(var_sdatestring, cul));
					var_sdate = this._tbltesttimes.GetCell("To", this._tbltesttimes.CurrentCell.RowNumber, true);
					var_sdatestring = Other.DateTimeParse(var_sdate, timeFormat).ToString(cul);
					this._dtptesttimeto.Value = ((var_sdatestring == "") ? 0 : double.Parse(var_sdatestring, cul));
					this.timeFormat = "HH:mm";
					this._tbltesttimes.CurrentCell = new DataGridCell(0, this._tbltesttimes.dataTable.Columns["Hdn"].Ordinal);
					_showtesttimeedits();
				}
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_tbltesttimes_selectionchanged");
				return "";
			}
		}
		private string _btnmedok_click() {
			string var_fmeddose = "", var_ssql = "", var_fmedname = "";
			try {
				// Double spaces are removed outright, so "Insulin  Rapid" becomes "InsulinRapid".
				// Three spaces leave one space, which is not empty and so passes the name check.
				var_fmedname = this._txtmedname.Text.Replace("  ", "");
				if ((this._txtmeddose.Text.Length == 0) || this._txtmeddose.Text == "") {
					var_fmeddose = "0";
				} else {
					var_fmeddose = this._txtmeddose.Text;
				}
				double var_ddose;
				// The dose must parse as an invariant-culture float. "2.5" is kept, but "2,5" or
				// "abc" become "0" before the value goes into the SQL text.
				if (!double.TryParse(var_fmeddose, NumberStyles.Float, CultureInfo.InvariantCulture, out var_ddose)) {
					var_fmeddose = "0";
				}
				// Mode "1" updates the row whose ID is var_imededitid, mode "2" inserts a new row,
				// and any other mode closes the form. Single quotes in the name are doubled, so
				// O'Neil is stored as O''Neil.
				if (CompareEqual(var_imedscreeneditmode, "1")) {
					if (CompareEqual(var_fmedname, "")) {
						MessageBox.Show("Please enter a Medication Name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
						this._txtmedname.Focus();
					} else {
						var_ssql = "UPDATE MEDICATIONS SET NAME='" + var_fmedname.Replace("'", "''") + "', UsualDose=" + var_fmeddose + " WHERE ID = " + var_imededitid;
						_cmddiary.CommandText = var_ssql;
						_cmddiary.ExecuteNonQuery();
						var_imedscreeneditmode = "0";
						_showmededitfields("false");
						_fillmedstable();
					}
				} else {
					if (CompareEqual(var_imedscreeneditmode, "2")) {
						if (CompareEqual(var_fmedname, "")) {
							MessageBox.Show("Please enter a Medication Name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
							this._txtmedname.Focus();
						} else {
							var_ssql = "INSERT INTO MEDICATIONS (NAME, USUALDOSE) VALUES ('" + var_fmedname.Replace("'", "''") + "',  " + var_fmeddose + ")";
							_cmddiary.CommandText = var_ssql;
							_cmddiary.ExecuteNonQuery();
							var_imedscreeneditmode = "0";
							_showmededitfields("false");
							_fillmedstable();
						}
					} else {
						_frmmeds.close();
					}
				}
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_btnmedok_click");
				return "";
			}
		}
		private string _btntesttimesok_click() {
			try {
				// In edit mode, OK saves only when _testtimesvalid returns "true". It then leaves
				// edit mode and reloads the table. Outside edit mode, OK closes the form.
				if (CompareEqual(var_itesttimeseditmode, "1")) {
					if ((_testtimesvalid().ToLower(cul) == "true")) {
						_savetesttimes();
						var_itesttimeseditmode = "0";
						_showtesttimeedits();
						_filltesttimestable();
					}
				} else {
					_frmtesttimes.close();
				}
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_btntesttimesok_click");
				return "";
			}
		}
		/// <summary>
		/// An empty string gives 0, and anything else goes to double.Parse under cul. ParseCell
		/// also maps null to 0, because chart array cells can be unset.
		/// </summary>
		private static double ParseNumber(string var_value) {
			return (var_value == "") ? 0d : double.Parse(var_value, cul);
		}
		private static double ParseCell(string var_value) {
			return (var_value == null || var_value == "") ? 0d : double.Parse(var_value, cul);
		}
		private string _frmchart_mouseup(string var_x, string var_y) {
			try {
				// The page's first plot index is plotsPerPage × (page − 1). With 10 per page on
				// page 2, first is 10 and last is 20, clamped to series − 1. With 15 series that
				// becomes 14, so indices 10 to 14 are tested.
				double var_ifirstplot = ParseNumber(var_iplotsperpage) * (ParseNumber(var_chartpage) - 1d);
				double var_ilastplot = var_ifirstplot + ParseNumber(var_iplotsperpage);
				if (var_ilastplot > ParseNumber(var_iseries) - 1d) {
					var_ilastplot = ParseNumber(var_iseries) - 1d;
				}
				string[,] var_pendown = (string[,])var_pendowndata;
				for (double var_iplotnumber = var_ifirstplot; var_iplotnumber <= var_ilastplot; var_iplotnumber++) {
					int var_irow = (int)var_iplotnumber;
					// Row 0 of the pen-down array holds each point's x and row 1 its y. A tap hits
					// a point within ±3 in x and ±6 in y.
					double var_ix = ParseCell(var_pendown[0, var_irow]);
					double var_iy = ParseCell(var_pendown[1, var_irow]);
					if (ParseNumber(var_x) >= var_ix - 3d && ParseNumber(var_x) <= var_ix + 3d) {
						if (ParseNumber(var_y) >= var_iy - 6d && ParseNumber(var_y) <= var_iy + 6d) {
							string[,] var_data = (string[,])var_chartdata;
							string var_scount = var_data[2, var_irow];
							// Chart-data row 4 holds the point's date as DateTime ticks.
							string var_sdate = new DateTime((long)ParseCell(var_data[4, var_irow])).ToString(dateFormat, cul);
							if (CompareEqual(var_scount ?? "", "0")) {
								this._lblchartpressedpoint.Text = var_sdate + ": No Data";
							} else {
								// The average is row 3 divided by row 2, the count. For example,
								// 36 over 4 shows "9.0". Types 2 and 3 also show rows 0 and 1 on
								// either side of the average. Types 1 and 3 add the "W.C." prefix,
								// and any other type leaves the label as it was.
								string var_saverage = (ParseCell(var_data[3, var_irow]) / ParseCell(var_data[2, var_irow])).ToString("n1", cul);
								if (CompareEqual(var_prefchartcharttype, "0")) {
									this._lblchartpressedpoint.Text = var_sdate + ": " + var_saverage;
								} else {
									if (CompareEqual(var_prefchartcharttype, "1")) {
										this._lblchartpressedpoint.Text = "W.C. " + var_sdate + ": " + var_saverage;
									} else {
										if (CompareEqual(var_prefchartcharttype, "2")) {
											this._lblchartpressedpoint.Text = var_sdate + ": " + ParseCell(var_data[0, var_irow]).ToString("n1", cul) + "/" + var_saverage + "/" + ParseCell(var_data[1, var_irow]).ToString("n1", cul);
										} else {
											if (CompareEqual(var_prefchartcharttype, "3")) {
												this._lblchartpressedpoint.Text = "W.C. " + var_sdate + ": " + ParseCell(var_data[0, var_irow]).ToString("n1", cul) + "/" + var_saverage + "/" + ParseCell(var_data[1, var_irow]).ToString("n1", cul);
											}
										}
									}
								}
							}
							// Only the first point hit is reported.
							break;
						}
					}
				}
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_frmchart_mouseup");
				return "";
			}
		}
		private string _btnstats_click() {
			try {
				// The wait cursor shows while the stats form loads.
				Cursor.Current = Cursors.WaitCursor;
				this._frmstats.Text = "DiabeticDiary";
				// The current-control marker and the current-form name are set before show, while
				// the wait cursor is showing.
				var_ifmcurcontrol = "5";
				var_currentform = "Stats";
				this._frmstats.show();
				return "";
			} catch (Exception _ex) {
				ShowError(_ex, "_btnstats_click");
				return "";
			}
		}
		private string _bregisterisok() {
			try {
				// The result is "1" only when the registration succeeds. It is "0" for a name
				// under 5 characters, an empty key or a rejected key, and "" if an exception
				// occurs.
				if ((this._txtregistername.Text.Length < 5)) {
					((int)MessageBox.Show("Registration name must be at least 5 characters long", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1)).ToString(cul);
					this._txtregistername.Focus();
					return "0";
				}
				if ((this._txtregisterkey.Text.Length.ToString(cul) == "0")) {
					((int)MessageBox.Show("Please enter a registration key", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1)).ToString(cul);
					this._txtregisterkey.Focus();
					return "0";
				}
				var_gregname = this._txtregistername.Text;
				// The stored key is the key box's propName without its first character.
				var_gregkey = this._txtregisterkey.propName.Substring(1, (this._txtregisterkey.propName.Length - 1));
				if ((_isprogregistered().ToLower(cul) == "true")) {
					((int)MessageBox.Show("Program now registered, thank you.", "Information", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1)).ToString(cul);
					// Preferences are saved only after _isprogregistered accepts the name and key.
					_saveprefs();
					return "1";
				} else {
					((int)MessageBox.Show("Invalid key entered, pleae retry", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1)).ToString(cul);
					return "0";
				}
			} catch (Exception _ex) {
				ShowError(_ex, "_bregisterisok");
				return "";
			}
		}
	}
}
