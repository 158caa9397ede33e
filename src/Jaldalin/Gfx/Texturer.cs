/*
 * Helpers that create, copy, stretch, paint and post-process Unity textures on the CPU. Most read
 * the whole pixel array with GetPixels, change it and write it back with SetPixels. The optional
 * apply flag uploads the result with Apply, so callers that batch several draws pass false and
 * apply once at the end, as expandTexture does. blit and fillRect take y = 0 as the top row and
 * flip to Unity's bottom-up rows internally. expandTexture builds a stretched nine-slice frame out
 * of repeated blits, and createGlowTexture turns an alpha mask into a blurred glow using the
 * private neighbour-sampling helpers.
 */
using System.Collections.Generic;
using System.IO;
using Jaldalin.Utils;
using UnityEngine;

namespace Jaldalin.Gfx
{
    /* 
     * static class containing useful texture methods
     */
    public static class Texturer 
    {
        /* @return new empty texture */
        public static Texture2D createTexture(int w, int h, bool apply = false)
        {
            // Color.clear gives fully transparent black pixels.
            return createTexture(w, h, Color.clear, apply);
        }

        /* @return new coloured texture */
        public static Texture2D createTexture(int w, int h, Color color, bool apply = false)
        {
            Texture2D texture = new Texture2D(w, h);

            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;

            // The pixels are only set on the CPU side; nothing is uploaded unless apply is true,
            // so the caller must call Apply before the texture is drawn.
            Color[] colors = new Color[w * h];

            for (int i = 0; i < w * h; i++)
            {
                colors[i] = color;
            }

            texture.SetPixels(colors);

            if (apply)
            {
                texture.Apply();
            }

            return texture;
        }

        /* @return new RenderTexture */
        public static RenderTexture createRenderTexture(int w, int h)
        {
            // ARGB32 with a 0-bit depth buffer; Create allocates it right away instead of on first
            // use.
            RenderTexture renderTexture = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32);
            renderTexture.filterMode = FilterMode.Bilinear;
            renderTexture.wrapMode = TextureWrapMode.Clamp;
            renderTexture.Create();

            return renderTexture;
        }

        /* @return new mirrored texture */
        public static Texture2D createMirroredTexture(Texture2D src)
        {
            int srcWidth = src.width;
            int srcHeight = src.height;

            Texture2D dst = new Texture2D(srcWidth, srcHeight);

            dst.filterMode = FilterMode.Bilinear;
            dst.wrapMode = TextureWrapMode.Clamp;

            Color[] srcColors = src.GetPixels();
            Color[] dstColors = new Color[srcWidth * srcHeight];
       
            for (int y = 0; y < srcHeight; y++)
            {
                for (int x = 0; x < srcWidth; x++)
                {
                    // Each row is reversed: source column x lands in column width-1-x, so in a
                    // 4-pixel row column 0 goes to 3 and column 1 goes to 2. Rows keep their
                    // order, which gives a left-right mirror.
                    dstColors[y * srcWidth + (srcWidth - 1 - x)] = srcColors[y * srcWidth + x];
                }
            }

            dst.SetPixels(dstColors);
            // Unlike most helpers here, the mirrored copy is always uploaded.
            dst.Apply();

            return dst;
        }

