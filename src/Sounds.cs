/*
 * Declares four static read-only unsigned integer sound values that any code can read.
 */
namespace SVoidBarnacle
{
    class Sounds
    {
        public static readonly uint Sound1;
        public static readonly uint Sound2;
        public static readonly uint Sound3;
        public static readonly uint Sound4;
    }
}
