// Part of the stand-in for the LEADTOOLS imaging SDK (see Leadtools.cs): the IFF ILBM codec, which ImageMagick
// lacks, written from the format's definition. A FORM of type ILBM holds a BMHD and a BODY of 24 bit planes
// (red bits 0 to 7, then green, then blue), interleaved row by row, each plane's row padded to 16 bits; the BODY
// is stored as it is or packed by ByteRun1. Chunk sizes are big-endian, chunks are padded to an even length.
using System.IO;
using System.Text;
using ImageMagick;

namespace Leadtools.Codecs
{
    internal static class IffCodec
    {
        private const int Planes = 24;

        /// <summary>Whether the stream starts a FORM of type ILBM at its position, which stays.</summary>
        public static bool IsIlbm(Stream stream)
        {
            long start = stream.Position;
            var header = new byte[12];
            int read = stream.Read(header, 0, 12);
            stream.Position = start;
            return read == 12 && Encoding.ASCII.GetString(header, 0, 4) == "FORM" && Encoding.ASCII.GetString(header, 8, 4) == "ILBM";
        }

        public static void Write(MagickImage image, Stream stream, bool compress)
        {
            int width = (int)image.Width, height = (int)image.Height, rowBytes = (width + 15) / 16 * 2;
            byte[] rgb;
            using (var pixels = image.GetPixelsUnsafe())
                rgb = pixels.ToByteArray(PixelMapping.RGB);
            var body = new MemoryStream();
            var row = new byte[rowBytes];
            for (int y = 0; y < height; y++)
                for (int plane = 0; plane < Planes; plane++)
                {
                    System.Array.Clear(row, 0, rowBytes);
                    for (int x = 0; x < width; x++)
                        if ((rgb[(y * width + x) * 3 + plane / 8] >> plane % 8 & 1) != 0)
                            row[x / 8] |= (byte)(0x80 >> x % 8);
                    if (compress)
                        Pack(row, body);
                    else
                        body.Write(row, 0, rowBytes);
                }
            // BMHD: width, height, origin, planes, no mask, compression, pad, transparent colour, aspect 1:1, page size.
            var header = new MemoryStream();
            foreach (int word in new[] { width, height, 0, 0, Planes << 8, (compress ? 1 : 0) << 8, 0, 0x0101, width, height })
                WriteBigEndian(header, word, 2);
            var form = new MemoryStream();
            form.Write(Encoding.ASCII.GetBytes("ILBM"), 0, 4);
            WriteChunk(form, "BMHD", header.ToArray());
            WriteChunk(form, "BODY", body.ToArray());
            WriteChunk(stream, "FORM", form.ToArray());
        }

        /// <summary>Loads a 24-plane ILBM (a mask plane, if any, is skipped); other files fail with RasterException.</summary>
        public static RasterImage Read(Stream stream)
        {
            // The FORM header, which IsIlbm has checked.
            stream.Read(new byte[12], 0, 12);
            byte[] header = null, body = null, data;
            string id;
            while ((data = ReadChunk(stream, out id)) != null)
            {
                if (id == "BMHD")
                    header = data;
                else if (id == "BODY")
                    body = data;
            }
            if (header == null || header.Length < 20 || header[8] != Planes || body == null)
                throw new RasterException("Invalid file format");
            int width = header[0] << 8 | header[1], height = header[2] << 8 | header[3], rowBytes = (width + 15) / 16 * 2;
            int planes = Planes + (header[9] == 1 ? 1 : 0);
            byte[] planar = header[10] == 1 ? Unpack(body) : body;
            if (planar.Length < height * planes * rowBytes)
                throw new RasterException("Invalid file format");
            var rgb = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
                for (int plane = 0; plane < Planes; plane++)
                    for (int x = 0; x < width; x++)
                        if ((planar[(y * planes + plane) * rowBytes + x / 8] & 0x80 >> x % 8) != 0)
                            rgb[(y * width + x) * 3 + plane / 8] |= (byte)(1 << plane % 8);
            var image = new MagickImage(MagickColors.Black, (uint)width, (uint)height);
            image.ImportPixels(rgb, new PixelImportSettings((uint)width, (uint)height, StorageType.Char, PixelMapping.RGB));
            return new RasterImage(image);
        }

        /// <summary>ByteRun1: a run of 2 to 128 equal bytes as 1 - n and the byte, else up to 128 bytes as n - 1 and the bytes.</summary>
        private static void Pack(byte[] row, Stream output)
        {
            for (int i = 0; i < row.Length;)
            {
                int run = 1;
                while (i + run < row.Length && run < 128 && row[i + run] == row[i])
                    run++;
                if (run > 1)
                {
                    output.WriteByte((byte)(1 - run));
                    output.WriteByte(row[i]);
                    i += run;
                    continue;
                }
                int literal = 1;
                while (i + literal < row.Length && literal < 128 && (i + literal + 1 == row.Length || row[i + literal + 1] != row[i + literal]))
                    literal++;
                output.WriteByte((byte)(literal - 1));
                output.Write(row, i, literal);
                i += literal;
            }
        }

        private static byte[] Unpack(byte[] data)
        {
            var output = new MemoryStream();
            for (int i = 0; i < data.Length;)
            {
                int n = (sbyte)data[i++];
                if (n >= 0)
                {
                    output.Write(data, i, System.Math.Min(n + 1, data.Length - i));
                    i += n + 1;
                }
                else if (n != -128 && i < data.Length)
                {
                    byte value = data[i++];
                    for (int k = 0; k < 1 - n; k++)
                        output.WriteByte(value);
                }
            }
            return output.ToArray();
        }

        private static void WriteChunk(Stream stream, string id, byte[] data)
        {
            stream.Write(Encoding.ASCII.GetBytes(id), 0, 4);
            WriteBigEndian(stream, data.Length, 4);
            stream.Write(data, 0, data.Length);
            if (data.Length % 2 == 1)
                stream.WriteByte(0);
        }

        /// <summary>The next chunk's data, or null at the end of the stream; an odd length's pad byte is skipped.</summary>
        private static byte[] ReadChunk(Stream stream, out string id)
        {
            var head = new byte[8];
            id = null;
            if (stream.Read(head, 0, 8) < 8)
                return null;
            id = Encoding.ASCII.GetString(head, 0, 4);
            int size = head[4] << 24 | head[5] << 16 | head[6] << 8 | head[7];
            var data = new byte[size];
            int read = 0, count;
            while (read < size && (count = stream.Read(data, read, size - read)) > 0)
                read += count;
            if (size % 2 == 1)
                stream.ReadByte();
            return data;
        }

        private static void WriteBigEndian(Stream stream, int value, int bytes)
        {
            for (int shift = (bytes - 1) * 8; shift >= 0; shift -= 8)
                stream.WriteByte((byte)(value >> shift));
        }
    }
}
