/*
 * Two lookup classes pair an enum value with display text from Resources, one for
 * ChangerElementType and one for MediumUriType. Each class builds its list once in a static
 * initializer. DataSource hands that list out as a read-only view, giving a fixed
 * Value/DisplayName list that a list control can bind to.
 */
namespace Firestreamer.Controls
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Collections.ObjectModel;

    using Firestreamer.Driver;

    public class ChangerElementTypeItem
    {
        #region Data Source

        /// <summary>
        /// Built once when the type initializes; every caller of DataSource sees this same list and
        /// the same item objects.
        /// </summary>
        private static List<ChangerElementTypeItem> _DataSource = CreateDataSource();

        private static List<ChangerElementTypeItem> CreateDataSource()
        {
            List<ChangerElementTypeItem> dataSource = new List<ChangerElementTypeItem>();

            // The list order is StorageSlot, then TapeDrive, and anything bound to it shows the
            // items in that order.
            ChangerElementTypeItem item = new ChangerElementTypeItem();

            item.Value = ChangerElementType.StorageSlot;
            item.DisplayName = Resources.ChangerElementTypeStorageSlot;
            dataSource.Add(item);

            item = new ChangerElementTypeItem();
            item.Value = ChangerElementType.TapeDrive;
            item.DisplayName = Resources.ChangerElementTypeTapeDrive;
            dataSource.Add(item);

            return dataSource;
        }

        public static ReadOnlyCollection<ChangerElementTypeItem> DataSource
        {
            // AsReadOnly returns a new wrapper on each call, which blocks adding or removing
            // items. The items keep public setters, so changing one changes it for every user.
            get { return _DataSource.AsReadOnly(); }
        }

        #endregion

        #region Properties

        private ChangerElementType _Value;
        private string _DisplayName;

        public ChangerElementType Value
        {
            get { return this._Value; }
            set { this._Value = value; }
        }

        public string DisplayName
        {
            get { return this._DisplayName; }
            set { this._DisplayName = value; }
        }


        #endregion
    }

    public class MediumUriTypeItem
    {
        #region Data Source

        private static List<MediumUriTypeItem> _DataSource = CreateDataSource();

        private static List<MediumUriTypeItem> CreateDataSource()
        {
            List<MediumUriTypeItem> dataSource = new List<MediumUriTypeItem>();

            MediumUriTypeItem item = null;

            // FileMedia comes first, then DriveMedia; the DriveMedia text is read from
            // MediumUriTypeMediaDrive.
            item = new MediumUriTypeItem();
            item.Value = MediumUriType.FileMedia;
            item.DisplayName = Resources.MediumUriTypeFileMedia;
            dataSource.Add(item);

            item = new MediumUriTypeItem();
            item.Value = MediumUriType.DriveMedia;
            item.DisplayName = Resources.MediumUriTypeMediaDrive;
            dataSource.Add(item);
            
            return dataSource;
        }

        public static ReadOnlyCollection<MediumUriTypeItem> DataSource
        {
            // Wrapped the same way as ChangerElementTypeItem.DataSource: the item objects are
            // shared and the set of items cannot change.
            get { return _DataSource.AsReadOnly(); }
        }

        #endregion

        #region Properties

        private MediumUriType _Value;
        private string _DisplayName;

        public MediumUriType Value
        {
            get { return this._Value; }
            set { this._Value = value; }
        }

        public string DisplayName
        {
            get { return this._DisplayName; }
            set { this._DisplayName = value; }
        }
        #endregion
    }

}
