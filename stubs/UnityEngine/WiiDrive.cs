// Stand-in for the engine: WiiDrive, the state of the disc drive, as the input script's `drive STATE` sets it.
namespace UnityEngine
{
    public static class WiiDrive
    {
        public enum State
        {
            Ready = 0,
            Busy = 1,
            NoDisk = 2,
            WrongDisk = 3,
            Retry = 4,
            FatalError = 5
        }

        private static State sState = State.Ready;

        public static State state
        {
            get { return sState; }
            internal set { sState = value; }
        }
    }
}
