// Part of the repository server stand-in: page thumbnails (GetThumbnailHandler.ashx) and tiles
// (ImportandExport.ashx/GetTileData) cut and scaled from the page image with SkiaSharp, and the
// pictures of stamps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using SkiaSharp;

namespace RepositoryServer
{
    public class ImagingArea : IArea
    {
        public void Register(Server server)
        {
            server.MobileRaw("GetThumbnailHandler.ashx/WriteThumbnailData", call =>
            {
                var entry = DocumentArea.Document(call, "docID");
                var page = DocumentArea.PageAt(entry, call.Arg("pageNum", 1));
                int w = Math.Max(1, call.Arg("w", 250)), h = Math.Max(1, call.Arg("h", 250));
                using (var image = Imaging.Render(entry, page, call.Arg("annotation", 0) != 0, Excluded(call)))
                {
                    float scale = Math.Min(1f, Math.Min((float)w / image.Width, (float)h / image.Height));
                    call.ReplyBytes(Imaging.Png(image, SKRectI.Create(0, 0, image.Width, image.Height), scale), "image/png");
                }
            });
            server.MobileRaw("ImportandExport.ashx/GetTileData", call =>
            {
                var entry = DocumentArea.Document(call, "id");
                var page = DocumentArea.PageAt(entry, call.Arg("pagenum", 1));
                float scale = Math.Max(1, call.Arg("scale", 100)) / 100f;
                int width = Math.Max(1, call.Arg("width", 320)), height = Math.Max(1, call.Arg("height", 480));
                using (var image = Imaging.Render(entry, page, call.Arg("annotation", 0) != 0, Excluded(call)))
                {
                    // The tile is column x, row y of the page scaled by scale, cut at the page's edge.
                    int scaledWidth = (int)Math.Ceiling(image.Width * scale), scaledHeight = (int)Math.Ceiling(image.Height * scale);
                    var tile = SKRectI.Intersect(SKRectI.Create(call.Arg<int>("x") * width, call.Arg<int>("y") * height, width, height), SKRectI.Create(0, 0, scaledWidth, scaledHeight));
                    if (tile.IsEmpty)
                        throw new ServerException("The tile lies outside the page.", 0, status: 404);
                    var source = SKRectI.Create((int)(tile.Left / scale), (int)(tile.Top / scale), Math.Max(1, (int)Math.Round(tile.Width / scale)), Math.Max(1, (int)Math.Round(tile.Height / scale)));
                    source = SKRectI.Intersect(source, SKRectI.Create(0, 0, image.Width, image.Height));
                    call.ReplyBytes(Imaging.Png(image, source, scale, tile.Width, tile.Height), "image/png");
                }
            });
        }

        /// <summary>The annotation types the client draws itself ("exanno").</summary>
        private static HashSet<AnnotationType> Excluded(Call call)
        {
            return new HashSet<AnnotationType>(call.Arg<AnnotationType[]>("exanno", new AnnotationType[0]));
        }
    }

    public static class Imaging
    {
        /// <summary>
        /// The page as shown: its image (a white page when it has none) turned by its rotation,
        /// with the annotations burnt in when asked (all but the excluded types).
        /// </summary>
        public static SKBitmap Render(Entry entry, Page page, bool annotations, HashSet<AnnotationType> excluded)
        {
            var source = page.Image != null ? SKBitmap.Decode(page.Image) : null;
            if (source == null)
            {
                source = new SKBitmap(Math.Max(1, page.Width), Math.Max(1, page.Height));
                source.Erase(SKColors.White);
            }
            if (annotations)
            {
                using (var canvas = new SKCanvas(source))
                {
                    foreach (var annotation in entry.Annotations.Where(a => a.PageId == page.Id && !excluded.Contains(a.Type)))
                        Burn(canvas, annotation);
                }
            }
            int turn = ((page.Rotation % 360) + 360) % 360;
            if (turn == 0)
                return source;
            bool swap = turn % 180 != 0;
            var turned = new SKBitmap(swap ? source.Height : source.Width, swap ? source.Width : source.Height);
            using (var canvas = new SKCanvas(turned))
            {
                canvas.Translate(turned.Width / 2f, turned.Height / 2f);
                canvas.RotateDegrees(turn);
                canvas.Translate(-source.Width / 2f, -source.Height / 2f);
                canvas.DrawBitmap(source, 0, 0);
            }
            source.Dispose();
            return turned;
        }

