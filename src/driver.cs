/*
 * Declares the abstract contracts for sound capture and playback drivers, where destroy reports
 * success as a one-byte bool.
 */
using System.Runtime.InteropServices;

namespace bralalix
{
    public abstract class SoundCaptureDriver
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool destroy();
    }

    public abstract class SoundPlayDriver
    {
        public abstract void pause();

        public abstract void restart();

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool destroy();
    }
}
