/*
 * Checks the options reached from the main screen and menu. Covered are the preferences form's
 * checks and saving into PREFS, the About form, the registration form's refusals, the exercises
 * button and exit. Dropped feeds a key to a text box through the protected OnKeyPress via
 * reflection and reports whether the handlers set Handled. Each test starts the program on a fresh
 * database.
 */
using System.Reflection;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Tests
{
	public class OptionsTests
	{
		/// <summary>
		/// Types a key into a text box and tells whether the box dropped it.
		/// </summary>
		public static bool Dropped(Diary diary, string box, char key)
		{
			// The same event args object is passed in and read back afterwards, so Handled set by
			// a handler is seen here.
			KeyPressEventArgs e = new KeyPressEventArgs(key);
			diary.Do(() => typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(diary.Program.htControls[box], new object[] { e }));
			return e.Handled;
		}

		[Fact]
		public void ExercisesAreNotYetSupported()
		{
			using (Diary diary = new Diary())
				Assert.Equal("Feature noy yet supported", diary.Answering(() => diary.Get<Button>("_btnexercises").PerformClick()));
		}

		[Fact]
		public void PreferencesAreCheckedAndSaved()
		{
			using (Diary diary = new Diary())
			{
				CEnhancedForm prefs = diary.Get<CEnhancedForm>("_frmprefs");
				TextBox from = diary.Get<TextBox>("_txtpreftargetfrom"), to = diary.Get<TextBox>("_txtpreftargetto");
				diary.Click("_btnprefs");
				// A fresh database shows 0 as the target From.
				Assert.Equal("0", from.Text);
				// A letter is dropped and a digit is kept.
				Assert.True(Dropped(diary, "_txtpreftargetfrom", 'x'));
				Assert.False(Dropped(diary, "_txtpreftargetto", '7'));
				diary.Do(() => { from.Text = ""; diary.Get<CheckBox>("_chkprefsdiaryreverse").Checked = true; diary.Get<CheckBox>("_chkprefemptytests").Checked = true; });
				// OK, closing the form and cancel each show a check message here: empty From, then
				// empty To, then From 4 above To 3.5.
				Assert.Equal("Please enter a valid From result", diary.Answering(() => diary.Get<MenuItem>("_mnuprefsok").PerformClick()));
				diary.Do(() => { from.Text = "4"; to.Text = ""; });
				Assert.Equal("Please enter a valid To result", diary.Answering(() => prefs.Close()));
				diary.Do(() => to.Text = "3.5");
				Assert.Equal("From Cannot be Greater than To Value", diary.Answering(() => diary.Get<MenuItem>("_mnuprefscancel").PerformClick()));
				// After a refusal the form stays open.
				Assert.True(diary.Do(() => prefs.Visible));
				diary.Do(() => to.Text = "9.5");
				diary.Click("_mnuprefsok");
				Assert.False(diary.Do(() => prefs.Visible));
				// Both checked boxes are stored as 1 and the targets as reals, giving 4.0 and 9.5.
				Assert.Equal("1|1|4.0|9.5", Diary.Scalar("SELECT DIARYREVERSE || '|' || SHOWEMPTYTESTSONCHART || '|' || TARGETFROM || '|' || TARGETTO FROM PREFS"));
				// Reopening the form loads the saved To value.
				diary.Click("_mnuprefs");
				Assert.Equal("9.5", to.Text);
			}
		}

		[Fact]
		public void AboutShowsTheVersion()
		{
			using (Diary diary = new Diary())
			{
				diary.Click("_mnuabout");
				Form about = diary.Get<Form>("_frmabout");
				Assert.True(diary.Do(() => about.Visible));
				Assert.Equal("0.1Beta", diary.Get<Label>("_lblversion").Text);
				Assert.Equal("Diabetic Diary", diary.Get<Label>("_label26").Text);
				diary.Click("_btnaboutok");
				Assert.False(diary.Do(() => about.Visible));
			}
		}

		[Fact]
		public void RegisterRefusesKeysAndTheThirdRefusalEndsTheProgram()
		{
			using (Diary diary = new Diary())
			{
				Form register = diary.Get<Form>("_frmregister");
				TextBox name = diary.Get<TextBox>("_txtregistername"), key = diary.Get<TextBox>("_txtregisterkey");
				diary.Click("_mnuregister");
				// Cancel hides the form.
				diary.Click("_btnregistercancel");
				Assert.False(diary.Do(() => register.Visible));
				diary.Click("_mnuregister");
				Assert.True(Dropped(diary, "_txtregisterkey", 'k'));
				diary.Do(() => name.Text = "Anna");
				// A four-letter name is refused; the message asks for at least five characters.
				Assert.Equal("Registration name must be at least 5 characters long", diary.Answering(() => diary.Get<Button>("_btnregisterok").PerformClick()));
				diary.Do(() => name.Text = "Anna Smith");
				Assert.Equal("Please enter a registration key", diary.Answering(() => diary.Get<Button>("_btnregisterok").PerformClick()));
				// The first two refusals leave the program running.
				Assert.True(diary.Running);
				diary.Do(() => key.Text = "1234");
				// Closing with key 1234 is refused, and after that box the program's thread ends.
				Assert.Equal("Invalid key entered, pleae retry", diary.Answering(() => register.Close()));
				Diary.Until(() => !diary.Running);
				// Nothing is kept: no PREFS row and no Key value under the registry key.
				Assert.Equal(0L, Diary.Scalar("SELECT COUNT(*) FROM PREFS"));
				Assert.Null(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Diary.Key).GetValue("Key"));
			}
		}

		[Fact]
		public void ExitEndsTheProgram()
		{
			using (Diary diary = new Diary())
			{
				CEnhancedForm test = diary.Get<CEnhancedForm>("_frmtest");
				diary.Click("_btnnewtest");
				diary.Do(() => diary.Get<TextBox>("_txttestresult").Text = "6");
				// Cancel discards the typed result, so no DIARY row is written.
				diary.Click("_mnutestcancel");
				Assert.Equal(0L, Diary.Scalar("SELECT COUNT(*) FROM DIARY"));
				diary.Click("_mnuexit");
				Diary.Until(() => !diary.Running);
				Assert.True(test.IsDisposed);
				// After exit the forms are disposed and htControls is emptied.
				Assert.Empty(diary.Program.htControls);
			}
		}
	}
}
