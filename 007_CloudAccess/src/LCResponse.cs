/*
 * Data shapes shared by the API layer. LCAccount and LCValidatedAcount mirror server JSON, and
 * LCError holds an error body. LCResponseError, LCResponse<T> and LCRequest<T> form a chain: a
 * result carries either data or an error flag and message, and a request adds the URL, trace id
 * and HttpClient used to send it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace CloudAccess {
    public class LCAccount {    // maps to backend object
        public string id { get; set; }
        public string name { get; set; }
        public string languageCloudUIBaseUrl { get; set; }

        /// <summary>
        /// Ignored by JSON; the setup form's account combo box uses it as its DisplayMember.
        /// </summary>
        [JsonIgnore]
        public string DisplayName {
            get {
                return name;
            }
        }

        public string GetURL() {
            return languageCloudUIBaseUrl;
        }
    }

    public class LCValidatedAcount {    // maps to backend object
        public LCAccount Account;
        public List<LCAccount> Accounts;
    }

    public class LCError {
        public string message { get; set; }
        public string errorCode { get; set; }
        public string name { get; set; }
        public object value { get; set; }
    }

    // Base object used to return error for the API call

    public class LCResponseError {
        public bool IsError;
        public string Error;

        public void SetError(string error) {
            this.IsError = true;
            this.Error = error;
        }

        /// <summary>
        /// When there is an inner exception, the innermost message is appended: an outer 'A'
        /// wrapping a base 'B' yields 'A B'.
        /// </summary>
        public void SetError(Exception e) {
            string message = e.Message;
            if (e.InnerException != null) {
                message = message + " " + e.GetBaseException().Message;
            }

            this.SetError(message);
        }
    }

    public class LCResponse<T> : LCResponseError {
        public T Data;

        /// <summary>
        /// Clears IsError but leaves any earlier Error text in place.
        /// </summary>
        public LCResponse<T> SetData(T data) {
            this.IsError = false;
            this.Data = data;
            return this;
        }

    }

    // Base object used to make the API call.

    public class LCRequest<T> : LCResponse<T> {
        public string request;
        public string uid;
        public HttpClient client;
    }
}
