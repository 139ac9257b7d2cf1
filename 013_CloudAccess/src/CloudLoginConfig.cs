/*
 * Holds the cloud sign-in settings, which are auth endpoints, cached token, selected account and
 * API server, and persists them as indented JSON in settings.dat under the given folder. Load
 * populates this existing instance, so values set beforehand, such as the production defaults from
 * GetDefault, survive wherever the file has none. Load and Save swallow every error, and Load
 * reports failure only as false.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace CloudAccess
{
	public class CloudLoginConfig
	{
		const int CurrentVersion = 1;
		public const string ApiPath = "/public-api/v1";

		const string ConfigFileName = "settings.dat";

		public int   Version { get; set; }
		public CloudAuth   Auth { get; set; }
		public CloudToken   Token { get; set; }
		public CloudAccount   Account { get; set; }
		public CloudServer   Server { get; set; }
		public string CloudConfigPath { get; private set; }
		/// <summary>
		/// Kept in memory only and never written to or read from the file.
		/// </summary>
		[JsonIgnore]
        public string ForcedLCAccountID;

		public CloudLoginConfig(string cloudConfigPath)
		{
			CloudConfigPath = cloudConfigPath;
			Auth = new CloudAuth();
			Token = new CloudToken();
			Account = new CloudAccount();
			Server = new CloudServer();
		}

		private CloudLoginConfig GetUat()
		{
			Auth.GetUat();
			Server.GetUat();
			return this;
		}
		private CloudLoginConfig GetProd()
		{
			Auth.GetProd();
			Server.GetProd();
			return this;
		}

		public CloudLoginConfig GetDefault()
		{
			return GetProd();
		}

		string GetConfigFile()
		{
			return Path.Combine(CloudConfigPath, ConfigFileName);
		}

		public bool Load()
		{
			try
			{
				string file = GetConfigFile();

				if (!File.Exists(file))
					return  false;

				var data = File.ReadAllText(file);

				JsonConvert.PopulateObject(data, this);
				
				// By this point the file's values have already been copied in, even when the
				// version mismatch makes Load return false.
				if (Version != CurrentVersion)
					return false;

				// Trims trailing slashes so paths such as ApiPath, which starts with '/', can be
				// appended without doubling the slash.
				Server.FixURL();

				return true;
			}
			catch
			{
			}

			return false;
		}

		public void Save()
		{

			try
			{
				// Null and default values are left out of the file, so a later Load leaves those
				// fields at their in-memory values.
				var serializerConfig = new JsonSerializerSettings
				{
					DefaultValueHandling = DefaultValueHandling.Ignore,
					NullValueHandling = NullValueHandling.Ignore,
					Formatting = Formatting.Indented,
				};

				// The version is stamped before serializing so the next Load accepts the file.
				Version = CurrentVersion;

				var data = JsonConvert.SerializeObject(this, serializerConfig);

				File.WriteAllText(GetConfigFile(), data);
			}
			catch
			{
			}
		}
	}
}
