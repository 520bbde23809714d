/*
 * Exception that carries a JalririoResponse; with the constructor private, CreateBadRequest is the
 * way to get one, holding a 400 response with empty headers.
 */
using System;

namespace Jalririo.ApplicationServer.WebServices
{
    [Serializable]
    public class JalririoException : Exception
    {
        public readonly JalririoResponse Response;

        private JalririoException(string message, int statusCode = 500) : base(message) 
        {
            Response = JalririoResponse.Create(statusCode);
        }

        public static Exception CreateBadRequest()
        {
            return new JalririoException("Bad request", 400);
        }

    }


}
