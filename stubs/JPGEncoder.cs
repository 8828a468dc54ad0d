// Stand-in for the JPEG encoder script that ShareScreenShot calls; the encoding is handed on to SkiaSharp.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using SkiaSharp;
using UnityEngine;

public class JPGEncoder
{
    public volatile bool isDone;
    private readonly Color[] pixels;
    private readonly int width;
    private readonly int height;
    private readonly int quality;
    private byte[] bytes;

    public JPGEncoder(Color[] pixels, int width, int height, int quality)
    {
        this.pixels = pixels;
        this.width = width;
        this.height = height;
        this.quality = quality;
    }

    /// <summary>Starts the encoding on a worker thread; isDone turns true when GetBytes has the image.</summary>
    public void doEncoding()
    {
        new Thread(Encode).Start();
    }

    private void Encode()
    {
        var rgba = new byte[width * height * 4];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Unity's pixel rows run bottom-up, Skia's top-down.
                Color c = pixels[(height - 1 - y) * width + x];
                int i = (y * width + x) * 4;
                rgba[i] = Channel(c.r);
                rgba[i + 1] = Channel(c.g);
                rgba[i + 2] = Channel(c.b);
                rgba[i + 3] = 255;
            }
        }
        using (var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Opaque))
        {
            Marshal.Copy(rgba, 0, bitmap.GetPixels(), rgba.Length);
            using (SKData data = bitmap.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                bytes = data.ToArray();
            }
        }
        isDone = true;
    }

    public byte[] GetBytes()
    {
        return bytes;
    }

    private static byte Channel(float value)
    {
        return (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
    }
}
