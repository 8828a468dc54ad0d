/*
 * Checks the share helpers from Lua by the ShareSDK lines they log. URL shares, and screenshot
 * shares of a remote image, are logged at once. A capture to a local file name is encoded to JPEG
 * on another thread and shared only after the file is written. That test therefore redirects the
 * data folder, pumps frames until the file appears, and restores the folder at the end.
 */
using System.IO;
using System.Linq;
using System.Threading;
using SkiaSharp;
using UnityEngine;
using Xunit;

public class ShareTests
{
    [Fact]
    public void UrlSharesGoToChatOrMoments()
    {
        var log = Game.Lua(@"
            local share = Cs.ShareScreenShot.Instance
            share:ShareUrl({'int', 1}, 'http://example.org/a', 'http://example.org/t.png', 'title', 'text')
            share:ShareUrl({'int', 2}, 'http://example.org/b', 'http://example.org/t.png', 'title', nil)
            share:ShareScrShot({'int', 1}, 'http://example.org/a.png', {'int', 75}, 'title', nil)
            share:ShareScrShot({'int', 2}, 'https://example.org/b.png', {'int', 75}, 'title', nil)");
        // Type 1 goes to WeChat and type 2 to WeChatMoments. A nil text is logged as empty, and a
        // screenshot given an http or https address is shared by that address.
        Assert.Equal(new[]
        {
            "ShareSDK WeChat: title=title, text=text, url=http://example.org/a, imageUrl=http://example.org/t.png, shareType=Webpage",
            "ShareSDK WeChatMoments: title=title, text=, url=http://example.org/b, imageUrl=http://example.org/t.png, shareType=Webpage",
            "ShareSDK WeChat: imageUrl=http://example.org/a.png, title=title, text=, shareType=Image",
            "ShareSDK WeChatMoments: imageUrl=https://example.org/b.png, title=title, text=, shareType=Image",
        }, log.Where(line => line.StartsWith("ShareSDK")));
    }

    [Theory]
    [InlineData(1, "WeChat")]
    [InlineData(3, null)]
    public void CaptureWritesAJpegOfTheScreenAndSharesIt(int type, string platform)
    {
        Game.Start();
        string folder = Application.persistentDataPath;
        // A fresh temporary folder keeps the capture from meeting an old file of the same name.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        try
        {
            Game.Lua("Cs.ShareScreenShot.Instance:ShareScrShot({'int', " + type + "}, 'shot.jpg', {'int', 75}, 'title', 'text')");
            string file = Path.Combine(Application.persistentDataPath, "shot.jpg");
            // The encoder works on a thread: the file is written in the frame that finds it done.
            for (int i = 0; i < 500 && !File.Exists(file); i++)
            {
                // Polls for about five seconds at most.
                Thread.Sleep(10);
                Engine.Frame();
            }
            byte[] bytes = File.ReadAllBytes(file);
            // FF D8 is the JPEG start-of-image marker.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
            SKImageInfo info = SKBitmap.DecodeBounds(bytes);
            Assert.Equal((1280, 720), (info.Width, info.Height));
            // One more frame lets the share call follow the written file. Type 3 is expected to
            // log no share line.
            Engine.Frame();
            string expected = platform == null ? null : "ShareSDK " + platform + ": imagePath=" + file + ", title=title, text=text, shareType=Image";
            Assert.Equal(expected, Game.Log().SingleOrDefault(line => line.StartsWith("ShareSDK")));
        }
        finally
        {
            Application.persistentDataPath = folder;
        }
    }
}
