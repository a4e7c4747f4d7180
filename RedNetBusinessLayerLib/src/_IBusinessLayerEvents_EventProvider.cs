/*
 * Connects .NET handlers for four business layer events to the COM source object's connection
 * point for _IBusinessLayerEvents. Nothing is looked up at construction. Under the lock, the first
 * add runs Init, which fetches the point and an empty helper list. Every add advises its own sink
 * helper and keeps its cookie. Every remove unadvises the first helper whose delegate for that
 * event equals the handler, and the point is released once the last helper of any event is gone.
 */
namespace RedNetBusinessLayerLib {
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;

internal sealed partial class _IBusinessLayerEvents_EventProvider : _IBusinessLayerEvents_Event, IDisposable
{
	/// <summary>
	/// Stored by the constructor and read only by Init.
	/// </summary>
	private IConnectionPointContainer m_ConnectionPointContainer;
	/// <summary>
	/// One entry per Advise call for any of the four events; null before the first add and after
	/// the final remove.
	/// </summary>
	private ArrayList m_aEventSinkHelpers;
	/// <summary>
	/// Doubles as the connected flag: while it is null, the next add calls Init.
	/// </summary>
	private IConnectionPoint m_ConnectionPoint;

	private void Init() 
	{
	IConnectionPoint pCP = null;

		Guid guid = typeof(_IBusinessLayerEvents).GUID;
		m_ConnectionPointContainer.FindConnectionPoint(ref guid, out pCP);
		m_ConnectionPoint = pCP;
		// An empty list matches the state of a newly found point with no sinks advised.
		m_aEventSinkHelpers = new ArrayList();
	}

