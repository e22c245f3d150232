using System;
using Xamarin.Forms;

namespace Velromex.HpApp.Views
{
    /// <summary>
    /// Layout class for positioning an image in the center of the available space. Also downsizes the image if it doesn't fit.
    /// </summary>
    public class CenteredImageLayout : Layout<Image>
    {
        /// <summary>
        /// Callback for laying out children.
        /// </summary>
        /// <param name="x">The x-coordinate of the region available for child positioning.</param>
        /// <param name="y">The y-coordinate of the region available for child positioning.</param>
        /// <param name="width">The width of the region available for child positioning.</param>
        /// <param name="height">The height of the region available for child positioning.</param>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Every child is centred in the same region, so several images would overlap.
            foreach (Image child in Children)
            {
                // Minimum space and an image source are required to relayout.
                if (width > 0 && height > 0 && child.Source != null)
                {
                    // Can't see any other way to get the intrinsic size to check if the image fits.
                    SizeRequest imageSize = child.Measure(Double.PositiveInfinity, Double.PositiveInfinity);
                    child.Measure(width, height);
                    double widthRatio = imageSize.Request.Width / width;
                    double heightRatio = imageSize.Request.Height / height;
                    double actualWidth, actualHeight;
                    // Shrink only when the image reaches or exceeds the space in at least one
                    // dimension. Otherwise it keeps its natural size.
                    if (widthRatio >= 1 || heightRatio >= 1)
                    {
                        // Scaling by the larger ratio makes the tighter side fill the space
                        // exactly and keeps proportions. For example, a 400x200 image in a 200x200
                        // space gives ratios 2 and 1, so it becomes 200x100.
                        if (widthRatio > heightRatio)
                        {
                            actualWidth = width;
                            actualHeight = imageSize.Request.Height / widthRatio;
                        }
                        else
                        {
                            actualWidth = imageSize.Request.Width / heightRatio;
                            actualHeight = height;
                        }
                    }
                    else
                    {
                        actualWidth = imageSize.Request.Width;
                        actualHeight = imageSize.Request.Height;
                    }
                    // Half the leftover space goes on each side. The 200x100 example lands at (0,
                    // 50) from the region's origin.
                    child.Layout(new Rectangle(x + (width - actualWidth) / 2, y + (height - actualHeight) / 2, actualWidth, actualHeight));
                }
            }
        }
    }
}
