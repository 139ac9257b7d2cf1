using System;

namespace TargetBuildLib
{
	/// <summary>
	/// The failure of a build step; a step that succeeds returns null instead of a result.
	/// </summary>
	[Serializable]
	public class BuildResult
	{
		public string ExceptionMessage;
		public string InnerExceptionMessage;

		public BuildResult(string exceptionmessage, string innerexceptionmessage)
		{
			this.ExceptionMessage = exceptionmessage;
			this.InnerExceptionMessage = innerexceptionmessage;
		}

		public BuildResult(Exception ex)
			: this(ex.Message, ex.InnerException != null ? ex.InnerException.Message : null)
		{
		}

		public override string ToString()
		{
			if (InnerExceptionMessage == null)
			{
				return ExceptionMessage;
			}
			return ExceptionMessage + Environment.NewLine + InnerExceptionMessage;
		}
	}
}
