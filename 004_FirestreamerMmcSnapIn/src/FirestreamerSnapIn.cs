/*
 * Hosts the console snap-in and keeps its scope tree in step with the device. OnInitialize loads
 * images, builds the root with its activity node, then creates and initializes the controller,
 * whose events BeginInvoke queues onto the snap-in thread. The sync handlers record configuration,
 * accessibility and the last access exception, add or remove the media and current-state nodes,
 * then notify the scope nodes and finally this class's own subscribers. Outside development mode
 * the device-dependent nodes appear only after an arrival event; in development mode they are
 * added at start-up and the handlers leave them alone.
 */
namespace Firestreamer.MmcSnapIn
{
	using System;
	using System.Drawing;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.ComponentModel;
	using System.Reflection;
	using System.Windows.Forms;
	using Microsoft.ManagementConsole;
	using Microsoft.ManagementConsole.Advanced;

	using CalnoVan;
	
	using Firestreamer.Controls;
	using Firestreamer.Driver;

	/// <summary>
	/// Firestreamer Snap-In Class
	/// </summary>
	[SnapInSettings("{91547F6D-C077-4229-814D-4DCB9FCEB689}",
		DisplayName = "Firestreamer Snap-In",
		Description = "Allows you to manage Firestreamer.")]
	[SnapInAbout("FirestreamerInterface.dll", ApplicationBaseRelative = true,
		IconId = 101, VendorId = 102, VersionId = 103, DescriptionId = 104)]
	[SnapInHelpTopic("Firestreamer.chm", ApplicationBaseRelative = true)]
	[SnapInLinkedHelpTopic("Firestreamer.chm", ApplicationBaseRelative = true)]
	public sealed partial class FirestreamerSnapIn : SnapIn, IDisposable, IDeviceNotify
	{
		#region Fields

		/// <summary>
		/// Null until OnInitialize creates it and again after OnShutdown or Dispose;
		/// IDeviceNotify.GetController returns it as is, null included.
		/// </summary>
		private Controller _Controller;

		/// <summary>
		/// Occurs when the device state changes.
		/// </summary>
		public event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged;

		/// <summary>
		/// Occurs when an event is received from the device.
		/// </summary>
		public event EventHandler<DeviceEventReceivedEventArgs> DeviceEventReceived;

		/// <summary>
		/// Set only from e.DeviceArrived on state-change events, so it stays false when Initialize
		/// fails or before the first such event.
		/// </summary>
		private bool _IsDeviceAccessible;

		private ChangerConfiguration _ChangerConfiguration;

		/// <summary>
		/// Holds the last failure to reach the device, from Initialize or from an unable-to-access
		/// event; only a device arrival clears it.
		/// </summary>
		private Exception _DeviceAccessException;

		private ActivityBindingSource _ActivityBindingSource;

		private MediaScopeNode MediaScopeNode;
		private CurrentStateScopeNode CurrentStateScopeNode;

		private bool Disposed;

		#endregion

		#region Properties

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public Controller Controller
		{
			get
			{
				return _Controller;
			}
		}
		
		public bool IsDeviceAccessible
		{
			get
			{
				return _IsDeviceAccessible;
			}
		}

		/// <summary>
		/// Current configuration of the Firestreamer device.
		/// </summary>
		public ChangerConfiguration ChangerConfiguration
		{
			get
			{
				return _ChangerConfiguration;
			}
		}

		Controller IDeviceNotify.GetController()
		{
			return _Controller;
		}

		public Exception DeviceAccessException
		{
			get
			{
				return _DeviceAccessException;
			}
		}

