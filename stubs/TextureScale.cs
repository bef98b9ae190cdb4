// Stand-in for the TextureScale helper script (not its code): resamples a texture in place, bilinear.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
    {
        Color[] source = texture.GetPixels();
        int width = texture.width, height = texture.height;
        var result = new Color[newWidth * newHeight];
        float stepX = newWidth > 1 ? (width - 1f) / (newWidth - 1) : 0;
        float stepY = newHeight > 1 ? (height - 1f) / (newHeight - 1) : 0;
        for (int y = 0; y < newHeight; y++)
        {
            float fy = y * stepY;
            int y0 = (int)fy, y1 = System.Math.Min(y0 + 1, height - 1);
            for (int x = 0; x < newWidth; x++)
            {
                float fx = x * stepX;
                int x0 = (int)fx, x1 = System.Math.Min(x0 + 1, width - 1);
                Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], fx - x0);
                Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], fx - x0);
                result[y * newWidth + x] = Color.Lerp(bottom, top, fy - y0);
            }
        }
        texture.Reinitialize(newWidth, newHeight);
        texture.SetPixels(result);
        texture.Apply();
    }
}
