using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Firestreamer.Driver
{
    /// <summary>
    /// Information on the configuration of a changer.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Guid("6A575B2D-17AD-480E-BEC7-F59253F94985")]
    [ProgId("Firestreamer.ChangerConfiguration")]
    public partial class ChangerConfiguration
    {
        /// <summary>
        /// One shared instance created from the parameterless constructor, so its counts are
        /// whatever that constructor leaves, and callers share it rather than receiving null.
        /// </summary>
        private static ChangerConfiguration _Dummy = new ChangerConfiguration();

        /// <summary>
        /// Counts are held per library: slot i of the two arrays describes library number i + 1.
        /// </summary>
        private int _LibraryCount;
        private int[] _TapeDriveCount;
        private int[] _StorageSlotCount;
        private int _BarcodeCounterLength;
        private string _BaseSerialNumber;

        internal unsafe ChangerConfiguration(Firestreamer.ChangerConfiguration* tInfo)
        {
            // The native structure is read during construction, so the pointer only needs to stay
            // valid for this call.
            Initialize(tInfo);
        }

        /// <summary>
        /// Returns the number of libraries.
        /// </summary>
        public int LibraryCount
        {
            get
            {
                return _LibraryCount;
            }
        }

        /// <summary>
        /// Checks a library number against the library count. If the library number is invalid, ArgumentOutOfRangeException is thrown.
        /// </summary>
        /// <param name="libraryNumber">The library number.</param>
        public void CheckLibraryNumber(int libraryNumber)
        {
            // Library numbers are 1-based; with a library count of 0 every number is rejected,
            // including 0.
            if ((libraryNumber < 1) || (libraryNumber > _LibraryCount))
            {
                string message = String.Format(CultureInfo.CurrentCulture, "The library number must be within the range of 1 to {0}.", _LibraryCount);
                throw new ArgumentOutOfRangeException("libraryNumber", libraryNumber, message);
            }
        }

        /// <summary>
        /// Returns the number of tape drives in a library.
        /// </summary>
        /// <param name="libraryNumber">The 1-based library number. This parameter must not be 0.</param>
        /// <exception cref="System.ArgumentOutOfRangeException" />
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow")]
        public int GetTapeDriveCount(int libraryNumber)
        {
            CheckLibraryNumber(libraryNumber);

            // Index is the 1-based number minus one, so library 3 reads element 2; the check above
            // keeps this inside the array.
            return _TapeDriveCount[libraryNumber - 1];
        }

        /// <summary>
        /// Checks a tape drive number against the tape drive count within a library. If the tape drive number is invalid, ArgumentOutOfRangeException is thrown.
        /// </summary>
        /// <param name="libraryNumber">The library number.</param>
        /// <param name="tapeDriveNumber">The tape drive number.</param>
        public void CheckTapeDriveNumber(int libraryNumber, int tapeDriveNumber)
        {
            CheckLibraryNumber(libraryNumber);

            // The drive limit depends on the library, so the library is validated first to keep
            // this index in range.
            int lMaxAddress = _TapeDriveCount[libraryNumber - 1];
            // Drive numbers are 1-based within a library; with 4 drives, 1 to 4 pass and 0 or 5
            // throw.
            if ((tapeDriveNumber < 1) || (tapeDriveNumber > lMaxAddress))
            {
                string message = String.Format(CultureInfo.CurrentCulture, "The tape drive number must be within the range of 1 to {0}.", lMaxAddress);
                throw new ArgumentOutOfRangeException("tapeDriveNumber", tapeDriveNumber, message);
            }
        }

        /// <summary>
        /// Returns the number of storage slots in a library.
        /// </summary>
        /// <param name="libraryNumber">The 1-based library number. This parameter must not be 0.</param>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow")]
        public int GetStorageSlotCount(int libraryNumber)
        {
            CheckLibraryNumber(libraryNumber);

            return _StorageSlotCount[libraryNumber - 1];
        }

        /// <summary>
        /// Checks a storage slot number against the storage slot count within a library. If the storage slot number is invalid, ArgumentOutOfRangeException is thrown.
        /// </summary>
        /// <param name="libraryNumber">The library number.</param>
        /// <param name="storageSlotNumber">The storage slot number.</param>
        public void CheckStorageSlotNumber(int libraryNumber, int storageSlotNumber)
        {
            CheckLibraryNumber(libraryNumber);

            // Each library has its own slot limit, read only after the library number has passed
            // its check.
            int lMaxSlot = _StorageSlotCount[libraryNumber - 1];
            // Slot numbers are 1-based; a library with 0 slots rejects every slot number.
            if ((storageSlotNumber < 1) || (storageSlotNumber > lMaxSlot))
            {
                string message = String.Format(CultureInfo.CurrentCulture, "The storage slot number must be within the range of 1 to {0}.", lMaxSlot);
                throw new ArgumentOutOfRangeException("storageSlotNumber", storageSlotNumber, message);
            }
        }

        /// <summary>
        /// Returns the fixed length of the counter component within barcode identifiers.
        /// </summary>
        public int BarcodeCounterLength
        {
            get
            {
                return _BarcodeCounterLength;
            }
        }

        /// <summary>
        /// Returns the base serial number of the whole changer. Returns an empty string if the changer does not support serial numbers.
        /// </summary>
        public string BaseSerialNumber
        {
            get
            {
                return _BaseSerialNumber;
            }
        }

        /// <summary>
        /// Returns an instance of the Firestreamer.Driver.ChangerConfiguration that has no changer, library or tape drives.
        /// This allows the changer configuration to not return multiple nulls if used within a nested expresssion.
        /// </summary>
        [ComVisible(false)]
        public static ChangerConfiguration Dummy
        {
            get
            {
                return _Dummy;
            }
        }
    };
};
