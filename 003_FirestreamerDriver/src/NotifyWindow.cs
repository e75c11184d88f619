using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using CalnoVan;

namespace Firestreamer.Driver
{
   internal sealed partial class NotifyWindow : NativeWindow, IDisposable
   {
      /// <summary>
      /// Private message number in the WM_APP range (0x8000 and above), so it cannot collide with a
      /// system message; 0x8000 + 10 = 0x800A.
      /// </summary>
      private const UInt32 c_uiWmRepostedDeviceChange = 0x8000 + 10;

      private bool m_isDisposed = false;

      // The main FireStreamer device driver controller.
      private Controller m_Controller = null;

      // The window's notification system registration from RegisterDeviceNotification.
      private SafeDeviceNotifyHandle m_InterfaceNotifyHandle = null;
      private SafeDeviceNotifyHandle m_DeviceNotifyHandle = null;

      // The event that will be signalled when the thread's started.
      private ManualResetEvent m_ThreadStartedEvent = null;

      // The thread.
      private Thread m_Thread = null;

      // The exception object in the event of an error during creation.
      private Exception m_ThreadException = null;

      // The application context implements a message pump owned by this class.
      private ApplicationContext m_ApplicationContext = null;


      /// <summary>
      /// Disposes of the NotifyWindow object.
      /// </summary>
      /// <remarks>
      /// Unregisters the notification service for devices and Firestreamer device interface changes.
      /// </remarks>
      private void DisposeManagedObjects()
      {
         // Device registrations are closed before the handle is destroyed, so no notification is
         // still tied to a window that is gone.
         UnregisterDeviceHandleNotification();
         UnregisterInterfaceNotification();
         // The window belongs to its thread, so it is closed there; WM_DESTROY then stops the pump.
         if ( IsHandleValid )
            CloseWindow();

         if ( m_ThreadStartedEvent != null )
         {
            m_ThreadStartedEvent.Close();
            m_ThreadStartedEvent = null;
         }

         // If the message pump thread is alive, ask its message pump to exit and then wait for the thread to finish.
         Thread thread = m_Thread;
         if ( thread != null && thread.IsAlive )
         {
            // Join blocks until ThreadProc has actually returned, so the context below is not
            // disposed while the pump is still using it.
            m_Thread.Join();
            // After this point, we know for certain that the message pump thread exited.
            m_Thread = null;
         }


         // A local copy is used for the null test, so a concurrent clear of the field cannot turn
         // the Dispose call into a null dereference.
         ApplicationContext appContext = m_ApplicationContext;
         if ( appContext != null )
         {
            appContext.Dispose();
            m_ApplicationContext = null;
         }

         // Note that we've been disposed.
         m_isDisposed = true;
      }


      /// <summary>
      /// Sets up the receiver and registers for WMDeviceChange notifications.
      /// </summary>
      /// <param name="controller">The Firestreamer device controller.</param>
      public void Create( Controller controller )
      {
         m_Controller = controller;

         // Set up an event to wait until the thread's spun up.
         m_ThreadStartedEvent = new ManualResetEvent( false );
         
         try
         {
            // Set up an application context so that we can have a message pump.
            m_ApplicationContext = new ApplicationContext();

            // Start the thread and wait for its message pump to start.
            m_Thread = new Thread( new ThreadStart( ThreadProc ) );
            m_Thread.Name = "Firestreamer Notification Window Thread";
            // A background thread does not keep the process alive if Dispose is never called.
            m_Thread.IsBackground = true;
            m_Thread.Start();
            // Blocks until ThreadProc signals, so a setup failure is recorded in m_ThreadException
            // before it is tested below.
            m_ThreadStartedEvent.WaitOne();
         }
         finally
         {
            // Note that we don't need the event anymore and close it.
            m_ThreadStartedEvent.Close();
            m_ThreadStartedEvent = null;
         }

         // If an exception occurred in setup, throw it back to the caller.
         if ( m_ThreadException != null )
            throw m_ThreadException;
      }



      #region Protected NativeWindow methods
      protected sealed override unsafe void WndProc( ref Message m )
      {
         Int32 msg = m.Msg;

         // Test whether the message is to be handled here instead of in base.WndProc().
         switch ( msg )
         {
            //
            // WM_DESTROY.
            // This is the last message we'll see before the window disappears.
            //
            case 0x0002:
            {
               this.OnWmDestroy();
               // The base procedure must still run after the registrations are released so
               // NativeWindow can finish tearing down the handle.
               base.WndProc( ref m );
            }
            break;


            // Notification that a device has been changed (WM_DEVICECHANGE).
            case 0x0219:
            {
               IntPtr wParam = m.WParam;
               // WParam carries a DBT_* event code rather than a pointer, so it is widened to 64
               // bits for the switch in OnWmDeviceChange.
               UInt64 eventType = (UInt64)wParam.ToPointer();

               IntPtr lParam = m.LParam;
               _DEV_BROADCAST_HDR* pHdr = (_DEV_BROADCAST_HDR*)lParam.ToPointer();
               this.OnWmDeviceChange( eventType, pHdr );

               // Returning 1 (TRUE) for WM_DEVICECHANGE tells Windows the event is accepted; for
               // DBT_DEVICEQUERYREMOVE this grants the removal request.
               m.Result = new IntPtr( 1 );
            }
            break;


            // Notification from the worker thread that a device event took place we didn't see.
            case ( Int32 ) c_uiWmRepostedDeviceChange:
            {
               IntPtr lParam = m.LParam;

               IntPtr wParam = m.WParam;
               void* pEventType = wParam.ToPointer();

               // LParam holds the reposted event data and WParam holds its event type, the reverse
               // of the WM_DEVICECHANGE layout handled above.
               NUtl.RepostedDeviceChangeData* pDevBroadcastInfo = (NUtl.RepostedDeviceChangeData*)lParam.ToPointer();
               this.OnWmRepostedDeviceChange( pEventType, pDevBroadcastInfo );

               m.Result = new IntPtr( 0 );
            }
            break;

            // Request from Dispose to close the window on its own thread.
            case ( Int32 ) c_uiWmCloseWindow:
               this.DestroyWindow();
               break;

            //
            // Unhandled events are to be passed along to the default window procedure.
            //
            default:
               base.WndProc( ref m );
               break;
         }  // switch ( m.Msg )
      }


