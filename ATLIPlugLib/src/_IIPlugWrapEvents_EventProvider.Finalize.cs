namespace ATLIPlugLib {
    using System;
    using System.Threading;
    using System.Runtime.InteropServices;
    
    
    internal sealed partial class _IIPlugWrapEvents_EventProvider {
        
        /// <summary>
        /// The interface's event, served by the add_/remove_ methods (an explicit implementation,
        /// since plain methods cannot serve an interface event's accessors).
        /// </summary>
        event _IIPlugWrapEvents_ParamRecievedEventHandler _IIPlugWrapEvents_Event.ParamRecieved {
            add {
                this.add_ParamRecieved(value);
            }
            remove {
                this.remove_ParamRecieved(value);
            }
        }
        
        /// <summary>
        /// Called by Dispose: unadvises every sink still held and releases the connection point, as
        /// remove_ParamRecieved does for one sink. Nothing escapes from here.
        /// </summary>
        void Finalize() {
            Monitor.Enter(this);
            try {
                if (this.m_ConnectionPoint != null) {
                    foreach (_IIPlugWrapEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers) {
                        try {
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        }
                        catch (Exception) {
                        }
                    }
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                }
            }
            catch (Exception) {
            }
            finally {
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
                Monitor.Exit(this);
            }
        }
    }
}
