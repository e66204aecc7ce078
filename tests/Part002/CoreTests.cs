/*
 * Runs the core archive and download code against real files in a private temp folder, which the
 * constructor creates and Dispose deletes recursively. MakeZip writes one UTF-8 text entry into
 * data.zip. ZipHelper reads that archive back directly, and the content-root test also installs it
 * as the local archive behind FSTemplate and WebDownloader. The other tests drive WebDownloader
 * with file URIs to cover a cache hit, a failed fetch and an asynchronous copy, and fill the
 * static image cache to its limit. Shared static state (the opened archive, string cache entries)
 * is released in finally blocks.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telranix.Core;
using Telranix.Core.Helpers;
using Xunit;

namespace BRAVATRO.Tests
{
    public class Part002CoreTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form (32 hex digits, no dashes) gives each test instance its own folder,
        /// so runs never share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "part002-" + Guid.NewGuid().ToString("N"));

        public Part002CoreTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete fails while any file inside is still open, so each test must
            // close archives and streams before it returns.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Always targets the same data.zip, and ZipArchiveMode.Create opens with CreateNew, so a
        /// second call in one test throws on the existing file.
        /// </summary>
        private string MakeZip(string entryName, string text)
        {
            string zipPath = Path.Combine(_folder, "data.zip");
            // The writer is disposed before the archive, which flushes the entry first and then
            // writes the central directory, so the returned path holds a complete archive.
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry(entryName).Open()))
            {
                writer.Write(text);
            }
            return zipPath;
        }

        [Fact]
        public void ZipHelperReadsBackAnEntryWrittenToAnArchive()
        {
            // 5000 copies of 'x' plus "end" give a 5003-character payload, so a read that stops
            // early shows up as a missing "end".
            string text = new string('x', 5000) + "end";
            string zipPath = MakeZip("images/a.txt", text);

            byte[] bytes = ZipHelper.GetBytes(zipPath, "images/a.txt");

            // StreamWriter's default encoding is UTF-8 without a byte order mark, so decoding the
            // bytes as UTF-8 gives back exactly the text that was written.
            Assert.Equal(text, Encoding.UTF8.GetString(bytes));
        }

        [Fact]
        public void ZipHelperRejectsAMissingEntry()
        {
            string zipPath = MakeZip("a.txt", "a");

            // An absent entry must raise ArgumentException rather than return null or an empty
            // array.
            Assert.Throws<ArgumentException>(() => ZipHelper.GetBytes(zipPath, "b.txt"));
        }

        [Fact]
        public void AddressesUnderTheContentRootAreReadFromTheLocalArchive()
        {
            // The design module's data file system builds template and clipart addresses on this root.
            string root = Telranix.Core.Properties.Settings.Default.ContentUrl;
            // The entry is named by the part of the address after the content root, and the test
            // expects the root to be mapped onto that name.
            ZipHelper.Initialize(MakeZip("modeles/card", "template"));
            try
            {
                DownloadResult<byte[]> template = new FSTemplate(root + "modeles/card").GetData();
                Assert.Equal("template", Encoding.UTF8.GetString(template.Result));
                using (var downloader = new WebDownloader())
                {
                    // The private cache path is pointed at the same archive, so the downloader
                    // resolves root addresses from the test's data.zip.
                    downloader._cacheFileName = Path.Combine(_folder, "data.zip");
                    // The string path and the byte path must both resolve the same entry to the
                    // same content.
                    Assert.Equal("template", downloader.DownloadString(new Uri(root + "modeles/card")).Result);
                    Assert.Equal("template", Encoding.UTF8.GetString(downloader.DownloadData(new Uri(root + "modeles/card")).Result));
                }
            }
            finally
            {
                // Closing the archive in finally releases data.zip, so Dispose can delete the
                // folder even when an assertion fails.
                ZipHelper.GetInstance(null).CloseZip();
            }
        }

        [Fact]
        public void PhotoMadeFromSizesReadsTheLargestSize()
        {
            string small = Path.Combine(_folder, "small.jpg"), large = Path.Combine(_folder, "large.jpg");
            File.WriteAllText(small, "small");
            File.WriteAllText(large, "large");
            // Both sizes point at absolute file URIs; the 800x600 size outranks 75x75, so the
            // expected content is "large".
            var sizes = new PhotoSizeCollection { new PhotoSize(75, 75, new Uri(small).AbsoluteUri), new PhotoSize(800, 600, new Uri(large).AbsoluteUri) };

            Assert.Equal("large", Encoding.UTF8.GetString(new FSPhoto(sizes).GetData()));
        }

        [Fact]
        public void DownloaderAnswersFromTheCacheWithoutFetching()
        {
            // The file does not exist: only the cache can answer.
            var address = new Uri(Path.Combine(_folder, "missing.txt"));
            // The entry is keyed by the same Uri the downloader gets. Because the file does not
            // exist, a real fetch would fail.
            Caching.AddToStringCache(address, "cached");
            try
            {
                using (var downloader = new WebDownloader())
                {
                    DownloadResult<string> result = downloader.DownloadString(address);

                    Assert.Null(result.Error);
                    Assert.Equal("cached", result.Result);
                }
            }
            finally
            {
                // Removing the entry in finally keeps the static string cache from answering for
                // this address in other tests; the check after the block confirms the removal.
                Caching.RemoveFromStringCache(address);
            }
            Assert.Null(Caching.CheckStringCache(address));
        }

        [Fact]
        public void DownloaderReportsAFailedFetchAsAnError()
        {
            using (var downloader = new WebDownloader())
            {
                // A missing file is reported through Error with a null Result, not as a thrown
                // exception.
                DownloadResult<byte[]> result = downloader.DownloadData(new Uri(Path.Combine(_folder, "missing.bin")));

                Assert.NotNull(result.Error);
                Assert.Null(result.Result);
            }
        }

        [Fact]
        public void AsyncFileDownloadCallsBackWithTheFileName()
        {
            string source = Path.Combine(_folder, "source.txt");
            string target = Path.Combine(_folder, "target.txt");
            File.WriteAllText(source, "content");
            var done = new ManualResetEventSlim();
            DownloadResult<string> result = null;

            using (var downloader = new WebDownloader())
            {
                // Wait only covers the call to DownloadFileAsync. Completion is signalled
                // separately, by the callback setting done after it stores the result.
                Task.Run(() => downloader.DownloadFileAsync(new Uri(source), target, r => { result = r; done.Set(); })).Wait();

                // The wait stays inside the using block so the downloader is not disposed before
                // the callback runs; the 20-second limit makes a missing callback fail instead of
                // hanging.
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            }
            // result is assigned before done.Set, so reading it after the wait sees the callback's
            // value.
            Assert.Null(result.Error);
            Assert.Equal(target, result.Result);
            Assert.Equal("content", File.ReadAllText(target));
        }

        [Fact]
        public void FullCacheMakesRoomOnlyFromDeadWeakReferences()
        {
            // The image cache is used by nothing else in the tests; it holds at most 300 entries.
            var dead = new Uri("memory://dead/0");
            // A WeakReference to null is dead from the start, so it is the only entry that can be
            // reclaimed.
            Caching.AddToImageCache(dead, new WeakReference(null));
            // Indices 1 to 299 add 299 live entries; with the dead one that makes 300, a full
            // cache.
            for (int i = 1; i < 300; i++)
            {
                Caching.AddToImageCache(new Uri("memory://live/" + i), "live");
            }

            var next = new Uri("memory://next/1");
            // The cache is full, so this insert must drop the dead entry to make room.
            Caching.AddToImageCache(next, "next");
            var rejected = new Uri("memory://next/2");
            // No dead references remain now, so this entry is refused and no live entry is
            // evicted.
            Caching.AddToImageCache(rejected, "rejected");

            Assert.Null(Caching.CheckImageCache(dead));
            Assert.Equal("next", Caching.CheckImageCache(next));
            Assert.Null(Caching.CheckImageCache(rejected));
            Assert.Equal("live", Caching.CheckImageCache(new Uri("memory://live/1")));
        }
    }
}
