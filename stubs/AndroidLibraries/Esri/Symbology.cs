// Stands in for Esri.ArcGISRuntime.Symbology (ArcGIS Runtime SDK for .NET): the symbols graphics are
// drawn with, as plain values (nothing is drawn here).
using System;
using Esri.ArcGISRuntime.UI;

namespace Esri.ArcGISRuntime.Symbology
{
    /// <summary>Any symbol.</summary>
    public abstract class Symbol
    {
    }

    public enum SimpleLineSymbolStyle
    {
        Solid = 0,
        Dash = 1,
        Null = 2,
    }

    public enum SimpleFillSymbolStyle
    {
        Solid = 0,
        Null = 1,
    }

    public class SimpleLineSymbol : Symbol
    {
        public SimpleLineSymbol(SimpleLineSymbolStyle style, System.Drawing.Color color, double width)
        {
            Style = style;
            Color = color;
            Width = width;
        }

        public SimpleLineSymbolStyle Style { get; set; }

        public System.Drawing.Color Color { get; set; }

        public double Width { get; set; }
    }

    public class SimpleFillSymbol : Symbol
    {
        public SimpleFillSymbol(SimpleFillSymbolStyle style, System.Drawing.Color color, SimpleLineSymbol outline)
        {
            Style = style;
            Color = color;
            Outline = outline;
        }

        public SimpleFillSymbolStyle Style { get; set; }

        public System.Drawing.Color Color { get; set; }

        public SimpleLineSymbol Outline { get; set; }
    }

    /// <summary>A marker drawn as a picture; sizes and offsets are in device-independent pixels.</summary>
    public class PictureMarkerSymbol : Symbol
    {
        public PictureMarkerSymbol(RuntimeImage image)
        {
            Image = image ?? throw new ArgumentNullException(nameof(image));
        }

        public RuntimeImage Image { get; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double OffsetX { get; set; }

        public double OffsetY { get; set; }
    }
}
