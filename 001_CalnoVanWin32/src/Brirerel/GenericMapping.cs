using System.Runtime.InteropServices;

namespace Brirerel
{
    /// <summary>
    /// GENERIC_MAPPING: the specific rights that generic read, write, execute and all stand for.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GenericMapping
    {
        public int GenericRead;
        public int GenericWrite;
        public int GenericExecute;
        public int GenericAll;
    }
}
