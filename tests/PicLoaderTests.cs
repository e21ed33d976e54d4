/*
 * Checks the picture loader's sync cycle by recording every event it raises as a text line, so
 * each test can compare the exact order. The first test runs a local upload server on a free port
 * with a temporary folder. The loader is driven by calling sync with a semicolon-separated list
 * and then receivePicture once for each requested picture.
 */
namespace QuaneroTracker.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using WComp.Beans;
    using Xunit;

    public class PicLoaderTests
    {
        /// <summary>
        /// Each handler adds the event name and its argument to the shared list, which turns the
        /// raised events into an ordered transcript.
        /// </summary>
        private static beanPicLoader Loader(List<string> seen)
        {
            var loader = new beanPicLoader();
            loader.NewPathToDownload += p => seen.Add("download " + p);
            loader.isNotUploading += b => seen.Add("not uploading " + b);
            loader.pathPictureUploaded += p => seen.Add("uploaded " + p);
            loader.PictureToDelete += p => seen.Add("delete " + p);
            loader.emptyPicturesFolder += b => seen.Add("empty " + b);
            return loader;
        }

        [Fact]
        public async Task Uploads_each_picture_and_has_it_deleted_until_the_folder_is_empty()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            int port = RobotFixture.FreePort();
            string url = "http://127.0.0.1:" + port + "/api/";
            await using WebApplication server = VideoServer.Server.Build(port, folder);
            await server.StartAsync();
            var seen = new List<string>();
            beanPicLoader loader = Loader(seen);
            loader.IP = "127.0.0.1";
            loader.Port = port.ToString();
            // These are the JPEG start and end markers around a few payload bytes, so the test can
            // check that the file on the server matches them byte for byte.
            byte[] bytes = { 0xFF, 0xD8, 4, 5, 6, 0xFF, 0xD9 };
            try
            {
                // The list is worked from its end, so b.jpg is requested first and the uploading
                // flag reports False.
                loader.sync("a.jpg;b.jpg");
                Assert.Equal(new[] { "download b.jpg", "not uploading False" }, seen);

                seen.Clear();
                loader.receivePicture(Convert.ToBase64String(bytes));
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(folder, "b.jpg")));
                // A successful upload raises the server URL plus the file name, then a request to
                // delete that picture, then the download of the next name still in the list.
                Assert.Equal(new[] { "uploaded " + url + "b.jpg", "delete b.jpg", "download a.jpg" }, seen);

                seen.Clear();
                loader.receivePicture(Convert.ToBase64String(bytes));
                // Once the last picture is uploaded, the loader reports that it is not uploading
                // and that the folder is empty.
                Assert.Equal(new[] { "uploaded " + url + "a.jpg", "delete a.jpg", "not uploading True", "empty True" }, seen);
            }
            finally
            {
                // Removes files with the picture names from the working directory as well as the
                // server folder.
                File.Delete("a.jpg");
                File.Delete("b.jpg");
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void A_failed_upload_keeps_the_picture_and_lets_the_next_sync_run()
        {
            var seen = new List<string>();
            beanPicLoader loader = Loader(seen);
            loader.IP = "127.0.0.1";
            // Nothing listens on this free port, so the upload has to fail.
            loader.Port = RobotFixture.FreePort().ToString();
            try
            {
                loader.sync("a.jpg");
                seen.Clear();
                Assert.ThrowsAny<Exception>(() => loader.receivePicture(Convert.ToBase64String(new byte[] { 1, 2 })));
                // When the upload throws, only the uploading flag comes back, with no uploaded or
                // delete event, so the picture stays on the list.
                Assert.Equal(new[] { "not uploading True" }, seen);

                seen.Clear();
                loader.sync("a.jpg");
                Assert.Equal(new[] { "download a.jpg", "not uploading False" }, seen);
            }
            finally
            {
                File.Delete("a.jpg");
            }
        }

        [Fact]
        public void Sync_does_nothing_while_disabled()
        {
            var seen = new List<string>();
            beanPicLoader loader = Loader(seen);
            loader.EnableSync = false;
            loader.sync("a.jpg;b.jpg");
            // A disabled loader still reports that it is not uploading, but it requests no
            // download.
            Assert.Equal(new[] { "not uploading False" }, seen);
        }
    }
}
