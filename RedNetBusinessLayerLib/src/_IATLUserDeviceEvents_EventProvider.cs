/*
 * Routes .NET handlers for four device events to the COM source object's connection point for
 * _IATLUserDeviceEvents. The constructor keeps only the container. The first add on any event
 * calls Init, which finds the connection point and creates the helper list. Each add advises a new
 * sink helper and keeps its cookie. Each remove unadvises the first helper whose delegate equals
 * the handler, and all accessors share one lock, one list and one point.
 */
namespace RedNetBusinessLayerLib {
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;

internal sealed partial class _IATLUserDeviceEvents_EventProvider : _IATLUserDeviceEvents_Event, IDisposable
{
	/// <summary>
	/// Set by the constructor and read only by Init.
	/// </summary>
	private IConnectionPointContainer m_ConnectionPointContainer;
	/// <summary>
	/// Holds one sink helper per subscribed handler across all four events; it is null until the
	/// first add and again after the last remove.
	/// </summary>
	private ArrayList m_aEventSinkHelpers;
	/// <summary>
	/// Null means not connected or already released; each add accessor tests it to decide whether
	/// Init must run.
	/// </summary>
	private IConnectionPoint m_ConnectionPoint;

	private void Init() 
	{
	IConnectionPoint pCP = null;

		// The container is asked for the point keyed by the source interface's GUID.
		Guid guid = typeof(_IATLUserDeviceEvents).GUID;
		m_ConnectionPointContainer.FindConnectionPoint(ref guid, out pCP);
		m_ConnectionPoint = pCP;
		// A fresh list is correct here only because Init runs while m_ConnectionPoint is null,
		// when no helper is advised.
		m_aEventSinkHelpers = new ArrayList();
	}