		public ActivityBindingSource ActivityBindingSource
		{
			get
			{
				// Created on first read and bound to this snap-in; shutdown and Dispose dispose it
				// and reset it to null.
				if (_ActivityBindingSource == null)
				{
					_ActivityBindingSource = new ActivityBindingSource(this);
				}

				return _ActivityBindingSource;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <b>FirestreamerSnapIn</b> class.
		/// </summary>
		public FirestreamerSnapIn()
		{
		}
		#endregion

		protected override void OnInitialize()
		{
			// Always call the base class method.
			base.OnInitialize();


			LoadImages();

			CreateScopeNodes();

			_Controller = new Controller();
			// Subscribing before Initialize means any event the controller raises during
			// initialization reaches these handlers.
			_Controller.DeviceStateChanged += Controller_DeviceStateChangedAsync;
			_Controller.DeviceEventReceived += Controller_DeviceEventReceivedAsync;

			try
			{
				_Controller.Initialize();
			}
			catch (Exception ex)
			{
				// The failure is kept for display rather than rethrown, and the device-dependent
				// nodes are removed, leaving IsDeviceAccessible false.
				_DeviceAccessException = ex;
				OnDeviceUnaccessible();
			}
		}

		protected override void OnShutdown(AsyncStatus status)
		{
			// Always call the base class method.
			base.OnShutdown(status);

			if (_ActivityBindingSource != null)
			{
				_ActivityBindingSource.Dispose();
				_ActivityBindingSource = null;
			}

			if (_Controller != null)
			{
				_Controller.Dispose();
				_Controller = null;
			}
		}

		private void OnDeviceAccessible()
		{
			if (!Controller.DevelopmentMode)
			{
				AddDeviceDependentChildScopeNodes();
			}
		}

		private void OnDeviceUnaccessible()
		{
			if (!Controller.DevelopmentMode)
			{
				RemoveDeviceDependentChildScopeNodes();
			}
		}

		void Controller_DeviceStateChangedAsync(object sender,
			DeviceStateChangedEventArgs e)
		{
			// The event is not handled here: BeginInvoke queues the Sync twin on the snap-in's
			// thread and returns without waiting.
			BeginInvoke(new EventHandler<DeviceStateChangedEventArgs>(Controller_DeviceStateChangedSync),
				sender, e);
		}

		void Controller_DeviceEventReceivedAsync(object sender,
			DeviceEventReceivedEventArgs e)
		{
			BeginInvoke(new EventHandler<DeviceEventReceivedEventArgs>(Controller_DeviceEventReceivedSync),
				sender, e);
		}

		void Controller_DeviceStateChangedSync(object sender,
			DeviceStateChangedEventArgs e)
		{
			try
			{
				// Reread on every state change, arrival or departure, before nodes or subscribers
				// see the event.
				_ChangerConfiguration = Controller.ChangerConfiguration;

				_IsDeviceAccessible = e.DeviceArrived;

				if (_IsDeviceAccessible)
				{
					_DeviceAccessException = null;
					OnDeviceAccessible();
				}
				else
				{
					OnDeviceUnaccessible();
				}

				// Runs after the children were added or removed, so a node just added under
				// RootNode can receive this same arrival.
				ScopeNodeBase.DeviceNotifyScopeNodes(RootNode, sender, e);

				if (DeviceStateChanged != null)
				{
					DeviceStateChanged(sender, e);
				}
			}
			catch (Exception ex)
			{
				// The error is shown, then the exception is rethrown to whatever runs the queued
				// delegate.
				DisplayUnexpectedError(ex);
				throw;
			}
		}

		/// <summary>
		/// Runs on the snap-in thread, as its twin above: the scope nodes are notified first, then
		/// the subscribers (the view controls and the activity binding source).
		/// </summary>
		void Controller_DeviceEventReceivedSync(object sender,
			DeviceEventReceivedEventArgs e)
		{
			try
			{
				// A failure to open the device arrives as this event; it is kept for display, as
				// an initialization failure is.
				EventUnableToAccessFirestreamer accessEvent = e.DeviceEvent as EventUnableToAccessFirestreamer;
				if (accessEvent != null)
				{
					_DeviceAccessException = accessEvent.Exception;
				}

				ScopeNodeBase.DeviceNotifyScopeNodes(RootNode, sender, e);

				if (DeviceEventReceived != null)
				{
					DeviceEventReceived(sender, e);
				}
			}
			catch (Exception ex)
			{
				DisplayUnexpectedError(ex);
				throw;
			}
		}

		private void CreateScopeNodes()
		{
			RootNode = new RootScopeNode(this);

			MediaScopeNode = new MediaScopeNode();
			CurrentStateScopeNode = new CurrentStateScopeNode();

			AddChildNode(new ActivityScopeNode());

			if (Controller.DevelopmentMode)
			{
				AddDeviceDependentChildScopeNodes();
			}
		}

		/// <summary>
		/// Adds the scope node in a sorted fashion. Child nodes
		/// implementing INodeWeight are ordered by their weight;
		/// other nodes are inserted at the beginning.
		/// </summary>
		private void AddChildNode(ScopeNode scopeNode)
		{
			// A node already under the root, matched by reference, stays where it is, so repeated
			// arrivals add nothing.
			if (Arrays.ExistsReferenceEquals(RootNode.Children, scopeNode))
			{
				return;
			}

			INodeWeight newNodeWeight = scopeNode as INodeWeight;
			if (newNodeWeight == null)
			{
				RootNode.Children.Insert(0, scopeNode);
				return;
			}

			// With children [unweighted, 10, 30] and a new weight of 20, index 0 is skipped, 10 is
			// passed, and the loop stops at 30, inserting at index 2. An equal weight lands before
			// the existing node; if none is heavier the loop runs out and the node is appended.
			int insertIndex;
			for (insertIndex = 0;
				insertIndex < RootNode.Children.Count;
				insertIndex++)
			{
				INodeWeight nodeWeight = RootNode.Children[insertIndex] as INodeWeight;
				if (nodeWeight == null)
				{
					continue;
				}

				if (nodeWeight.NodeWeight >= newNodeWeight.NodeWeight)
				{
					break;
				}
			}

			RootNode.Children.Insert(insertIndex, scopeNode);
		}

		private void RemoveChildNode(ScopeNode scopeNode)
		{
			// Also runs when the nodes were never added, as when Initialize fails at start-up.
			Arrays.SafeRemoveReferenceEquals(RootNode.Children, scopeNode);
		}

		private void AddDeviceDependentChildScopeNodes()
		{
			AddChildNode(MediaScopeNode);
			AddChildNode(CurrentStateScopeNode);
		}

		private void RemoveDeviceDependentChildScopeNodes()
		{
			RemoveChildNode(MediaScopeNode);
			RemoveChildNode(CurrentStateScopeNode);
		}

		/// <summary>
		/// Each ResourceImageIndex field other than None appends one large and one small image, so
		/// both lists grow in step, in the order reflection returns the fields. Icons are resized
		/// from one source to 32 and 16 pixels; PNG entries are separate resources with _32 and _16
		/// suffixes. Any other image type throws.
		/// </summary>
		private void LoadImages()
		{
			Size smallIconSize = new Size(16, 16);
			Size largeIconSize = new Size(32, 32);

			Type type = typeof(ResourceImageIndex);
			FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
			foreach (FieldInfo fieldInfo in fields)
			{
				ResourceImageTypeAttribute attribute =
					fieldInfo.GetCustomAttributes(typeof(ResourceImageTypeAttribute), false)[0]
					as ResourceImageTypeAttribute;
				if (attribute.ResourceImageType == ResourceImageType.None)
				{
					continue;
				}
				else if (attribute.ResourceImageType == ResourceImageType.ControllerInvariantResourcesIcon)
				{
					Icon originalIcon =
						Controller.InvariantResources.GetObject(attribute.ResourceName)
						as Icon;

					LargeImages.Add(new Icon(originalIcon, largeIconSize));
					SmallImages.Add(new Icon(originalIcon, smallIconSize));
				}
				else if (attribute.ResourceImageType == ResourceImageType.ControllerInvariantResourcesSeparatePng)
				{
					Image image;

					image =
						Controller.InvariantResources.GetObject(attribute.ResourceName + "_32")
						as Image;
					LargeImages.Add(image);

					image =
						Controller.InvariantResources.GetObject(attribute.ResourceName + "_16")
						as Image;
					SmallImages.Add(image);
				}
				else
				{
					throw new NotSupportedException();
				}
			}
		}

		public void DisplayUnexpectedError(Exception ex)
		{
			// The parameters only gather values; DefaultButton and Options keep their defaults.
			// The text is the generic message, a blank line, then ex.ToString() with its stack
			// trace.
			MessageBoxParameters parameters = new MessageBoxParameters();
			parameters.Caption = Resources.FirestreamerSnapIn;
			parameters.Buttons = MessageBoxButtons.OK;
			parameters.Icon = MessageBoxIcon.Error;
			parameters.Text = string.Format(CultureInfo.CurrentCulture,
				"{0}\r\n\r\n{1}", Resources.UnexpectedErrorOccurred, ex.ToString());
			MessageBox.Show(parameters.Text, parameters.Caption,
				parameters.Buttons, parameters.Icon,
				parameters.DefaultButton, parameters.Options);
		}

		~FirestreamerSnapIn()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Repeat calls return here. Only the explicit path disposes the binding source and
			// controller; from the finalizer those objects are not touched.
			if (Disposed)
			{
				return;
			}

			if (disposing)
			{
				if (_ActivityBindingSource != null)
				{
					_ActivityBindingSource.Dispose();
					_ActivityBindingSource = null;
				}

				if (_Controller != null)
				{
					_Controller.Dispose();
					_Controller = null;
				}
			}

			Disposed = true;
		}
	}
}
