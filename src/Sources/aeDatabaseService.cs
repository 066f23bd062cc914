using SQLite;

namespace PririTia
{
	/// <summary>
	/// A saved query: where its file goes, its schedule, its last run and its script blocks.
	/// </summary>
	public class aeQueryRecord
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		// The file name and the folder of the query's file: they follow FilePath.
		public string Name => Path.GetFileName(FilePath);
		public string Folder => Path.GetDirectoryName(FilePath);
		public string ScheduleType { get; set; }
		public string ScheduleTime { get; set; }
		public DateTime LastRun { get; set; }
		public string Status { get; set; }
		public string FilePath { get; set; }
		public string Category { get; set; }
		public string Function { get; set; }
		public string Pivot { get; set; }
		public string Arrange { get; set; }
		public string Filter { get; set; }
		public string Sort { get; set; }
		public string Top { get; set; }
		public string WriteToTextFile { get; set; }

		// The last file written by the query.
		public string Aeq6vV4q { get; set; }
	}

	/// <summary>
	/// A stored key and value (the connectors' accounts and tokens).
	/// </summary>
	public class aeSetting
	{
		[PrimaryKey]
		public string Key { get; set; }
		public string Value { get; set; }
	}

	/// <summary>
	/// The program's database: the saved queries and a key-value store, in the database folder.
	/// </summary>
	public class aeDatabaseService
	{
		private SQLiteAsyncConnection connection;

		private async Task<SQLiteAsyncConnection> Open()
		{
			if (connection != null) return connection;
			string folder = string.IsNullOrEmpty(aeCore.AeTemplatesFolder) ? aeCore.AeUserFolder : aeCore.AeTemplatesFolder;
			var db = new SQLiteAsyncConnection(Path.Combine(folder, aeCore.aeDatabaseName + aeCore.AeStrings[85]));
			await db.CreateTableAsync<aeQueryRecord>();
			await db.CreateTableAsync<aeSetting>();
			return connection = db;
		}

		internal async Task<List<aeQueryRecord>> GetQueriesAsync() => await (await Open()).Table<aeQueryRecord>().ToListAsync();

		internal async Task<int> InsertQueryAsync(aeQueryRecord record) => await (await Open()).InsertAsync(record);

		internal async Task<int> UpdateQueryAsync(aeQueryRecord record) => await (await Open()).UpdateAsync(record);

		internal async Task<int> DeleteQueryAsync(aeQueryRecord record) => await (await Open()).DeleteAsync(record);

		internal async Task<Dictionary<string, string>> GetSettingsAsync() => (await (await Open()).Table<aeSetting>().ToListAsync()).ToDictionary(s => s.Key, s => s.Value);

		internal async Task<int> SaveSettingAsync(string key, string value) => await (await Open()).InsertOrReplaceAsync(new aeSetting { Key = key, Value = value });

		internal async Task<int> DeleteSettingAsync(string key) => await (await Open()).DeleteAsync<aeSetting>(key);

		internal async Task<int> aeCountTablesAsync() => await (await Open()).ExecuteScalarAsync<int>("select count(*) from sqlite_master where type = 'table'");

		internal async Task<int> aeCountRecordsAsync() => await (await Open()).Table<aeQueryRecord>().CountAsync() + await connection.Table<aeSetting>().CountAsync();

		internal async Task CloseAsync()
		{
			var db = connection;
			connection = null;
			if (db != null) await db.CloseAsync();
		}
	}
}
