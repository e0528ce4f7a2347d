using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Starts the real program as Main does, on a thread of its own, on a fresh Diary.s3db, and
	/// drives it on its UI thread.
	/// </summary>
	public sealed class Diary : IDisposable
	{
		public static readonly string Folder = Path.GetDirectoryName(typeof(b4p).Assembly.Location);
		public static readonly string Database = Path.Combine(Folder, "Diary.s3db");
		public const string Key = @"Software\DiabeticDiary";
		public b4p Program;
		public CEnhancedForm Main;
		private Thread thread;

		public Diary(bool fresh = true, string culture = null)
		{
			if (fresh)
			{
				File.Delete(Database);
				Sql(File.ReadAllText(Path.Combine(Folder, "Diary.sql")));
				Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(Key, false);
			}
			thread = new Thread(() => new b4p(new string[0]));
			if (culture != null)
				thread.CurrentCulture = new System.Globalization.CultureInfo(culture);
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			Main = Until(() => Application.OpenForms.OfType<CEnhancedForm>().FirstOrDefault(f => f.name == "_frmmain" && !f.IsDisposed));
			Program = (b4p)typeof(CEnhancedForm).GetField("program", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main);
			Until(() => Program.htControls.ContainsKey("_flbregister"));
			Do(() => { });
		}

		public static T Until<T>(Func<T> found, int seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < end)
			{
				T value = found();
				if (value != null && !value.Equals(false))
					return value;
				Thread.Sleep(50);
			}
			throw new TimeoutException("the program did not get there");
		}

		public T Get<T>(string name)
		{
			return (T)Program.htControls[name];
		}

		public object Var(string name)
		{
			return typeof(b4p).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program);
		}

		/// <summary>
		/// Runs the action on the program's UI thread and waits for it.
		/// </summary>
		public void Do(Action action)
		{
			Do<object>(() => { action(); return null; });
		}

		/// <summary>
		/// Runs the func on the program's UI thread, then waits for what it left queued there.
		/// </summary>
		public T Do<T>(Func<T> func)
		{
			T value = Run(func);
			if (!Main.IsDisposed)
				Run<object>(() => null);
			return value;
		}

		private T Run<T>(Func<T> func)
		{
			IAsyncResult done = Main.BeginInvoke(func);
			if (!done.AsyncWaitHandle.WaitOne(20000))
				throw new TimeoutException("the program is held" + (Box == null ? "" : " by the message: " + Message(Box)));
			return (T)Main.EndInvoke(done);
		}

		public void Click(string name)
		{
			object control = Program.htControls[name];
			Do(() => { if (control is MenuItem) ((MenuItem)control).PerformClick(); else ((Button)control).PerformClick(); });
		}

		/// <summary>
		/// Starts the action on the UI thread without waiting, for one that opens a message box.
		/// </summary>
		public IAsyncResult Begin(Action action)
		{
			return Main.BeginInvoke(action);
		}

		/// <summary>
		/// The message box that the program shows, or null.
		/// </summary>
		public Form Box
		{
			get { return Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible); }
		}

		private static string Message(Form box)
		{
			return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
		}

		/// <summary>
		/// Answers the message box that the program shows with the button of that text and gives
		/// the box's message.
		/// </summary>
		public string Answer(string button = "OK")
		{
			Form box = Until(() => Box);
			string text = Message(box);
			box.Invoke((Action)(() => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick()));
			Until(() => !box.Visible || box.IsDisposed);
			return text;
		}

		/// <summary>
		/// Runs the action on the UI thread and answers the one message box that it shows.
		/// </summary>
		public string Answering(Action action, string button = "OK")
		{
			IAsyncResult done = Begin(action);
			string text = Answer(button);
			Until(() => done.IsCompleted);
			return text;
		}

		public bool Running
		{
			get { return thread.IsAlive; }
		}

		/// <summary>
		/// Lets the program's timers and messages run.
		/// </summary>
		public void Wait(int milliseconds)
		{
			Thread.Sleep(milliseconds);
			Do(() => { });
		}

		public static object Scalar(string sql)
		{
			using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Database))
			{
				connection.Open();
				return new SQLiteCommand(sql, connection).ExecuteScalar();
			}
		}

		public static void Sql(string sql)
		{
			using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Database))
			{
				connection.Open();
				new SQLiteCommand(sql, connection).ExecuteNonQuery();
			}
		}

		public void Dispose()
		{
			// A box left open by a failed test is answered with its last button.
			Form box = Box;
			if (box != null)
				box.BeginInvoke((Action)(() => box.Controls.OfType<Button>().Last().PerformClick()));
			if (thread.IsAlive && !Main.IsDisposed)
				Main.BeginInvoke((Action)(() => Main.Close()));
			thread.Join(20000);
		}
	}
}