        /* @return new expanded texture */
        public static Texture2D expandTexture(Texture2D texture, int width, int height)
        {
            // A null texture, or width and height that are both 0 or less, returns the argument
            // unchanged.
            if (texture != null)
            {
                // With both sizes given, the source is cut into a 3x3 grid of pWidth x pHeight
                // cells. Corners are copied once, edge cells are tiled along the bars, the centre
                // cell fills the interior, and partial cells fill any leftover.
                if (width > 0 && height > 0)
                {
                    // A requested size below two thirds of the source is raised to that value, so
                    // at least the two caps fit; for example, a 30-pixel source never yields less
                    // than 20.
                    if (width < 2 * texture.width / 3)
                    {
                        width = 2 * texture.width / 3;
                    }

                    if (height < 2 * texture.height / 3)
                    {
                        height = 2 * texture.height / 3;
                    }

                    Texture2D expandedTexture = createTexture(width, height, false);

                    int pWidth = texture.width / 3;
                    int pHeight = texture.height / 3;
                    int rWidth = width - 2 * pWidth;
                    int rHeight = height - 2 * pHeight;

                    // width - 2*pWidth differs from width by a multiple of pWidth, so this equals
                    // rWidth % pWidth, the leftover after whole tiles. The source must be at least
                    // 3 pixels in each direction, otherwise the cell size is 0 and % throws.
                    int mDiffX = expandedTexture.width % pWidth;
                    int mDiffY = expandedTexture.height % pHeight;

                    // left upper corner
                    Texturer.blit(texture, 0, 0, pWidth, pHeight, expandedTexture, 0, 0);

                    // right upper corner
                    Texturer.blit(texture, pWidth * 2, 0, pWidth, pHeight, expandedTexture, expandedTexture.width - pWidth, 0);

                    // left lower corner
                    Texturer.blit(texture, 0, pHeight * 2, pWidth, pHeight, expandedTexture, 0, expandedTexture.height - pHeight);

                    // right lower corner
                    Texturer.blit(texture, pWidth * 2, pHeight * 2, pWidth, pHeight, expandedTexture, expandedTexture.width - pWidth, expandedTexture.height - pHeight);

                    // upper and lower bar
                    for (int i = 0; i < rWidth / pWidth; i++)
                    {
                        Texturer.blit(texture, pWidth, 0, pWidth, pHeight, expandedTexture, pWidth + i * pWidth, 0);
                        Texturer.blit(texture, pWidth, pHeight * 2, pWidth, pHeight, expandedTexture, pWidth + i * pWidth, expandedTexture.height - pHeight);
                    }

                    // right mask part
                    if (mDiffX > 0)
                    {
                        // Leftover columns get the left part of a middle cell, placed right after
                        // the last whole tile.
                        Texturer.blit(texture, pWidth, 0, mDiffX, pHeight, expandedTexture, pWidth + rWidth / pWidth * pWidth, 0);
                        Texturer.blit(texture, pWidth, pHeight * 2, mDiffX, pHeight, expandedTexture, pWidth + rWidth / pWidth * pWidth, expandedTexture.height - pHeight);

                        for (int i = 0; i < rHeight / pHeight; i++)
                        {
                            Texturer.blit(texture, pWidth, pHeight, mDiffX, pHeight, expandedTexture, pWidth + rWidth / pWidth * pWidth, pHeight + i * pHeight);
                        }
                    }

                    // left and right bar
                    for (int i = 0; i < rHeight / pHeight; i++)
                    {
                        Texturer.blit(texture, 0, pHeight, pWidth, pHeight, expandedTexture, 0, pHeight + i * pHeight);
                        Texturer.blit(texture, pWidth * 2, pHeight, pWidth, pHeight, expandedTexture, expandedTexture.width - pWidth, pHeight + i * pHeight);
                    }

                    // lower mask part
                    if (mDiffY > 0)
                    {
                        // Leftover rows likewise take the top part of the middle row's cells.
                        Texturer.blit(texture, 0, pHeight, pWidth, mDiffY, expandedTexture, 0, pHeight + rHeight / pHeight * pHeight);
                        Texturer.blit(texture, pWidth * 2, pHeight, pWidth, mDiffY, expandedTexture, expandedTexture.width - pWidth, pHeight + rHeight / pHeight * pHeight);

                        for (int i = 0; i < rWidth / pWidth; i++)
                        {
                            Texturer.blit(texture, pWidth, pHeight, pWidth, mDiffY, expandedTexture, pWidth + i * pWidth, pHeight + rHeight / pHeight * pHeight);
                        }
                    }

                    // middle part
                    for (int y = 0; y < rHeight / pHeight; y++)
                    {
                        for (int x = 0; x < rWidth / pWidth; x++)
                        {
                            Texturer.blit(texture, pWidth, pHeight, pWidth, pHeight, expandedTexture, pWidth + x * pWidth, pHeight + y * pHeight);
                        }
                    }

                    // lower right corner (diff)
                    if (mDiffX > 0 && mDiffY > 0)
                    {
                        // The corner where both leftovers meet is filled once from the centre
                        // cell.
                        Texturer.blit(texture, pWidth, pHeight, mDiffX, mDiffY, expandedTexture, pWidth + rWidth / pWidth * pWidth, pHeight + rHeight / pHeight * pHeight);
                    }

                    // None of the blits above apply their changes; the stretched texture is
                    // uploaded once here.
                    expandedTexture.Apply();

                    return expandedTexture;
                }
                else if (width > 0)
                {
                    // Width only: the full source height is kept and only columns are sliced. For
                    // a 30-pixel source and width 95, pWidth is 10 and rWidth 75, giving 7 middle
                    // tiles at x 10 to 70, a 5-pixel leftover at 80 and the right cap at 85.
                    if (width < 2 * texture.width / 3)
                    {
                        width = 2 * texture.width / 3;
                    }

                    height = texture.height;

                    Texture2D expandedTexture = createTexture(width, height, false);

                    int pWidth = texture.width / 3;
                    int rWidth = width - 2 * pWidth;

                    int mDiffX = expandedTexture.width % pWidth;

                    // left part
                    Texturer.blit(texture, 0, 0, pWidth, height, expandedTexture, 0, 0);

                    // right part
                    Texturer.blit(texture, pWidth * 2, 0, pWidth, height, expandedTexture, expandedTexture.width - pWidth, 0);

                    // middle part
                    for (int x = 0; x < rWidth / pWidth; x++)
                    {
                        Texturer.blit(texture, pWidth, 0, pWidth, height, expandedTexture, pWidth + x * pWidth, 0);
                    }

                    // middle mask part
                    if (mDiffX > 0)
                    {
                        Texturer.blit(texture, pWidth, 0, mDiffX, height, expandedTexture, pWidth + rWidth / pWidth * pWidth, 0);
                    }

                    expandedTexture.Apply();

                    return expandedTexture;
                }
                else if (height > 0)
                {
                    // Height only: the same scheme turned on its side, slicing rows and keeping
                    // the full source width.
                    width = texture.width;

                    if (height < 2 * texture.height / 3)
                    {
                        height = 2 * texture.height / 3;
                    }

                    Texture2D expandedTexture = createTexture(width, height, false);

                    int pHeight = texture.height / 3;
                    int rHeight = height - 2 * pHeight;

                    int mDiffY = expandedTexture.height % pHeight;

                    // upper part
                    Texturer.blit(texture, 0, 0, width, pHeight, expandedTexture, 0, 0);

                    // lower part
                    Texturer.blit(texture, 0, pHeight * 2, width, pHeight, expandedTexture, 0, expandedTexture.height - pHeight);

                    // middle part
                    for (int y = 0; y < rHeight / pHeight; y++)
                    {
                        Texturer.blit(texture, 0, pHeight, width, pHeight, expandedTexture, 0, pHeight + y * pHeight);
                    }

                    // middle mask part
                    if (mDiffY > 0)
                    {
                        Texturer.blit(texture, 0, pHeight, width, mDiffY, expandedTexture, 0, pHeight + rHeight / pHeight * pHeight);
                    }

                    expandedTexture.Apply();

                    return expandedTexture;
                }
            }

            return texture;
        }

