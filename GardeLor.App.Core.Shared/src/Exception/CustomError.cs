/*
 * Immutable error record holding a numeric code, required text and optional JSON data. Exceptions
 * such as DataValidationException read their details from Text and Data.
 */
using System;
using Newtonsoft.Json.Linq;

namespace GardeLor.App.Core.Shared.Exception
{
    public class CustomError
    {
        public CustomError(int code, string text, JToken data)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            Code = code;
            Text = text;
            Data = data;
        }

        public int Code { get; }
        public string Text { get; }
        public JToken Data { get; }
    }
}
