namespace QuaneroTracker.Tests
{
    using System.Collections.Generic;
    using WComp.Beans;
    using Xunit;

    public class BeanTests
    {
        [Fact]
        public void Panorama_turns_through_five_angles_then_ends_and_starts_again()
        {
            var panorama = new BeanPanorama();
            var seen = new List<string>();
            panorama.AngleRotation += a => seen.Add(a);
            panorama.EndPanorama += ok => seen.Add("end " + ok);
            // Seven calls cover a full round: five angles in steps of 50 (50 to 250), the sixth
            // call raises EndPanorama(true), and the seventh starts again at 50.
            for (int i = 0; i < 7; i++)
            {
                panorama.nextPosition();
            }
            Assert.Equal(new[] { "50", "100", "150", "200", "250", "end True", "50" }, seen);
        }

        [Fact]
        public void Detection_is_enabled_only_when_on_not_uploading_and_picture_ok()
        {
            var detection = new BeanEnableDetection();
            var seen = new List<bool>();
            detection.EventHandler += v => seen.Add(v);
            detection.OnOff = true;
            detection.IsNotUploading = false;
            detection.IsNotUploading = true;
            detection.TakePictureOk = false;
            detection.TakePictureOk = true;
            detection.OnOff = false;
            // Every set raises the event with all three inputs ANDed. The first true shows that
            // IsNotUploading and TakePictureOk both start out true.
            Assert.Equal(new[] { true, false, true, false, true, false }, seen);
        }

        [Fact]
        public void Sync_asks_for_the_list_and_passes_on_only_a_non_empty_one()
        {
            var sync = new beanSync();
            int asked = 0;
            var lists = new List<string>();
            sync.outSync += () => asked++;
            sync.outSave += l => lists.Add(l);
            sync.sync();
            sync.save("a.jpg;b.jpg");
            // A null or empty list is dropped. Only the first save is passed on.
            sync.save(null);
            sync.save("");
            Assert.Equal(1, asked);
            Assert.Equal(new[] { "a.jpg;b.jpg" }, lists);
        }

        [Fact]
        public void Picture_asks_the_camera_to_take_a_picture()
        {
            var picture = new BeanPicture();
            int taken = 0;
            // The handler must return a bool, so the count doubles as that return value.
            picture.outTakePicture += () => ++taken > 0;
            picture.inputTakePicture();
            Assert.Equal(1, taken);
        }
    }
}
