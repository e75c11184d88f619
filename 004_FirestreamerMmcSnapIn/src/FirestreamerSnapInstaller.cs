using System.ComponentModel;

using Microsoft.ManagementConsole;

namespace Firestreamer.MmcSnapIn {
    /// <summary>The class that is executed with the InstallUtil.exe. This class can perform other installation tasks
    /// but most often you will use it to register the snap-in.</summary>
    [RunInstaller(true)]
    public class FirestreamerSnapInstaller : SnapInInstaller {

        /// <summary>Calls the base class constructor.</summary>
        public FirestreamerSnapInstaller()
            : base() {
        }
    }

}
