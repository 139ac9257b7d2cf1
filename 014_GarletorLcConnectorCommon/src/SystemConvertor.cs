using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace Garletor.Lc.Connector.Common
{
	/// <summary>
	/// Provide common convertion methods, like string to stream, stream to byte etc.
	/// </summary>
	public static class SystemConvertor
	{
		/// <summary>
		/// Convert object to stream
		/// </summary>
		/// <param name="formatter">Underlying formatting object</param>
		/// <param name="obj">Object whose stream is needed</param>
		/// <returns>Stream of passed object</returns>
		public static Stream GetStreamFromObject(IFormatter formatter, object obj)
		{
			// The stream is left positioned at its end after Serialize, so a reader must seek to
			// zero before reading it.
			var stream = new MemoryStream();
			formatter.Serialize(stream, obj);
			return stream;
		}
		/// <summary>
		/// Convert seconds to datetime
		/// </summary>
		/// <param name="seconds">Seconds value</param>
		/// <returns>Formatted string value of DateTime</returns>
		public static string SecondsToDateTime( string seconds )
		{
			DateTime dateTime;
			// Text that already parses as a date is only reformatted; anything else must be a
			// number of seconds or double.Parse throws.
			if (DateTime.TryParse(seconds, out dateTime))
			{
				return dateTime.ToFormattedString();
			}
			TimeSpan timeSpan = TimeSpan.FromSeconds(double.Parse(seconds));
			// Seconds count from the Unix epoch, so "86400" gives 1970 01 02 00:00:00 in the
			// format below.
			dateTime = new DateTime(1970, 1, 1) + timeSpan;

			return dateTime.ToFormattedString();
		}

		/// <summary>
		/// Convert stream to byte
		/// </summary>
		/// <param name="input">Input stream</param>
		/// <returns>Byte array of input stream</returns>
		public static byte[] StreamToBytes( Stream input )
		{
			var buffer = new byte[16 * 1024];
			using (MemoryStream output = new MemoryStream())
			{
				int read;
				// Copies in 16 KB chunks until Read returns zero, starting from the stream's
				// current position rather than its beginning.
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					output.Write(buffer, 0, read);
				}
				output.Flush();
				return output.ToArray();
			}
		}

		/// <summary>
		/// Convert string to stream
		/// </summary>
		/// <param name="content">Content which should convert to stream</param>
		/// <returns>Stream of passed string</returns>
		public static Stream StringToStream( string content )
		{
			return new MemoryStream(Encoding.UTF8.GetBytes(content));
		}

    /// <summary>
    /// Date Time formatting
    /// </summary>
    /// <param name="dateTime">Time to convert to format</param>
    /// <returns>Formatted DateTime string</returns>
	  public static string ToFormattedString(this DateTime dateTime)
	  {
	    // Uses a 24-hour clock, so morning and evening times of one day
	    // format differently.
	    return dateTime.ToString("yyyy MM dd HH:mm:ss");
	  }
	}
}
