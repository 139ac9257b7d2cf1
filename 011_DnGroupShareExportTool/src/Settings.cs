/*
 * Holds the server list and stores it as JSON in settings.dat inside the directory given at
 * construction. loadSettings reads a whole Settings object but keeps only its ServerList. The two
 * lookups scan ServerList, so it must already be assigned.
 */
using Pass.AddIn.Core;
using System;
using System.IO;
using System.Runtime.Serialization.Json;

namespace DnGroupShareExportTool
{
	[Serializable]
	public class Settings
	{
		private string settingsPath;

		public SortableBindingList<Server> ServerList;

		public Settings(string directoryPath)
		{
			this.settingsPath = directoryPath + "\\settings.dat";
		}

		public void loadSettings()
		{
			if (File.Exists(this.settingsPath))
			{
				DataContractJsonSerializer obj = new DataContractJsonSerializer(typeof(Settings));
				FileStream fileStream = null;
				try
				{
					fileStream = new FileStream(this.settingsPath, FileMode.Open);
					// If the file is missing, ServerList keeps its current value.
					this.ServerList = ((obj.ReadObject(fileStream) as Settings).ServerList);
				}
				catch (Exception)
				{
					// On a read or parse failure the error is logged and ServerList is left as it
					// was.
					AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.CorruptSettingsFileError, ATLogType.Error);
				}
				finally
				{
					if (fileStream != null)
					{
						fileStream.Dispose();
					}
				}
			}
		}

		public void saveSettings()
		{
			FileStream stream = null;
			try
			{
				// FileMode.Create truncates any existing file before writing.
				stream = new FileStream(this.settingsPath, FileMode.Create);
				// Because the type is [Serializable], the serializer writes its fields, including
				// settingsPath. Write failures are caught and ignored.
				new DataContractJsonSerializer(typeof(Settings)).WriteObject(stream, this);
			}
			catch (Exception)
			{
			}
			finally
			{
				if (stream != null)
				{
					stream.Flush();
					stream.Dispose();
				}
			}
		}

		public Server getServerByAddress(string address)
		{
			// Uses an exact, case-sensitive match and returns the first matching entry, or null.
			foreach (Server server in this.ServerList)
			{
				if (server.Address.Equals(address))
				{
					return server;
				}
			}
			return null;
		}

		public int itemCount(string address)
		{
			int num = 0;
			foreach (Server server in this.ServerList)
			{
				if (server.Address.Equals(address))
				{
					num++;
				}
			}
			return num;
		}
	}
}
