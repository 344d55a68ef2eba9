using System;
using bralalix;

// Opens a playback device (the id given, or 0), pauses, restarts and closes it; then opens and
// closes a recording device on the same id.
internal class Program
{
    private static void Main(string[] args)
    {
        // The device id comes from the first argument, or is 0; a non-numeric argument makes
        // uint.Parse throw.
        uint device_id = args.Length > 0 ? uint.Parse(args[0]) : 0u;
        PCMPlayDriver player = new PCMPlayDriver();
        // Stereo, 44100 Hz, 16-bit, with 4 blocks of 4096 bytes.
        Console.WriteLine("play create: " + player.create(device_id, 2, 44100, 16, 4, 4096));
        player.pause();
        player.restart();
        Console.WriteLine("play destroy: " + player.destroy());
        PCMRecordingDriver recorder = new PCMRecordingDriver();
        Console.WriteLine("record create: " + recorder.create(device_id, 2, 44100, 16));
        Console.WriteLine("record destroy: " + recorder.destroy());
        return;
    }
}
