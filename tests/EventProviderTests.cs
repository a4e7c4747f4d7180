/*
 * Tests that each event provider asks the connection point container for its event interface's
 * GUID, advises one sink per added handler, routes calls on a sink only to that sink's handler,
 * and unadvises by cookie. The fake connection point records the requested GUID, the live sinks by
 * cookie and every unadvised cookie, so each test can check them in order. Cookies are handed out
 * in the order handlers are added.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using ATLIPlugLib;
using RedNetBusinessLayerLib;
using Xunit;

namespace RednetControl.Tests
{
    /// <summary>
    /// The native side's connection point, as the event providers see it: it hands out cookies for
    /// the sinks it is given and records what is unadvised.
    /// </summary>
    class FakeConnectionPoint : IConnectionPointContainer, IConnectionPoint
    {
        /// <summary>
        /// The GUID last passed to FindConnectionPoint, checked against the event interface's GUID.
        /// </summary>
        public Guid Requested;
        public readonly Dictionary<int, object> Sinks = new Dictionary<int, object>();
        public readonly List<int> Unadvised = new List<int>();
        /// <summary>
        /// Pre-incremented in Advise, so the first cookie is 101, the second 102, and so on.
        /// </summary>
        int _NextCookie = 100;

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { Requested = riid; ppCP = this; }
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }

        /// <summary>
        /// Each Advise stores its sink under a fresh cookie, so one sink per added handler shows up
        /// as one entry per cookie.
        /// </summary>
        public void Advise(object pUnkSink, out int pdwCookie) { pdwCookie = ++_NextCookie; Sinks.Add(pdwCookie, pUnkSink); }
        public void Unadvise(int dwCookie) { Unadvised.Add(dwCookie); Sinks.Remove(dwCookie); }
        public void GetConnectionInterface(out Guid pIID) { throw new NotSupportedException(); }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }

        /// <summary>
        /// Casts every live sink to the event interface, so a test can fire events the way the
        /// native side would.
        /// </summary>
        public List<T> SinksAs<T>() { var list = new List<T>(); foreach (object s in Sinks.Values) list.Add((T)s); return list; }
    }

    public class EventProviderTests
    {
        [Fact]
        public void BusinessLayerEventsReachTheirHandlersUntilRemovedOrDisposed()
        {
            var cp = new FakeConnectionPoint();
            var provider = new _IBusinessLayerEvents_EventProvider(cp);
            _IBusinessLayerEvents_Event events = provider;
            var seen = new List<string>();
            _IBusinessLayerEvents_RoutingChangedEventHandler routing = flags => seen.Add("routing " + flags);
            _IBusinessLayerEvents_BusChangedEventHandler bus = () => seen.Add("bus");

            events.RoutingChanged += routing;
            events.BusChanged += bus;
            Assert.Equal(typeof(_IBusinessLayerEvents).GUID, cp.Requested);
            Assert.Equal(2, cp.Sinks.Count);
            // Both events are fired on both sinks, yet each handler is expected to fire once: a
            // sink passes on only the event its own handler was added for.
            foreach (_IBusinessLayerEvents sink in cp.SinksAs<_IBusinessLayerEvents>())
            {
                sink.RoutingChanged(7);
                sink.BusChanged();
            }
            // Sorted because the order in which the dictionary lists the sinks is not part of what
            // is tested.
            seen.Sort();
            Assert.Equal(new[] { "bus", "routing 7" }, seen);

            events.RoutingChanged -= routing;
            // The routing handler was added first and got cookie 101, so removing it unadvises 101
            // and leaves 102.
            Assert.Equal(new[] { 101 }, cp.Unadvised);

            provider.Dispose();
            // Dispose unadvises the sinks still connected, here only 102.
            Assert.Equal(new[] { 101, 102 }, cp.Unadvised);
        }

        [Fact]
        public void DeviceEventsReachTheirHandlersUntilRemovedOrDisposed()
        {
            var cp = new FakeConnectionPoint();
            var provider = new _IATLUserDeviceEvents_EventProvider(cp);
            _IATLUserDeviceEvents_Event events = provider;
            var statuses = new List<int>();
            int stateChanges = 0;
            _IATLUserDeviceEvents_DeviceStateChangedEventHandler state = () => stateChanges++;
            _IATLUserDeviceEvents_FirmwareUpdateStatusEventHandler status = s => statuses.Add(s);

            events.DeviceStateChanged += state;
            events.FirmwareUpdateStatus += status;
            Assert.Equal(typeof(_IATLUserDeviceEvents).GUID, cp.Requested);
            foreach (_IATLUserDeviceEvents sink in cp.SinksAs<_IATLUserDeviceEvents>())
            {
                sink.FirmwareUpdateStatus(2);
                sink.DeviceStateChanged();
            }
            Assert.Equal(new[] { 2 }, statuses);
            Assert.Equal(1, stateChanges);

            events.FirmwareUpdateStatus -= status;
            // The status handler was added second and got cookie 102; removing it leaves the state
            // handler's 101 for Dispose.
            Assert.Equal(new[] { 102 }, cp.Unadvised);

            provider.Dispose();
            Assert.Equal(new[] { 102, 101 }, cp.Unadvised);
        }

        [Fact]
        public void PanelParameterEventReachesItsHandlerUntilRemovedOrDisposed()
        {
            var cp = new FakeConnectionPoint();
            var provider = new _IIPlugWrapEvents_EventProvider(cp);
            _IIPlugWrapEvents_Event events = provider;
            var seen = new List<string>();
            _IIPlugWrapEvents_ParamRecievedEventHandler first = (idx, value, sValue, name) => seen.Add(idx + " " + value + " " + sValue + " " + name);
            _IIPlugWrapEvents_ParamRecievedEventHandler second = (idx, value, sValue, name) => seen.Add("second");

            events.ParamRecieved += first;
            events.ParamRecieved += second;
            Assert.Equal(typeof(_IIPlugWrapEvents).GUID, cp.Requested);
            // Two handlers on one event give two sinks. The test expects the first listed sink to
            // belong to the first handler, so only its line appears and "second" does not.
            cp.SinksAs<_IIPlugWrapEvents>()[0].ParamRecieved(3, 0.5, "-6 dB", "Gain");
            Assert.Equal(new[] { "3 0.5 -6 dB Gain" }, seen);

            events.ParamRecieved -= first;
            Assert.Equal(new[] { 101 }, cp.Unadvised);

            provider.Dispose();
            Assert.Equal(new[] { 101, 102 }, cp.Unadvised);
        }
    }
}