		public event _IBusinessLayerEvents_BusChangedEventHandler BusChanged
		{
			add 
			{
			_IBusinessLayerEvents_SinkHelper eventSinkHelper;
			int nCookie;
				// One monitor on this covers all eight accessors, so setup, Advise and list edits
				// happen one thread at a time.
				System.Threading.Monitor.Enter(this);
				try
				{
					if (m_ConnectionPoint == null) 
						Init();

					eventSinkHelper = new _IBusinessLayerEvents_SinkHelper();
					// Adding the same handler twice makes two helpers with two cookies, each
					// needing its own remove.
					m_ConnectionPoint.Advise(eventSinkHelper, out nCookie);
					eventSinkHelper.m_dwCookie = nCookie;
					eventSinkHelper.m_BusChangedDelegate = value;
					// The helper is listed only after Advise returns, so a failed Advise leaves
					// nothing behind.
					m_aEventSinkHelpers.Add(eventSinkHelper);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove 
			{
			_IBusinessLayerEvents_SinkHelper eventSinkHelper;
				System.Threading.Monitor.Enter(this);
				try 
				{
				int i;
				int nEventSinkHelpers;

					// Removing when nothing was added, or after everything was released, does
					// nothing.
					if (m_aEventSinkHelpers != null) 
					{
						nEventSinkHelpers = m_aEventSinkHelpers.Count;
						for (i = 0; i < nEventSinkHelpers; i++) 
						{
							eventSinkHelper = (_IBusinessLayerEvents_SinkHelper) m_aEventSinkHelpers[i];

							// Only helpers built by a BusChanged add set this delegate; Equals
							// matches handlers by target and method.
							if ((eventSinkHelper.m_BusChangedDelegate != null)
								&& eventSinkHelper.m_BusChangedDelegate.Equals(value)) 
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
								// nEventSinkHelpers is the count before RemoveAt. Example: with
								// three helpers, removing one leaves two and keeps the point; with
								// one, its removal releases the point and nulls the list.
								if (nEventSinkHelpers <= 1) 
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
									break;
								}
								// Ending the scan at the first match also avoids reading past the
								// shortened list.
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
		/// Routing changes follow the same subscribe and unsubscribe steps as BusChanged.
		/// </summary>
		public event _IBusinessLayerEvents_RoutingChangedEventHandler RoutingChanged
		{
			add 
			{
			_IBusinessLayerEvents_SinkHelper eventSinkHelper;
			int nCookie;
				System.Threading.Monitor.Enter(this);
				try
				{
					if (m_ConnectionPoint == null) 
						Init();

					eventSinkHelper = new _IBusinessLayerEvents_SinkHelper();
					m_ConnectionPoint.Advise(eventSinkHelper, out nCookie);
					eventSinkHelper.m_dwCookie = nCookie;
					eventSinkHelper.m_RoutingChangedDelegate = value;
					m_aEventSinkHelpers.Add(eventSinkHelper);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove 
			{
			_IBusinessLayerEvents_SinkHelper eventSinkHelper;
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
							eventSinkHelper = (_IBusinessLayerEvents_SinkHelper) m_aEventSinkHelpers[i];

							if ((eventSinkHelper.m_RoutingChangedDelegate != null)
								&& eventSinkHelper.m_RoutingChangedDelegate.Equals(value)) 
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
		/// Sample rate mismatch handlers use the same helpers, cookies and shared release rule.
		/// </summary>
		public event _IBusinessLayerEvents_SampleRateMismatchEventHandler SampleRateMismatch
		{
			add 
			{
			_IBusinessLayerEvents_SinkHelper eventSinkHelper;
			int nCookie;
				System.Threading.Monitor.Enter(this);
				try
				{
					if (m_ConnectionPoint == null) 
						Init();

					eventSinkHelper = new _IBusinessLayerEvents_SinkHelper();
					m_ConnectionPoint.Advise(eventSinkHelper, out nCookie);
					eventSinkHelper.m_dwCookie = nCookie;
					eventSinkHelper.m_SampleRateMismatchDelegate = value;
					m_aEventSinkHelpers.Add(eventSinkHelper);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove 
			{
			_IBusinessLayerEvents_SinkHelper eventSinkHelper;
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
							eventSinkHelper = (_IBusinessLayerEvents_SinkHelper) m_aEventSinkHelpers[i];

							if ((eventSinkHelper.m_SampleRateMismatchDelegate != null)
								&& eventSinkHelper.m_SampleRateMismatchDelegate.Equals(value)) 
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
		/// MIDI device change helpers count toward the shared list, so they can hold the connection
		/// open for the other events.
		/// </summary>
		public event _IBusinessLayerEvents_MidiDeviceChangeEventHandler MidiDeviceChange
		{
			add 
			{
			_IBusinessLayerEvents_SinkHelper eventSinkHelper;
			int nCookie;
				System.Threading.Monitor.Enter(this);
				try
				{
					if (m_ConnectionPoint == null) 
						Init();

					eventSinkHelper = new _IBusinessLayerEvents_SinkHelper();
					m_ConnectionPoint.Advise(eventSinkHelper, out nCookie);
					eventSinkHelper.m_dwCookie = nCookie;
					eventSinkHelper.m_MidiDeviceChangeDelegate = value;
					m_aEventSinkHelpers.Add(eventSinkHelper);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove 
			{
			_IBusinessLayerEvents_SinkHelper eventSinkHelper;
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
							eventSinkHelper = (_IBusinessLayerEvents_SinkHelper) m_aEventSinkHelpers[i];

							if ((eventSinkHelper.m_MidiDeviceChangeDelegate != null)
								&& eventSinkHelper.m_MidiDeviceChangeDelegate.Equals(value)) 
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
		/// Only the container is kept; a failed cast throws InvalidCastException here, not at the
		/// first subscription.
		/// </summary>
		public _IBusinessLayerEvents_EventProvider(Object obj)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer) obj;
		}

		public void Dispose()
		{
			// Runs Finalize explicitly, then suppresses the garbage collector's own finalizer call
			// for this object.
			this.Finalize( );
		 System.GC.SuppressFinalize( this );
		}

}
}  
