/*
 * Holds either compressed bytes or the exception that stopped compression. HasSucceeded depends
 * only on ExceptionThrown being null, so the two-argument constructor can mark a result as failed
 * even when it holds content.
 */
using System;

namespace Melraria.Compression.Results
{
    public class CompressionResult
    {
        public byte[]       Content         { get; set; }

        public Exception    ExceptionThrown { get; set; }

        public bool         HasSucceeded    => ExceptionThrown == null;

        public CompressionResult(byte[] content, Exception exceptionThrown)
        {
            Content = content;
            ExceptionThrown = exceptionThrown;
        }

        public CompressionResult(byte[] content)
        {
            Content = content;
            ExceptionThrown = null;
        }

        public CompressionResult(Exception exceptionThrown)
        {
            // An empty array rather than null, so callers can still read Content after a failure.
            Content = new byte[0];
            ExceptionThrown = exceptionThrown;
        }
    }

}
