/*
 * Forwards each inputTakePicture call to the outTakePicture event.
 */
namespace WComp.Beans{
    [Bean(Category = "QuaneroTracker")]
    public class BeanPicture
    {
        public delegate bool VoidEventHandler();

        public event VoidEventHandler outTakePicture;

        public void inputTakePicture()
        {
            // A null event means no handlers are attached; the handlers' bool result is ignored.
            if(outTakePicture != null)
                outTakePicture();
        }
    }
}
