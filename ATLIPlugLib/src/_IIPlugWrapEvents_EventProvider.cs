/*
 * Bridges .NET event subscription to COM connection points for the _IIPlugWrapEvents interface.
 * Each added handler gets its own sink helper, advised on the connection point, and the returned
 * cookie is stored so that handler can later be unadvised. The connection point is looked up on
 * the first add and released when the last sink is removed, so a later add looks it up again. Add
 * and remove both lock on the provider instance.
 */
namespace ATLIPlugLib {
    using System;
    using System.Threading;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    internal sealed partial class _IIPlugWrapEvents_EventProvider : _IIPlugWrapEvents_Event, System.IDisposable {
        
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Sink helpers in the order they were advised; null before the first add and again after
        /// the last removal.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        
        private IConnectionPoint m_ConnectionPoint;
        
        private void Init() {
            IConnectionPoint pCP = null;
            Guid guid = typeof(_IIPlugWrapEvents).GUID;
            // Asks the container for the connection point whose interface GUID matches the events
            // interface.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out pCP);
            this.m_ConnectionPoint = pCP;
            this.m_aEventSinkHelpers = new ArrayList();
        }
        
        public void add_ParamRecieved(_IIPlugWrapEvents_ParamRecievedEventHandler handler) {
            Monitor.Enter(this);
            try {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                _IIPlugWrapEvents_SinkHelper sinkHelper = new _IIPlugWrapEvents_SinkHelper();
                int cookie = 0;
                // Advise returns the cookie that Unadvise later needs to detach this helper.
                this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_ParamRecievedDelegate = handler;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }
        
        public void remove_ParamRecieved(_IIPlugWrapEvents_ParamRecievedEventHandler handler) {
            Monitor.Enter(this);
            try {
                if (this.m_aEventSinkHelpers != null) {
                    int helperCount = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helperCount; i++) {
                        _IIPlugWrapEvents_SinkHelper sinkHelper = (_IIPlugWrapEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                        if ((sinkHelper.m_ParamRecievedDelegate != null) 
                                    && sinkHelper.m_ParamRecievedDelegate.Equals(handler)) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // helperCount was read before RemoveAt, so 1 means the list is now
                            // empty.
                            if (helperCount == 1) {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            // Only the first matching helper is removed, so a handler added twice
                            // needs two removes.
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }
        
        public _IIPlugWrapEvents_EventProvider(object container) {
            // The cast throws InvalidCastException if container does not implement
            // IConnectionPointContainer.
            this.m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }
        
        public void Dispose() {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}
