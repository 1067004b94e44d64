/*
 * Holds an error message together with a numeric code, which defaults to 0.
 */
namespace ValroBex.Foundation
{
    public class Error
    {
        public Error(string message, int code = 0)
        {
            Message = message;
            Code = code;
        }

        public string Message { get; }
        public int Code { get; }

        public override string ToString()
        {
            return $"Error({Code}): {Message}";
        }

        /// <summary>
        /// Only Code is compared, so two errors with the same code but different messages are
        /// equal. Null or a non-Error gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Code == (obj as Error)?.Code;
        }
    }
}
