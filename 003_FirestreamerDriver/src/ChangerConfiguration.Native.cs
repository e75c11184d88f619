using System;

namespace Firestreamer.Driver
{
    public partial class ChangerConfiguration
    {
        /// <summary>
        /// A configuration without libraries (see Dummy).
        /// </summary>
        internal ChangerConfiguration()
        {
            _TapeDriveCount = new int[0];
            _StorageSlotCount = new int[0];
            _BaseSerialNumber = String.Empty;
        }

        /// <summary>
        /// Copies the configuration that the driver returned.
        /// </summary>
        private unsafe void Initialize(Firestreamer.ChangerConfiguration* tInfo)
        {
            // The driver never reports more libraries than its structure holds.
            int libraryCount = Math.Min(Math.Max(tInfo->LibraryCount, 0), Firestreamer.ChangerConfiguration.MaximumLibraryCount);
            _LibraryCount = libraryCount;
            _TapeDriveCount = new int[libraryCount];
            _StorageSlotCount = new int[libraryCount];
            for (int n = 0; n < libraryCount; ++n)
            {
                _TapeDriveCount[n] = tInfo->TapeDriveCount[n];
                _StorageSlotCount[n] = tInfo->StorageSlotCount[n];
            }
            _BarcodeCounterLength = tInfo->BarcodeCounterLength;
            _BaseSerialNumber = new String(tInfo->BaseSerialNumber);
        }
    };
};
