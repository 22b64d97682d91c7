/*
 * Passes UTF-8 text to the native compress and decompress routines of MozCompressor.dll through
 * P/Invoke, and gets bytes back. Each call copies the managed bytes into AllocHGlobal memory and
 * passes that pointer with its byte count. It then copies out as many bytes as the returned size,
 * starting at the pointer handed back through the out parameter. A negative size counts as
 * failure, and every exception is returned inside a result object. No header is added in managed
 * code, so the byte layout is whatever the native routine writes.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Melraria.Compression.Results;

namespace Melraria.Compression.Compressors
{
    internal class Mozlz4Compressor : ICompressor
    {
        private const string NullInputDataMsg = "Input data is null or size is 0";

        /// <summary>
        /// The code treats the return value as the output byte count, with a negative value meaning
        /// failure, and treats output as a pointer to that many bytes.
        /// </summary>
        [DllImport("MozCompressor.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int compress(IntPtr idata, int length, out IntPtr output);

        [DllImport("MozCompressor.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int decompress(IntPtr idata, int length, out IntPtr output);

        public CompressionResult Compress(string input)
        {
            try
            {
                if (string.IsNullOrEmpty(input))
                    throw new ArgumentException(NullInputDataMsg);

                IntPtr outputPtr = new IntPtr();
                GCHandle handle = GCHandle.Alloc(outputPtr, GCHandleType.Pinned);

                // UTF-8 bytes, as Lz4Compressor writes, and their count as the length.
                var content = Encoding.UTF8.GetBytes(input);
                // This unmanaged copy of the input is freed on the negative-size path and again
                // after the result has been copied out.
                var inputAsPtr = Marshal.AllocHGlobal(content.Length);
                Marshal.Copy(content, 0, inputAsPtr, content.Length);
                int outputSize = compress(inputAsPtr, content.Length, out outputPtr);

                // The input buffer and the handle are released here before the throw, which the
                // catch turns into a failed CompressionResult.
                if (outputSize < 0)
                {
                    Marshal.FreeHGlobal(inputAsPtr);
                    handle.Free();
                    throw new Exception("Compression Error");
                }

                byte[] compressedOutput = new byte[outputSize];
                // outputPtr points to unmanaged memory, so the bytes are copied into a managed
                // array before returning.
                Marshal.Copy(outputPtr, compressedOutput, 0, outputSize);
                Marshal.FreeHGlobal(inputAsPtr);

                handle.Free();


                return new CompressionResult(compressedOutput);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message, e);

                return new CompressionResult(e);
            }
        }

        /// <summary>
        /// There is no up-front null check, so a null input fails at input.Length and is returned
        /// through the catch as a failed DecompressionResult.
        /// </summary>
        public DecompressionResult Decompress(byte[] input)
        {
            try
            {
            IntPtr outputPtr = new IntPtr();
            GCHandle handle = GCHandle.Alloc(outputPtr, GCHandleType.Pinned);

            var inputAsPtr = Marshal.AllocHGlobal(input.Length);
            Marshal.Copy(input, 0, inputAsPtr, input.Length);

            var outputSize = decompress(inputAsPtr, input.Length, out outputPtr);

            if (outputSize < 0)
            {
                Marshal.FreeHGlobal(inputAsPtr);
                handle.Free();
                // Uses the same message as compression and reaches the caller as ExceptionThrown.
                throw new Exception("Compression Error");
            }

            var decompressedBytes = new byte[outputSize];
            Marshal.Copy(outputPtr, decompressedBytes, 0, outputSize);
            // Decodes as UTF-8, the same encoding Compress sends to the native side.
            var decompressedOutput = Encoding.UTF8.GetString(decompressedBytes);
            Marshal.FreeHGlobal(inputAsPtr);

            handle.Free();

                return new DecompressionResult(decompressedOutput);
        }
            catch (Exception e)
            {
                Trace.TraceError(e.Message, e);

                return new DecompressionResult(e);
            }
        }
    }
}
