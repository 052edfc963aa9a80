using System;

namespace Commons.Exceptions
{
    /// <summary>
    /// An error the release server reported, carried to the blocking error screen.
    /// </summary>
    public class PPSException : Exception
    {
        public PPSException(string message) : base(message)
        {
        }
    }
}