        /* clears whole texture */
        public static void clearTexture(Texture2D texture, bool apply = false)
        {
            // Transparent fill over the whole texture.
            fillRect(texture, 0, 0, texture.width, texture.height, Color.clear, apply);
        }

        /* clears rect inside texture */
        public static void clearRect(Texture2D texture, int x, int y, int w, int h, bool apply = false)
        {
            fillRect(texture, x, y, w, h, Color.clear, apply);
        }

        /* draws rect inside texture */
        public static void fillRect(Texture2D texture, int x, int y, int w, int h, Color color, bool apply = false)
        {
            Color[] texturePixels = texture.GetPixels();

            for (int yPos = 0; yPos < h; yPos++)
            {
                for (int xPos = 0; xPos < w; xPos++)
                {
                    // Rows are flipped so y counts from the top; no clipping is done, so the rect
                    // has to lie inside the texture.
                    texturePixels[(texture.height - y - yPos - 1) * texture.width + (x + xPos)] = color;
                }
            }

            texture.SetPixels(texturePixels);

            if (apply)
            {
                texture.Apply();
            }
        }

        /* draws texture to texture at a certain position */
        public static void blit(Texture2D src, int sx, int sy, int w, int h, Texture2D dst, int dx, int dy, bool apply = false)
        {
            // Both full pixel arrays are read and written on every call, so the cost grows with
            // the texture sizes and not just with w x h.
            Color[] srcPixels = src.GetPixels();
            Color[] dstPixels = dst.GetPixels();

            for (int yPos = 0; yPos < h; yPos++)
            {
                for (int xPos = 0; xPos < w; xPos++)
                {
                    Color pixel = srcPixels[(src.height - sy - yPos - 1) * src.width + (sx + xPos)];
                    // Alpha-blends the source over the destination, weighted by the source alpha:
                    // alpha 1 replaces the pixel and 0 leaves it, while 0.5 over a clear pixel
                    // yields half the colour and alpha 0.25.
                    Color dstPixel = Color.Lerp(dstPixels[(dst.height - dy - yPos - 1) * dst.width + (dx + xPos)], pixel, pixel.a / 1.0f);
                    dstPixels[(dst.height - dy - yPos - 1) * dst.width + (dx + xPos)] = dstPixel;
                }
            }

            dst.SetPixels(dstPixels);

            if (apply)
            {
                dst.Apply();
            }
        }