		public event _IATLUserDeviceEvents_DeviceStateChangedEventHandler DeviceStateChanged
		{
			add 
			{
			_IATLUserDeviceEvents_SinkHelper eventSinkHelper;
			int nCookie;
				// Locking on this serializes every add and remove of all four events, so the lazy
				// Init and the list edits cannot interleave.
				System.Threading.Monitor.Enter(this);
				try
				{
					if (m_ConnectionPoint == null) 
						Init();

					eventSinkHelper = new _IATLUserDeviceEvents_SinkHelper();
					// Each handler gets its own Advise and sink; the returned cookie is the only
					// key Unadvise accepts later.
					m_ConnectionPoint.Advise(eventSinkHelper, out nCookie);
					eventSinkHelper.m_dwCookie = nCookie;
					eventSinkHelper.m_DeviceStateChangedDelegate = value;
					// If Advise throws, the helper is never listed and the finally still releases
					// the lock.
					m_aEventSinkHelpers.Add(eventSinkHelper);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove 
			{
			_IATLUserDeviceEvents_SinkHelper eventSinkHelper;
				System.Threading.Monitor.Enter(this);
				try 
				{
				int i;
				int nEventSinkHelpers;

					// A null list means nothing is subscribed, so removing then does nothing.
					if (m_aEventSinkHelpers != null) 
					{
						nEventSinkHelpers = m_aEventSinkHelpers.Count;
						for (i = 0; i < nEventSinkHelpers; i++) 
						{
							eventSinkHelper = (_IATLUserDeviceEvents_SinkHelper) m_aEventSinkHelpers[i];

							// Helpers made for other events leave this delegate null and are
							// skipped; only the first equal handler is removed, so a handler added
							// twice needs two removes.
							if ((eventSinkHelper.m_DeviceStateChangedDelegate != null)
								&& eventSinkHelper.m_DeviceStateChangedDelegate.Equals(value)) 
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
								// The count was read before RemoveAt. Example: with two helpers,
								// removing one keeps the point; with one, its removal releases the
								// point and clears the list, so the next add runs Init again. A
								// helper of another event keeps the connection open.
								if (nEventSinkHelpers <= 1) 
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
									break;
								}
								// Stopping after the first match also keeps the loop, whose bound
								// was fixed before RemoveAt, from indexing past the shortened
								// list.
								break;
							}
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
		}

		/// <summary>
		/// Same steps as DeviceStateChanged, using the routing-state slot of each helper.
		/// </summary>
		public event _IATLUserDeviceEvents_RoutingStateChangedEventHandler RoutingStateChanged
		{
			add 
			{
			_IATLUserDeviceEvents_SinkHelper eventSinkHelper;
			int nCookie;
				System.Threading.Monitor.Enter(this);
				try
				{
					if (m_ConnectionPoint == null) 
						Init();

					eventSinkHelper = new _IATLUserDeviceEvents_SinkHelper();
					m_ConnectionPoint.Advise(eventSinkHelper, out nCookie);
					eventSinkHelper.m_dwCookie = nCookie;
					eventSinkHelper.m_RoutingStateChangedDelegate = value;
					m_aEventSinkHelpers.Add(eventSinkHelper);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove 
			{
			_IATLUserDeviceEvents_SinkHelper eventSinkHelper;
				System.Threading.Monitor.Enter(this);
				try 
				{
				int i;
				int nEventSinkHelpers;

					if (m_aEventSinkHelpers != null) 
					{
						nEventSinkHelpers = m_aEventSinkHelpers.Count;
						for (i = 0; i < nEventSinkHelpers; i++) 
						{
							eventSinkHelper = (_IATLUserDeviceEvents_SinkHelper) m_aEventSinkHelpers[i];

							if ((eventSinkHelper.m_RoutingStateChangedDelegate != null)
								&& eventSinkHelper.m_RoutingStateChangedDelegate.Equals(value)) 
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
								if (nEventSinkHelpers <= 1) 
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
									break;
								}
								break;
							}
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
		}

		public event _IATLUserDeviceEvents_FirmwareUpdateStatusEventHandler FirmwareUpdateStatus
		{
			add 
			{
			_IATLUserDeviceEvents_SinkHelper eventSinkHelper;
			int nCookie;
				System.Threading.Monitor.Enter(this);
				try
				{
					if (m_ConnectionPoint == null) 
						Init();

					eventSinkHelper = new _IATLUserDeviceEvents_SinkHelper();
					m_ConnectionPoint.Advise(eventSinkHelper, out nCookie);
					eventSinkHelper.m_dwCookie = nCookie;
					eventSinkHelper.m_FirmwareUpdateStatusDelegate = value;
					m_aEventSinkHelpers.Add(eventSinkHelper);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove 
			{
			_IATLUserDeviceEvents_SinkHelper eventSinkHelper;
				System.Threading.Monitor.Enter(this);
				try 
				{
				int i;
				int nEventSinkHelpers;

					if (m_aEventSinkHelpers != null) 
					{
						nEventSinkHelpers = m_aEventSinkHelpers.Count;
						for (i = 0; i < nEventSinkHelpers; i++) 
						{
							eventSinkHelper = (_IATLUserDeviceEvents_SinkHelper) m_aEventSinkHelpers[i];

							if ((eventSinkHelper.m_FirmwareUpdateStatusDelegate != null)
								&& eventSinkHelper.m_FirmwareUpdateStatusDelegate.Equals(value)) 
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
								if (nEventSinkHelpers <= 1) 
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
									break;
								}
								break;
							}
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
		}

		/// <summary>
		/// The last remove of any event, not only this one, triggers the release.
		/// </summary>
		public event _IATLUserDeviceEvents_DeviceSampleRateChangedEventHandler DeviceSampleRateChanged
		{
			add 
			{
			_IATLUserDeviceEvents_SinkHelper eventSinkHelper;
			int nCookie;
				System.Threading.Monitor.Enter(this);
				try
				{
					if (m_ConnectionPoint == null) 
						Init();

					eventSinkHelper = new _IATLUserDeviceEvents_SinkHelper();
					m_ConnectionPoint.Advise(eventSinkHelper, out nCookie);
					eventSinkHelper.m_dwCookie = nCookie;
					eventSinkHelper.m_DeviceSampleRateChangedDelegate = value;
					m_aEventSinkHelpers.Add(eventSinkHelper);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove 
			{
			_IATLUserDeviceEvents_SinkHelper eventSinkHelper;
				System.Threading.Monitor.Enter(this);
				try 
				{
				int i;
				int nEventSinkHelpers;

					if (m_aEventSinkHelpers != null) 
					{
						nEventSinkHelpers = m_aEventSinkHelpers.Count;
						for (i = 0; i < nEventSinkHelpers; i++) 
						{
							eventSinkHelper = (_IATLUserDeviceEvents_SinkHelper) m_aEventSinkHelpers[i];

							if ((eventSinkHelper.m_DeviceSampleRateChangedDelegate != null)
								&& eventSinkHelper.m_DeviceSampleRateChangedDelegate.Equals(value)) 
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
								if (nEventSinkHelpers <= 1) 
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
									break;
								}
								break;
							}
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
		}


		/// <summary>
		/// The cast throws InvalidCastException if obj lacks IConnectionPointContainer.
		/// </summary>
		public _IATLUserDeviceEvents_EventProvider(Object obj)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer) obj;
		}

		public void Dispose()
		{
			// Calls Finalize directly, then stops the garbage collector from running it again for
			// this object.
			this.Finalize( );
		 System.GC.SuppressFinalize( this );
		}

}
}  
