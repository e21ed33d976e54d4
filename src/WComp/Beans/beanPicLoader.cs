/*
 * Moves pictures one at a time: a semicolon-separated list of paths is split and worked from its
 * last entry backwards. Each picture is requested through an event, received back as base64,
 * written to a local file and posted to an HTTP server, then raised for deletion before the next
 * one is requested. The enableSync flag, the paths list and fileName are shared by sync and
 * receivePicture, so receivePicture must only follow a sync that started a run. Boolean events
 * report whether a run is idle and when the list is used up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;

namespace WComp.Beans
{
    [Bean(Category = "HibooTracker")]
    public class beanPicLoader
    {
        private string ip;
        private string port;
        private string image64;
        private string fileName;
        private List<string> paths;
        /// <summary>
        /// Starts true so the first sync is accepted, and is cleared during a run so further sync
        /// calls are ignored.
        /// </summary>
        private bool enableSync = true;

        public string IP
        {
            get { return ip; }
            set { ip = value; } 
        }

        public string Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// Setting this raises isNotUploading with the new value, even when the value is unchanged.
        /// </summary>
        public bool EnableSync
        {
            get { return enableSync; }
            set
            {
                enableSync = value;
                FireIsNotUploading(enableSync);
            }
        }

        public void sync(string pathsList)
        {
            if (!enableSync) return;
            
            // Split always yields at least one entry: "a.jpg;b.jpg" gives two, and an empty string
            // gives one empty entry.
            string[] entradas = pathsList.Split(';');

            paths = new List<string>(entradas);

            if (paths != null && paths.Count > 0)
            {
                // The work starts from the last entry, so for "a.jpg;b.jpg" b.jpg is requested
                // first.
                fileName = paths[paths.Count-1];
                FireDownloadImageFromHiboo(fileName);

                // The field is set directly, so isNotUploading fires once, on the next line.
                enableSync = false;
                FireIsNotUploading(false);
            }
        }

        public void receivePicture(string image64)
        {
            this.image64 = image64;

            // Drops the entry just received, the last one, which matches fileName; paths is null
            // unless sync has run.
            paths.RemoveAt(paths.Count - 1);

            // If the upload fails, sync is re-enabled through the property, which raises
            // isNotUploading true, and the exception is rethrown; the picture is not deleted and
            // the remaining paths stay queued.
            try
            {
                uploadImageToServer(image64);
            }
            catch
            {
                EnableSync = true;
                throw;
            }

            FireDeletePictureFromHiboo(fileName);

            // If entries remain, the new last one is requested, so receivePicture is expected once
            // per picture; otherwise the run ends and both events report true.
            if (paths != null && paths.Count > 0)
            {
                fileName = paths[paths.Count-1];
                FireDownloadImageFromHiboo(fileName);                
            }
            else
            {
                enableSync = true;
                FireIsNotUploading(true);
                FireEmptyFolder(true);
            }
        }

        private void uploadImageToServer(string image64)
        {
            // Invalid base64 throws here, and the catch in receivePicture handles it.
            byte[] data = Convert.FromBase64String(image64);

            // The bytes go to the path named by fileName itself, relative to the working directory
            // unless rooted, replacing any existing file.
            System.IO.File.WriteAllBytes(fileName, data);

            WebClient client = new WebClient();

            string url = "http://" + ip + ":" + port + "/api/";

            byte[] response = client.UploadFile(url, fileName);

            // pathPictureUploaded fires only when the reply body is exactly "done"; any other
            // reply is passed over and the run goes on.
            if (response != null && Encoding.UTF8.GetString(response).Equals("done"))
            {
                FirePathPicture(url + fileName);
            }
        }

        public delegate void DownloadValueEventHandler(string path);

        private DownloadValueEventHandler DownloadValueEvent;
        public event DownloadValueEventHandler NewPathToDownload
        {
            add { DownloadValueEvent += value; }
            remove { DownloadValueEvent -= value; }
        }
        /// <summary>
        /// Each Fire helper raises its event only when a handler is subscribed.
        /// </summary>
        private void FireDownloadImageFromHiboo(string path)
        {
            if (null != DownloadValueEvent)
            {
                DownloadValueEvent(path);
            }
        }

        public delegate void DeleteValueEventHandler(string path);
        private DeleteValueEventHandler DeleteValueEvent;
        public event DeleteValueEventHandler PictureToDelete
        {
            add { DeleteValueEvent += value; }
            remove { DeleteValueEvent -= value; }
        }

        private void FireDeletePictureFromHiboo(string path)
        {
            if (null != DeleteValueEvent)
            {
                DeleteValueEvent(path);
            }
        }

        /// <summary>
        /// This one delegate type serves both boolean events.
        /// </summary>
        public delegate void BooleanValueEventHandler(bool b);
        private BooleanValueEventHandler BooleanValueEmptyFolderEvent;
        public event BooleanValueEventHandler emptyPicturesFolder
        {
            add { BooleanValueEmptyFolderEvent += value; }
            remove { BooleanValueEmptyFolderEvent -= value; }
        }

        private BooleanValueEventHandler BooleanValueSendingPictureEvent;
        public event BooleanValueEventHandler isNotUploading
        {
            add { BooleanValueSendingPictureEvent += value; }
            remove { BooleanValueSendingPictureEvent -= value; }
        }

        private void FireIsNotUploading(bool b)
        {
            if (null != BooleanValueSendingPictureEvent)
            {
                BooleanValueSendingPictureEvent(b);
            }
        }

        private void FireEmptyFolder(bool empty)
        {
            if (null != BooleanValueEmptyFolderEvent)
            {
                BooleanValueEmptyFolderEvent(empty);
            }
        }

        public delegate void PathPictureEventHandler(string pathPicture);
        private PathPictureEventHandler PathPictureEvent;
        public event PathPictureEventHandler pathPictureUploaded
        {
            add { PathPictureEvent += value; }
            remove { PathPictureEvent -= value; }
        }

        private void FirePathPicture(string path)
        {
            if (null != PathPictureEvent)
            {
                PathPictureEvent(path);
            }
        }
    }
}
