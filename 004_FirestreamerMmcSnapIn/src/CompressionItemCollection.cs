namespace Firestreamer.MmcSnapIn
{
	using System.Collections.ObjectModel;

	using Firestreamer.Driver;
	
	/// <summary>
	/// Models an item in the televes.ini settings' compression
	/// ComboBox.
	/// </summary>
	public class CompressionItem
	{
		private string _DisplayName;

		/// <summary>
		/// Bound as the ComboBox ValueMember; selection by value depends on this property name.
		/// </summary>
		private DataCompression _Value;

		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		/// <value>The display name.</value>
		public string DisplayName
		{
			get
			{
				return _DisplayName;
			}
			set
			{
				_DisplayName = value;
			}
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public DataCompression Value
		{
			get
			{
				return _Value;
			}
			set
			{
				_Value = value;
			}
		}

		public CompressionItem(string displayName, DataCompression value)
		{
			_DisplayName = displayName;
			_Value = value;
		}
	}
	
	/// <summary>
	/// Collection to hold settings' compression ComboBox
	/// selections.
	/// </summary>
	public class CompressionItemCollection : Collection<CompressionItem>
	{
		/// <summary>
		/// The order here sets the drop-down order. Each DataCompression value appears once, so a
		/// SelectedValue match is unambiguous.
		/// </summary>
		public CompressionItemCollection()
		{
			Add(new CompressionItem(Resources.CompressionAlwaysOn, DataCompression.AlwaysOn));
			Add(new CompressionItem(Resources.CompressionAlwaysOff, DataCompression.AlwaysOff));
			Add(new CompressionItem(Resources.CompressionAuto, DataCompression.Auto));
		}
	}
}
