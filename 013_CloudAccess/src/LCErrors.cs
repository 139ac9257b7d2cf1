/*
 * Error shapes for cloud responses: LCError and LCErrorDetails mirror the service's JSON error
 * body, while LCResponseError is the flag-and-message base for results such as CloudToken and
 * LCResponse<T>.
 */
using System;

namespace CloudAccess
{
	// {"message":"Invalid credentials.","errorCode":null,"details":[]}
	public class LCErrorDetails
	{
		public string name { get; set; }
		public string code { get; set; }
		public string value { get; set; }

	}

	public class LCError
	{
		public string message { get; set; }
		public string errorCode { get; set; }
		public LCErrorDetails[] details { get; set; }
	}


	public class LCResponseError
	{
		public bool   IsError;
		public string Error;
		public string ErrorCode;

		public void SetError(string error, string errorCode = "" )
		{
			IsError = true;
			Error = error;
			ErrorCode = errorCode;
		}
		public void SetError(Exception e)
		{
			var message = e.Message;

			// For a wrapped exception, the innermost exception's message is appended after the
			// outer one, separated by a space.
			if (e.InnerException != null)
				message += " " + e.GetBaseException().Message;

			SetError(message);
		}

	}

	public class LCResponse<T> : LCResponseError
	{
		public T    Data;
		public LCResponse<T> SetData(T data)
		{
			// Clears the error flag but leaves any earlier Error text in place.
			IsError = false;
			Data = data;
			return this;
		}


	}
}
