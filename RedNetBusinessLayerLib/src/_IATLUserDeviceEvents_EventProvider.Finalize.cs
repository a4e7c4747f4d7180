namespace RedNetBusinessLayerLib {
using System;
using System.Runtime.InteropServices;

internal sealed partial class _IATLUserDeviceEvents_EventProvider
{
	/// <summary>
	/// Called by Dispose: unadvises every sink still held and releases the connection point, as
	/// the remove accessors do for one sink. Nothing escapes from here.
	/// </summary>
	void Finalize()
	{
		System.Threading.Monitor.Enter(this);
		try
		{
			if (m_ConnectionPoint != null)
			{
				foreach (_IATLUserDeviceEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
				{
					try { m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie); }
					catch (Exception) { }
				}
				Marshal.ReleaseComObject(m_ConnectionPoint);
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			m_ConnectionPoint = null;
			m_aEventSinkHelpers = null;
			System.Threading.Monitor.Exit(this);
		}
	}
}
}