      /// <summary>
      /// Defines what occurs when we're receiving Firestreamer device change notifications from Windows.
      /// </summary>
      /// <param name="tEventType">The event type in the WM_DEVICECHANGE message.</param>
      /// <param name="tHdr">The header of the event data in the WM_DEVICECHANGE message.</param>
      private unsafe void OnWmDeviceChange( UInt64 tEventType, _DEV_BROADCAST_HDR* tHdr )
      {
         switch ( tEventType )
         {
            case DBT_DEVICEARRIVAL:
            case DBT_DEVICEQUERYREMOVEFAILED:
            case DBT_DEVICEREMOVECOMPLETE:
            case DBT_CUSTOMEVENT:
               // Only these event codes are forwarded; every other DBT_* code is dropped here and
               // still gets the TRUE result from WndProc.
               RepostDeviceChange( tHdr, tEventType );
               break;


            // Query-remove is the only event acted on synchronously before it is reposted, because
            // the system is waiting on this reply before it removes the device.
            case 0x8001:   // DBT_DEVICEQUERYREMOVE
               OnDeviceQueryRemove( tHdr );
               RepostDeviceChange( tHdr, tEventType );
               break;
         }
      }


      /// <summary>
      /// Defines what happens upon WM_DESTROY.
      /// </summary>
      private void OnWmDestroy()
      {
         UnregisterDeviceHandleNotification();
         UnregisterInterfaceNotification();
         // Stopping the message loop ends ThreadProc, so a destroyed window never leaves its
         // thread pumping.
         m_ApplicationContext.ExitThread();
      }


      /// <summary>
      /// Cancels registration of device notifications for the window.
      /// </summary>
      private void UnregisterDeviceHandleNotification()
      {
         SafeDeviceNotifyHandle notifyHandle = m_DeviceNotifyHandle;
         // Closing a handle only once keeps a repeated Dispose or a WM_DESTROY after Dispose from
         // releasing the same registration twice.
         if ( notifyHandle != null && notifyHandle.IsInvalid == false && notifyHandle.IsClosed == false )
         {
            notifyHandle.Close();
            m_DeviceNotifyHandle = null;
         }
      }


      /// <summary>
      /// Cancels registration of Firestreamer device interface notifications for the window.
      /// </summary>
      private void UnregisterInterfaceNotification()
      {
         SafeDeviceNotifyHandle notifyHandle = m_InterfaceNotifyHandle;
         if ( notifyHandle != null && notifyHandle.IsInvalid == false && notifyHandle.IsClosed == false )
         {
            notifyHandle.Close();
            m_InterfaceNotifyHandle = null;
         }
      }


      /// <summary>
      /// Overloaded unmanaged pointer cast operator
      /// Returns the handle as a pointer of type HWND__.
      /// </summary>
      /// <param name="val">Class instance to convert.</param>
      unsafe static public implicit operator HWND__* ( NotifyWindow val )
      {
         // Reading Handle on a window with no handle gives IntPtr.Zero, so the caller gets a null
         // HWND__ pointer.
         IntPtr iptrAddr = val.Handle;
         void* pvAddr = iptrAddr.ToPointer();
         return (HWND__*)pvAddr;
      }


      /// <summary>
      /// Returns whether or not the window is valid.
      /// </summary>
      /// <value>True if the window handle is valid.</value>
      private bool IsHandleValid
      {
         [return : MarshalAs( UnmanagedType.U1 )]
         get
         {
            IntPtr hWnd = this.Handle;
            // IntPtr.Zero means no window exists yet or it has already been destroyed.
            return ( hWnd.Equals( IntPtr.Zero ) == false );
         }
      }


      /// <summary>
      /// Checks for and thows if the object has been marked as disposed.
      /// </summary>
      private void CheckDisposed()
      {
         // Set only at the end of DisposeManagedObjects, so a Dispose that throws partway leaves
         // the object still counted as live.
         if ( m_isDisposed == true )
            throw new ObjectDisposedException( this.GetType().FullName );
      }


      #endregion



      #region Protected Disposeable methods

      /// <summary>
      /// Disposes of the object.
      /// </summary>
      /// <param name = "disposing">True if called from Dispose, false if called from Finalize</param>
      protected void Dispose( [ MarshalAs( UnmanagedType.U1 ) ] Boolean disposing )
      {
         // When called from a finalizer, nothing is done because the managed members it would
         // touch may already have been finalized.
         if ( disposing == true )
         {
            DisposeManagedObjects();
         }
      }
      #endregion


      #region Public methods

      /// <summary>
      /// Disposes of the object.
      /// </summary>
      public void Dispose()
      {
         Dispose( true );
         // Once cleanup has run, finalization is not needed.
         System.GC.SuppressFinalize( this );
      }
      #endregion


   }  // internal sealed class NotifyWindow : NativeWindow, IDisposable

}     // namespace Firestreamer.Driver
