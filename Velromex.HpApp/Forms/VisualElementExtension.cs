/*
 * Gives a visual element's bottom and right edges as position plus size, in the same coordinates
 * as its X and Y.
 */
using System;
namespace Velromex.Forms
{
	public static class VisualElementExtension
	{
		public static double Bottom(this Xamarin.Forms.VisualElement view)
		{
			if (view == null){
				throw new ArgumentNullException();
			}
			return view.Y + view.Height;
		}
		public static double Right(this Xamarin.Forms.VisualElement view)
		{
			if (view == null){
				throw new ArgumentNullException();
			}
			return view.X + view.Width;
		}
	}
}
