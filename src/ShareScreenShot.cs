/*
 * Shares content to WeChat through ShareSDK, either as a web page or as an image. Image shares
 * with an http or https address go straight to the SDK. Any other value is treated as a file name:
 * a coroutine captures the screen, JPEG-encodes it, writes it under persistentDataPath and then
 * shares that file. A new capture call stops the previous capture coroutine, so only one runs at a
 * time. ssdk is read from the same GameObject in Start, so that object needs a ShareSDK component
 * before any share call.
 */
using UnityEngine;
using UnityEngine.UI;
using LuaFramework;
using System.IO;
using System.Collections;
using cn.sharesdk.unity3d;

public class ShareScreenShot : MonoBehaviour {

    //微信分享
    private Coroutine started;

    /// <summary>
    /// Set by the first component to be enabled; later components leave it unchanged.
    /// </summary>
    public static ShareScreenShot Instance { get; private set; }

    public ShareSDK ssdk;
    public string iconPath = Util.dataPath + "ic_launcher.png";
    // Use this for initialization
    void Start () {
        ssdk = this.gameObject.GetComponent<ShareSDK>();
    }

    void OnEnable () {
        if (Instance == null) {
            Instance = this;
        }
    }
    //微信截图分享
    public void ShareScrShot(int wechat_type, string shotOrUrl, int quality, string title, string text) {
        if (text == null) {
            text = string.Empty;
        }
        // The pending capture is stopped even when this call takes the URL path below.
        if (started != null) {
            StopCoroutine(started);
        }
        //逻辑后台来的分享图通过url的方式分享
        if (shotOrUrl.Contains("http:") || shotOrUrl.Contains("https:")) {
            ShareContent content = new ShareContent();
            content.SetImageUrl(shotOrUrl);
            content.SetTitle(title);
            content.SetText(text);
            content.SetShareType(ContentType.Image);
            // A type of 1 picks a chat share; any other value picks moments.
            ssdk.ShareContent(wechat_type == 1 ? PlatformType.WeChat : PlatformType.WeChatMoments, content);
        //本地截图的方式分享
        } else {
            started = StartCoroutine(StartShare(wechat_type, shotOrUrl, quality, title, text));
        }
    }
    //微信web界面分享
    public void ShareUrl(int wechat_type, string targetUrl, string thumbUrl, string title, string text) {
        if (text == null) {
            text = string.Empty;
        }

        ShareContent content = new ShareContent();
        content.SetTitle(title);
        content.SetText(text);
        content.SetUrl(targetUrl);
        content.SetImageUrl(thumbUrl);
        content.SetShareType(ContentType.Webpage);
        ssdk.ShareContent(wechat_type == 1 ? PlatformType.WeChat : PlatformType.WeChatMoments, content);
    }

    //通过截图分享微信
    IEnumerator StartShare(int wechat_type, string shot, int quality, string title, string text) {
        // Waits for the nested capture coroutine to write the file, then waits one more frame
        // before sharing it.
        yield return GetCapture(shot, quality);
        yield return null;
        ShareContent content = new ShareContent();
        content.SetImagePath(Application.persistentDataPath + "/" + shot);
        content.SetTitle(title);
        content.SetText(text);
        content.SetShareType(ContentType.Image);
        // Unlike the URL path, only 1 and 2 are handled here; any other value shares nothing.
        if (wechat_type == 1) {
            ssdk.ShareContent(PlatformType.WeChat, content);
        } else if (wechat_type == 2) {
            ssdk.ShareContent(PlatformType.WeChatMoments, content);
        }
    }

    IEnumerator GetCapture(string targetName, int quality) {
        // ReadPixels needs the finished frame, so the capture waits until rendering ends.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Copies the whole screen, for example 1920x1080, into the texture from its bottom-left
        // corner.
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);

        JPGEncoder encoder = new JPGEncoder(tex.GetPixels(), width, height, quality);
        encoder.doEncoding();
        
        // Polls the encoder once per frame until it reports done.
        while (!encoder.isDone) {
            yield return null;
        }
        byte[] imagebytes = encoder.GetBytes();
        // The texture is released once its bytes have been taken.
        Destroy(tex);

        //write to file
        File.WriteAllBytes(Application.persistentDataPath + "/" + targetName, imagebytes);
    }
}
