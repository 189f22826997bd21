/*
 * Renders signature text in handwriting fonts to PNG bytes, and maps the SignatureFont and
 * SignatureColor choices to asset paths, font names, Android colours and RGB triples. Both
 * GetTextImageAsync overloads build a Paint from GetFontColor and GetTextTypeface inside Task.Run
 * and encode it through BitmapUtil.GetBytes. One overload sizes the bitmap around a given text
 * size, while the other fits the text into a fixed box through GetTextSize. Unknown fonts fall
 * back to the default typeface, and unknown colours to lf_black.
 */
using Android.Content;
using Android.Graphics;
using System.Threading.Tasks;
using AndroidX.Core.Content;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Droid;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;

namespace Obnevio.Mobile.Droid.Util
{
	public static class FontUtil
    {
		/// <summary>
		/// Keeps the caller's text size and grows the image to fit the text, with at least
		/// minImageWidth of width.
		/// </summary>
		public static Task<byte[]> GetTextImageAsync(Context context, string text, SignatureFont font, 
                                              SignatureColor color, float textSize, int minImageWidth)
        {
            return Task.Run(() =>
            {
                // Set up typeface and color settings.
                var paint = new Paint
                {
                    Color = GetFontColor(color, context),
                    TextSize = textSize
                };
                paint.SetStyle(Paint.Style.Fill);
                paint.SetTypeface(GetTextTypeface(font, context));

                // Calculate size requirement for text image.
                Rect bounds = new Rect();
                paint.GetTextBounds(text, 0, text.Length, bounds);
                // Text bounds of 120x30 with minImageWidth 200 give a 200-pixel width.
                var imageWidth = System.Math.Max(bounds.Width(), minImageWidth);
                // Three times the text height, so that example yields a 200x90 bitmap.
                var imageHeight = bounds.Height() * 3;

                // Write text to a countinaer with sufficient width and height.
                var b = Bitmap.CreateBitmap(imageWidth, imageHeight, Bitmap.Config.Argb8888);
                var c = new Canvas(b);
                // Centres the bounds box: left = (200-120)/2 = 40, top = (90-30)/2 = 30.
                int left = (imageWidth - bounds.Width()) / 2;
                int top = (imageHeight - bounds.Height()) / 2;
                // DrawText takes y as the baseline, so top places the baseline rather than the top
                // edge of the glyphs.
                c.DrawText(text, left, top, paint);

                return BitmapUtil.GetBytes(b, Bitmap.CompressFormat.Png);
            });
        }

        /// <summary>
        /// Keeps the box size fixed and fits the text to it. The float width and height are
        /// truncated to int.
        /// </summary>
        public static Task<byte[]> GetTextImageAsync(Context context, string text, SignatureFont font,
                                                     SignatureColor color, float width, float height)
        {
            return Task.Run(() =>
            {
                var paint = GetTextPaint(GetFontColor(color, context), GetTextTypeface(font, context));
                Rect bounds = new Rect();
                // Changes paint.TextSize in place, so the bounds measured next reflect the fitted
                // size.
                GetTextSize(text, (int) width, (int) height, paint);
                paint.GetTextBounds(text, 0, text.Length, bounds);
                
                // Bitmap and canvas are disposed once the PNG bytes have been produced.
                using (Bitmap b = Bitmap.CreateBitmap((int)width, (int)height,
                                                            Bitmap.Config.Argb8888))
                {
                    using (Canvas c = new Canvas(b))
                    {
                        // Shifting by the negative bounds origin puts the top-left of the text at
                        // the bitmap's corner. Top is negative above the baseline, so -Top moves
                        // the baseline down into view.
                        c.DrawText(text, -bounds.Left, -bounds.Top, paint);
                        return BitmapUtil.GetBytes(b, Bitmap.CompressFormat.Png);
                    }
                }
            });
        }

        public static Paint GetTextPaint(Color color, Typeface typeface, float textSize = 60f)
        {
            // Anti-aliased paint with linear text scaling. The default size of 60 is replaced by
            // GetTextSize in the box overload.
            var paint = new Paint(PaintFlags.AntiAlias | PaintFlags.LinearText)
            {
                Color = color,
                TextSize = textSize
            };
            paint.SetStyle(Paint.Style.Fill);
            paint.SetTypeface(typeface);
            return paint;
        }

