/*
 * Wraps one remote UPnP device, reached through a description URL, and exposes its four services
 * (camera, file management, sensor, servo) as .NET events and methods. Building the object, or
 * setting Uri, shuts down any existing device factory and starts a new one. When the factory
 * reports the device, _FireDeviceOK stores it, raises _DeviceOK, looks up each service by id and
 * subscribes to its events. Each subscribe callback binds named state variables to Fire_*_Evented
 * methods, which cast the new value and forward it to the matching public event. Action methods do
 * nothing while their service field is null; otherwise they invoke asynchronously, and replies
 * come back through *_Return events that read an output argument kept in a field.
 */
namespace WComp.UPnPDevice
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using WComp.Beans;

    /// <summary>
    /// Connecting starts inside the constructor. IsConnected and the device events report the
    /// outcome later, from the factory's callbacks rather than from any call made here.
    /// </summary>
    [WComp.Beans.BeanAttribute("UPnP Device")]
    public class TorraTra : IProxyBean
    {
        /// <summary>
        /// Backing delegate for _UDN, which is raised only by _GetUDN.
        /// </summary>
        private StringDelegateHandler _eventUDN;
        /// <summary>
        /// Backing delegates for the connection events. _FireDeviceOK raises the first and
        /// _FireDeviceFailed the second, including the failure that _Disconnect reports on purpose.
        /// </summary>
        private VoidDelegateHandler _eventDeviceOK;
        private VoidDelegateHandler _eventDeviceFailed;
        /// <summary>
        /// Each m__*_EventHandler field backs one public event, and each is invoked by the Fire_*
        /// or *InvokeSuccess method with the same variable or action name.
        /// </summary>
        private _upnporgIdCameraService_take_Handler m__take_EventHandler;
        /// <summary>
        /// Set true only in _FireDeviceOK and false only in _FireDeviceFailed. A description-fetch
        /// timeout leaves it unchanged.
        /// </summary>
        private bool _isConnected = false;
        /// <summary>
        /// Null until the first successful discovery. _Disconnect does not reset it, so _GetUDN can
        /// still report the last device found.
        /// </summary>
        private OpenSource.UPnP.UPnPDevice _device = null;
        /// <summary>
        /// Replaced on every _TryToConnect. The previous factory is shut down first through
        /// _Disconnect.
        /// </summary>
        private OpenSource.UPnP.UPnPDeviceFactory _factory = null;
        /// <summary>
        /// Read once, when the instance is built. The value must be an absolute URI, because
        /// _TryToConnect passes it to new Uri, which throws UriFormatException for relative text
        /// and would make the constructor throw.
        /// </summary>
        private string _uri = Environment.GetEnvironmentVariable("TORRATRA_URI") ?? "http://192.168.43.2:33494/";
        /// <summary>
        /// Set in _FireDeviceOK from the device's CameraService. TakePicture checks it for null
        /// before invoking anything.
        /// </summary>
        private OpenSource.UPnP.UPnPService _upnporgIdCameraService;
        /// <summary>
        /// Each *_Subscription field holds the state-variable object whose OnModified event is
        /// hooked in the service's SubscribeServiceOK callback.
        /// </summary>
        private OpenSource.UPnP.UPnPStateVariable _take_Subscription = null;
        private _upnporgIdCameraService_ListeningCamera_Handler m__ListeningCamera_EventHandler;
        /// <summary>
        /// Output argument for the latest TakePicture call. The library fills DataValue when the
        /// reply arrives, and TakePictureInvokeSuccess reads it from here rather than from Args, so
        /// each new call replaces what the next success handler will read.
        /// </summary>
        private OpenSource.UPnP.UPnPArgument _take_from_TakePicture;
        private _upnporgIdCameraService_TakePicture_ReturnHandler m__TakePicture_ReturnHandler;
        private OpenSource.UPnP.UPnPStateVariable _ListeningCamera_Subscription = null;
        /// <summary>
        /// File-management service handle. DeleteFile, GetPicture and ScanDir all do nothing while
        /// it is null.
        /// </summary>
        private OpenSource.UPnP.UPnPService _upnporgIdFileManageService;
        private _upnporgIdFileManageService_scan_ret_Handler m__scan_ret_EventHandler;
        private _upnporgIdFileManageService_fileToDelete_Handler m__fileToDelete_EventHandler;
        private _upnporgIdFileManageService_path_Handler m__path_EventHandler;
        private OpenSource.UPnP.UPnPStateVariable _scan_ret_Subscription = null;
        private OpenSource.UPnP.UPnPStateVariable _fileToDelete_Subscription = null;
        private OpenSource.UPnP.UPnPStateVariable _path_Subscription = null;
        private _upnporgIdFileManageService_ListeningDir_Handler m__ListeningDir_EventHandler;
        private _upnporgIdFileManageService_allFile_Handler m__allFile_EventHandler;
        private _upnporgIdFileManageService_data_Handler m__data_EventHandler;
        private OpenSource.UPnP.UPnPStateVariable _ListeningDir_Subscription = null;
        private OpenSource.UPnP.UPnPStateVariable _allFile_Subscription = null;
        private OpenSource.UPnP.UPnPStateVariable _data_Subscription = null;
        /// <summary>
        /// Output argument "data" for the latest GetPicture call, read by GetPictureInvokeSuccess.
        /// </summary>
        private OpenSource.UPnP.UPnPArgument _data_from_GetPicture;
        private _upnporgIdFileManageService_GetPicture_ReturnHandler m__GetPicture_ReturnHandler;
        /// <summary>
        /// Output argument "scan_ret" for the latest ScanDir call, read by ScanDirInvokeSuccess.
        /// </summary>
        private OpenSource.UPnP.UPnPArgument _scan_ret_from_ScanDir;
        private _upnporgIdFileManageService_ScanDir_ReturnHandler m__ScanDir_ReturnHandler;
        /// <summary>
        /// Sensor service handle. setDetect checks it before invoking.
        /// </summary>
        private OpenSource.UPnP.UPnPService _upnporgIdSensorService;
        private _upnporgIdSensorService_detectOrNot_Handler m__detectOrNot_EventHandler;
        private _upnporgIdSensorService_sensor1_Handler m__sensor1_EventHandler;
        private _upnporgIdSensorService_sensor2_Handler m__sensor2_EventHandler;
        private _upnporgIdSensorService_sensor3_Handler m__sensor3_EventHandler;
        private OpenSource.UPnP.UPnPStateVariable _detectOrNot_Subscription = null;
        private OpenSource.UPnP.UPnPStateVariable _sensor1_Subscription = null;
        private OpenSource.UPnP.UPnPStateVariable _sensor2_Subscription = null;
        private OpenSource.UPnP.UPnPStateVariable _sensor3_Subscription = null;
        private _upnporgIdSensorService_ListeningSensor_Handler m__ListeningSensor_EventHandler;
        private OpenSource.UPnP.UPnPStateVariable _ListeningSensor_Subscription = null;
        /// <summary>
        /// Servo service handle, looked up under the id spelled "ServoSercice". TurnServo checks it
        /// before invoking.
        /// </summary>
        private OpenSource.UPnP.UPnPService _upnporgIdServoSercice;
        private _upnporgIdServoSercice_finished_Handler m__finished_EventHandler;
        private _upnporgIdServoSercice_angle_Handler m__angle_EventHandler;
        private OpenSource.UPnP.UPnPStateVariable _finished_Subscription = null;
        private _upnporgIdServoSercice_ListeningServo_Handler m__ListeningServo_EventHandler;
        private OpenSource.UPnP.UPnPStateVariable _angle_Subscription = null;
        private OpenSource.UPnP.UPnPStateVariable _ListeningServo_Subscription = null;
        /// <summary>
        /// Output argument "finished" for the latest TurnServo call, read by
        /// TurnServoInvokeSuccess.
        /// </summary>
        private OpenSource.UPnP.UPnPArgument _finished_from_TurnServo;
        private _upnporgIdServoSercice_TurnServo_ReturnHandler m__TurnServo_ReturnHandler;
        /// <summary>
        /// Starts discovery at once. _TryToConnect first calls _Disconnect, which raises
        /// _DeviceFailed, but nothing can have subscribed yet inside the constructor, so no handler
        /// runs and _isConnected stays false.
        /// </summary>
        public TorraTra()
        {
            this._TryToConnect();
        }

        /// <summary>
        /// Reflects the last connection callback only. The flag is not polled and is not cleared by
        /// the timeout failure that _FireDeviceFailed ignores.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return this._isConnected;
            }
        }

        /// <summary>
        /// Setting a value always disconnects first. A null or empty value stops there and leaves
        /// the object disconnected; any other value reconnects. With a non-empty value, listeners
        /// receive _DeviceFailed once from this setter and again from the _Disconnect inside
        /// _TryToConnect.
        /// </summary>
        public string Uri
        {
            get
            {
                return this._uri;
            }
            set
            {
                this._Disconnect();
                this._uri = value;
                if (!string.IsNullOrEmpty(this._uri))
                {
                    this._TryToConnect();
                }
            }
        }

        /// <summary>
        /// The Synchronized accessors lock on the instance, so handlers added or removed from
        /// several threads at once are not lost. Raising the events takes no lock.
        /// </summary>
        public event VoidDelegateHandler _DeviceOK
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._eventDeviceOK += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._eventDeviceOK -= value;
            }
        }

        public event VoidDelegateHandler _DeviceFailed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._eventDeviceFailed += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._eventDeviceFailed -= value;
            }
        }

        /// <summary>
        /// Pull-style event. It fires only when a caller invokes _GetUDN, never on its own when the
        /// device connects.
        /// </summary>
        public event StringDelegateHandler _UDN
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._eventUDN += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._eventUDN -= value;
            }
        }

        /// <summary>
        /// Raised when the camera service reports a change to its take variable, with the value
        /// unboxed to bool.
        /// </summary>
        public event _upnporgIdCameraService_take_Handler take_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__take_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__take_EventHandler -= value;
            }
        }

        public event _upnporgIdCameraService_ListeningCamera_Handler ListeningCamera_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__ListeningCamera_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__ListeningCamera_EventHandler -= value;
            }
        }

        /// <summary>
        /// Raised only after a successful TakePicture invocation, carrying the take output argument
        /// as bool.
        /// </summary>
        public event _upnporgIdCameraService_TakePicture_ReturnHandler TakePicture_Return
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__TakePicture_ReturnHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__TakePicture_ReturnHandler -= value;
            }
        }

        /// <summary>
        /// Raised for each evented change of scan_ret. This is separate from ScanDir_Return, which
        /// carries the reply to one ScanDir call.
        /// </summary>
        public event _upnporgIdFileManageService_scan_ret_Handler scan_ret_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__scan_ret_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__scan_ret_EventHandler -= value;
            }
        }

        public event _upnporgIdFileManageService_fileToDelete_Handler fileToDelete_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__fileToDelete_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__fileToDelete_EventHandler -= value;
            }
        }

        public event _upnporgIdFileManageService_path_Handler path_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__path_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__path_EventHandler -= value;
            }
        }

        public event _upnporgIdFileManageService_ListeningDir_Handler ListeningDir_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__ListeningDir_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__ListeningDir_EventHandler -= value;
            }
        }

        public event _upnporgIdFileManageService_allFile_Handler allFile_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__allFile_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__allFile_EventHandler -= value;
            }
        }

        /// <summary>
        /// Raised when the data variable changes on the device. GetPicture_Return instead delivers
        /// the data output of one GetPicture call.
        /// </summary>
        public event _upnporgIdFileManageService_data_Handler data_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__data_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__data_EventHandler -= value;
            }
        }

        public event _upnporgIdFileManageService_GetPicture_ReturnHandler GetPicture_Return
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__GetPicture_ReturnHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__GetPicture_ReturnHandler -= value;
            }
        }

        public event _upnporgIdFileManageService_ScanDir_ReturnHandler ScanDir_Return
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__ScanDir_ReturnHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__ScanDir_ReturnHandler -= value;
            }
        }

        /// <summary>
        /// The sensor events detectOrNot, sensor1, sensor2, sensor3 and ListeningSensor each
        /// receive a bool unboxed from the state-variable value.
        /// </summary>
        public event _upnporgIdSensorService_detectOrNot_Handler detectOrNot_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__detectOrNot_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__detectOrNot_EventHandler -= value;
            }
        }

        public event _upnporgIdSensorService_sensor1_Handler sensor1_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__sensor1_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__sensor1_EventHandler -= value;
            }
        }

        public event _upnporgIdSensorService_sensor2_Handler sensor2_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__sensor2_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__sensor2_EventHandler -= value;
            }
        }

        public event _upnporgIdSensorService_sensor3_Handler sensor3_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__sensor3_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__sensor3_EventHandler -= value;
            }
        }

        public event _upnporgIdSensorService_ListeningSensor_Handler ListeningSensor_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__ListeningSensor_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__ListeningSensor_EventHandler -= value;
            }
        }

        public event _upnporgIdServoSercice_finished_Handler finished_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__finished_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__finished_EventHandler -= value;
            }
        }

        /// <summary>
        /// Unlike the other servo events, angle delivers a string, matching the (string) cast in
        /// Fire_angle_Evented.
        /// </summary>
        public event _upnporgIdServoSercice_angle_Handler angle_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__angle_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__angle_EventHandler -= value;
            }
        }

        public event _upnporgIdServoSercice_ListeningServo_Handler ListeningServo_Event
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__ListeningServo_EventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__ListeningServo_EventHandler -= value;
            }
        }

        /// <summary>
        /// Raised only after a successful TurnServo invocation, carrying the finished output as
        /// bool.
        /// </summary>
        public event _upnporgIdServoSercice_TurnServo_ReturnHandler TurnServo_Return
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m__TurnServo_ReturnHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m__TurnServo_ReturnHandler -= value;
            }
        }

        /// <summary>
        /// These delegate parameter types must match the casts in the Fire_* and *InvokeSuccess
        /// methods. Changing a type here without changing the cast there makes every event of that
        /// variable throw.
        /// </summary>
        public delegate void _upnporgIdCameraService_ListeningCamera_Handler(bool NewValue);

        public delegate void _upnporgIdCameraService_TakePicture_ReturnHandler(bool take);

        public delegate void _upnporgIdCameraService_take_Handler(bool NewValue);

        public delegate void _upnporgIdFileManageService_GetPicture_ReturnHandler(string data);

        public delegate void _upnporgIdFileManageService_ListeningDir_Handler(string NewValue);

        public delegate void _upnporgIdFileManageService_ScanDir_ReturnHandler(string scan_ret);

        public delegate void _upnporgIdFileManageService_allFile_Handler(string NewValue);

        public delegate void _upnporgIdFileManageService_data_Handler(string NewValue);

        public delegate void _upnporgIdFileManageService_fileToDelete_Handler(string NewValue);

        public delegate void _upnporgIdFileManageService_path_Handler(string NewValue);

        public delegate void _upnporgIdFileManageService_scan_ret_Handler(string NewValue);

        public delegate void _upnporgIdSensorService_ListeningSensor_Handler(bool NewValue);

        public delegate void _upnporgIdSensorService_detectOrNot_Handler(bool NewValue);

        public delegate void _upnporgIdSensorService_sensor1_Handler(bool NewValue);

        public delegate void _upnporgIdSensorService_sensor2_Handler(bool NewValue);

        public delegate void _upnporgIdSensorService_sensor3_Handler(bool NewValue);

        public delegate void _upnporgIdServoSercice_ListeningServo_Handler(bool NewValue);

        public delegate void _upnporgIdServoSercice_TurnServo_ReturnHandler(bool finished);

        /// <summary>
        /// The angle parameter is a string, as are the angle values TurnServo sends.
        /// </summary>
        public delegate void _upnporgIdServoSercice_angle_Handler(string NewValue);

        public delegate void _upnporgIdServoSercice_finished_Handler(bool NewValue);

        /// <summary>
        /// Raises _UDN with the device's unique device name, but only when a listener exists and a
        /// device has been found. Otherwise it returns silently. Because _device survives
        /// _Disconnect, this can report the previous device.
        /// </summary>
        public virtual void _GetUDN()
        {
            if ((this._eventUDN != null) && (this._device != null))
            {
                this._eventUDN(this._device.UniqueDeviceName);
            }
        }

        /// <summary>
        /// Factory success callback. The order is: store the device, set the flag, raise _DeviceOK,
        /// then resolve services. Actions invoked from inside a _DeviceOK handler therefore see the
        /// service fields as they were before this call.
        /// </summary>
        private void _FireDeviceOK(OpenSource.UPnP.UPnPDeviceFactory factory, OpenSource.UPnP.UPnPDevice device, Uri uri)
        {
            this._device = device;
            this._isConnected = true;
            if (this._eventDeviceOK != null)
            {
                this._eventDeviceOK();
            }

            // GetService is called with fixed service ids, and its result is used immediately. The
            // device must expose all four ids with exactly this spelling, including
            // "ServoSercice". Each Subscribe requests a 60-second event subscription, and its
            // callback then binds that service's state variables.
            this._upnporgIdCameraService = this._device.GetService("urn:upnp-org:serviceId:CameraService");
            this._upnporgIdCameraService.Subscribe(60, new OpenSource.UPnP.UPnPService.UPnPEventSubscribeHandler(this._upnporgIdCameraService_SubscribeServiceOK));
            this._upnporgIdFileManageService = this._device.GetService("urn:upnp-org:serviceId:FileManageService");
            this._upnporgIdFileManageService.Subscribe(60, new OpenSource.UPnP.UPnPService.UPnPEventSubscribeHandler(this._upnporgIdFileManageService_SubscribeServiceOK));
            this._upnporgIdSensorService = this._device.GetService("urn:upnp-org:serviceId:SensorService");
            this._upnporgIdSensorService.Subscribe(60, new OpenSource.UPnP.UPnPService.UPnPEventSubscribeHandler(this._upnporgIdSensorService_SubscribeServiceOK));
            this._upnporgIdServoSercice = this._device.GetService("urn:upnp-org:serviceId:ServoSercice");
            this._upnporgIdServoSercice.Subscribe(60, new OpenSource.UPnP.UPnPService.UPnPEventSubscribeHandler(this._upnporgIdServoSercice_SubscribeServiceOK));
        }

        /// <summary>
        /// Shared by the factory's failure path and by _Disconnect, which passes all nulls. A null
        /// exception skips the timeout test and falls through to mark the object disconnected and
        /// raise _DeviceFailed.
        /// </summary>
        private void _FireDeviceFailed(OpenSource.UPnP.UPnPDeviceFactory factory, Uri uri, Exception e)
        {
            // A failure whose message equals this exact text is ignored. _isConnected keeps its
            // value and no event fires; any other message, or a null exception, is reported.
            if ((e != null) && (e.Message == "Timeout occured trying to fetch description documents"))
            {
                return;
            }

            this._isConnected = false;
            if (this._eventDeviceFailed != null)
            {
                this._eventDeviceFailed();
            }
        }

        /// <summary>
        /// Public, so callers can force a retry. It shuts down the old factory, then builds a new
        /// one that fetches the description at _uri and answers through _FireDeviceOK or
        /// _FireDeviceFailed. If _uri is null, as the Uri setter allows, the Uri constructor throws
        /// here.
        /// </summary>
        public void _TryToConnect()
        {
            this._Disconnect();
            this._factory = new OpenSource.UPnP.UPnPDeviceFactory(new Uri(this._uri), 900, new OpenSource.UPnP.UPnPDeviceFactory.UPnPDeviceHandler(this._FireDeviceOK), new OpenSource.UPnP.UPnPDeviceFactory.UPnPDeviceFailedHandler(this._FireDeviceFailed));
        }

        /// <summary>
        /// Always reports a failure, even when no factory exists yet. _factory keeps its reference
        /// after Shutdown, and _device and the service fields keep their values.
        /// </summary>
        public void _Disconnect()
        {
            if (this._factory != null)
            {
                this._factory.Shutdown();
            }

            this._FireDeviceFailed(null, null, null);
        }

        /// <summary>
        /// Camera subscribe callback. It ignores the OK flag and hooks the take and ListeningCamera
        /// variables of the stored camera service.
        /// </summary>
        private void _upnporgIdCameraService_SubscribeServiceOK(OpenSource.UPnP.UPnPService sender, bool OK)
        {
            this._take_Subscription = this._upnporgIdCameraService.GetStateVariableObject("take");
            this._take_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_take_Evented);
            this._ListeningCamera_Subscription = this._upnporgIdCameraService.GetStateVariableObject("ListeningCamera");
            this._ListeningCamera_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_ListeningCamera_Evented);
        }

        /// <summary>
        /// Unboxes NewValue to bool. A null value throws NullReferenceException and a non-bool
        /// value throws InvalidCastException, both on the library's callback path.
        /// </summary>
        private void Fire_take_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__take_EventHandler != null)
            {
                this.m__take_EventHandler((bool)NewValue);
            }
        }

        private void Fire_ListeningCamera_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__ListeningCamera_EventHandler != null)
            {
                this.m__ListeningCamera_EventHandler((bool)NewValue);
            }
        }

        /// <summary>
        /// Ignores Args and ReturnValue and reads the output from _take_from_TakePicture, which the
        /// library filled for the latest call.
        /// </summary>
        private void TakePictureInvokeSuccess(OpenSource.UPnP.UPnPService sender, string MethodName, OpenSource.UPnP.UPnPArgument[] Args, object ReturnValue, object Tag)
        {
            if (this.m__TakePicture_ReturnHandler != null)
            {
                this.m__TakePicture_ReturnHandler((bool)this._take_from_TakePicture.DataValue);
            }
        }

        /// <summary>
        /// Failed invocations raise nothing, so TakePicture_Return fires only on success.
        /// </summary>
        private void TakePictureInvokeError(OpenSource.UPnP.UPnPService sender, string MethodName, OpenSource.UPnP.UPnPArgument[] Args, OpenSource.UPnP.UPnPInvokeException e, object Tag)
        {
        }

        /// <summary>
        /// Sends a single output argument with a null initial value and registers this class's
        /// success and error handlers for the reply.
        /// </summary>
        public void TakePicture()
        {
            if (this._upnporgIdCameraService != null)
            {
                this._take_from_TakePicture = new OpenSource.UPnP.UPnPArgument("take", null);
                this._upnporgIdCameraService.InvokeAsync("TakePicture", new OpenSource.UPnP.UPnPArgument[1] {this._take_from_TakePicture}, null, new OpenSource.UPnP.UPnPService.UPnPServiceInvokeHandler(this.TakePictureInvokeSuccess), new OpenSource.UPnP.UPnPService.UPnPServiceInvokeErrorHandler(this.TakePictureInvokeError));
            }
        }

        /// <summary>
        /// File-management subscribe callback. It hooks six variables: scan_ret, fileToDelete,
        /// path, ListeningDir, allFile and data.
        /// </summary>
        private void _upnporgIdFileManageService_SubscribeServiceOK(OpenSource.UPnP.UPnPService sender, bool OK)
        {
            this._scan_ret_Subscription = this._upnporgIdFileManageService.GetStateVariableObject("scan_ret");
            this._scan_ret_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_scan_ret_Evented);
            this._fileToDelete_Subscription = this._upnporgIdFileManageService.GetStateVariableObject("fileToDelete");
            this._fileToDelete_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_fileToDelete_Evented);
            this._path_Subscription = this._upnporgIdFileManageService.GetStateVariableObject("path");
            this._path_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_path_Evented);
            this._ListeningDir_Subscription = this._upnporgIdFileManageService.GetStateVariableObject("ListeningDir");
            this._ListeningDir_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_ListeningDir_Evented);
            this._allFile_Subscription = this._upnporgIdFileManageService.GetStateVariableObject("allFile");
            this._allFile_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_allFile_Evented);
            this._data_Subscription = this._upnporgIdFileManageService.GetStateVariableObject("data");
            this._data_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_data_Evented);
        }

        /// <summary>
        /// Casting to string passes a null value through as null, so string handlers can receive
        /// null, whereas the bool-typed Fire_* methods would throw on it.
        /// </summary>
        private void Fire_scan_ret_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__scan_ret_EventHandler != null)
            {
                this.m__scan_ret_EventHandler((string)NewValue);
            }
        }

        private void Fire_fileToDelete_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__fileToDelete_EventHandler != null)
            {
                this.m__fileToDelete_EventHandler((string)NewValue);
            }
        }

        private void Fire_path_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__path_EventHandler != null)
            {
                this.m__path_EventHandler((string)NewValue);
            }
        }

        private void Fire_ListeningDir_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__ListeningDir_EventHandler != null)
            {
                this.m__ListeningDir_EventHandler((string)NewValue);
            }
        }

        private void Fire_allFile_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__allFile_EventHandler != null)
            {
                this.m__allFile_EventHandler((string)NewValue);
            }
        }

        private void Fire_data_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__data_EventHandler != null)
            {
                this.m__data_EventHandler((string)NewValue);
            }
        }

        /// <summary>
        /// Invocation with no reply handlers, so nothing reports whether the delete succeeded. The
        /// fileToDelete variable event is the only feedback path hooked here.
        /// </summary>
        public void DeleteFile(string fileToDelete)
        {
            if (this._upnporgIdFileManageService != null)
            {
                this._upnporgIdFileManageService.InvokeAsync("DeleteFile", new OpenSource.UPnP.UPnPArgument[1] {new OpenSource.UPnP.UPnPArgument("fileToDelete", fileToDelete)});
            }
        }

        /// <summary>
        /// Reads the data output from the field set by the latest GetPicture call and forwards it
        /// as a string.
        /// </summary>
        private void GetPictureInvokeSuccess(OpenSource.UPnP.UPnPService sender, string MethodName, OpenSource.UPnP.UPnPArgument[] Args, object ReturnValue, object Tag)
        {
            if (this.m__GetPicture_ReturnHandler != null)
            {
                this.m__GetPicture_ReturnHandler((string)this._data_from_GetPicture.DataValue);
            }
        }

        private void GetPictureInvokeError(OpenSource.UPnP.UPnPService sender, string MethodName, OpenSource.UPnP.UPnPArgument[] Args, OpenSource.UPnP.UPnPInvokeException e, object Tag)
        {
        }

        /// <summary>
        /// Sends the path input and the data output together in one argument array. The reply is
        /// delivered through GetPicture_Return.
        /// </summary>
        public void GetPicture(string path)
        {
            if (this._upnporgIdFileManageService != null)
            {
                this._data_from_GetPicture = new OpenSource.UPnP.UPnPArgument("data", null);
                this._upnporgIdFileManageService.InvokeAsync("GetPicture", new OpenSource.UPnP.UPnPArgument[2]
                    {
                        new OpenSource.UPnP.UPnPArgument("path", path), 
                        this._data_from_GetPicture
                    }, null, new OpenSource.UPnP.UPnPService.UPnPServiceInvokeHandler(this.GetPictureInvokeSuccess), new OpenSource.UPnP.UPnPService.UPnPServiceInvokeErrorHandler(this.GetPictureInvokeError));
            }
        }

        /// <summary>
        /// Forwards the scan_ret output of the latest ScanDir call as a string.
        /// </summary>
        private void ScanDirInvokeSuccess(OpenSource.UPnP.UPnPService sender, string MethodName, OpenSource.UPnP.UPnPArgument[] Args, object ReturnValue, object Tag)
        {
            if (this.m__ScanDir_ReturnHandler != null)
            {
                this.m__ScanDir_ReturnHandler((string)this._scan_ret_from_ScanDir.DataValue);
            }
        }

        private void ScanDirInvokeError(OpenSource.UPnP.UPnPService sender, string MethodName, OpenSource.UPnP.UPnPArgument[] Args, OpenSource.UPnP.UPnPInvokeException e, object Tag)
        {
        }

        /// <summary>
        /// ScanDir takes no input; its only argument is the scan_ret output, filled in by the
        /// reply.
        /// </summary>
        public void ScanDir()
        {
            if (this._upnporgIdFileManageService != null)
            {
                this._scan_ret_from_ScanDir = new OpenSource.UPnP.UPnPArgument("scan_ret", null);
                this._upnporgIdFileManageService.InvokeAsync("ScanDir", new OpenSource.UPnP.UPnPArgument[1] {this._scan_ret_from_ScanDir}, null, new OpenSource.UPnP.UPnPService.UPnPServiceInvokeHandler(this.ScanDirInvokeSuccess), new OpenSource.UPnP.UPnPService.UPnPServiceInvokeErrorHandler(this.ScanDirInvokeError));
            }
        }

        /// <summary>
        /// Sensor subscribe callback. It hooks five boolean variables: detectOrNot, sensor1,
        /// sensor2, sensor3 and ListeningSensor.
        /// </summary>
        private void _upnporgIdSensorService_SubscribeServiceOK(OpenSource.UPnP.UPnPService sender, bool OK)
        {
            this._detectOrNot_Subscription = this._upnporgIdSensorService.GetStateVariableObject("detectOrNot");
            this._detectOrNot_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_detectOrNot_Evented);
            this._sensor1_Subscription = this._upnporgIdSensorService.GetStateVariableObject("sensor1");
            this._sensor1_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_sensor1_Evented);
            this._sensor2_Subscription = this._upnporgIdSensorService.GetStateVariableObject("sensor2");
            this._sensor2_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_sensor2_Evented);
            this._sensor3_Subscription = this._upnporgIdSensorService.GetStateVariableObject("sensor3");
            this._sensor3_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_sensor3_Evented);
            this._ListeningSensor_Subscription = this._upnporgIdSensorService.GetStateVariableObject("ListeningSensor");
            this._ListeningSensor_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_ListeningSensor_Evented);
        }

        /// <summary>
        /// The sensor Fire_* methods share the same rule: NewValue must be a boxed bool, or the
        /// cast throws.
        /// </summary>
        private void Fire_detectOrNot_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__detectOrNot_EventHandler != null)
            {
                this.m__detectOrNot_EventHandler((bool)NewValue);
            }
        }

        private void Fire_sensor1_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__sensor1_EventHandler != null)
            {
                this.m__sensor1_EventHandler((bool)NewValue);
            }
        }

        private void Fire_sensor2_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__sensor2_EventHandler != null)
            {
                this.m__sensor2_EventHandler((bool)NewValue);
            }
        }

        private void Fire_sensor3_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__sensor3_EventHandler != null)
            {
                this.m__sensor3_EventHandler((bool)NewValue);
            }
        }

        private void Fire_ListeningSensor_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__ListeningSensor_EventHandler != null)
            {
                this.m__ListeningSensor_EventHandler((bool)NewValue);
            }
        }

        /// <summary>
        /// Sends the detection flag with no reply handlers. Any resulting change arrives through
        /// detectOrNot_Event, if the device events it.
        /// </summary>
        public void setDetect(bool detectOrNot)
        {
            if (this._upnporgIdSensorService != null)
            {
                this._upnporgIdSensorService.InvokeAsync("setDetect", new OpenSource.UPnP.UPnPArgument[1] {new OpenSource.UPnP.UPnPArgument("detectOrNot", detectOrNot)});
            }
        }

        /// <summary>
        /// Servo subscribe callback. It hooks finished and ListeningServo, which are bool, and
        /// angle, which is a string.
        /// </summary>
        private void _upnporgIdServoSercice_SubscribeServiceOK(OpenSource.UPnP.UPnPService sender, bool OK)
        {
            this._finished_Subscription = this._upnporgIdServoSercice.GetStateVariableObject("finished");
            this._finished_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_finished_Evented);
            this._angle_Subscription = this._upnporgIdServoSercice.GetStateVariableObject("angle");
            this._angle_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_angle_Evented);
            this._ListeningServo_Subscription = this._upnporgIdServoSercice.GetStateVariableObject("ListeningServo");
            this._ListeningServo_Subscription.OnModified += new OpenSource.UPnP.UPnPStateVariable.ModifiedHandler(this.Fire_ListeningServo_Evented);
        }

        private void Fire_finished_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__finished_EventHandler != null)
            {
                this.m__finished_EventHandler((bool)NewValue);
            }
        }

        /// <summary>
        /// The angle value is cast to string, not bool, so its handler type differs from the other
        /// servo events.
        /// </summary>
        private void Fire_angle_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__angle_EventHandler != null)
            {
                this.m__angle_EventHandler((string)NewValue);
            }
        }

        private void Fire_ListeningServo_Evented(OpenSource.UPnP.UPnPStateVariable sender, object NewValue)
        {
            if (this.m__ListeningServo_EventHandler != null)
            {
                this.m__ListeningServo_EventHandler((bool)NewValue);
            }
        }

        /// <summary>
        /// Forwards the finished output of the latest TurnServo call as bool. A null DataValue
        /// would throw on unboxing.
        /// </summary>
        private void TurnServoInvokeSuccess(OpenSource.UPnP.UPnPService sender, string MethodName, OpenSource.UPnP.UPnPArgument[] Args, object ReturnValue, object Tag)
        {
            if (this.m__TurnServo_ReturnHandler != null)
            {
                this.m__TurnServo_ReturnHandler((bool)this._finished_from_TurnServo.DataValue);
            }
        }

        private void TurnServoInvokeError(OpenSource.UPnP.UPnPService sender, string MethodName, OpenSource.UPnP.UPnPArgument[] Args, OpenSource.UPnP.UPnPInvokeException e, object Tag)
        {
        }

        /// <summary>
        /// The angle is sent as a string exactly as given, with no parsing or range check here. The
        /// finished output comes back through TurnServo_Return.
        /// </summary>
        public void TurnServo(string angle)
        {
            if (this._upnporgIdServoSercice != null)
            {
                this._finished_from_TurnServo = new OpenSource.UPnP.UPnPArgument("finished", null);
                this._upnporgIdServoSercice.InvokeAsync("TurnServo", new OpenSource.UPnP.UPnPArgument[2]
                    {
                        new OpenSource.UPnP.UPnPArgument("angle", angle), 
                        this._finished_from_TurnServo
                    }, null, new OpenSource.UPnP.UPnPService.UPnPServiceInvokeHandler(this.TurnServoInvokeSuccess), new OpenSource.UPnP.UPnPService.UPnPServiceInvokeErrorHandler(this.TurnServoInvokeError));
            }
        }
    }

    /// <summary>
    /// Signature used by _DeviceOK and _DeviceFailed, which carry no data.
    /// </summary>
    public delegate void VoidDelegateHandler();

    /// <summary>
    /// Signature used by _UDN to deliver the device's unique name.
    /// </summary>
    public delegate void StringDelegateHandler(string s);
}
