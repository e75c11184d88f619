using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Firestreamer.Driver
{
   internal sealed partial class NotifyWindow
   {
      private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
      private const int DBT_DEVTYP_HANDLE = 6;
      private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
      private const long DBT_DEVICEARRIVAL = 0x8000;
      private const long DBT_DEVICEQUERYREMOVEFAILED = 0x8002;
      private const long DBT_DEVICEREMOVECOMPLETE = 0x8004;
      private const long DBT_CUSTOMEVENT = 0x8006;

      /// <summary>
      /// Private message that Dispose posts to have the window destroyed on its own thread.
      /// </summary>
      private const UInt32 c_uiWmCloseWindow = 0x8000 + 11;


      private void CloseWindow()
      {
         if ( !NativeMethods.PostMessage( Handle, (int)c_uiWmCloseWindow, IntPtr.Zero, IntPtr.Zero ) )
            DestroyHandle();
      }


      private void DestroyWindow()
      {
         try
         {
            DestroyHandle();
         }
         catch ( InvalidCastException )
         {
            // Mono's NativeWindow.DestroyHandle fails for windows that are not controls: the handle
            // is let go and the thread stopped as WM_DESTROY would.
            ReleaseHandle();
            OnWmDestroy();
         }
      }


      /// <summary>
      /// The window thread: creates the window, registers for the Firestreamer device interface,
      /// reports a device that is already present and then pumps messages until ExitThread.
      /// </summary>
      private void ThreadProc()
      {
         ManualResetEvent threadStartedEvent = m_ThreadStartedEvent;
         try
         {
            CreateParams createParams = new CreateParams();
            createParams.Caption = "Firestreamer Notification Window";
            CreateHandle( createParams );
            RegisterInterfaceNotification();
         }
         catch ( Exception ex )
         {
            m_ThreadException = ex;
            threadStartedEvent.Set();
            return;
         }
         threadStartedEvent.Set();

         // The registration reports only later arrivals, so a device that is already there is
         // looked up once.
         try
         {
            if ( Controller.FindDeviceInterfacePath() != null )
               m_Controller.OnDeviceArrivalRemoval( true );
         }
         catch ( Win32Exception ex )
         {
            m_Controller.OnDeviceEventReceived( new EventUnableToAccessFirestreamer( ex ) );
         }

#if WINDOWS_API_STAND_IN
         // The stand-in's message loop: Mono's X11 loop belongs to the UI thread alone.
         NativeMethods.RunMessageLoop( m_ApplicationContext );
#else
         Application.Run( m_ApplicationContext );
#endif
      }


      private unsafe void RegisterInterfaceNotification()
      {
         _DEV_BROADCAST_DEVICEINTERFACE filter = new _DEV_BROADCAST_DEVICEINTERFACE();
         filter.dbcc_size = sizeof( _DEV_BROADCAST_DEVICEINTERFACE );
         filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
         filter.dbcc_classguid = DriverIoctl.InterfaceGuid;
         m_InterfaceNotifyHandle = RegisterDeviceNotification( (IntPtr)( &filter ) );
      }


      /// <summary>
      /// Registers for the notifications of the open device handle (removal and the driver's
      /// custom events).
      /// </summary>
      internal unsafe void RegisterDeviceHandleNotification( void* deviceHandle )
      {
         UnregisterDeviceHandleNotification();
         _DEV_BROADCAST_HANDLE filter = new _DEV_BROADCAST_HANDLE();
         filter.dbch_size = sizeof( _DEV_BROADCAST_HANDLE );
         filter.dbch_devicetype = DBT_DEVTYP_HANDLE;
         filter.dbch_handle = (IntPtr)deviceHandle;
         m_DeviceNotifyHandle = RegisterDeviceNotification( (IntPtr)( &filter ) );
      }


      private SafeDeviceNotifyHandle RegisterDeviceNotification( IntPtr filter )
      {
         SafeDeviceNotifyHandle notifyHandle = new SafeDeviceNotifyHandle(
            NativeMethods.RegisterDeviceNotification( Handle, filter, DEVICE_NOTIFY_WINDOW_HANDLE ) );
         if ( notifyHandle.IsInvalid )
            throw new Win32Exception( Marshal.GetLastWin32Error() );
         return notifyHandle;
      }


      /// <summary>
      /// Posts a copy of the WM_DEVICECHANGE data to the window, since the data is only valid
      /// while the message is handled.
      /// </summary>
      private unsafe void RepostDeviceChange( _DEV_BROADCAST_HDR* pHdr, UInt64 eventType )
      {
         int dataSize = ( pHdr == null ) ? 0 : pHdr->dbch_size;
         IntPtr copy = Marshal.AllocHGlobal( sizeof( NUtl.RepostedDeviceChangeData ) + dataSize );
         NUtl.RepostedDeviceChangeData* pData = (NUtl.RepostedDeviceChangeData*)copy;
         pData->DataSize = dataSize;
         if ( dataSize > 0 )
            Buffer.MemoryCopy( pHdr, pData + 1, dataSize, dataSize );
         if ( !NativeMethods.PostMessage( Handle, (int)c_uiWmRepostedDeviceChange, (IntPtr)(long)eventType, copy ) )
            Marshal.FreeHGlobal( copy );
      }


      /// <summary>
      /// DBT_DEVICEQUERYREMOVE for the open device: the handle is given up so that the device can go.
      /// </summary>
      private unsafe void OnDeviceQueryRemove( _DEV_BROADCAST_HDR* pHdr )
      {
         if ( pHdr != null && pHdr->dbch_devicetype == DBT_DEVTYP_HANDLE )
            m_Controller.OnDeviceQueryRemove();
      }


      private unsafe void OnWmRepostedDeviceChange( void* pEventType, NUtl.RepostedDeviceChangeData* pData )
      {
         try
         {
            _DEV_BROADCAST_HDR* pHdr = ( pData->DataSize >= sizeof( _DEV_BROADCAST_HDR ) ) ? (_DEV_BROADCAST_HDR*)( pData + 1 ) : null;
            int deviceType = ( pHdr == null ) ? 0 : pHdr->dbch_devicetype;
            bool isInterface = deviceType == DBT_DEVTYP_DEVICEINTERFACE
               && ( (_DEV_BROADCAST_DEVICEINTERFACE*)pHdr )->dbcc_classguid == DriverIoctl.InterfaceGuid;
            switch ( (long)pEventType )
            {
               case DBT_DEVICEARRIVAL:
                  if ( isInterface )
                     m_Controller.OnDeviceArrivalRemoval( true );
                  break;

               case DBT_DEVICEQUERYREMOVEFAILED:
                  // The removal was vetoed, so the handle given up on query-remove is opened again.
                  if ( deviceType == DBT_DEVTYP_HANDLE )
                     m_Controller.OnDeviceArrivalRemoval( true );
                  break;

               case DBT_DEVICEREMOVECOMPLETE:
                  if ( deviceType == DBT_DEVTYP_HANDLE )
                     UnregisterDeviceHandleNotification();
                  if ( isInterface || deviceType == DBT_DEVTYP_HANDLE )
                     m_Controller.OnDeviceArrivalRemoval( false );
                  break;

               case DBT_CUSTOMEVENT:
                  _DEV_BROADCAST_HANDLE* pHandle = (_DEV_BROADCAST_HANDLE*)pHdr;
                  if ( deviceType == DBT_DEVTYP_HANDLE && pHandle->dbch_eventguid == DriverIoctl.NotificationGuid )
                  {
                     Notification* pNotification = (Notification*)&pHandle->dbch_data;
                     long available = (byte*)pHdr + pHdr->dbch_size - (byte*)pNotification;
                     if ( available < sizeof( Notification ) || pNotification->Size > available )
                        throw new InvalidEventFixedBlockException();
                     m_Controller.OnDeviceEventReceived( DeviceEvent.Create( m_Controller, pNotification ) );
                  }
                  break;
            }
         }
         catch ( InvalidEventFixedBlockException )
         {
            // A malformed notification is dropped; the ones after it still arrive.
         }
         finally
         {
            Marshal.FreeHGlobal( (IntPtr)pData );
         }
      }
   }
}
