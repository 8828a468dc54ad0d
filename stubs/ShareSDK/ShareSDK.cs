// Plain stand-in for the ShareSDK social-sharing service: it logs what would be shared and sends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        WeChat,
        WeChatMoments,
    }

    public enum ContentType
    {
        Image,
        Webpage,
    }

    public class ShareContent
    {
        internal readonly List<string> fields = new List<string>();

        /// <summary>
        /// Each setter call appends, so setting a field twice logs both values; the real
        /// ShareContent keeps only the last value per key.
        /// </summary>
        public void SetTitle(string title) { fields.Add("title=" + title); }
        public void SetText(string text) { fields.Add("text=" + text); }
        public void SetUrl(string url) { fields.Add("url=" + url); }
        public void SetImageUrl(string imageUrl) { fields.Add("imageUrl=" + imageUrl); }
        public void SetImagePath(string imagePath) { fields.Add("imagePath=" + imagePath); }
        public void SetShareType(ContentType type) { fields.Add("shareType=" + type); }
    }

    public class ShareSDK : MonoBehaviour
    {
        public void ShareContent(PlatformType platform, ShareContent content)
        {
            Debug.Log("ShareSDK " + platform + ": " + string.Join(", ", content.fields));
        }
    }
}
