/*
 * Builds the result a service returns: static factories set a status code, a content type and
 * either a string Value or a binary Body stream, and every instance gets a non-null Headers
 * dictionary. Text and Json only choose a default content type before delegating to Create, and
 * Error tags its content type with an err: prefix. JalririoResponseError and JalririoResponseValue
 * are plain containers pairing a value with an optional error.
 */
using System.IO;
using System.Collections.Generic;

namespace Jalririo.ApplicationServer.WebServices
{
    public class JalririoResponse
    {
        public int StatusCode { get; internal set; }
        public string ContentType { get; internal set; }
        public IDictionary<string, string> Headers { get; internal set; }
        internal object Value { get; set; }

        public Stream Body { get; internal set; }

        public static JalririoResponse Ok()
        {
            return new JalririoResponse(null) { StatusCode = 200 };
        }

        /// <summary>
        /// True only when Body was set, as Binary does; Create, Text, Json, Error and Ok leave it
        /// null.
        /// </summary>
        public bool IsBinary => Body != null;

        private JalririoResponse(IDictionary<string, string> headers = null)
        {
            // A caller-supplied dictionary is assigned by reference, so later AddHeader calls
            // write into that same object; null yields a new empty one.
            this.Headers = headers ?? new Dictionary<string, string>();
        }

        public static JalririoResponse Binary(Stream content, string contentType, int statusCode = 200)
        {
            return new JalririoResponse(null)
            {
                Body = content,
                ContentType = contentType,
                StatusCode = statusCode,
            };
        }

        public static JalririoResponse Create(int statusCode, string content = null, string contentType = null, IDictionary<string, string> headers = null)
        {
            return new JalririoResponse(headers)
            {
                ContentType = contentType,
                Value = content,
                StatusCode = statusCode,
            };
        }

        public static JalririoResponse Text(string content, string contentType = "application/text", int statusCode = 200)
        {
            return Create(statusCode, content, contentType);
        }

        public static JalririoResponse Json(string content, string contentType = "application/json", int statusCode = 200)
        {
            return Create(statusCode, content, contentType);
        }

        public static JalririoResponse Error(int statusCode, string message = null, IDictionary<string, string> validationErrors = null)
        {
            return new JalririoResponse(null)
            {
                Value = message,
                ContentType = "err:application/json",
                StatusCode = statusCode,
            };
        }

        public void AddHeader(string key, string value)
        {
            // A null value is ignored rather than stored; a non-null value overwrites any existing
            // entry for the key.
            if (value != null)
            {
                this.Headers[key] = value;
            }
        }

        internal void AddHeader(string key, int value)
        {
            // Zero and negative values are skipped; it uses Add, so with the default Dictionary a
            // key already present throws instead of being overwritten.
            if (value > 0)
            {
                this.Headers.Add(key, value.ToString());
            }
        }

        internal void AddHeaders(IDictionary<string, string> headers)
        {
            // Each entry goes through the string overload, so entries with null values are
            // dropped; headers itself must not be null.
            foreach (var h in headers)
            {
                this.AddHeader(h.Key, h.Value);
            }
        }
    }

    public class JalririoResponseError
    {
        public string Message;
        public IDictionary<string, string> Details;
    }

    public class JalririoResponseValue
    {
        public object Value;
        public JalririoResponseError Error;

        public JalririoResponseValue(object content, JalririoResponseError error = null)
        {
            Value = content;
            Error = error;
        }
    }


}
