/*
 * Integer weights for the Media, CurrentState and Activity scope nodes, rising 800, 900, 1000.
 */
namespace Firestreamer.MmcSnapIn
{
    public static class ScopeNodeWeight
    {
        public const int Media = 800;
        public const int CurrentState = 900;
        public const int Activity = 1000;
    }
}
