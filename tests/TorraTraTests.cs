/*
 * Runs the TorraTra client against a robot served on a loopback port and checks its events end to
 * end. A single RobotFixture, holding the robot and its picture folder, is shared by every test in
 * the class. Each test links handlers to TaskCompletionSources, calls an action, and waits up to
 * Bound for the matching event or return. The tests assert on the robot's folder and state as well
 * as on the client's events.
 */
namespace QuaneroTracker.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using TorraTraDevice;
    using WComp.UPnPDevice;
    using Xunit;

    // The stand-in robot on a free loopback port, with a picture folder of its own; TORRATRA_URI points the tests' TorraTra at it.
    public class RobotFixture : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
        public readonly string Uri;
        public readonly Robot Robot;

        public RobotFixture()
        {
            int port = FreePort();
            Uri = "http://127.0.0.1:" + port + "/";
            Robot = new Robot(port, Folder);
            Environment.SetEnvironmentVariable("TORRATRA_URI", Uri);
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free loopback port, which is read back and
        /// released so the caller can bind it.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Deletes the folder recursively, which also removes pictures the tests created on the
        /// robot.
        /// </summary>
        public void Dispose()
        {
            Robot.Stop();
            Directory.Delete(Folder, true);
        }
    }

    public class TorraTraTests : IClassFixture<RobotFixture>
    {
        /// <summary>
        /// Every wait in these tests is capped at this limit, so a missing event fails the test
        /// instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Bound = TimeSpan.FromSeconds(10);
        private readonly RobotFixture robot;

        public TorraTraTests(RobotFixture robot)
        {
            this.robot = robot;
        }

        // Links the handlers first and sets Uri then, as the container does; waits for the first event of each service's subscription.
        private async Task<TorraTra> Connect()
        {
            var torra = new TorraTra();
            // The sources are indexed 0 to 3 for camera, dir, sensor and servo, in the order the
            // handlers below use.
            var listening = Enumerable.Range(0, 4).Select(_ => new TaskCompletionSource()).ToArray();
            torra.ListeningCamera_Event += v => listening[0].TrySetResult();
            torra.ListeningDir_Event += v => listening[1].TrySetResult();
            torra.ListeningSensor_Event += v => listening[2].TrySetResult();
            torra.ListeningServo_Event += v => listening[3].TrySetResult();
            torra.Uri = robot.Uri;
            await Task.WhenAll(listening.Select(l => l.Task)).WaitAsync(Bound);
            return torra;
        }

        [Fact]
        public async Task Connects_to_the_robot_and_fails_where_nothing_listens()
        {
            var torra = new TorraTra();
            var ok = new TaskCompletionSource();
            int failed = 0;
            string udn = null;
            torra._DeviceOK += () => ok.TrySetResult();
            // Interlocked is used because the failure events can arrive on threads other than the
            // test's.
            torra._DeviceFailed += () => Interlocked.Increment(ref failed);
            torra._UDN += u => udn = u;
            torra.Uri = robot.Uri;
            await ok.Task.WaitAsync(Bound);
            Assert.True(torra.IsConnected);
            // The UDN comes back through the _UDN event and not as a return value, and the handler
            // above stores it for the assertion.
            torra._GetUDN();
            Assert.Equal(robot.Robot.Udn, udn);

            // Resets the count so that only failures caused by the new Uri are counted.
            Interlocked.Exchange(ref failed, 0);
            torra.Uri = "http://127.0.0.1:" + RobotFixture.FreePort() + "/";
            // Setting Uri disconnects, which raises _DeviceFailed twice at once; the third comes from the fetch that failed.
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref failed) >= 3, Bound));
            Assert.False(torra.IsConnected);
        }

        [Fact]
        public async Task Turns_the_servo_and_takes_a_picture()
        {
            TorraTra torra = await Connect();
            var turned = new TaskCompletionSource<bool>();
            var angle = new TaskCompletionSource();
            var taken = new TaskCompletionSource<bool>();
            torra.TurnServo_Return += f => turned.TrySetResult(f);
            // Only the value 100 completes the source, so angle events from earlier turns are
            // ignored.
            torra.angle_Event += a => { if (a == "100") angle.TrySetResult(); };
            torra.TakePicture_Return += t => taken.TrySetResult(t);

            torra.TurnServo("100");
            Assert.True(await turned.Task.WaitAsync(Bound));
            await angle.Task.WaitAsync(Bound);

            string[] before = Directory.GetFiles(robot.Folder);
            torra.TakePicture();
            Assert.True(await taken.Task.WaitAsync(Bound));
            // A snapshot of the folder taken before the call lets the test require exactly one new
            // file, even when earlier tests left pictures there.
            Assert.Single(Directory.GetFiles(robot.Folder).Except(before));
        }

        [Fact]
        public async Task Lists_gets_and_deletes_the_robots_pictures()
        {
            TorraTra torra = await Connect();
            byte[] bytes = { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
            string file = Path.Combine(robot.Folder, "scan.jpg");
            File.WriteAllBytes(file, bytes);
            var scan = new TaskCompletionSource<string>();
            var data = new TaskCompletionSource<string>();
            torra.ScanDir_Return += s => scan.TrySetResult(s);
            torra.GetPicture_Return += d => data.TrySetResult(d);

            torra.ScanDir();
            string listed = await scan.Task.WaitAsync(Bound);
            // Both lists are sorted before the comparison, because the scan may return names in
            // any order and the shared folder can also hold pictures from other tests.
            Assert.Equal(Directory.GetFiles(robot.Folder).Select(Path.GetFileName).Order(), listed.Split(';').Order());

            torra.GetPicture("scan.jpg");
            // GetPicture returns the file's content as base64.
            Assert.Equal(Convert.ToBase64String(bytes), await data.Task.WaitAsync(Bound));

            // No return event is awaited here, so the test polls the robot's folder until the file
            // is gone.
            torra.DeleteFile("scan.jpg");
            Assert.True(SpinWait.SpinUntil(() => !File.Exists(file), Bound));
        }

        [Fact]
        public async Task Sets_detection_and_hears_the_sensors()
        {
            TorraTra torra = await Connect();
            var detect = new TaskCompletionSource();
            var sensor = new TaskCompletionSource();
            torra.detectOrNot_Event += d => { if (d) detect.TrySetResult(); };
            torra.sensor1_Event += s => { if (s) sensor.TrySetResult(); };

            torra.setDetect(true);
            await detect.Task.WaitAsync(Bound);
            // Changing sensor1 on the robot should reach the client as a sensor1_Event with the
            // value true.
            robot.Robot.Set(new Dictionary<string, string> { ["sensor1"] = "1" });
            await sensor.Task.WaitAsync(Bound);
        }
    }
}
