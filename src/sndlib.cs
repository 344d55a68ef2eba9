/*
 * Wraps the Windows waveform audio API for PCM capture and playback drivers. The recording
 * driver's create allocates a native format block and a native handle slot, fills the format with
 * set_pcm, then opens an input device with no callback; destroy closes that device and releases
 * the blocks. The play driver forwards pause and restart to the output handle held in its slot,
 * and frees its blocks only after waveOutClose succeeds. Every method that reads a handle does so
 * through its slot, so the slot must already hold an open handle. Module declares the native
 * imports these drivers call.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace bralalix
{
    public class PCMRecordingDriver : SoundCaptureDriver
    {
        /// <summary>
        /// Format block taken from Module.@new, so it sits at a fixed address the garbage collector
        /// never moves while native calls hold its pointer.
        /// </summary>
        unsafe private tWAVEFORMATEX *m_wfx;

        unsafe private wavehdr_tag **m_pwh;

        /// <summary>
        /// Pointer to a natively allocated slot that waveInOpen fills with the device handle; later
        /// calls read the handle back as *m_hwi.
        /// </summary>
        unsafe private HWAVEIN__ **m_hwi;

        /// <summary>
        /// Opens input device device_id for PCM; for example create(0, 2, 44100, 16) requests
        /// stereo, 16-bit, 44100 samples per second on device 0. Returns true only when waveInOpen
        /// reports 0, the success code.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool create(uint device_id, int channels, int samples_per_sec, int bits_per_sample)
        {
            bool result;
            this.m_wfx = (tWAVEFORMATEX*)Module.@new((uint)sizeof(tWAVEFORMATEX));
            this.m_wfx->set_pcm(channels, samples_per_sec, bits_per_sample);
            // One pointer's worth of memory, because waveInOpen writes the new handle through its
            // first argument rather than returning it.
            this.m_hwi = (HWAVEIN__**)Module.@new((uint)sizeof(HWAVEIN__*));
            // Callback, instance and flags are all zero, so no completion notification is set up
            // for this device.
            result = Module.waveInOpen(this.m_hwi, device_id, this.m_wfx, 0u, 0u, 0u) == 0u;
            return(result);
        }

        /// <summary>
        /// If waveInClose returns a nonzero code, returns false before touching any field or block.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public override bool destroy()
        {
            bool result;
            // Dereferences m_hwi, so create must have run first or this reads through a null
            // pointer.
            if (Module.waveInClose(*this.m_hwi) != 0u)
            {
                result = false;
                return(result);
            }
            this.m_hwi = null;
            Module.delete(this.m_wfx);
            Module.delete(this.m_hwi);
            result = true;
            return(result);
        }

        private int m_buffer_block_num;

        private int m_block_size;

        private int m_read_buffer;

        private int m_buffer_samples;
    }

    public partial class PCMPlayDriver : SoundPlayDriver
    {
        /// <summary>
        /// Output format block, released with Module.delete once the device has closed.
        /// </summary>
        unsafe private tWAVEFORMATEX *m_wfx;

        unsafe private wavehdr_tag **m_pwh;

        /// <summary>
        /// Slot holding the output device handle; pause, restart and destroy all dereference it.
        /// </summary>
        unsafe private HWAVEOUT__ **m_hwo;

        /// <summary>
        /// The result code of waveOutPause is discarded, so a failed pause cannot be seen by the
        /// caller.
        /// </summary>
        unsafe public override void pause()
        {
            Module.waveOutPause(*this.m_hwo);
            return;
        }

        /// <summary>
        /// Resumes output after pause; as with pause, the native result code is ignored.
        /// </summary>
        unsafe public override void restart()
        {
            Module.waveOutRestart(*this.m_hwo);
            return;
        }

        /// <summary>
        /// Frees the format block and handle slot, then calls mem_free, only when waveOutClose
        /// returns 0; otherwise returns false with every field unchanged, so the call can be
        /// repeated.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public override bool destroy()
        {
            bool result;
            if (Module.waveOutClose(*this.m_hwo) == 0u)
            {
                Module.delete(this.m_wfx);
                Module.delete(this.m_hwo);
                mem_free();
                result = true;
                return(result);
            }
            result = false;
            return(result);
        }

        private int m_buffer_block_num;

        private int m_block_size;

        private int m_write_buffer;
    }
}

internal class Module
{
    /// <summary>
    /// Returns a Win32 BOOL: nonzero on success, zero on failure.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public unsafe static extern int ReleaseSemaphore(void* semaphore, int releaseCount, int* previousCount);

    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public unsafe static extern void* GetProcessHeap();

    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public unsafe static extern int HeapFree(void* heap, uint flags, void* memory);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public unsafe static extern uint waveInStart(HWAVEIN__* waveIn);

    /// <summary>
    /// The name argument is a pointer to a null-terminated ANSI string; the return value is the
    /// semaphore handle.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern void* CreateSemaphoreA(_SECURITY_ATTRIBUTES* attributes, int initialCount, int maximumCount, sbyte* name);

    /// <summary>
    /// A header must have gone through waveInPrepareHeader before it is queued here, and headerSize
    /// is the size of wavehdr_tag.
    /// </summary>
    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveInAddBuffer(HWAVEIN__* waveIn, wavehdr_tag* header, uint headerSize);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveInPrepareHeader(HWAVEIN__* waveIn, wavehdr_tag* header, uint headerSize);

    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern int CloseHandle(void* handle);

    /// <summary>
    /// Undoes waveInPrepareHeader; used after the device has handed a buffer back and before its
    /// memory is released.
    /// </summary>
    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveInUnprepareHeader(HWAVEIN__* waveIn, wavehdr_tag* header, uint headerSize);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveInReset(HWAVEIN__* waveIn);

    [DllImport("msvcrt.dll", EntryPoint = "??3@YAXPAX@Z", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern void delete(void* memory);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveInClose(HWAVEIN__* waveIn);

    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern void Sleep(uint milliseconds);

    /// <summary>
    /// milliseconds is the wait timeout; the return code tells whether the object was signalled or
    /// the wait timed out.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint WaitForSingleObject(void* handle, uint milliseconds);

    /// <summary>
    /// The @ lets a C# keyword serve as the method name; size is a uint, so a request must fit in
    /// 32 bits.
    /// </summary>
    [DllImport("msvcrt.dll", EntryPoint = "??2@YAPAXI@Z", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern void* @new(uint size);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveOutUnprepareHeader(HWAVEOUT__* waveOut, wavehdr_tag* header, uint headerSize);

    /// <summary>
    /// Stops output and returns every queued buffer to the caller, leaving the position at zero.
    /// </summary>
    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveOutReset(HWAVEOUT__* waveOut);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveOutClose(HWAVEOUT__* waveOut);

    /// <summary>
    /// Queues a header that has already been through waveOutPrepareHeader.
    /// </summary>
    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveOutWrite(HWAVEOUT__* waveOut, wavehdr_tag* header, uint headerSize);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveOutPrepareHeader(HWAVEOUT__* waveOut, wavehdr_tag* header, uint headerSize);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveOutPause(HWAVEOUT__* waveOut);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveOutRestart(HWAVEOUT__* waveOut);

    /// <summary>
    /// heap usually comes from GetProcessHeap, and blocks obtained here are released with HeapFree
    /// on that same heap.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern void* HeapAlloc(void* heap, uint flags, uint size);

    /// <summary>
    /// Writes the opened handle through waveIn; flags select how completions are reported, and 0
    /// means no notification.
    /// </summary>
    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveInOpen(HWAVEIN__** waveIn, uint deviceId, tWAVEFORMATEX* format, uint callback, uint instance, uint flags);

    /// <summary>
    /// capsSize must equal sizeof(tagWAVEINCAPSA) for the structure to be filled.
    /// </summary>
    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveInGetDevCapsA(uint deviceId, tagWAVEINCAPSA* caps, uint capsSize);

    /// <summary>
    /// Valid input device ids run from 0 to this count minus 1; a result of 0 means no input
    /// device.
    /// </summary>
    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern uint waveInGetNumDevs();

    /// <summary>
    /// Same contract as waveInOpen, but for an output device handle.
    /// </summary>
    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern uint waveOutOpen(HWAVEOUT__** waveOut, uint deviceId, tWAVEFORMATEX* format, uint callback, uint instance, uint flags);

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern uint waveOutGetNumDevs();

    [DllImport("WINMM.dll", CallingConvention = CallingConvention.Winapi), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    unsafe public static extern int e(void* handle, uint flags, void* data);
}