        /// <summary>
        /// Grows the size from 1 until the width or height reaches the limit, then steps back by
        /// one. It stays at size 1 or more even if nothing fits, and text whose bounds stay zero
        /// stops after the first size.
        /// </summary>
        public static void GetTextSize(string text, int width, int height, Paint paint)
        {
            int textWidth, textHeight;
            int fontSize = 1;
            Rect bounds = new Rect();
            do
            {
                // The post-increment sets the current size and then advances it, so sizes 1, 2, 3
                // and so on are tried.
                paint.TextSize = fontSize++;
                paint.GetTextBounds(text, 0, text.Length, bounds);
                textWidth = bounds.Width();
                textHeight = bounds.Height();
            } while (textWidth < width && textHeight < height && (textWidth > 0 || textHeight > 0));
            // If height first reaches a 50-pixel box at size 24, the loop exits with 24 and this
            // leaves 23.
            paint.TextSize = paint.TextSize - 1;
        }

        private static IMvxAndroidCurrentTopActivity AndroidCurrentTopActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

        /// <summary>
        /// Paths are relative to the app's assets, as used by Typeface.CreateFromAsset; any other
        /// font gives null.
        /// </summary>
        public static string GetFontAssetPath(SignatureFont font)
        {
            switch (font)
            {
                case SignatureFont.AlexBrush:
                    return "Fonts/AlexBrush-Regular.ttf";
                case SignatureFont.Dashley:
                    return "Fonts/Dashley.ttf";
                case SignatureFont.Graziano:
                    return "Fonts/Graziano.ttf";
                case SignatureFont.Kristi:
                    return "Fonts/Kristi.ttf";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each name matches its asset file name without the .ttf extension; other fonts give null.
        /// </summary>
        public static string GetFontName(SignatureFont font)
        {
            switch (font)
            {
                case SignatureFont.AlexBrush:
                {
                    return "AlexBrush-Regular";
                }
                case SignatureFont.Dashley:
                {
                    return "Dashley";
                }
                case SignatureFont.Graziano:
                {
                    return "Graziano";
                }
                case SignatureFont.Kristi:
                {
                    return "Kristi";
                }
                default:
                {
                    return null;
                }
            }
        }

        public static Color GetFontColor(SignatureColor color, Context context)
        {
            // Blue and Red read lf_blue and lf_red from the app resources. Black and any other
            // value use lf_black.
            switch (color)
            {
                case SignatureColor.Blue:
                    return new Color(ContextCompat.GetColor(context, Resource.Color.lf_blue));
                case SignatureColor.Red:
                    return new Color(ContextCompat.GetColor(context, Resource.Color.lf_red));
                case SignatureColor.Black:
                    return new Color(ContextCompat.GetColor(context, Resource.Color.lf_black));
                default:
                    return new Color(ContextCompat.GetColor(context, Resource.Color.lf_black));
            }
        }

        public static Tuple<int, int, int> GetTextRGB(SignatureColor color)
        {
            // Fixed triples kept apart from the colour resources. Any value other than Blue or Red
            // gives 85, 85, 85.
            switch (color)
            {
                case SignatureColor.Blue:
                {
                    // Corresponds to lf_blue.
                    return new Tuple<int, int, int>(32, 105, 167);
                }
                case SignatureColor.Red:
                {
                    // Corresponds to lf_red.
                    return new Tuple<int, int, int>(200, 74, 54);
                }
                case SignatureColor.Black:
                default:
                {
                    // Corresponds to black.
                    return new Tuple<int, int, int>(85, 85, 85);
                }
            }
        }

        public static Typeface GetTextTypeface(SignatureFont font, Context context)
        {
            var assetPath = GetFontAssetPath(font);
            // A null or empty path, meaning an unknown font, gives the default typeface. Otherwise
            // a typeface is loaded from the assets on every call.
            if (string.IsNullOrEmpty(assetPath))
            {
                return Typeface.Default;
            }
            else
            {
                return Typeface.CreateFromAsset(context.Assets, assetPath);
            }
        }
	}
}
