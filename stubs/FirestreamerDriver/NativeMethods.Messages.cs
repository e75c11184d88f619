// Stand-in for user32 device notifications, posted messages and a window thread's message loop:
// RegisterDeviceNotification records the window, whose messages (posted ones and WM_DEVICECHANGE) wait in the
// queue of the thread that owns it; RunMessageLoop, that thread's loop in Application.Run's place, hands them to
// the window's WndProc there, as the window manager would. Mono's X11 message loop stays the UI thread's alone:
// it shares one display connection between threads, and a second thread polling it takes the UI thread's events.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Firestreamer.StandIn;

namespace Firestreamer.Driver
{
	internal static partial class NativeMethods
	{
		const int WM_DEVICECHANGE = 0x0219;
		const int DBT_DEVICEARRIVAL = 0x8000, DBT_DEVICEQUERYREMOVE = 0x8001, DBT_DEVICEREMOVECOMPLETE = 0x8004, DBT_CUSTOMEVENT = 0x8006;

		sealed class Registration
		{
			public IntPtr Window;
			public StandInDevice Device;
			public IntPtr DeviceHandle;     // IntPtr.Zero for a device interface registration
			public IntPtr NotifyHandle;
		}

		/// <summary>
		/// A thread's message queue: the messages posted to its windows, each with the data buffer to free once it was
		/// handled; closed when the thread's loop ends.
		/// </summary>
		sealed class MessageQueue
		{
			public readonly Queue<KeyValuePair<Message, IntPtr>> Messages = new Queue<KeyValuePair<Message, IntPtr>>();
			public bool Closed;
		}

		static readonly List<Registration> s_Registrations = new List<Registration>();
		static readonly Dictionary<IntPtr, MessageQueue> s_WindowQueues = new Dictionary<IntPtr, MessageQueue>();
		[ThreadStatic] static MessageQueue t_ThreadQueue;
		static readonly MethodInfo s_WndProc = typeof(NativeWindow).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

		static MessageQueue ThreadQueue
		{
			get { return t_ThreadQueue ?? (t_ThreadQueue = new MessageQueue()); }
		}

		internal static IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags)
		{
			if(NativeWindow.FromHandle(recipient) == null)
			{
				SetLastError(ERROR_INVALID_WINDOW_HANDLE);
				return IntPtr.Zero;
			}
			Registration registration = new Registration { Window = recipient };
			int deviceType = Marshal.ReadInt32(notificationFilter, 4);
			if(deviceType == 5)
			{
				Guid classGuid = (Guid)Marshal.PtrToStructure(notificationFilter + (int)Marshal.OffsetOf(typeof(_DEV_BROADCAST_DEVICEINTERFACE), "dbcc_classguid"), typeof(Guid));
				if(classGuid == DriverIoctl.InterfaceGuid)
					registration.Device = StandInDevice.ForFolder(StandInDevice.CurrentFolder);
			}
			else if(deviceType == 6)
			{
				registration.DeviceHandle = Marshal.ReadIntPtr(notificationFilter, (int)Marshal.OffsetOf(typeof(_DEV_BROADCAST_HANDLE), "dbch_handle"));
				DeviceFile deviceFile = GetHandle<DeviceFile>(registration.DeviceHandle);
				if(deviceFile == null)
				{
					SetLastError(ERROR_INVALID_HANDLE);
					return IntPtr.Zero;
				}
				registration.Device = deviceFile.Device;
			}
			else
			{
				SetLastError(ERROR_INVALID_PARAMETER);
				return IntPtr.Zero;
			}
			lock(s_Lock)
				// The window's messages go to the queue of its thread, which is the calling thread here.
				s_WindowQueues[recipient] = ThreadQueue;
			registration.NotifyHandle = AddHandle(registration);
			lock(s_Lock)
				s_Registrations.Add(registration);
			return registration.NotifyHandle;
		}

		internal static bool UnregisterDeviceNotification(IntPtr handle)
		{
			Registration registration = GetHandle<Registration>(handle);
			if(registration == null)
				return Fail(ERROR_INVALID_HANDLE);
			lock(s_Lock)
				s_Registrations.Remove(registration);
			return CloseHandle(handle);
		}

		internal static bool PostMessage(IntPtr window, int msg, IntPtr wParam, IntPtr lParam)
		{
			return Deliver(window, msg, wParam, lParam, IntPtr.Zero) || Fail(ERROR_INVALID_WINDOW_HANDLE);
		}

		/// <summary>
		/// Queues the message to the window's thread; the data buffer is freed once it was handled.
		/// </summary>
		static bool Deliver(IntPtr window, int msg, IntPtr wParam, IntPtr lParam, IntPtr data)
		{
			MessageQueue queue;
			lock(s_Lock)
				s_WindowQueues.TryGetValue(window, out queue);
			if(queue == null)
				return false;
			lock(queue)
			{
				if(queue.Closed)
					return false;
				queue.Messages.Enqueue(new KeyValuePair<Message, IntPtr>(Message.Create(window, msg, wParam, lParam), data));
				Monitor.Pulse(queue);
			}
			return true;
		}

