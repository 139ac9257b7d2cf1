namespace BriteTia
{
	/// <summary>
	/// provides error codes dynamically
	/// The returned code will denote the message in an array.
	/// Message list has a fixed length, older messages are overwritten.
	/// </summary>
	public class DynamicErrors
	{
        private static int _NextIndex = 0;
        private static string[] _Messages = new string[8];

		public static long FirstCode
		{
			get{ return -2147221114L;}
		}
		public static long LastCode
		{
            get { return -2147221114 + _Messages.Length - 1; }
		}

		/// <summary>
		/// Codes cycle through eight slots. The ninth call reuses slot 0 and returns FirstCode
		/// again, so a stale code can return a newer message.
		/// </summary>
		public static long GetCode(string msg)
		{
			long code = -2147221114 + _NextIndex;
            _Messages[_NextIndex] = msg;
            _NextIndex = (_NextIndex + 1) % 8; 
			return code;
		}
		public static string GetMessage(long code)
		{
			long index = code - -2147221114L;
			if(index>=0 && index < _Messages.Length)
				return _Messages[index];

			return string.Empty;
		}
	}
}
