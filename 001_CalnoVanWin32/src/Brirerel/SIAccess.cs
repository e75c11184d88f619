namespace Brirerel
{
    /// <summary>
    /// One access right offered by the editor (SI_ACCESS).
    /// </summary>
    public class SIAccess
    {
        public string Name { get; set; }
        public SIAccessFlags Flags { get; set; }
        public int AccessMask { get; set; }
    }
}