		/// <summary>
		/// The calling thread's message loop: hands each message posted to the thread's windows to the window's WndProc
		/// until the context's thread ends (ExitThread, as the window's WM_DESTROY calls it).
		/// </summary>
		internal static void RunMessageLoop(ApplicationContext context)
		{
			MessageQueue queue = ThreadQueue;
			context.ThreadExit += delegate
			{
				lock(queue)
				{
					queue.Closed = true;
					Monitor.Pulse(queue);
				}
			};
			while(true)
			{
				KeyValuePair<Message, IntPtr> message;
				lock(queue)
				{
					while(!queue.Closed && queue.Messages.Count == 0)
						Monitor.Wait(queue);
					if(queue.Closed)
						break;
					message = queue.Messages.Dequeue();
				}
				try
				{
					NativeWindow target = NativeWindow.FromHandle(message.Key.HWnd);
					if(target != null)
						s_WndProc.Invoke(target, new object[] { message.Key });
				}
				catch(TargetInvocationException ex)
				{
					// As user32's window procedure wrapper does for a window's exception.
					Application.OnThreadException(ex.InnerException);
				}
				finally
				{
					if(message.Value != IntPtr.Zero)
						Marshal.FreeHGlobal(message.Value);
				}
			}
			lock(queue)
				foreach(KeyValuePair<Message, IntPtr> message in queue.Messages)
					if(message.Value != IntPtr.Zero)
						Marshal.FreeHGlobal(message.Value);
		}

		/// <summary>
		/// Sends a notification of the stand-in device as WM_DEVICECHANGE to the windows registered for it.
		/// </summary>
		internal static void DeliverDeviceNotification(StandInDevice device, NotificationRecord record)
		{
			List<Registration> registrations;
			lock(s_Lock)
				registrations = s_Registrations.FindAll(r => r.Device == device);
			foreach(Registration registration in registrations)
			{
				bool forHandle = registration.DeviceHandle != IntPtr.Zero;
				if(record.Kind == 'E' && forHandle)
					SendHandleChange(registration, DBT_CUSTOMEVENT, record.ToNotification());
				else if(record.Kind == 'A' && !forHandle)
					SendInterfaceChange(registration, DBT_DEVICEARRIVAL, device.InterfacePath);
				else if(record.Kind == 'R' && forHandle)
				{
					SendHandleChange(registration, DBT_DEVICEQUERYREMOVE, new byte[0]);
					SendHandleChange(registration, DBT_DEVICEREMOVECOMPLETE, new byte[0]);
				}
				else if(record.Kind == 'R')
					SendInterfaceChange(registration, DBT_DEVICEREMOVECOMPLETE, device.InterfacePath);
			}
		}

		static void SendHandleChange(Registration registration, int eventType, byte[] data)
		{
			int dataOffset = (int)Marshal.OffsetOf(typeof(_DEV_BROADCAST_HANDLE), "dbch_data");
			int size = dataOffset + data.Length;
			IntPtr buffer = Marshal.AllocHGlobal(Math.Max(size, Marshal.SizeOf(typeof(_DEV_BROADCAST_HANDLE))));
			_DEV_BROADCAST_HANDLE header = new _DEV_BROADCAST_HANDLE();
			header.dbch_size = size;
			header.dbch_devicetype = 6;
			header.dbch_handle = registration.DeviceHandle;
			header.dbch_hdevnotify = registration.NotifyHandle;
			header.dbch_eventguid = (eventType == DBT_CUSTOMEVENT) ? DriverIoctl.NotificationGuid : Guid.Empty;
			header.dbch_nameoffset = -1;
			Marshal.StructureToPtr(header, buffer, false);
			Marshal.Copy(data, 0, buffer + dataOffset, data.Length);
			if(!Deliver(registration.Window, WM_DEVICECHANGE, (IntPtr)eventType, buffer, buffer))
				Marshal.FreeHGlobal(buffer);
		}

		static void SendInterfaceChange(Registration registration, int eventType, string name)
		{
			int nameOffset = (int)Marshal.OffsetOf(typeof(_DEV_BROADCAST_DEVICEINTERFACE), "dbcc_name");
			int size = nameOffset + 2 * (name.Length + 1);
			IntPtr buffer = Marshal.AllocHGlobal(size);
			_DEV_BROADCAST_DEVICEINTERFACE header = new _DEV_BROADCAST_DEVICEINTERFACE();
			header.dbcc_size = size;
			header.dbcc_devicetype = 5;
			header.dbcc_classguid = DriverIoctl.InterfaceGuid;
			Marshal.StructureToPtr(header, buffer, false);
			Marshal.Copy((name + "\0").ToCharArray(), 0, buffer + nameOffset, name.Length + 1);
			if(!Deliver(registration.Window, WM_DEVICECHANGE, (IntPtr)eventType, buffer, buffer))
				Marshal.FreeHGlobal(buffer);
		}
	}
}
