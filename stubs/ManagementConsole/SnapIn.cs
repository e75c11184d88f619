// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): the snap-in base classes and image lists.
// Written from the callers of this project; the console in stubs/MmcConsole hosts them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("MmcConsole")]

namespace Microsoft.ManagementConsole
{
	/// <summary>
	/// The snap-in as nodes and views see it (ScopeNode.SnapIn, View.SnapIn).
	/// </summary>
	public abstract class NamespaceSnapInBase
	{
		private readonly Advanced.Console m_Console = new Advanced.Console();

		/// <summary>Set by the console: the control whose thread is the console's UI thread.</summary>
		internal Control Invoker;

		public Advanced.Console Console
		{
			get { return m_Console; }
		}

		/// <summary>There is no help viewer here: the topic asked for goes to standard output.</summary>
		public void ShowHelpTopic(string helpTopic)
		{
			System.Console.Out.WriteLine("HelpTopic: " + helpTopic);
			System.Console.Out.Flush();
		}

		/// <summary>Runs the delegate on the console's UI thread without waiting for it.</summary>
		public IAsyncResult BeginInvoke(Delegate method, params object[] args)
		{
			if (Invoker == null)
			{
				throw new InvalidOperationException("The snap-in is not hosted by a console.");
			}
			return Invoker.BeginInvoke(method, args);
		}
	}

	public abstract class SnapIn : NamespaceSnapInBase
	{
		/// <summary>Where SnapInInstaller registers snap-ins (subkeys FX:{guid}) and the console finds them.</summary>
		internal const string SnapInsKeyName = @"Software\Microsoft\MMC\SnapIns";

		private ScopeNode m_RootNode;
		private readonly SnapInImageList m_LargeImages = new SnapInImageList();
		private readonly SnapInImageList m_SmallImages = new SnapInImageList();

		/// <summary>Raised when RootNode is replaced; the console rebuilds its tree.</summary>
		internal event EventHandler RootNodeChanged;

		public ScopeNode RootNode
		{
			get { return m_RootNode; }
			set
			{
				m_RootNode = value;
				if (value != null)
				{
					value.SetSnapIn(this);
				}
				if (RootNodeChanged != null)
				{
					RootNodeChanged(this, EventArgs.Empty);
				}
			}
		}

		public SnapInImageList LargeImages
		{
			get { return m_LargeImages; }
		}

		public SnapInImageList SmallImages
		{
			get { return m_SmallImages; }
		}

		protected virtual void OnInitialize()
		{
		}

		protected virtual void OnShutdown(AsyncStatus status)
		{
		}

		internal void DoInitialize()
		{
			OnInitialize();
		}

		internal void DoShutdown(AsyncStatus status)
		{
			OnShutdown(status);
		}

		/// <summary>The SnapInSettings of a snap-in class, or null for any other type.</summary>
		internal static SnapInSettingsAttribute GetSettings(Type type)
		{
			if (!typeof(SnapIn).IsAssignableFrom(type) || type.IsAbstract)
			{
				return null;
			}
			return (SnapInSettingsAttribute)Attribute.GetCustomAttribute(type, typeof(SnapInSettingsAttribute), false);
		}
	}

	/// <summary>The snap-in's images, addressed by the order they were added in.</summary>
	public sealed class SnapInImageList
	{
		internal readonly List<Image> Images = new List<Image>();

		public void Add(Icon icon)
		{
			Images.Add(icon == null ? null : icon.ToBitmap());
		}

		public void Add(Image image)
		{
			Images.Add(image);
		}
	}
}
