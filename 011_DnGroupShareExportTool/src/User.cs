/*
 * A user with a name fixed at construction and a list of exported project names.
 */
using System;
using System.Collections.Generic;

namespace DnGroupShareExportTool
{
	[Serializable]
	public class User
	{
		private string name = string.Empty;

		private List<string> exportedProjects;

		public string Name
		{
			get
			{
				return this.name;
			}
			private set
			{
				this.name = value;
			}
		}

		public List<string> ExportedProjects
		{
			get
			{
				// Created on first read, so callers never get null, even after null is assigned.
				if (this.exportedProjects == null)
				{
					this.exportedProjects = new List<string>();
				}
				return this.exportedProjects;
			}
			set
			{
				this.exportedProjects = value;
			}
		}

		public User(string Name)
		{
			this.name = Name;
		}
	}
}