        /* draws texture to texture at a certain position while colourising greyscale pixels */
        public static void blit(Texture2D src, int sx, int sy, int w, int h, Texture2D dst, int dx, int dy, Color tintColor, bool apply = false)
        {
            Color[] srcPixels = src.GetPixels();
            Color[] dstPixels = dst.GetPixels();

            // Tolerance for treating a pixel as grey.
            float threshold = 0.03f;

            for (int yPos = 0; yPos < h; yPos++)
            {
                for (int xPos = 0; xPos < w; xPos++)
                {
                    Color pixel = srcPixels[(src.height - sy - yPos - 1) * src.width + (sx + xPos)];

                    float minGS = pixel.r - threshold;
                    float maxGS = pixel.r + threshold;

                    // Only near-grey pixels, whose green and blue lie within 0.03 of red, are
                    // multiplied by the tint: (0.5, 0.52, 0.49) is tinted, while (0.5, 0.6, 0.5)
                    // keeps its colour. Alpha is never tinted.
                    if (pixel.g >= minGS && pixel.g <= maxGS && pixel.b >= minGS && pixel.b <= maxGS)
                    {
                        pixel.r *= tintColor.r;
                        pixel.g *= tintColor.g;
                        pixel.b *= tintColor.b;
                    }

                    Color dstPixel = Color.Lerp(dstPixels[(dst.height - dy - yPos - 1) * dst.width + (dx + xPos)], pixel, pixel.a / 1.0f);
                    dstPixels[(dst.height - dy - yPos - 1) * dst.width + (dx + xPos)] = dstPixel;
                }
            }

            dst.SetPixels(dstPixels);

            if (apply)
            {
                dst.Apply();
            }
        }

