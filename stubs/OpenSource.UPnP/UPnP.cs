// Small working replacement for OpenSource.UPnP, the UPnP control-point library that TorraTra is written
// against and that no registry serves. It holds only the members TorraTra calls and speaks real UPnP over HTTP:
// device and service descriptions, SOAP actions, and GENA events through a small HTTP listener of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace OpenSource.UPnP
{
    public class UPnPDeviceFactory
    {
        public delegate void UPnPDeviceHandler(UPnPDeviceFactory sender, UPnPDevice device, Uri URL);

        public delegate void UPnPDeviceFailedHandler(UPnPDeviceFactory sender, Uri URL, Exception e);

        private readonly CancellationTokenSource shutdown = new CancellationTokenSource();

        public UPnPDeviceFactory(Uri DescriptionURL, int MaxSecondsToWait, UPnPDeviceHandler deviceCB, UPnPDeviceFailedHandler failedCB)
        {
            Task.Run(async () =>
            {
                UPnPDevice device;
                try
                {
                    using (var fetch = CancellationTokenSource.CreateLinkedTokenSource(shutdown.Token))
                    {
                        fetch.CancelAfter(TimeSpan.FromSeconds(MaxSecondsToWait));
                        device = await UPnPDevice.Fetch(DescriptionURL, fetch.Token);
                    }
                }
                catch (Exception e)
                {
                    if (!shutdown.IsCancellationRequested) failedCB(this, DescriptionURL, e);
                    return;
                }
                if (!shutdown.IsCancellationRequested) deviceCB(this, device, DescriptionURL);
            });
        }

        public void Shutdown()
        {
            shutdown.Cancel();
        }
    }

    public class UPnPDevice
    {
        private readonly List<UPnPService> services = new List<UPnPService>();

        public string UniqueDeviceName { get; private set; }

        public UPnPService GetService(string ServiceID)
        {
            return services.Find(s => s.ServiceID == ServiceID);
        }

        internal static async Task<UPnPDevice> Fetch(Uri url, CancellationToken token)
        {
            XNamespace ns = "urn:schemas-upnp-org:device-1-0";
            XElement root = XDocument.Parse(await UPnPService.Http.GetStringAsync(url, token)).Root;
            Uri baseUrl = root.Element(ns + "URLBase") is XElement urlBase ? new Uri(urlBase.Value) : url;
            XElement node = root.Element(ns + "device");
            var device = new UPnPDevice { UniqueDeviceName = (string)node.Element(ns + "UDN") };
            foreach (XElement service in node.Elements(ns + "serviceList").Elements(ns + "service"))
            {
                device.services.Add(await UPnPService.Fetch(service, baseUrl, token));
            }
            return device;
        }
    }

    public class UPnPService
    {
        public delegate void UPnPEventSubscribeHandler(UPnPService sender, bool SubscribeOK);

        public delegate void UPnPServiceInvokeHandler(UPnPService sender, string MethodName, UPnPArgument[] Args, object ReturnValue, object Tag);

        public delegate void UPnPServiceInvokeErrorHandler(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object Tag);

        internal static readonly HttpClient Http = new HttpClient();

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        // An action's arguments, in order: name, whether it goes in, and its related state variable.
        private readonly Dictionary<string, List<(string Name, bool In, string Variable)>> actions = new Dictionary<string, List<(string, bool, string)>>();
        private readonly Dictionary<string, UPnPStateVariable> variables = new Dictionary<string, UPnPStateVariable>();
        private readonly TaskCompletionSource subscribed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        private string serviceType;
        private Uri controlUrl;
        private Uri eventUrl;
        private Timer renewal;

        internal string ServiceID { get; private set; }

        internal static async Task<UPnPService> Fetch(XElement node, Uri baseUrl, CancellationToken token)
        {
            XNamespace d = node.Name.Namespace;
            XNamespace s = "urn:schemas-upnp-org:service-1-0";
            Uri At(string name) => new Uri(baseUrl, (string)node.Element(d + name));
            var service = new UPnPService
            {
                ServiceID = (string)node.Element(d + "serviceId"),
                serviceType = (string)node.Element(d + "serviceType"),
                controlUrl = At("controlURL"),
                eventUrl = At("eventSubURL"),
            };
            XElement scpd = XDocument.Parse(await Http.GetStringAsync(At("SCPDURL"), token)).Root;
            foreach (XElement variable in scpd.Descendants(s + "stateVariable"))
            {
                service.variables[(string)variable.Element(s + "name")] = new UPnPStateVariable((string)variable.Element(s + "dataType"));
            }
            foreach (XElement action in scpd.Descendants(s + "action"))
            {
                service.actions[(string)action.Element(s + "name")] = action.Descendants(s + "argument")
                    .Select(a => ((string)a.Element(s + "name"), (string)a.Element(s + "direction") == "in", (string)a.Element(s + "relatedStateVariable")))
                    .ToList();
            }
            return service;
        }

        public UPnPStateVariable GetStateVariableObject(string VarName)
        {
            return variables.TryGetValue(VarName, out UPnPStateVariable variable) ? variable : null;
        }

        public void InvokeAsync(string MethodName, UPnPArgument[] InVarArr)
        {
            InvokeAsync(MethodName, InVarArr, null, null, null);
        }

        public void InvokeAsync(string MethodName, UPnPArgument[] InVarArr, object Tag, UPnPServiceInvokeHandler InvokeCB, UPnPServiceInvokeErrorHandler ErrorCB)
        {
            Task.Run(async () =>
            {
                try
                {
                    List<(string Name, bool In, string Variable)> arguments = actions.TryGetValue(MethodName, out var known) ? known
                        : throw new UPnPInvokeException("No action " + MethodName);
                    XNamespace u = serviceType;
                    var call = new XElement(u + MethodName, new XAttribute(XNamespace.Xmlns + "u", serviceType),
                        arguments.Where(a => a.In).Select(a => new XElement(a.Name, Text(InVarArr.FirstOrDefault(x => x.Name == a.Name)?.DataValue))));
                    var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap.NamespaceName),
                        new XAttribute(Soap + "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/"), new XElement(Soap + "Body", call));
                    var request = new HttpRequestMessage(HttpMethod.Post, controlUrl) { Content = new StringContent(envelope.ToString(), Encoding.UTF8, "text/xml") };
                    request.Headers.TryAddWithoutValidation("SOAPACTION", "\"" + serviceType + "#" + MethodName + "\"");
                    using (HttpResponseMessage response = await Http.SendAsync(request))
                    {
                        string text = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new UPnPInvokeException(MethodName + " failed: " + (int)response.StatusCode + " " + text);
                        }
                        foreach (XElement value in XDocument.Parse(text).Descendants(u + (MethodName + "Response")).Elements())
                        {
                            UPnPArgument argument = InVarArr.FirstOrDefault(x => x.Name == value.Name.LocalName);
                            if (argument != null)
                            {
                                argument.DataValue = variables[arguments.First(a => a.Name == argument.Name).Variable].Parse(value.Value);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ErrorCB?.Invoke(this, MethodName, InVarArr, e as UPnPInvokeException ?? new UPnPInvokeException(e.Message), Tag);
                    return;
                }
                InvokeCB?.Invoke(this, MethodName, InVarArr, null, Tag);
            });
        }

        public void Subscribe(int Timeout, UPnPEventSubscribeHandler CB)
        {
            Task.Run(async () =>
            {
                bool ok = false;
                try
                {
                    ok = await Subscribe("CALLBACK", "<" + EventListener.Callback(eventUrl, this) + ">", Timeout);
                }
                catch (Exception)
                {
                }
                try
                {
                    CB(this, ok);
                }
                finally
                {
                    subscribed.TrySetResult();
                }
            });
        }

        // A first SUBSCRIBE carries the callback, a renewal the SID; a granted subscription is renewed at half its time.
        private async Task<bool> Subscribe(string header, string value, int seconds)
        {
            var request = new HttpRequestMessage(new HttpMethod("SUBSCRIBE"), eventUrl);
            request.Headers.TryAddWithoutValidation(header, value);
            if (header == "CALLBACK") request.Headers.TryAddWithoutValidation("NT", "upnp:event");
            request.Headers.TryAddWithoutValidation("TIMEOUT", "Second-" + seconds);
            using (HttpResponseMessage response = await Http.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode || !response.Headers.TryGetValues("SID", out var sids)) return false;
                string sid = sids.First();
                if (response.Headers.TryGetValues("TIMEOUT", out var granted) && int.TryParse(granted.First().Replace("Second-", ""), out int s)) seconds = s;
                renewal?.Dispose();
                renewal = new Timer(_ => Subscribe("SID", sid, seconds).ContinueWith(t => t.Exception), null, seconds * 500, Timeout.Infinite);
                return true;
            }
        }

        // A NOTIFY of this service's subscription: applied once the subscribe handler has run.
        internal async Task Apply(XDocument propertySet)
        {
            await subscribed.Task;
            XNamespace e = "urn:schemas-upnp-org:event-1-0";
            foreach (XElement property in propertySet.Root.Elements(e + "property").Elements())
            {
                GetStateVariableObject(property.Name.LocalName)?.Set(property.Value);
            }
        }

        private static string Text(object value)
        {
            return value is bool b ? (b ? "1" : "0") : value?.ToString() ?? "";
        }
    }

    // The library's own HTTP listener for event callbacks: one for each local address, one path for each subscribed service.
    internal static class EventListener
    {
        private static readonly Dictionary<IPAddress, string> listeners = new Dictionary<IPAddress, string>();
        private static readonly Dictionary<string, UPnPService> services = new Dictionary<string, UPnPService>();

        internal static string Callback(Uri eventUrl, UPnPService service)
        {
            IPAddress local;
            using (var probe = new Socket(SocketType.Dgram, ProtocolType.Udp))
            {
                probe.Connect(eventUrl.Host, eventUrl.Port);
                local = ((IPEndPoint)probe.LocalEndPoint).Address;
            }
            if (local.IsIPv4MappedToIPv6) local = local.MapToIPv4();
            lock (services)
            {
                if (!listeners.TryGetValue(local, out string root)) listeners[local] = root = Start(local);
                string path = Guid.NewGuid().ToString("N");
                services[path] = service;
                return root + path;
            }
        }

        private static string Start(IPAddress local)
        {
            var free = new TcpListener(local, 0);
            free.Start();
            string root = "http://" + free.LocalEndpoint + "/";
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    _ = Task.Run(() => Notify(context));
                }
            });
            return root;
        }

        private static async Task Notify(HttpListenerContext context)
        {
            UPnPService service;
            lock (services) services.TryGetValue(context.Request.Url.AbsolutePath.Trim('/'), out service);
            try
            {
                if (service == null || context.Request.HttpMethod != "NOTIFY") context.Response.StatusCode = 412;
                else await service.Apply(XDocument.Load(context.Request.InputStream));
            }
            catch (Exception)
            {
                context.Response.StatusCode = 400;
            }
            context.Response.Close();
        }
    }

    public class UPnPStateVariable
    {
        public delegate void ModifiedHandler(UPnPStateVariable sender, object NewValue);

        public event ModifiedHandler OnModified;

        private readonly string dataType;

        internal UPnPStateVariable(string dataType)
        {
            this.dataType = dataType;
        }

        // Values are typed by the state variable's dataType: boolean as bool, anything else as string.
        internal object Parse(string text)
        {
            return dataType == "boolean" ? text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("yes", StringComparison.OrdinalIgnoreCase) : text;
        }

        internal void Set(string text)
        {
            OnModified?.Invoke(this, Parse(text));
        }
    }

    public class UPnPArgument
    {
        internal readonly string Name;

        public UPnPArgument(string name, object val)
        {
            Name = name;
            DataValue = val;
        }

        public object DataValue { get; set; }
    }

    public class UPnPInvokeException : Exception
    {
        public UPnPInvokeException(string message) : base(message)
        {
        }
    }
}
