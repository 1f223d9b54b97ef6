using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : World
{
    [Fact]
    public void Boot_opens_home_with_the_bundled_songs_the_current_song_and_the_diamonds()
    {
        Boot();
        Assert.Equal("Home", Engine.sceneName);
        Assert.Equal(7, RemoteFilesData.instance.songList.Count);
        var screen = Screen();
        Assert.Contains("HomeTab/SongName: ABC Playground", screen);
        Assert.Contains("TopBar/Diamonds/Count: 0", screen);
        Assert.Contains("Play: Play", screen);
    }
}
