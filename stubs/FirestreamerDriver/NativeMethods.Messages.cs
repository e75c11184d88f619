// Stand-in for user32 device notifications and posted messages: RegisterDeviceNotification records
// the window and a helper control on the window's thread; messages reach the window's WndProc on
// that thread through its message loop (Control.BeginInvoke), as the window manager would deliver them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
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

		static readonly List<Registration> s_Registrations = new List<Registration>();
		static readonly Dictionary<IntPtr, Control> s_MessageLoops = new Dictionary<IntPtr, Control>();
		static readonly MethodInfo s_WndProc = typeof(NativeWindow).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly MethodInfo s_XplatPostMessage = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage",
			BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeof(IntPtr), typeof(Control).Assembly.GetType("System.Windows.Forms.Msg"), typeof(IntPtr), typeof(IntPtr) }, null);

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
			{
				// The window's messages are handed to its thread, which is the calling thread here.
				if(!s_MessageLoops.ContainsKey(recipient))
				{
					Control messageLoop = new Control();
					messageLoop.CreateControl();
					IntPtr created = messageLoop.Handle;
					s_MessageLoops[recipient] = messageLoop;
				}
			}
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
			Control messageLoop;
			lock(s_Lock)
				s_MessageLoops.TryGetValue(window, out messageLoop);
			if(messageLoop == null)
				return false;
			try
			{
				messageLoop.BeginInvoke((MethodInvoker)delegate
				{
					try
					{
						NativeWindow target = NativeWindow.FromHandle(window);
						if(target != null)
							s_WndProc.Invoke(target, new object[] { Message.Create(window, msg, wParam, lParam) });
						// Mono's ApplicationContext.ExitThread posts WM_QUIT to the queue of the thread that first used Windows
						// Forms, not to the calling thread's queue as user32 PostQuitMessage does; so when a window's message
						// destroyed it (its WM_DESTROY ends its thread), the WM_QUIT is posted to this thread's queue here.
						if(target != null && target.Handle == IntPtr.Zero)
							s_XplatPostMessage.Invoke(null, new object[] { messageLoop.Handle, Enum.ToObject(s_XplatPostMessage.GetParameters()[1].ParameterType, 0x0012), IntPtr.Zero, IntPtr.Zero });
					}
					finally
					{
						if(data != IntPtr.Zero)
							Marshal.FreeHGlobal(data);
					}
				});
				return true;
			}
			catch(InvalidOperationException)
			{
				return false;
			}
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
