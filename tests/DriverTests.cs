using bralalix;
using Xunit;

/// <summary>
/// These tests need a working audio device at id 0 and assume that id 7 does not exist.
/// </summary>
public class DriverTests
{
    [Fact]
    public void play_driver_opens_pauses_restarts_and_closes()
    {
        PCMPlayDriver driver = new PCMPlayDriver();
        // Opens stereo 16-bit 44100 Hz playback with 4 blocks of 4096 bytes.
        Assert.True(driver.create(0u, 2, 44100, 16, 4, 4096));
        driver.pause();
        driver.restart();
        Assert.True(driver.destroy());
    }

    [Fact]
    public void recording_driver_opens_and_closes()
    {
        PCMRecordingDriver driver = new PCMRecordingDriver();
        Assert.True(driver.create(0u, 2, 44100, 16));
        Assert.True(driver.destroy());
    }

    [Fact]
    public void drivers_refuse_an_unknown_device()
    {
        PCMPlayDriver player = new PCMPlayDriver();
        Assert.False(player.create(7u, 2, 44100, 16, 4, 4096));
        // After a failed create, destroy is also expected to report failure, since no device was
        // opened.
        Assert.False(player.destroy());
        PCMRecordingDriver recorder = new PCMRecordingDriver();
        Assert.False(recorder.create(7u, 2, 44100, 16));
        Assert.False(recorder.destroy());
    }
}
