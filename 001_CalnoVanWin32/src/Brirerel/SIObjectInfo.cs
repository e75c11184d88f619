namespace Brirerel
{
    /// <summary>
    /// The object described to the editor (SI_OBJECT_INFO).
    /// </summary>
    public class SIObjectInfo
    {
        public SIObjectInfoFlags Flags { get; set; }
        public string ObjectName { get; set; }
    }
}
