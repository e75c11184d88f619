// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): attributes that describe a snap-in and its nodes.
using System;

namespace Microsoft.ManagementConsole
{
	/// <summary>Marks the snap-in class: its id, name and description (read by the console and SnapInInstaller).</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class SnapInSettingsAttribute : Attribute
	{
		private readonly string m_Guid;

		public SnapInSettingsAttribute(string guid)
		{
			m_Guid = guid;
		}

		internal string Guid
		{
			get { return m_Guid; }
		}

		public string DisplayName { get; set; }

		public string Description { get; set; }
	}

	/// <summary>Where the snap-in's About information (icon, vendor, version, description) lives.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class SnapInAboutAttribute : Attribute
	{
		internal readonly string ResourceModule;

		public SnapInAboutAttribute(string resourceModule)
		{
			ResourceModule = resourceModule;
		}

		public bool ApplicationBaseRelative { get; set; }

		public int IconId { get; set; }

		public int VendorId { get; set; }

		public int VersionId { get; set; }

		public int DescriptionId { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class SnapInHelpTopicAttribute : Attribute
	{
		internal readonly string HelpTopic;

		public SnapInHelpTopicAttribute(string helpTopic)
		{
			HelpTopic = helpTopic;
		}

		public bool ApplicationBaseRelative { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class SnapInLinkedHelpTopicAttribute : Attribute
	{
		internal readonly string HelpTopic;

		public SnapInLinkedHelpTopicAttribute(string helpTopic)
		{
			HelpTopic = helpTopic;
		}

		public bool ApplicationBaseRelative { get; set; }
	}

	/// <summary>The node type id of a scope node class.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class NodeTypeAttribute : Attribute
	{
		internal readonly string Guid;

		public NodeTypeAttribute(string guid)
		{
			Guid = guid;
		}
	}
}
