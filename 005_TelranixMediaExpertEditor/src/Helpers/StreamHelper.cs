/*
 * Copies stream contents in chunks of at most 4096 bytes. ToMemoryStream presizes the target from
 * the file length and returns it positioned at the end, so readers must rewind it first.
 */
using System.IO;

namespace Telranix.MediaExpert.Editor.Helpers
{
    public static class StreamHelper
    {
        const long BufferSize = 4096;

        public static MemoryStream ToMemoryStream(this FileStream stream)
        {
            MemoryStream ms = new MemoryStream((int)stream.Length);
            CopyStream(stream, ms);
            return ms;
        }

        public static void CopyStream(this Stream inputStream, Stream outputStream)
        {
            // Uses a smaller buffer for short inputs; for example, a 100-byte input gets a
            // 100-byte buffer. Copying starts at the input's current position.
            long bufferSize = inputStream.Length < BufferSize ? inputStream.Length : BufferSize;
            byte[] buffer = new byte[bufferSize];
            int bytesRead;
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                outputStream.Write(buffer, 0, bytesRead);
            }
        }
    }
}
