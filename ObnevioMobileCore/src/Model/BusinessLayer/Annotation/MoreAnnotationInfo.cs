/*
 * Holds the detail of each annotation kind in classes derived from a base whose helpers read and
 * write public properties by name through reflection, plus a lookup from line style to a shared
 * double array. The block, callout, line and vector classes compute a bounding rectangle of their
 * geometry; ApplyTranslate moves that geometry and adds the move to TranslateX and TranslateY, and
 * each Translate setter passes the difference from the recorded total, so assigning Translate sets
 * the total rather than adding. Callout and line keep extra totals for moving one part. The
 * callout's bounding computation also sets Boundaries and BasePoint, so read them after it.
 */
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    // C# data structure for lineStyle
    public class LinePattern
    {
        /// <summary>
        /// These arrays are static and shared: GetPattern hands out the same instance on every
        /// call, so a caller that changes an element changes that style's pattern for every later
        /// caller.
        /// </summary>
        static private double[] _pattern0 = null;
        static private double[] _pattern1 = new double[] { 15, 4, 15, 4 };
        static private double[] _pattern2 = new double[] { 4, 15, 4, 15 };
        static private double[] _pattern3 = new double[] { 15, 4, 4, 4 };
        static private double[] _pattern4 = new double[] { 15, 4, 4, 4, 4, 4 };
        static private double[] _pattern5 = null;
        static private double[] _pattern6 = null;
        static private double[] _pattern7 = null;
        static private double[] _pattern8 = null;
        static private double[] _pattern9 = new double[] { 12, 12 };

        /// <summary>
        /// Solid, Dashed5, Dashed6, Cloud1 and Cloud2 map to fields that hold null, and any value
        /// the switch does not list falls through to null as well, so callers must handle null;
        /// only Dashed1 to Dashed4 and Border yield an array.
        /// </summary>
        public static double[] GetPattern(AnnotationLineStyle style)
        {
            switch (style)
            {
                case AnnotationLineStyle.Solid: return _pattern0;
                case AnnotationLineStyle.Dashed1: return _pattern1;
                case AnnotationLineStyle.Dashed2: return _pattern2;
                case AnnotationLineStyle.Dashed3: return _pattern3;
                case AnnotationLineStyle.Dashed4: return _pattern4;
                case AnnotationLineStyle.Dashed5: return _pattern5;
                case AnnotationLineStyle.Dashed6: return _pattern6;
                case AnnotationLineStyle.Cloud1: return _pattern7;
                case AnnotationLineStyle.Cloud2: return _pattern8;
                case AnnotationLineStyle.Border: return _pattern9;
            }
            return null;
        }
    }

    /// <summary>
    /// Base of the per-kind detail classes; its helpers let code pick a property by a string name
    /// at runtime instead of by a compiled member access.
    /// </summary>
    public abstract class MoreAnnotationInfo
    {
        /// <summary>
        /// The lookup runs on the runtime type, so subclass properties are found, but it is
        /// case-sensitive and covers public properties only: public fields such as NaturalHeight,
        /// TextSize, or LineStyle on the line, rectangle and textbox classes return null, as does
        /// an unknown name. Computed getters run, so "Translate" yields a new PointInfo each time.
        /// </summary>
        public virtual object GetPropertyValue(string name)
        {
            return this.GetType().GetProperty(name)?.GetValue(this);
        }

        /// <summary>
        /// An unknown name or a type that does not match is ignored without error, so the caller
        /// cannot tell whether the value was stored. value must not be null, because its GetType()
        /// is called.
        /// </summary>
        public virtual void SetPropertyValue(string name, Object value)
        {
            var info = this.GetType().GetProperty(name);

            if (info != null)
            {
                // The types must be exactly equal: a boxed long for an int property, or an
                // instance of a subclass for a property typed as its base, is dropped.
                if (info.PropertyType == value.GetType())
                {
                    // SetValue runs the property's setter, so writing Translate, RectTranslate,
                    // BeginTranslate or EndTranslate this way moves geometry; a property with no
                    // setter, such as SetPointsString, makes SetValue throw.
                    info.SetValue(this, value);
                }
            }
        }
    }

    /// <summary>
    /// Attachment detail: a file name, MIME type, local path and a position on the page, with no
    /// geometry helpers.
    /// </summary>
    public class AttachmentAnnotationInfo : MoreAnnotationInfo, IAnnotationMoreInfoHasFilename
    {
        public string Filename { get; set; }

        public string MimeType { get; set; }

        public PointInfo Position { get; set; }

        public string LocalPath { get; set; }
    }

    /// <summary>
    /// Obnevio Bitmap annotation
    /// </summary>
    public class BitmapAnnotationInfo : MoreAnnotationInfo, IAnnotationMoreInfoHasOpacity
    {
        /// <summary>
        /// Naturalized Height of yellow rectangle
        /// </summary>
        public int NaturalHeight;
        /// <summary>
        /// Naturalized width of yellow rectangle
        /// </summary>
        public int NaturalWidth;

        /// <summary>
        /// Rotation of annotation
        /// </summary>
        public int Rotation { get; set; }

        /// <summary>
        /// Rectangle of yellow rectangle
        /// </summary>
        public RectangleInfo Rectangle { get; set; }

        /// <summary>
        /// Opacity of annotation
        /// </summary>
        public int Opacity { get; set; }
    }

    /// <summary>
    /// Obnevio Block out annotation
    /// </summary>
    public class BlockAnnotationInfo : MoreAnnotationInfo
    {
        /// <summary>
        /// Public fields rather than properties, so the reflection helpers of the base class cannot
        /// read or write them; the geometry below is kept in Rectangles instead.
        /// </summary>
        public int textStartPos;
        public int textEndPos;
        public bool hasTextPos;
        public bool hasRectangles;
        /// <summary>
        /// Index of direction available for annotation
        /// </summary>
        public int Direction { get; set; }
        /// <summary>
        /// Color of annotation
        /// </summary>
        public int Color { get; set; }
        /// <summary>
        /// Rectangles of black area
        /// </summary>
        public RectangleInfo[] Rectangles { get; set; }

        /// <summary>
        /// Bounding box of all Rectangles; a null or empty array gives a default-constructed
        /// RectangleInfo rather than null, unlike the vector class.
        /// </summary>
        public RectangleInfo GetCroppingRectangle()
        {
            if (Rectangles == null)
            {
                return new RectangleInfo();
            }
            if (Rectangles.Length == 0)
            {
                return new RectangleInfo();
            }
            // Seeded from the first rectangle, so the loop's first pass compares it with itself
            // and changes nothing; a null element makes the access throw.
            int minLeft = Rectangles[0].Left;
            int maxRight = Rectangles[0].Right;
            int minTop = Rectangles[0].Top;
            int maxBottom = Rectangles[0].Bottom;
            foreach (var rect in Rectangles)
            {
                if (rect.Left < minLeft)
                {
                    minLeft = rect.Left;
                }
                if (rect.Right > maxRight)
                {
                    maxRight = rect.Right;
                }
                if (rect.Top < minTop)
                {
                    minTop = rect.Top;
                }
                if (rect.Bottom > maxBottom)
                {
                    maxBottom = rect.Bottom;
                }
            }
            // Example: rectangles (left 10, top 20, right 30, bottom 40) and (5, 25, 50, 35) give
            // left 5, top 20, right 50, bottom 40.
            return new RectangleInfo(minLeft, minTop, maxRight, maxBottom);
        }

        /// <summary>
        /// Moves every rectangle in place, so any other holder of the same RectangleInfo objects
        /// sees the move; Rectangles must not be null. The move is then added to the running
        /// totals.
        /// </summary>
        public void ApplyTranslate(int translateX, int translateY)
        {
            foreach (RectangleInfo rect in Rectangles)
            {
                rect.Left += translateX;
                rect.Right += translateX;
                rect.Top += translateY;
                rect.Bottom += translateY;
            }
            TranslateX += translateX;
            TranslateY += translateY;
        }

        /// <summary>
        /// The getter builds the total from TranslateX and TranslateY. The setter moves by the
        /// difference, so assigning sets the total: with totals (10, 0), assigning (25, 5) calls
        /// ApplyTranslate(15, 5) and the totals become (25, 5).
        /// </summary>
        public PointInfo Translate
        {
            get
            {
                return new PointInfo(TranslateX, TranslateY);
            }

            set
            {
                ApplyTranslate(value.X - TranslateX, value.Y - TranslateY);
            }
        }

        /// <summary>
        /// Changing TranslateX or TranslateY directly records an offset without moving any
        /// rectangle, which changes how far the next Translate assignment moves.
        /// </summary>
        public int TranslateX { get; set; }

        public int TranslateY { get; set; }
    }

    /// <summary>
    /// Obnevio Callout annotation
    /// </summary>
    public class CalloutAnnotationInfo : MoreAnnotationInfo, IAnnotationMoreInfoHasText, IAnnotationMoreInfoHasOpacity
    {
        /// <summary>
        /// Starts as four zeros and is written only by GetCroppingRectangle, at the indices marked
        /// there; the entries for one axis keep their earlier values when the focus lies within the
        /// rectangle on that axis. It and TextSize are fields, out of reach of the base class
        /// helpers.
        /// </summary>
        public int[] Boundaries = new int[4];
        public int TextSize;

        /// <summary>
        /// Index of direction available for annotation
        /// </summary>
        public int Direction { get; set; }
        /// <summary>
        /// Position of focus point of arrow
        /// </summary>
        public PointInfo FocusPosition { get; set; }
        /// <summary>
        /// Arrow ending style
        /// </summary>
        public AnnotationLineEnding FocusStyle { get; set; }
        /// <summary>
        /// Color of filling in annotation
        /// </summary>
        public int FillColor { get; set; }
        /// <summary>
        /// Color of line in annotation
        /// </summary>
        public int LineColor { get; set; }
        /// <summary>
        /// Linestyle of annotation
        /// </summary>
        public AnnotationLineStyle LineStyle { get; set; }
        /// <summary>
        /// Thickness of line of annotation
        /// </summary>
        public int Thickness { get; set; }
        /// <summary>
        /// Opacity of annotation
        /// </summary>
        public int Opacity { get; set; }
        /// <summary>
        /// Text in annotation
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Rectangle of annotation
        /// </summary>
        public RectangleInfo Rectangle { get; set; }
        /// <summary>
        /// The base point of callout annotation
        /// </summary>
        public CalloutBasePoint BasePoint { get; set; }
        /// <summary>
        /// The position of text triggered
        /// </summary>
        public bool Triggerd { get; set; }

        /// <summary>
        /// Grows Rectangle to take in FocusPosition, and as a side effect writes Boundaries with
        /// how far the focus sticks out and sets BasePoint to the side the focus lies on. Rectangle
        /// and FocusPosition must both be set.
        /// </summary>
        public RectangleInfo GetCroppingRectangle()
        {
            int minLeft = Rectangle.Left;
            int maxRight = Rectangle.Right;
            int minTop = Rectangle.Top;
            int maxBottom = Rectangle.Bottom;
            int gravityX = 0;
            int gravityY = 0;

            // Comparisons are strict, so a focus exactly on an edge counts as inside on that axis
            // and leaves gravity at 0. Only one branch per axis can run, since left is not greater
            // than right.
            if (FocusPosition.X < minLeft)
            {
                gravityX = -1;
                Boundaries[0] = (minLeft - FocusPosition.X); //left
                Boundaries[2] = 0; //right
                minLeft = FocusPosition.X;
            }
            if (FocusPosition.X > maxRight)
            {
                gravityX = 1;
                Boundaries[0] = 0; //left
                Boundaries[2] = (FocusPosition.X - maxRight); //right
                maxRight = FocusPosition.X;
            }
            if (FocusPosition.Y < minTop)
            {
                gravityY = -1;
                Boundaries[1] = (minTop - FocusPosition.Y); //top
                Boundaries[3] = 0; //bottom
                minTop = FocusPosition.Y;
            }
            if (FocusPosition.Y > maxBottom)
            {
                gravityY = 1;
                Boundaries[1] = 0; //top
                Boundaries[3] = (FocusPosition.Y - maxBottom); //bottom
                maxBottom = FocusPosition.Y;
            }

            // Each gravity is -1, 0 or 1 per axis, so the nine pairs map to the eight compass
            // sides plus Wrong.
            switch (gravityX)
            {
                case -1:
                    switch (gravityY)
                    {
                        case -1:
                            BasePoint = CalloutBasePoint.UpLeft;
                            break;
                        case 0:
                            BasePoint = CalloutBasePoint.Left;
                            break;
                        case 1:
                            BasePoint = CalloutBasePoint.DownLeft;
                            break;
                    }
                    break;
                case 0:
                    switch (gravityY)
                    {
                        case -1:
                            BasePoint = CalloutBasePoint.Up;
                            break;
                        case 0:
                            // Reached when the focus lies inside the rectangle or on its edge on
                            // both axes.
                            BasePoint = CalloutBasePoint.Wrong;
                            break;
                        case 1:
                            BasePoint = CalloutBasePoint.Down;
                            break;
                    }
                    break;
                case 1:
                    switch (gravityY)
                    {
                        case -1:
                            BasePoint = CalloutBasePoint.UpRight;
                            break;
                        case 0:
                            BasePoint = CalloutBasePoint.Right;
                            break;
                        default: //1
                            BasePoint = CalloutBasePoint.DownRight;
                            break;
                    }
                    break;
            }
            // Example: Rectangle (left 100, top 100, right 200, bottom 150) with focus (50, 180)
            // gives gravity (-1, 1), Boundaries [50, 0, 0, 30], BasePoint DownLeft, and the result
            // (50, 100, 200, 180).
            return new RectangleInfo(minLeft, minTop, maxRight, maxBottom);
        }

        /// <summary>
        /// Moves the whole callout. Rectangle is replaced by a new instance, so other holders of
        /// the old one keep the old position, while FocusPosition is changed in place.
        /// RectTranslate and EndTranslate totals are not touched.
        /// </summary>
        public void ApplyTranslate(int translateX, int translateY)
        {
            int left = Rectangle.Left + translateX;
            int right = Rectangle.Right + translateX;
            int top = Rectangle.Top + translateY;
            int bottom = Rectangle.Bottom + translateY;
            Rectangle = new RectangleInfo(left, top, right, bottom);
            FocusPosition.X += translateX;
            FocusPosition.Y += translateY;
            TranslateX += translateX;
            TranslateY += translateY;
        }


        /// <summary>
        /// Setter moves by the difference from the recorded total, as in the block class; only
        /// ApplyTranslate, not the rectangle-only or focus-only moves, changes this total.
        /// </summary>
        public PointInfo Translate
        {
            get
            {
                return new PointInfo(TranslateX, TranslateY);
            }

            set
            {
                ApplyTranslate(value.X - TranslateX, value.Y - TranslateY);
            }
        }

        public int TranslateX { get; set; }

        public int TranslateY { get; set; }

        /// <summary>
        /// Moves only the rectangle and leaves the focus where it is. Unlike ApplyTranslate it
        /// changes the existing RectangleInfo in place, so other holders of that object see the
        /// move.
        /// </summary>
        public void RectApplyTranslate(int translateX, int translateY)
        {

            Rectangle.Left += translateX;
            Rectangle.Right += translateX;
            Rectangle.Top += translateY;
            Rectangle.Bottom += translateY;
            RectTranslateX += translateX;
            RectTranslateY += translateY;
        }

        /// <summary>
        /// Setter moves the rectangle by the difference from RectTranslateX and RectTranslateY, so
        /// assigning sets that total, not adds to it.
        /// </summary>
        public PointInfo RectTranslate
        {
            get
            {
                return new PointInfo(RectTranslateX, RectTranslateY);
            }

            set
            {
                RectApplyTranslate(value.X - RectTranslateX, value.Y - RectTranslateY);
            }
        }

        public int RectTranslateX { get; set; }

        public int RectTranslateY { get; set; }

        /// <summary>
        /// Moves only the focus point, in place, leaving the rectangle; its total is kept apart
        /// from TranslateX and RectTranslateX.
        /// </summary>
        public void EndApplyTranslate(int translateX, int translateY)
        {
            FocusPosition.X += translateX;
            FocusPosition.Y += translateY;
            EndTranslateX += translateX;
            EndTranslateY += translateY;
        }

        public PointInfo EndTranslate
        {
            get
            {
                return new PointInfo(EndTranslateX, EndTranslateY);
            }
            set
            {
                EndApplyTranslate(value.X - EndTranslateX, value.Y - EndTranslateY);
            }
        }

        public int EndTranslateX { get; set; }

        public int EndTranslateY { get; set; }
    }


    /// <summary>
    /// Obnevio Line annotation
    /// </summary>
    public class LineAnnotationInfo : MoreAnnotationInfo, IAnnotationMoreInfoHasOpacity
    {
        /// <summary>
        /// Arrow starting ending style
        /// </summary>
        public AnnotationLineEnding BeginStyle;
        /// <summary>
        /// Arrow ending ending style
        /// </summary>
        public AnnotationLineEnding EndStyle;

        /// <summary>
        /// A field here, unlike the callout's LineStyle property, so the base class helpers cannot
        /// reach it.
        /// </summary>
        public AnnotationLineStyle LineStyle;
        /// <summary>
        /// Position of starting arrow
        /// </summary>
        public PointInfo BeginPosition { get; set; }
        /// <summary>
        /// Position of ending arrow
        /// </summary>
        public PointInfo EndPosition { get; set; }
        /// <summary>
        /// Color of annotation
        /// </summary>
        public int Color { get; set; }
        /// <summary>
        /// Thickness of annotation line
        /// </summary>
        public int Thickness { get; set; }
        /// <summary>
        /// Opacity of annotation
        /// </summary>
        public int Opacity { get; set; }

        public int FillColor { get; set; }
        /// <summary>
        /// The position of text triggered
        /// </summary>
        public bool Triggerd { get; set; }

        /// <summary>
        /// Bounding box of the two endpoints; both must be set.
        /// </summary>
        public RectangleInfo GetCroppingRectangle()
        {
            int minLeft = BeginPosition.X;
            int maxRight = BeginPosition.X;
            int minTop = BeginPosition.Y;
            int maxBottom = BeginPosition.Y;

            // With two points, one comparison per axis decides which point gives each edge; on a
            // tie the else branch assigns the same value.
            if (EndPosition.X < minLeft)
            {
                minLeft = EndPosition.X;
            }
            else
            {
                maxRight = EndPosition.X;
            }
            if (EndPosition.Y < minTop)
            {
                minTop = EndPosition.Y;
            }
            else
            {
                maxBottom = EndPosition.Y;
            }
            // Example: begin (40, 10) and end (15, 30) give left 15, top 10, right 40, bottom 30.
            return new RectangleInfo(minLeft, minTop, maxRight, maxBottom);
        }

        /// <summary>
        /// Moves both endpoints in place; BeginTranslate and EndTranslate totals are not touched.
        /// </summary>
        public void ApplyTranslate(int translateX, int translateY)
        {
            BeginPosition.X += translateX;
            BeginPosition.Y += translateY;
            EndPosition.X += translateX;
            EndPosition.Y += translateY;
            TranslateX += translateX;
            TranslateY += translateY;
        }

        public PointInfo Translate
        {
            get
            {
                return new PointInfo(TranslateX, TranslateY);
            }

            set
            {
                ApplyTranslate(value.X - TranslateX, value.Y - TranslateY);
            }
        }

        public int TranslateX { get; set; }

        public int TranslateY { get; set; }

        /// <summary>
        /// Moves only the begin point, in place, and adds to a total kept apart from TranslateX.
        /// </summary>
        public void BeginApplyTranslate(int translateX, int translateY)
        {
            BeginPosition.X += translateX;
            BeginPosition.Y += translateY;
            BeginTranslateX += translateX;
            BeginTranslateY += translateY;
        }

        /// <summary>
        /// Example: with begin totals (0, 0), assigning (4, -2) moves the begin point by (4, -2);
        /// assigning (4, -2) again moves nothing.
        /// </summary>
        public PointInfo BeginTranslate
        {
            get
            {
                return new PointInfo(BeginTranslateX, BeginTranslateY);
            }

            set
            {
                BeginApplyTranslate(value.X - BeginTranslateX, value.Y - BeginTranslateY);
            }
        }

        public int BeginTranslateX { get; set; }

        public int BeginTranslateY { get; set; }


        /// <summary>
        /// Moves only the end point, in place, and adds to a total kept apart from TranslateX.
        /// </summary>
        public void EndApplyTranslate(int translateX, int translateY)
        {
            EndPosition.X += translateX;
            EndPosition.Y += translateY;
            EndTranslateX += translateX;
            EndTranslateY += translateY;
        }

        public PointInfo EndTranslate
        {
            get
            {
                return new PointInfo(EndTranslateX, EndTranslateY);
            }

            set
            {
                EndApplyTranslate(value.X - EndTranslateX, value.Y - EndTranslateY);
            }
        }

        public int EndTranslateX { get; set; }

        public int EndTranslateY { get; set; }
    }

    /// <summary>
    /// Obnevio Rectangle annotation
    /// </summary>
    public class RectangleAnnotationInfo : MoreAnnotationInfo, IAnnotationMoreInfoHasOpacity
    {
        /// <summary>
        /// BoxStyle and LineStyle are fields, so the base class helpers cannot read or write them;
        /// this class has no geometry helpers.
        /// </summary>
        public AnnotationBoxStyle BoxStyle;
        public AnnotationLineStyle LineStyle;

        public int FillColor { get; set; }

        public int LineColor { get; set; }

        public int Thickness { get; set; }

        public int Opacity { get; set; }

        public RectangleInfo Rectangle { get; set; }
    }

    /// <summary>
    /// Stamp detail; here NaturalHeight and NaturalWidth are properties, unlike the fields of the
    /// same names in the bitmap class.
    /// </summary>
    public class StampAnnotationInfo : MoreAnnotationInfo, IAnnotationMoreInfoHasOpacity
    {
        /// <summary>
        /// Stamp text color
        /// </summary>
        public int Color { get; set; }

        /// <summary>
        /// Rectangle of rubber stamp
        /// </summary>
        public RectangleInfo Rectangle { get; set; }

        /// <summary>
        /// Rotation of stamp
        /// </summary>
        public int Rotation { get; set; }

        /// <summary>
        /// Indicate the stamp is common stamp or not
        /// </summary>
        public bool IsCommon { get; set; }

        /// <summary>
        /// Indicate the stamp is personal stamp or not
        /// </summary>
        public bool IsPersonal { get; set; }

        /// <summary>
        /// Id of stamp
        /// </summary>
        public string StampID { get; set; }

        /// <summary>
        /// Name of stamp
        /// </summary>
        public string StampName { get; set; }

        /// <summary>
        /// Opacity of stamp
        /// </summary>
        public int Opacity { get; set; }

        /// <summary>
        /// Original height of rubber stamp
        /// </summary>
        public int NaturalHeight { get; set; }

        /// <summary>
        /// Original width of rubber stamp
        /// </summary>
        public int NaturalWidth { get; set; }
    }

    /// <summary>
    /// Obnevio sticky annotation
    /// </summary>
    public class StickyNoteAnnotationInfo : MoreAnnotationInfo, IAnnotationMoreInfoHasText
    {
        /// <summary>
        /// Text of sticky note
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Color of sticky note
        /// </summary>
        public int Color { get; set; }
        /// <summary>
        /// Position of sticky note
        /// </summary>
        public PointInfo Position { get; set; }
        /// <summary>
        /// Index of available direction option for annotation
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Indication of if the annotation has annotation history
        /// </summary>
        public bool KeepHistory { get; set; }
    }

    /// <summary>
    /// Text box detail; its geometry is a single Rectangle with no bounding or move helpers.
    /// </summary>
    public class TextboxAnnotationInfo : MoreAnnotationInfo, IAnnotationMoreInfoHasText, IAnnotationMoreInfoHasOpacity
    {
        /// <summary>
        /// LineStyle and TextSize are fields, so they are out of reach of the base class helpers.
        /// </summary>
        public AnnotationLineStyle LineStyle;

        public int TextSize;

        /// <summary>
        /// Index of direction available for annotation
        /// </summary>
        public int Direction { get; set; }
        /// <summary>
        /// Text in annotation
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Color of filling in annotation
        /// </summary>
        public int FillColor { get; set; }
        /// <summary>
        /// Color of line in annotation
        /// </summary>
        public int LineColor { get; set; }
        /// <summary>
        /// Thickness of line of annotation
        /// </summary>
        public int Thickness { get; set; }
        /// <summary>
        /// Opacity of annotation
        /// </summary>
        public int Opacity { get; set; }
        /// <summary>
        /// Rectangle of annotation
        /// </summary>
        public RectangleInfo Rectangle { get; set; }
    }

    /// <summary>
    /// Freehand detail built from a list of points, some of which may be null.
    /// </summary>
    public class VectorAnnotationInfo : MoreAnnotationInfo, IAnnotationMoreInfoHasOpacity
    {

        public int Color { get; set; }

        public AnnotationLineStyle LineStyle { get; set; }

        public int Thickness { get; set; }

        public int Opacity { get; set; }

        public PointInfo[] Points { get; set; }

        public int FillColor { get; set; }

        public AnnotationFillStyle FillStyle { get; set; }

        /// <summary>
        /// Bounding box of Points; null or empty Points give null rather than an empty rectangle.
        /// </summary>
        public RectangleInfo GetCroppingRectangle()
        {

            if (Points != null)
            {
                if (Points.Length != 0)
                {
                    int minLeft = Points[0].X;
                    int maxRight = Points[0].X;
                    int minTop = Points[0].Y;
                    int maxBottom = Points[0].Y;

                    // The first point seeds the box and must not be null; later null entries are
                    // skipped.
                    for (int i = 1; i < Points.Length; i++)
                    {
                        if (Points[i] != null)
                        {
                            if (Points[i].X < minLeft)
                            {
                                minLeft = Points[i].X;
                            }
                            if (Points[i].X > maxRight)
                            {
                                maxRight = Points[i].X;
                            }
                            if (Points[i].Y < minTop)
                            {
                                minTop = Points[i].Y;
                            }
                            if (Points[i].Y > maxBottom)
                            {
                                maxBottom = Points[i].Y;
                            }
                        }
                    }
                    // Example: points (3, 8), null, (10, 2) give left 3, top 2, right 10, bottom
                    // 8.
                    return new RectangleInfo(minLeft, minTop, maxRight, maxBottom);
                }
            }

            return null;
        }

        /// <summary>
        /// Moves each non-null point in place; Points must not be null. The move is then added to
        /// the totals.
        /// </summary>
        public void ApplyTranslate(int translateX, int translateY)
        {

            foreach (PointInfo point in Points)
            {
                if (point != null)
                {
                    point.X += translateX;
                    point.Y += translateY;
                }
            }

            TranslateX += translateX;
            TranslateY += translateY;
        }

        /// <summary>
        /// Setter moves by the difference from the recorded total, so assigning sets the total
        /// rather than adding to it.
        /// </summary>
        public PointInfo Translate
        {
            get
            {
                return new PointInfo(TranslateX, TranslateY);
            }

            set
            {
                ApplyTranslate(value.X - TranslateX, value.Y - TranslateY);
            }
        }

        public int TranslateX { get; set; }

        public int TranslateY { get; set; }

        /// <summary>
        /// Function that converts Points to string for update to save edit
        /// </summary>
        public string SetPointsString
        {
            // Writes each point as "X,Y;" in array order, a null point as "0;", and gives an empty
            // string when Points is null; example: [(3, 8), null, (10, 2)] gives "3,8;0;10,2;".
            get
            {
                var builder = new System.Text.StringBuilder();
                if (Points != null)
                {
                    foreach (PointInfo point in Points)
                    {
                        if (point == null)
                        {
                            // This entry has no comma, so a reader of the string meets entries of
                            // two shapes.
                            builder.Append("0;");
                        }
                        else
                        {
                            builder.Append($"{point.X},{point.Y};");
                        }
                    }
                }
                return builder.ToString();
            }
        }
    }
}
