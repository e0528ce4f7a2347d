// Stand-in for B4PSQL, the handheld's SQLite access library, which no registry serves. It hands
// the work on to System.Data.SQLite.
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Windows.Forms;

namespace B4PSQL
{
	public class Connection
	{
		public SQLiteConnection Value = new SQLiteConnection();

		/// <summary>
		/// Takes "Data Source = dir\file" as the program writes it. Where dir is still a "file:"
		/// address, as the program's folder reads on this machine, the local path is opened.
		/// </summary>
		public void Open(string connectionString)
		{
			string path = connectionString.Substring(connectionString.IndexOf('=') + 1).Trim().Replace('\\', '/');
			if (path.StartsWith("file:"))
				path = Uri.UnescapeDataString(path.Substring(5));
			Value.ConnectionString = "Data Source=" + path;
			Value.Open();
		}
	}

	public class Command
	{
		private SQLiteCommand command;

		public Command(string text, SQLiteConnection connection)
		{
			command = new SQLiteCommand(text, connection);
		}

		public string CommandText
		{
			get { return command.CommandText; }
			set { command.CommandText = value; }
		}

		public int ExecuteNonQuery()
		{
			return command.ExecuteNonQuery();
		}

		public SQLiteDataReader ExecuteReader()
		{
			return command.ExecuteReader();
		}

		/// <summary>
		/// Puts the query's columns and rows into the table that the grid shows, in place of what
		/// it held. maxRows 0 means all rows.
		/// </summary>
		public void ExecuteTable(DataGrid grid, int maxRows)
		{
			DataTable table = (DataTable)grid.DataSource;
			table.Clear();
			table.Columns.Clear();
			using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
			{
				if (maxRows > 0)
					adapter.Fill(0, maxRows, table);
				else
					adapter.Fill(table);
			}
		}
	}

	public class DataReader
	{
		public SQLiteDataReader Value;

		public bool ReadNextRow()
		{
			return Value.Read();
		}

		/// <summary>
		/// The column's value as text; NULL gives "".
		/// </summary>
		public string GetValue(int column)
		{
			return Convert.ToString(Value.GetValue(column), CultureInfo.InvariantCulture);
		}

		public void Close()
		{
			Value.Close();
		}
	}
}