        /* @return texture containing glow */
        public static Texture2D createGlowTexture(Texture2D src, int glowSize, bool hilite, bool apply = false)
        {
            // just for safety
            if (src != null)
            {
                int w = src.width;
                int h = src.height;

                // create greyscale version of texture and apply it to both glow and temp texture
                Texture2D temp = createTexture(w, h, Color.black, false);
                
                for (int i = 0; i < h; i++)
                {
                    for (int j = 0; j < w; j++)
                    {
                        // Each pixel's alpha becomes an opaque grey level, so solid areas turn
                        // white and transparent ones black.
                        float A = src.GetPixel(j, i).a;
                        temp.SetPixel(j, i, new Color(A, A, A, 1.0f));
                    }
                }
                
                // create texture the glow is rendered to
                Texture2D glow = new Texture2D(w, h);

                // initially render greyscale version of texture to glow texture
                // (needed for filling the inner parts of the source texture)
                Texturer.blit(temp, 0, 0, w, h, glow, 0, 0);

                // render glow
                for (int k = 0; k < glowSize; k++)
                {
                    for (int i = 0; i < h; i++)
                    {
                        for (int j = 0; j < w; j++)
                        {
                            // Fully white pixels, the solid interior, are kept; every other pixel
                            // becomes the 3x3 average of the previous pass, so each pass spreads
                            // the glow about one pixel further.
                            if (temp.GetPixel(j, i).r == 1.0f)
                            {
                                glow.SetPixel(j, i, temp.GetPixel(j, i));
                            }
                            else
                            {
                                glow.SetPixel(j, i, getBlurredPixel(temp, j, i));
                            }
                        }
                    }

                    // blit back to temp texture in order to edit previously edited texture
                    if (k < glowSize - 1)
                    {
                        // temp is opaque and averaged pixels stay opaque, so this blit copies glow
                        // over temp exactly and the next pass blurs the last result.
                        Texturer.blit(glow, 0, 0, w, h, temp, 0, 0);
                    }
                }

                // highlight pixels near the light source
                if (hilite)
                {
                    for (int i = 0; i < h; i++)
                    {
                        for (int j = 0; j < w; j++)
                        {
                            float r = glow.GetPixel(j, i).r;
                            float A = glow.GetPixel(j, i).a;

                            if (r > 0.0f && r < 1.0f)
                            {
                                // Partly lit pixels are brightened by half and capped at 1, so 0.4
                                // becomes 0.6 and 0.8 becomes 1.0; pure black and pure white are
                                // left alone.
                                float pr = r * 1.5f < 1.0f ? r * 1.5f : 1.0f;
                                glow.SetPixel(j, i, new Color(pr, pr, pr, A));
                            }
                        }
                    }
                }

                if (apply)
                {
                    glow.Apply();
                }

                // Only the work texture is destroyed; the returned glow texture stays alive.
                MonoBehaviour.DestroyImmediate(temp);

                return glow;
            }
            
            // A null source gives null, not an empty texture.
            return null;
        }

        /* @return pixel nearest to (x, y) */
        private static Color getNearestPixel(Texture2D src, int x, int y)
        {
            // Out-of-range coordinates are clamped to the nearest edge, so (-1, 5) reads (0, 5)
            // and border pixels are repeated.
            x = (x < 0) ? 0 : (x >= src.width) ? (src.width - 1) : x;
            y = (y < 0) ? 0 : (y >= src.height) ? (src.height - 1) : y;

            return src.GetPixel(x, y);
        }

        /* @return blurred pixel at (x, y) */
        private static Color getBlurredPixel(Texture2D src, int x, int y)
        {
            float r = 0.0f;
            float g = 0.0f;
            float b = 0.0f;
            float a = 0.0f;

            // using uniform kernel
            for (int i = y - 1; i <= y + 1; i++)
            {
                for (int j = x - 1; j <= x + 1; j++)
                {
                    Color pixel = getNearestPixel(src, j, i);
                    r += pixel.r; g += pixel.g; b += pixel.b; a += pixel.a;
                }
            }

            // Each channel is the plain mean of the 3x3 neighbourhood, with border pixels counted
            // through the clamp.
            return new Color(r / 9, g / 9, b / 9, a / 9);
        }

        /* @return list of edge positions */
        public static List<Position> getEdgePositions(Texture2D src, float threshold = 0.02f)
        {
            List<Position> edgePositions = new List<Position>();

            // just for safety
            if (src != null)
            {
                for (int y = 0; y < src.height; y++)
                {
                    for (int x = 0; x < src.width; x++)
                    {
                        // Keeps pixels whose red value lies strictly between threshold and 1 -
                        // threshold, which is 0.02 to 0.98 by default, the graded band of a glow.
                        // Positions use GetPixel's bottom-up y.
                        if (src.GetPixel(x, y).r > threshold && src.GetPixel(x, y).r < 1.0f - threshold)
                        {
                            edgePositions.Add(new Position(x, y));
                        }
                    }
                }
            }

            // The list is empty when src is null or no pixel falls in the band.
            return edgePositions;
        }

        /* @return whether texture was successfully saved as PNG image */
        public static bool savePNG(string file, Texture2D texture)
        {
            // just for safety
            if (texture != null)
            {
                // Writes only when the texture is non-null; the result tells whether it was written.
                return FileManager.writeBinaryFile(file, texture.EncodeToPNG());
            }

            return false;
        }
    }
}
