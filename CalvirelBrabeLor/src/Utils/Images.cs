using System;
using Calvirel.BrabeLor.Common;

namespace Calvirel.BrabeLor.Utils
{
    public static class Images
    {
        /// <summary>
        /// Reads an image's size; on failure width and height are left as they are.
        /// </summary>
        public static void GetImageSize(string path, ref int width, ref int height)
        {
            try
            {
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(path))
                {
                    width = image.Width;
                    height = image.Height;
                }
            }
            catch (Exception e)
            {
                Trace.Warning("Cannot read the image size of " + path, e);
            }
        }

        /// <summary>
        /// The top-left position that centres an image of that size in the video frame.
        /// </summary>
        public static void GetCenterPosition(int width, int height, ref int centerX, ref int centerY)
        {
            centerX = (Constants.VIDEOWIDTH - width) / 2;
            centerY = (Constants.VIDEOHEIGHT - height) / 2;
        }
    }
}
