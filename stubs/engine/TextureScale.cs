// Replacement for the TextureScale helper, written from its caller: bilinear resampling of a texture's pixels.
using System;
using UnityEngine;

public class TextureScale
{
	// Leaves tex at new_width x new_height, each pixel blended from the four nearest of the old image.
	public static void Bilinear(Texture2D tex, int new_width, int new_height)
	{
		byte[] result = new byte[new_width * new_height * 4];
		float x_ratio = new_width > 1 ? (tex.width - 1f) / (new_width - 1) : 0;
		float y_ratio = new_height > 1 ? (tex.height - 1f) / (new_height - 1) : 0;

		for (int y = 0; y < new_height; y++)
		{
			float fy = y * y_ratio;
			int y0 = (int)fy, y1 = Math.Min(y0 + 1, tex.height - 1);
			for (int x = 0; x < new_width; x++)
			{
				float fx = x * x_ratio;
				int x0 = (int)fx, x1 = Math.Min(x0 + 1, tex.width - 1);
				for (int c = 0; c < 4; c++)
				{
					float top = lerp(tex.pixels[(y0 * tex.width + x0) * 4 + c], tex.pixels[(y0 * tex.width + x1) * 4 + c], fx - x0);
					float bottom = lerp(tex.pixels[(y1 * tex.width + x0) * 4 + c], tex.pixels[(y1 * tex.width + x1) * 4 + c], fx - x0);
					result[(y * new_width + x) * 4 + c] = (byte)Math.Round(lerp(top, bottom, fy - y0));
				}
			}
		}
		tex.set_pixels(new_width, new_height, result);
	}

	static float lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}
}