        /// <summary>Draws the marks of an annotation on the unturned page.</summary>
        private static void Burn(SKCanvas canvas, PageAnnotation annotation)
        {
            var more = annotation.MoreInfo;
            var color = Color((int?)more["Color"] ?? 0);
            using (var paint = new SKPaint { Color = color, IsAntialias = true })
            {
                switch (annotation.Type)
                {
                    case AnnotationType.Redaction:
                    case AnnotationType.Highlight:
                        paint.Color = annotation.Type == AnnotationType.Redaction ? SKColors.Black : color.WithAlpha(96);
                        foreach (var r in (more["Rectangles"] as JArray ?? new JArray()).OfType<JObject>())
                            canvas.DrawRect(new SKRect((int)r["Left"], (int)r["Top"], (int)r["Right"], (int)r["Bottom"]), paint);
                        break;
                    case AnnotationType.FreeHand:
                        paint.Style = SKPaintStyle.Stroke;
                        paint.StrokeWidth = (int?)more["Thickness"] ?? 1;
                        var points = (more["Points"] as JArray ?? new JArray()).Select(p => new SKPoint((int)p["X"], (int)p["Y"])).ToArray();
                        for (int i = 1; i < points.Length; i++)
                            canvas.DrawLine(points[i - 1], points[i], paint);
                        break;
                }
            }
        }

        /// <summary>The client's colour int (0xRRGGBB) as a Skia colour.</summary>
        public static SKColor Color(int rgb)
        {
            return new SKColor((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
        }

        /// <summary>The source part of the image scaled by scale (or to the given size), as PNG.</summary>
        public static byte[] Png(SKBitmap image, SKRectI source, float scale, int width = 0, int height = 0)
        {
            width = width > 0 ? width : Math.Max(1, (int)Math.Round(source.Width * scale));
            height = height > 0 ? height : Math.Max(1, (int)Math.Round(source.Height * scale));
            using (var target = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(target))
            using (var paint = new SKPaint { IsAntialias = true })
            {
                canvas.Clear(SKColors.White);
                canvas.DrawBitmap(image, source, SKRect.Create(0, 0, width, height), paint);
                using (var data = target.Encode(SKEncodedImageFormat.Png, 100))
                    return data.ToArray();
            }
        }

        /// <summary>The picture of a stamp: its name framed in its colour (red by default), turned.</summary>
        public static byte[] StampImage(string name, int color, int rotation)
        {
            var ink = color == 0 ? SKColors.Red : Color(color);
            using (var font = new SKFont(SKTypeface.Default, 32))
            using (var paint = new SKPaint { Color = ink, IsAntialias = true })
            {
                float textWidth = font.MeasureText(name ?? "");
                int width = (int)Math.Ceiling(textWidth) + 24, height = 56;
                bool swap = ((rotation % 180) + 180) % 180 != 0;
                using (var target = new SKBitmap(swap ? height : width, swap ? width : height))
                using (var canvas = new SKCanvas(target))
                {
                    canvas.Clear(SKColors.Transparent);
                    canvas.Translate(target.Width / 2f, target.Height / 2f);
                    canvas.RotateDegrees(rotation);
                    canvas.Translate(-width / 2f, -height / 2f);
                    paint.Style = SKPaintStyle.Stroke;
                    paint.StrokeWidth = 3;
                    canvas.DrawRect(2, 2, width - 4, height - 4, paint);
                    paint.Style = SKPaintStyle.Fill;
                    canvas.DrawText(name ?? "", 12, 40, font, paint);
                    using (var data = target.Encode(SKEncodedImageFormat.Png, 100))
                        return data.ToArray();
                }
            }
        }
    }
}
