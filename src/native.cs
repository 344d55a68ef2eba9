/*
 * Defines packed layouts for the PCM wave format and the wave header, plus empty structs that
 * serve only as pointer targets for device handles and attributes.
 */
using System.Runtime.InteropServices;

// The Windows structs that Module and the drivers use: only the fields that the code reads or sets.

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct tWAVEFORMATEX
{
    public ushort wFormatTag;
    public ushort nChannels;
    public uint nSamplesPerSec;
    public uint nAvgBytesPerSec;
    public ushort nBlockAlign;
    public ushort wBitsPerSample;
    public ushort cbSize;

    /// <summary>
    /// Derives the block and byte rates from the inputs; for 2 channels, 16 bits and 44100 Hz,
    /// nBlockAlign is 2*16/8 = 4 and nAvgBytesPerSec is 44100*4 = 176400.
    /// </summary>
    public void set_pcm(int channels, int samples_per_sec, int bits_per_sample)
    {
        // Tag 1 is WAVE_FORMAT_PCM, which needs no extra format bytes, so cbSize stays 0.
        this.wFormatTag = 1;
        this.nChannels = (ushort)channels;
        this.nSamplesPerSec = (uint)samples_per_sec;
        this.wBitsPerSample = (ushort)bits_per_sample;
        this.nBlockAlign = (ushort)(channels * bits_per_sample / 8);
        this.nAvgBytesPerSec = (uint)(samples_per_sec * this.nBlockAlign);
        this.cbSize = 0;
        return;
    }
}

internal struct wavehdr_tag
{
    unsafe public sbyte* lpData;
    public uint dwBufferLength;
}

internal struct HWAVEIN__
{
}

internal struct HWAVEOUT__
{
}

internal struct _SECURITY_ATTRIBUTES
{
}

internal struct tagWAVEINCAPSA
{
}
