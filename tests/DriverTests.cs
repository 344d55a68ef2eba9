using bralalix;
using Xunit;

public class DriverTests
{
    [Fact]
    public void play_driver_opens_pauses_restarts_and_closes()
    {
        PCMPlayDriver driver = new PCMPlayDriver();
        Assert.True(driver.create(0u, 2, 44100, 16, 4, 4096));
        driver.pause();
        driver.restart();
        Assert.True(driver.destroy());
    }

    [Fact]
    public void play_driver_refuses_an_unknown_device()
    {
        PCMPlayDriver driver = new PCMPlayDriver();
        Assert.False(driver.create(7u, 2, 44100, 16, 4, 4096));
        Assert.False(driver.destroy());
    }
}
