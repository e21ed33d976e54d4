// The start: plays the WComp container's part for the QuaneroTracker assembly. It creates the beans, sets their
// properties and links their events as the assembly does, and takes the container's buttons from its input.
// Start: TORRATRA_URI=http://127.0.0.1:33494/ dotnet run --project example -- VIDEO_SERVER_IP VIDEO_SERVER_PORT
namespace QuaneroTracker.Example
{
    using System;
    using WComp.Beans;
    using WComp.UPnPDevice;

    public static class Program
    {
        public static void Main(string[] args)
        {
            var torra = new TorraTra();
            var panorama = new BeanPanorama();
            var picture = new BeanPicture();
            var detection = new BeanEnableDetection();
            var sync = new beanSync();
            // args[0] and args[1] are read with no length check, so starting with fewer than two
            // arguments throws IndexOutOfRangeException before any bean is wired.
            var loader = new beanPicLoader { IP = args[0], Port = args[1] };

            torra._DeviceOK += () => Console.WriteLine("robot connected");
            torra._DeviceFailed += () => Console.WriteLine("robot not connected");
            // These handlers form a loop: each angle turns the servo, the servo's return asks the
            // picture bean for a shot, the shot goes to the robot, and its result calls
            // nextPosition, which can raise the next angle.
            panorama.AngleRotation += angle =>
            {
                Console.WriteLine("angle " + angle);
                torra.TurnServo(angle);
            };
            torra.TurnServo_Return += finished => picture.inputTakePicture();
            // The delegate must return a bool, and it returns true as soon as the request is sent
            // to the robot, before TakePicture_Return reports the result.
            picture.outTakePicture += () =>
            {
                torra.TakePicture();
                return true;
            };
            torra.TakePicture_Return += take =>
            {
                Console.WriteLine("picture taken: " + take);
                detection.TakePictureOk = take;
                panorama.nextPosition();
            };
            // A finished panorama starts the same sync chain as typing "sync".
            panorama.EndPanorama += ok =>
            {
                Console.WriteLine("end of panorama");
                sync.sync();
            };
            // Sync chain: sync asks the robot to scan a directory, the scan result goes to save,
            // save hands on to the loader, and each path the loader raises is fetched from the
            // robot and passed back to receivePicture.
            sync.outSync += torra.ScanDir;
            torra.ScanDir_Return += sync.save;
            sync.outSave += loader.sync;
            loader.NewPathToDownload += torra.GetPicture;
            torra.GetPicture_Return += loader.receivePicture;
            loader.pathPictureUploaded += url => Console.WriteLine("uploaded " + url);
            loader.PictureToDelete += name =>
            {
                Console.WriteLine("deleted " + name);
                torra.DeleteFile(name);
            };
            loader.emptyPicturesFolder += empty => Console.WriteLine("pictures folder emptied");
            // Detection is kept informed of upload state, so both this and the picture result
            // reach it alongside the on/off switch.
            loader.isNotUploading += notUploading => detection.IsNotUploading = notUploading;
            detection.EventHandler += torra.setDetect;
            torra.detectOrNot_Event += on => Console.WriteLine("detection " + (on ? "enabled" : "disabled"));
            torra.sensor1_Event += present => Console.WriteLine("sensor1 " + present);
            torra.sensor2_Event += present => Console.WriteLine("sensor2 " + present);
            torra.sensor3_Event += present => Console.WriteLine("sensor3 " + present);

            string line;
            // The loop ends at end of input, when ReadLine returns null, or on "quit"; trimming
            // lets surrounding spaces pass.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                switch (line.Trim())
                {
                    case "panorama":
                        // This only starts one step; the wiring above carries the panorama on.
                        panorama.nextPosition();
                        break;
                    case "sync":
                        sync.sync();
                        break;
                    case "on":
                        detection.OnOff = true;
                        break;
                    case "off":
                        detection.OnOff = false;
                        break;
                    default:
                        Console.WriteLine("Type one of: panorama, sync, on, off, quit");
                        break;
                }
            }
        }
    }
}
