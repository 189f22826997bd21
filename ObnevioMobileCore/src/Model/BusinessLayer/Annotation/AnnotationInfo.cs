using System;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network.Document;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// Identity for equality and hashing is the combination of ID, Type, Page, PageID and
    /// DocumentId. Every other property, including MoreInfoObject and the change history, is
    /// ignored by ==, Equals and GetHashCode.
    /// </summary>
    public class AnnotationInfo : UpdatableObject
    {
        /// <summary>
        /// Backing fields for IsNew and IsSelected, whose setters raise a change notification on
        /// every assignment, even when the value is unchanged.
        /// </summary>
        private bool _isNew;
        private bool _isSelected;

        /// <summary>
        /// Returns the instance itself; HasStickyNoteHistory reads Type through it.
        /// </summary>
        public AnnotationInfo ThisInfo { get { return this; } }

        public int ID { get; set; }

        public AnnotationType Type { get; set; }

        public string Comment { get; set; }

        public string CreatorName { get; set; }

        /// <summary>
        /// Nullable, so null is a third state distinct from true and false; nothing in this class
        /// reads it.
        /// </summary>
        public bool? IsCreator { get; set; }

        public DateTime Created { get; set; }
        /// <summary>
        /// LastModifiedDateTime is preferred for display, and LastModified is the preformatted text
        /// that LastModifiedToLocalTime falls back to when the DateTime is null. LastModifiedTicks
        /// is only copied by Clone here.
        /// </summary>
        public DateTime? LastModifiedDateTime { get; set; }
        public string LastModified { get; set; }
        public long LastModifiedTicks { get; set; }

        /// <summary>
        /// Protected and Private are independent flags. SetPrivate, SetProtected and SetPublic keep
        /// at most one of them true and record both as one undo step. RestrictionText lets Private
        /// win if both are set.
        /// </summary>
        public bool Protected { get; set; }

        public bool Private { get; set; }

        /// <summary>
        /// Raw JSON payload. Clone deep-copies it through the JObject copy constructor, so edits to
        /// a clone's JSON don't reach the source.
        /// </summary>
        public JObject MoreInfo { get; set; }

        /// <summary>
        /// Typed, type-specific details such as sticky note, stamp, vector, block, callout or line
        /// data. Any property name not found on AnnotationInfo itself is read and written here by
        /// the reflection helpers, and the Apply* methods call into it directly.
        /// </summary>
        public MoreAnnotationInfo MoreInfoObject { get; set; }

        public bool UserCanChange { get; set; }

        public int ZOrder { get; set; }
        /// <summary>
        /// Page and PageID both take part in equality and hashing.
        /// </summary>
        public int Page { get; set; }
        public string PageID { get; set; }

        /// <summary>
        /// DocumentId also keys the file cache requests made by DownloadAttachment and is part of
        /// equality.
        /// </summary>
        public int DocumentId { get; set; }

        /// <summary>
        /// Annotation reason.
        /// </summary>
        public int AnnotationReasonID { get; set; }
        /// <summary>
        /// Display text for the reason. HasReason tests AnnotationReasonID against 0 instead, so an
        /// ID of 0 means no reason regardless of this text.
        /// </summary>
        public string AnnotationReason { get; set; }

        #region Runtime Properties

        /// <summary>
        /// Flags an annotation that exists only locally. Redoing a Create group sets it, undoing
        /// one clears it, and RevertAll returns early while it is true.
        /// </summary>
        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                _isNew = value;
                OnPropertyChanged("IsNew", true);
            }
        }

        public string UnsavedAnnotationString { get { return Strings.UI_UNSAVED_ANNOTATION; } }

        /// <summary>
        /// Set by Delete and by redoing a Remove group; cleared by undoing one, by ClearChanges and
        /// by RevertAll. Unlike IsNew, it raises no notification.
        /// </summary>
        public bool IsDeleted { get; set; } = false;

        public string CreatorPrompt => Strings.UI_CREATOR;

        public string ReasonPrompt => Strings.UI_ANNOTATION_REASON;

        public string CreatedPrompt => Strings.UI_CREATED;

        /// <summary>
        /// Resolves the date formatter from the IoC container on every read. ToLocalTime treats a
        /// Created value of Unspecified kind as UTC and leaves a Local one unchanged.
        /// </summary>
        public string CreatedLocalTime => MvvmCross.Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(Created.ToLocalTime());

        public string ModifiedPrompt => Strings.UI_MODIFIED;

        /// <summary>
        /// Comparing a nullable with a DateTime yields false when LastModifiedDateTime is null, so
        /// a missing modification time makes this true. It is false only when both times are equal.
        /// </summary>
        public bool ShowModified => LastModifiedDateTime == Created ? false : true;

        /// <summary>
        /// Prefers the formatted local form of LastModifiedDateTime and otherwise returns the
        /// LastModified string as given, which may be null.
        /// </summary>
        public string LastModifiedToLocalTime
        {
            get
            {
                if (LastModifiedDateTime.HasValue)
                {
                    return MvvmCross.Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(LastModifiedDateTime.Value.ToLocalTime());
                }

                return LastModified;
            }
        }

        /// <summary>
        /// True only when MoreInfoObject carries text and that text is not blank.
        /// </summary>
        public bool HasText { get { return MoreInfoObject is IAnnotationMoreInfoHasText && !string.IsNullOrWhiteSpace(MoreInfoString); } }

        public string TextPrompt => Strings.UI_TEXT;

        /// <summary>
        /// Empty when MoreInfoObject is null or has no text support; otherwise the text as stored,
        /// which can itself be null.
        /// </summary>
        public string MoreInfoString
        {
            get
            {
                IAnnotationMoreInfoHasText hasText = MoreInfoObject as IAnnotationMoreInfoHasText;

                if (hasText == null)
                {
                    return string.Empty;
                }
                return hasText.Text;
            }
        }

        public bool HasComment => !string.IsNullOrWhiteSpace(Comment);

        public bool HasReason => AnnotationReasonID != 0;

        public string CommentPrompt => Strings.UI_COMMENT;

        public bool HasRestriction { get { return Private || Protected; } }

        public string RestrictionPrompt => Strings.UI_RESTRICTION;

        /// <summary>
        /// Always true, so the metadata section is offered for every annotation.
        /// </summary>
        public bool HasMetadata { get { return true; } }

        public string Metadata => Strings.UI_METADATA;

        /// <summary>
        /// Requires both the sticky note type and the history add-on flag from user settings, which
        /// is resolved from the IoC container on each read.
        /// </summary>
        public bool HasStickyNoteHistory
        {
            get
            {
                return ThisInfo.Type == AnnotationType.Note && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportStickyNoteHistory;
            }
        }

        public string StickyNoteHistory => Strings.UI_STICKY_NOTE_HISTORY;

        /// <summary>
        /// Private is checked first, so an annotation flagged both ways shows as private; with
        /// neither flag the result is the empty string.
        /// </summary>
        public string RestrictionText
        {
            get
            {
                if (Private)
                {
                    return Strings.UI_PRIVATE;
                }
                else if (Protected)
                {
                    return Strings.UI_PROTECTED;
                }

                return "";
            }
        }

        public bool HasFilename => MoreInfoObject is IAnnotationMoreInfoHasFilename && !string.IsNullOrWhiteSpace(FilenameString);

        public string FilenamePrompt => Strings.UI_FILE_NAME;

        public string FilenameString
        {
            get
            {
                IAnnotationMoreInfoHasFilename hasFilename = MoreInfoObject as IAnnotationMoreInfoHasFilename;
                if (hasFilename == null)
                {
                    return string.Empty;
                }
                return hasFilename.Filename;
            }
        }

        /// <summary>
        /// Each read builds a new command. Invoking it calls ShowMetadataAction with this instance
        /// and does nothing while the action is null. ShowStickyNoteHistoryCommand below works the
        /// same way with its own action.
        /// </summary>
        public ICommand ShowMetadataCommand => new MvxCommand(
            () =>
            {
                ShowMetadataAction?.Invoke(this);
            });

        public ICommand ShowStickyNoteHistoryCommand => new MvxCommand(
            () =>
            {
                ShowStickyNoteHistoryAction?.Invoke(this);
            });

        /// <summary>
        /// Assigned from outside to handle the two commands above; Clone does not copy them.
        /// </summary>
        public Action<AnnotationInfo> ShowMetadataAction { get; set; }

        public Action<AnnotationInfo> ShowStickyNoteHistoryAction { get; set; }

        #endregion;

        #region Object properties and methods

        /// <summary>
        /// Builds a detached copy that is equal under == because it keeps ID, Type, Page, PageID
        /// and DocumentId. Only the initializer's properties are copied; others such as
        /// AnnotationReasonID, IsCreator, LastModifiedDateTime, the runtime flags, the change
        /// stacks and the actions keep their defaults.
        /// </summary>
        public AnnotationInfo Clone()
        {
            AnnotationInfo info = new AnnotationInfo
            {
                ID = this.ID,
                Type = this.Type,
                Comment = this.Comment,
                CreatorName = this.CreatorName,
                Created = this.Created,
                LastModified = this.LastModified,
                LastModifiedTicks = this.LastModifiedTicks,
                Protected = this.Protected,
                Private = this.Private,
                MoreInfo = this.MoreInfo != null ? new JObject(this.MoreInfo) : null,
                UserCanChange = this.UserCanChange,
                ZOrder = this.ZOrder,
                Page = this.Page,
                PageID = this.PageID,
                DocumentId = this.DocumentId,
            };

            // MoreInfoObject is rebuilt only for sticky note, stamp and vector details, each as
            // exactly that class with the listed fields; any other details type leaves the copy's
            // MoreInfoObject null. Points and rectangles get new instances, so moving the copy
            // can't move the source.
            StickyNoteAnnotationInfo stickyNote = MoreInfoObject as StickyNoteAnnotationInfo;
            if (stickyNote != null)
            {
                info.MoreInfoObject = new StickyNoteAnnotationInfo
                {
                    Text = stickyNote.Text,
                    Color = stickyNote.Color,
                    Position = stickyNote.Position != null ? new PointInfo(stickyNote.Position.X, stickyNote.Position.Y) : null,
                    Index = stickyNote.Index
                };
            }

            StampAnnotationInfo stamp = MoreInfoObject as StampAnnotationInfo;
            if (stamp != null)
            {
                info.MoreInfoObject = new StampAnnotationInfo
                {
                    Color = stamp.Color,
                    Rectangle = stamp.Rectangle != null ? new RectangleInfo(stamp.Rectangle.Left, stamp.Rectangle.Top, stamp.Rectangle.Right, stamp.Rectangle.Bottom) : null,
                    Rotation = stamp.Rotation,
                    IsCommon = stamp.IsCommon,
                    IsPersonal = stamp.IsPersonal,
                    StampID = stamp.StampID,
                    StampName = stamp.StampName,
                    Opacity = stamp.Opacity,
                    NaturalHeight = stamp.NaturalHeight,
                    NaturalWidth = stamp.NaturalWidth
                };
            }

            VectorAnnotationInfo vector = MoreInfoObject as VectorAnnotationInfo;
            if (vector != null)
            {
                VectorAnnotationInfo newVector = new VectorAnnotationInfo
                {
                    Color = vector.Color,
                    LineStyle = vector.LineStyle,
                    Thickness = vector.Thickness,
                    Opacity = vector.Opacity,
                    FillColor = vector.FillColor
                };

                // Copies the points array slot by slot. A null array stays null and null slots
                // stay null, so the copy has the same length and gaps.
                if (vector.Points != null)
                {
                    newVector.Points = new PointInfo[vector.Points.Length];
                    for (int i = 0; i < vector.Points.Length; i++)
                    {
                        newVector.Points[i] = vector.Points[i] != null ? new PointInfo(vector.Points[i].X, vector.Points[i].Y) : null;
                    }
                }
                info.MoreInfoObject = newVector;
            }

            return info;
        }

        /// <summary>
        /// Maps Type to a localized label for display; types without a case give an empty string.
        /// </summary>
        public string TypeString
        {
            get
            {
                switch (Type)
                {
                    case AnnotationType.Highlight:
                        return Strings.UI_ANNOTATION_HIGHLIGHT;
                    case AnnotationType.Redaction:
                        return Strings.UI_ANNOTATION_REDACTION;
                    case AnnotationType.Strikeout:
                        return Strings.UI_ANNOTATION_STRIKEOUT;
                    case AnnotationType.Underline:
                        return Strings.UI_ANNOTATION_UNDERLINE;
                    case AnnotationType.Note:
                        return Strings.UI_ANNOTATION_STICKYNOTE;
                    case AnnotationType.Attachment:
                        return Strings.UI_ANNOTATION_ATTACHMENT;
                    case AnnotationType.TextBox:
                        return Strings.UI_ANNOTATION_TEXTBOX;
                    case AnnotationType.Bitmap:
                        return Strings.UI_ANNOTATION_BITMAP;
                    case AnnotationType.Line:
                        return Strings.UI_ANNOTATION_LINE;
                    case AnnotationType.Rectangle:
                        // Rectangle annotations split into three labels by BoxStyle, and anything
                        // other than Ellipse or RoundedRectangle gets the plain rectangle label.
                        // BoxStyle is read straight from the cast, so this branch expects
                        // MoreInfoObject to be a RectangleAnnotationInfo.
                        RectangleAnnotationInfo rectangle = MoreInfoObject as RectangleAnnotationInfo;
                        if (rectangle.BoxStyle == AnnotationBoxStyle.Ellipse)
                            return Strings.UI_ANNOTATION_ELLIPSE;
                        else if (rectangle.BoxStyle == AnnotationBoxStyle.RoundedRectangle)
                            return Strings.UI_ANNOTATION_ROUNDEDRECTANGLE;
                        else
                            return Strings.UI_ANNOTATION_RECTANGLE;
                    // Polyline annotations are labelled with the polygon string.
                    case AnnotationType.Polyline:
                        return Strings.UI_ANNOTATION_POLYGON;
                    case AnnotationType.FreeHand:
                        return Strings.UI_ANNOTATION_FREEHAND;
                    case AnnotationType.Callout:
                        return Strings.UI_ANNOTATION_CALLOUT;
                    case AnnotationType.Stamp:
                        return Strings.UI_ANNOTATION_STAMP;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Uses as, so a null or non-AnnotationInfo argument gives false. It compares the same five
        /// fields as == and GetHashCode.
        /// </summary>
        public override bool Equals(Object obj)
        {
            AnnotationInfo info = obj as AnnotationInfo;
            if (info == null)
            {
                return false;
            }
            return info.ID == ID && info.Type == Type && info.Page == Page && info.PageID == PageID && info.DocumentId == DocumentId;
        }

        /// <summary>
        /// Mixes the five identity fields into a running value by multiplying and XOR-ing.
        /// unchecked lets the multiplications wrap on overflow instead of throwing. Since * binds
        /// tighter than ^, each step is (hash * 16777619) ^ field.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
              return ((((((-2128831035 * 16777619) ^ ID.GetHashCode()) *
                        16777619 ^ Type.GetHashCode()) *
                      16777619 ^ Page.GetHashCode()) *
                    16777619 ^ PageID.GetHashCode()) *
                  16777619 ^ DocumentId.GetHashCode());
            }
        }

        /// <summary>
        /// Casting to object compares references and keeps these checks from calling this operator
        /// again. The same reference, including both null, is equal; exactly one null is unequal;
        /// otherwise the five identity fields decide.
        /// </summary>
        public static bool operator ==(AnnotationInfo info1, AnnotationInfo info2)
        {
            if ((object)info1 == (object)info2)
            {
                return true;
            }

            if ((object)info1 == null || (object)info2 == null)
            {
                return false;
            }
            return info1.ID == info2.ID && info1.Type == info2.Type && info1.Page == info2.Page && info1.PageID == info2.PageID && info1.DocumentId == info2.DocumentId;
        }

        /// <summary>
        /// Defined as the negation of ==, so the two operators can't disagree.
        /// </summary>
        public static bool operator !=(AnnotationInfo info1, AnnotationInfo info2)
        {
            return !(info1 == info2);
        }

        #endregion;

        #region Handle Annotations/UndoRedo

        /// <summary>
        /// Selection state for the UI; it takes no part in the change history.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected", true);
            }
        }

        /// <summary>
        /// Net change per property since the last baseline: OldValue is the value before the first
        /// recorded edit and NewValue the latest. Keyed by property name, plus the special keys
        /// Create and Remove. ChangeInfos reads it to build server entries.
        /// </summary>
        private Dictionary<string, AnnotationPropertyChange> accumulatedChanges = new Dictionary<string, AnnotationPropertyChange>();
        public Dictionary<string, AnnotationPropertyChange> AccumulatedChanges => accumulatedChanges;

        /// <summary>
        /// Turns AccumulatedChanges into flat server entries, one or more per key. Most keys pass
        /// through under their own name with NewValue. The cases below rename keys, split points
        /// into coordinates or format rectangles as semicolon-separated strings. An entry whose
        /// final value is null is left out.
        /// </summary>
        public AnnotationChangeInfo[] ChangeInfos
        {
            get
            {
                List<AnnotationChangeInfo> annotChanges = new List<AnnotationChangeInfo>();
                foreach (var change in AccumulatedChanges)
                {
                    // A moved point is sent as separate X and Y entries; for example, NewValue
                    // (15,17) gives X=15 and Y=17.
                    if (change.Key == "Position" && change.Value.NewValue is PointInfo)
                    {
                        annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "X", AnnValue = (change.Value.NewValue as PointInfo).X });
                        annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "Y", AnnValue = (change.Value.NewValue as PointInfo).Y });
                    }
                    else
                    {
                        string property = change.Key;
                        var value = change.Value.NewValue;

                        switch (change.Key)
                        {
                            // The Translate branches send the current geometry read from
                            // MoreInfoObject, not the change's own value. A line sends BeginX,
                            // BeginY and EndX here, and EndY through the common add at the end.
                            case "Translate":
                                if (Type == AnnotationType.Line)
                                {
                                    LineAnnotationInfo line = MoreInfoObject as LineAnnotationInfo;
                                    PointInfo begin = line.BeginPosition;
                                    PointInfo end = line.EndPosition;

                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "BeginX", AnnValue = begin.X });
                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "BeginY", AnnValue = begin.Y });
                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "EndX", AnnValue = end.X });
                                    property = "EndY";
                                    value = end.Y;
                                }
                                else if (Type == AnnotationType.Callout)
                                {
                                    // A callout sends its focus point, then its rectangle under
                                    // Position.
                                    CalloutAnnotationInfo callout = MoreInfoObject as CalloutAnnotationInfo;
                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "FocusX", AnnValue = callout.FocusPosition.X });
                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "FocusY", AnnValue = callout.FocusPosition.Y });
                                    property = "Position";
                                    value = callout.Rectangle;
                                }
                                else if (Type == AnnotationType.Strikeout)
                                {
                                    BlockAnnotationInfo block = MoreInfoObject as BlockAnnotationInfo;
                                    property = "EditRectangle";
                                    var blockrects = block.Rectangles;
                                    string re = "";

                                    // Rectangles are numbered from 1 and the loop stops at the
                                    // first null slot. Each rectangle becomes
                                    // "index;top;bottom;left;right" and is sent as its own
                                    // entry. For example, two rectangles give "1;0;10;0;5" and
                                    // "2;12;22;0;5"; the last one is left in value.
                                    for (int i = 0; i < blockrects.Length && blockrects[i] != null; i++)
                                    {
                                        string rect = (i + 1).ToString() + ";" + blockrects[i].Top.ToString() + ";" + blockrects[i].Bottom.ToString() + ";" + blockrects[i].Left.ToString() + ";" + blockrects[i].Right.ToString();
                                        if (re != "")
                                        {
                                            annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = property, AnnValue = re });
                                        }
                                        re = rect;
                                    }
                                    // With no rectangles, re stays empty. An empty string is not
                                    // null, so one EditRectangle entry with an empty value is
                                    // still sent.
                                    value = re;
                                }
                                else if (change.Value.NewValue is PointInfo)
                                {
                                    // Other types send the translated point as one string "X;Y",
                                    // for example "15;17".
                                    value = string.Format("{0};{1}", (change.Value.NewValue as PointInfo).X, (change.Value.NewValue as PointInfo).Y);
                                }
                                break;
                            // Begin and End translations of a line send all four end coordinates.
                            // For any other type the details are treated as a callout, and only
                            // FocusX and FocusY are sent.
                            case "BeginTranslate":
                            case "EndTranslate":
                                if (Type == AnnotationType.Line)
                                {
                                    LineAnnotationInfo line = MoreInfoObject as LineAnnotationInfo;
                                    PointInfo begin = line.BeginPosition;
                                    PointInfo end = line.EndPosition;

                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "BeginX", AnnValue = begin.X });
                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "BeginY", AnnValue = begin.Y });
                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "EndX", AnnValue = end.X });
                                    property = "EndY";
                                    value = end.Y;
                                }
                                else
                                {
                                    CalloutAnnotationInfo callout = MoreInfoObject as CalloutAnnotationInfo;
                                    PointInfo focus = callout.FocusPosition;
                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = "FocusX", AnnValue = callout.FocusPosition.X });
                                    property = "FocusY";
                                    value = callout.FocusPosition.Y;
                                }
                                break;
                            // Moving a callout's box sends the whole current rectangle under
                            // Position.
                            case "RectTranslate":
                                {
                                    property = "Position";
                                    value = (MoreInfoObject as CalloutAnnotationInfo).Rectangle;
                                }
                                break;
                            // For freehand, polyline and line types, Color keeps its name; every
                            // other type sends it as FillColor.
                            case "Color":
                                if (Type == AnnotationType.FreeHand || Type == AnnotationType.Polyline || Type == AnnotationType.Line) { }
                                else
                                    property = "FillColor";
                                break;
                            // LineColor becomes FillColor for polylines and lines and keeps its
                            // name otherwise.
                            case "LineColor":
                                if (Type == AnnotationType.Polyline || Type == AnnotationType.Line)
                                    property = "FillColor";
                                break;
                            case "Rectangle":
                                property = "Position";
                                break;
                            // Only the first rectangle is sent, prefixed with index 1, as
                            // "1;top;bottom;left;right".
                            case "Rectangles":
                                property = "EditRectangle";
                                RectangleInfo[] rectangles = value as RectangleInfo[];
                                value = "1;" + rectangles[0].Top.ToString() + ";"+ rectangles[0].Bottom.ToString() + ";" + rectangles[0].Left.ToString() +";"+ rectangles[0].Right.ToString();
                                break;
                            // Each rectangle becomes "top;bottom;left;right" with no index, under
                            // the AddRectangle name. All but the last are added in the loop and
                            // the last goes through the common add, so three rectangles give three
                            // entries. An empty array sets value to null, so nothing is sent.
                            case "AddRectangle":
                                for (int i = 0; i < (value as RectangleInfo[]).Length-1 ; i++)
                                {
                                    annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = property, AnnValue = (value as RectangleInfo[])[i].Top.ToString() + ";" + (value as RectangleInfo[])[i].Bottom.ToString() + ";" + (value as RectangleInfo[])[i].Left.ToString() +";" + (value as RectangleInfo[])[i].Right.ToString()  });

                                }
                                if ( (value as RectangleInfo[]).Length != 0)
                                {
                                    value = (value as RectangleInfo[])[(value as RectangleInfo[]).Length-1].Top.ToString() + ";" + (value as RectangleInfo[])[(value as RectangleInfo[]).Length - 1].Bottom.ToString() + ";" + (value as RectangleInfo[])[(value as RectangleInfo[]).Length - 1].Left.ToString() + ";" + (value as RectangleInfo[])[(value as RectangleInfo[]).Length - 1].Right.ToString();

                                }
                                else { value = null; }
                                break;
                            // Restriction flags go out as 1 or 0, and Private is renamed
                            // IsPrivate.
                            case "Private":
                                property = "IsPrivate";
                                value = (bool)value == true ? 1 : 0;
                                break;
                            case "Protected":
                                value = (bool)value == true ? 1 : 0;
                                break;
                            // Renamed to AnnReasonID for the server.
                            case "AnnotationReasonID":
                                property = "AnnReasonID";
                                break;
                            default:
                                break;
                        }

                        if (value != null)
                        {
                            annotChanges.Add(new AnnotationChangeInfo() { AnnID = this.ID.ToString(), AnnProperty = property, AnnValue = value });
                        }
                    }
                }
                return annotChanges.ToArray();
            }
        }

        /// <summary>
        /// Each element is one user step: an array of changes that Undo reverts together, such as
        /// the two-flag groups from SetPrivate.
        /// </summary>
        private Stack<AnnotationPropertyChange[]> undoChanges = new Stack<AnnotationPropertyChange[]>();
        public Stack<AnnotationPropertyChange[]> UndoChanges => undoChanges;

        /// <summary>
        /// Filled only by Undo, and emptied by Redo, ClearRedoStack, ClearChanges and
        /// AddCreationChanges; the edit methods don't clear it.
        /// </summary>
        private Stack<AnnotationPropertyChange[]> redoChanges = new Stack<AnnotationPropertyChange[]>();
        public Stack<AnnotationPropertyChange[]> RedoChanges => redoChanges;

        /// <summary>
        /// Makes the current state the new baseline. It drops all history and net changes and, for
        /// freehand details, resets TranslateX and TranslateY to 0. IsNew goes through its setter,
        /// so a notification is raised.
        /// </summary>
        public void ClearChanges()
        {
            AccumulatedChanges.Clear();
            UndoChanges.Clear();
            RedoChanges.Clear();
            if (this.Type == AnnotationType.FreeHand)
            {
                VectorAnnotationInfo freehandAnn = MoreInfoObject as VectorAnnotationInfo;
                if (freehandAnn != null)
                {
                    freehandAnn.TranslateX = 0;
                    freehandAnn.TranslateY = 0;
                }
            }
            IsNew = false;
            IsDeleted = false;
        }

        public void ClearRedoStack()
        {
            RedoChanges.Clear();
        }

        /// <summary>
        /// Restores the OldValue of each net change, raising a notification for each, then clears
        /// the net changes and the undo stack; the redo stack is kept. A new annotation is left
        /// untouched, since there is no earlier state to restore.
        /// </summary>
        public void RevertAll()
        {
            if (IsNew)
            {
                return;
            }

            foreach (var change in AccumulatedChanges)
            {
                // Create and Remove are not properties, so they are skipped rather than written
                // back.
                if (change.Key == "Remove" || change.Key == "Create") continue;

                SetPropertyValue(change.Key, change.Value.OldValue);
                OnPropertyChanged(change.Key, true);
            }
            AccumulatedChanges.Clear();
            UndoChanges.Clear();
            IsNew = false;
            IsDeleted = false;
        }

        /// <summary>
        /// Pops the newest group, applies it in array order and then pushes it onto RedoChanges.
        /// Create and Remove only flip IsNew or IsDeleted; other changes write OldValue back and
        /// update the net change.
        /// </summary>
        public void Undo()
        {
            if (UndoChanges.Count > 0)
            {
                AnnotationPropertyChange[] changes = UndoChanges.Pop();
                //Make the actual change
                foreach (AnnotationPropertyChange change in changes)
                {
                    // Undoing a Remove drops its net change, so ChangeInfos no longer sends the
                    // deletion.
                    if (change.Property == "Remove")
                    {
                        if (AccumulatedChanges.ContainsKey("Remove"))
                        {
                            AccumulatedChanges.Remove("Remove");
                        }
                        IsDeleted = false;
                    }
                    else if (change.Property == "Create")
                    {
                        IsNew = false;
                    }
                    else
                    {
                        SetPropertyValue(change.Property, change.OldValue);
                        // An existing net entry is pointed back at OldValue and dropped if it
                        // equals the baseline. Both sides are typed object, so == compares
                        // references, and only the same instance or two nulls count as equal.
                        // Without an entry, a new one is made with the undone value as its
                        // baseline.
                        if (AccumulatedChanges.ContainsKey(change.Property))
                        {
                            AccumulatedChanges[change.Property].NewValue = change.OldValue;
                            if (AccumulatedChanges[change.Property].OldValue == AccumulatedChanges[change.Property].NewValue)
                            {
                                AccumulatedChanges.Remove(change.Property);
                            }
                        }
                        else
                        {
                            AccumulatedChanges[change.Property] = new AnnotationPropertyChange(change.Property, change.NewValue, change.OldValue);
                        }
                        OnPropertyChanged(change.Property, true);
                    }
                }

                //Move the changes to the redo pile
                RedoChanges.Push(changes);
            }
        }

        /// <summary>
        /// Mirror of Undo: pops from RedoChanges, reapplies NewValue and pushes the group back onto
        /// UndoChanges. Redoing a Remove records the Remove net change with value 1, as Delete
        /// does.
        /// </summary>
        public void Redo()
        {
            if (RedoChanges.Count > 0)
            {
                AnnotationPropertyChange[] changes = RedoChanges.Pop();
                //Make the actual change
                foreach (var change in changes)
                {
                    if (change.Property == "Remove")
                    {
                        AccumulatedChanges["Remove"] = new AnnotationPropertyChange("Remove", null, 1);
                        IsDeleted = true;
                    }
                    else if (change.Property == "Create")
                    {
                        IsNew = true;
                    }
                    else
                    {
                        SetPropertyValue(change.Property, change.NewValue);
                        if (AccumulatedChanges.ContainsKey(change.Property))
                        {
                            AccumulatedChanges[change.Property].NewValue = change.NewValue;
                            if (AccumulatedChanges[change.Property].OldValue == AccumulatedChanges[change.Property].NewValue)
                            {
                                AccumulatedChanges.Remove(change.Property);
                            }
                        }
                        else
                        {
                            AccumulatedChanges[change.Property] = new AnnotationPropertyChange(change.Property, change.OldValue, change.NewValue);
                        }
                        OnPropertyChanged(change.Property, true);
                    }
                }

                //Move the changes to the undo pile
                UndoChanges.Push(changes);
            }
        }

        /// <summary>
        /// The four IsTop properties peek at the newest group without changing it and report
        /// whether any change in it is a Remove or a Create.
        /// </summary>
        public bool IsTopUndoOperationRemove
        {
            get
            {
                if (HasUndoOperations)
                {
                    return UndoChanges.Peek().Any(change => change.Property == "Remove");
                }
                return false;
            }
        }
        public bool IsTopRedoOperationRemove
        {
            get
            {
                if (HasRedoOperations)
                {
                    return RedoChanges.Peek().Any(change => change.Property == "Remove");
                }
                return false;
            }
        }
        public bool IsTopUndoOperationCreate
        {
            get
            {
                if (HasUndoOperations)
                {
                    return UndoChanges.Peek().Any(change => change.Property == "Create");
                }
                return false;
            }
        }
        public bool IsTopRedoOperationCreate
        {
            get
            {
                if (HasRedoOperations)
                {
                    return RedoChanges.Peek().Any(change => change.Property == "Create");
                }
                return false;
            }
        }
        public bool HasUndoOperations
        {
            get { return UndoChanges.Count > 0; }
        }
        public bool HasRedoOperations
        {
            get { return RedoChanges.Count > 0; }
        }

        /// <summary>
        /// Starts the history for an annotation being created. It empties all records, pushes a
        /// single Create group so that one Undo clears IsNew, and seeds AccumulatedChanges with
        /// null old values so that ChangeInfos sends every initial property. Each type adds its own
        /// properties; a missing or mismatched details object adds only the common ones.
        /// </summary>
        public void AddCreationChanges()
        {
            AccumulatedChanges.Clear();
            UndoChanges.Clear();
            RedoChanges.Clear();

            UndoChanges.Push(new[]
            {
                new AnnotationPropertyChange("Create", null, (int)Type)
            });
            // Common properties
            AddInitPropertyChange("Create", (int)Type);
            // ZOrder and the reason ID are recorded for every type.
            AddInitPropertyChange("ZOrder", ZOrder);
            AddInitPropertyChange("AnnotationReasonID", AnnotationReasonID);
            // Different properties based on type
            switch (Type)
            {
                case AnnotationType.Note:
                    StickyNoteAnnotationInfo stickyNote = MoreInfoObject as StickyNoteAnnotationInfo;
                    if (stickyNote == null) break;

                    AddInitPropertyChange("FillColor", stickyNote.Color);
                    AddInitPropertyChange("X", stickyNote.Position.X);
                    AddInitPropertyChange("Y", stickyNote.Position.Y);
                    AddInitPropertyChange("Text", stickyNote.Text);
                    break;
                case AnnotationType.Stamp:
                    StampAnnotationInfo stamp = MoreInfoObject as StampAnnotationInfo;
                    if (stamp == null) break;

                    AddInitPropertyChange("StampID", stamp.StampID);
                    AddInitPropertyChange("Rotation", stamp.Rotation);
                    AddInitPropertyChange("FillColor", stamp.Color);
                    AddInitPropertyChange("Opacity", stamp.Opacity);
                    // The stamp box is recorded under Rectangle, which ChangeInfos sends as
                    // Position.
                    AddInitPropertyChange("Rectangle", stamp.Rectangle);
                    break;
                case AnnotationType.FreeHand:
                    VectorAnnotationInfo vector = MoreInfoObject as VectorAnnotationInfo;
                    if (vector == null) break;

                    AddInitPropertyChange("Color", vector.Color);
                    AddInitPropertyChange("LineStyle", (int)vector.LineStyle);
                    AddInitPropertyChange("Thickness", vector.Thickness);
                    AddInitPropertyChange("Opacity", vector.Opacity);
                    AddInitPropertyChange("SetPoints", vector.SetPointsString);
                    break;
                case AnnotationType.Highlight:
                case AnnotationType.Redaction:
                case AnnotationType.Strikeout:
                case AnnotationType.Underline:
                    BlockAnnotationInfo block = MoreInfoObject as BlockAnnotationInfo;
                    if (block != null)
                    {
                        AddInitPropertyChange("Color", block.Color);
                        AddInitPropertyChange("Direction", block.Direction);
                        // The raw rectangle array is stored, and ChangeInfos formats each
                        // rectangle under AddRectangle.
                        AddInitPropertyChange("AddRectangle", block.Rectangles);
                        if (block.hasTextPos)
                        {
                            // The text range is sent as "start;end", for example "4;19", and only
                            // when the block has one.
                            AddInitPropertyChange("TextSection", block.textStartPos.ToString() + ";" + block.textEndPos.ToString());
                        }

                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Overwrites any existing entry, with null as the old value.
        /// </summary>
        private void AddInitPropertyChange(string propertyName, object value)
        {
            AccumulatedChanges[propertyName] = new AnnotationPropertyChange(propertyName, null, value);
        }

        /// <summary>
        /// Each setter below records one undo step under the given key. Keys not declared on
        /// AnnotationInfo, such as Text or Color, are written to MoreInfoObject.
        /// </summary>
        public void SetText(string text)
        {
            InternalSetProperty("Text", text);
        }

        /// <summary>
        /// Triggerd skips the history entirely: InternalSetProperty only writes the value and
        /// raises a notification.
        /// </summary>
        public void SetTrigger(bool value)
        {
            InternalSetProperty("Triggerd", value);
        }

        /// <summary>
        /// With raise left false, the comment is still stored and recorded, but no notification is
        /// raised.
        /// </summary>
        public void SetComment(string text, bool raise = false)
        {
            InternalSetProperty("Comment", text, raise);
        }

        public void SetKeepHistory(bool keepHistory, bool raise = false)
        {
            InternalSetProperty("KeepHistory", keepHistory, raise);
        }

        /// <summary>
        /// Color, FillColor and LineColor are separate keys; ChangeInfos decides per type which
        /// name is sent.
        /// </summary>
        public void SetColor(int color)
        {
            InternalSetProperty("Color", color);
        }

        public void RectSetColor(int color)
        {
            InternalSetProperty("FillColor", color);
        }
        public void RectSetBorderColor(int color)
        {
            InternalSetProperty("LineColor", color);
        }

        public void RotateBlock(int direction)
        {
            InternalSetProperty("Direction", direction);
        }

        public void SetThickness(int thickness)
        {
            InternalSetProperty("Thickness", thickness);
        }

        public void SetOpacity(int opacity)
        {
            InternalSetProperty("Opacity", opacity);
        }

        public void SetPosition(PointInfo position)
        {
            InternalSetProperty("Position", position);

        }
        public void SetRectangle(RectangleInfo rectangleInfo)
        {

            InternalSetProperty("Rectangle", rectangleInfo);

        }
        public void SetRectangles(RectangleInfo[] rectangleInfo)
        {

            InternalSetProperty("Rectangles", rectangleInfo);

        }
        /// <summary>
        /// One undo group holds both flag changes, so a single Undo restores the previous
        /// restriction. raise is false, so no notifications are raised.
        /// </summary>
        public void SetPrivate()
        {

            UndoChanges.Push(new[]
            {
                InternalSetPropertyAndGetChange("Private", true, false),
                InternalSetPropertyAndGetChange("Protected", false, false)
            });
        }

        public void SetProtected()
        {
            UndoChanges.Push(new[]
            {
                InternalSetPropertyAndGetChange("Private", false, false),
                InternalSetPropertyAndGetChange("Protected", true, false)
            });
        }

        public void SetPublic()
        {
            UndoChanges.Push(new[]
            {
                InternalSetPropertyAndGetChange("Private", false, false),
                InternalSetPropertyAndGetChange("Protected", false, false)
            });
        }

        /// <summary>
        /// Reads the current offset from the details' Translate value and records it moved by the
        /// given amounts; for example, (10,20) moved by (5,-3) becomes (15,17). When the value is
        /// not a PointInfo, nothing is recorded.
        /// </summary>
        public void ApplyTranslate(int translateX, int translateY)
        {
            object moreInfoValue = MoreInfoObject.GetPropertyValue("Translate");

            if ((moreInfoValue is PointInfo))
            {
                InternalSetProperty("Translate", new PointInfo((moreInfoValue as PointInfo).X + translateX, (moreInfoValue as PointInfo).Y + translateY));
            }
        }


        public void SetReason(int reasonId)
        {
            InternalSetProperty("AnnotationReasonID", reasonId);
        }

        /// <summary>
        /// Works like ApplyTranslate for the begin, end and box offsets, each under its own key,
        /// which ChangeInfos expands differently.
        /// </summary>
        public void BeginApplyTranslate(int translateX, int translateY)
        {
            object moreInfoValue = MoreInfoObject.GetPropertyValue("BeginTranslate");

            if ((moreInfoValue is PointInfo))
            {
                InternalSetProperty("BeginTranslate", new PointInfo((moreInfoValue as PointInfo).X + translateX, (moreInfoValue as PointInfo).Y + translateY));
            }
        }

        public void EndApplyTranslate(int translateX, int translateY)
        {
            object moreInfoValue = MoreInfoObject.GetPropertyValue("EndTranslate");

            if ((moreInfoValue is PointInfo))
            {
                InternalSetProperty("EndTranslate", new PointInfo((moreInfoValue as PointInfo).X + translateX, (moreInfoValue as PointInfo).Y + translateY));
            }
        }

        public void RectApplyTranslate(int translateX, int translateY)
        {
            object moreInfoValue = MoreInfoObject.GetPropertyValue("RectTranslate");

            if ((moreInfoValue is PointInfo))
            {
                InternalSetProperty("RectTranslate", new PointInfo((moreInfoValue as PointInfo).X + translateX, (moreInfoValue as PointInfo).Y + translateY));
            }
        }

        /// <summary>
        /// Moves a callout's focus point and box by the same amounts. These are two
        /// InternalSetProperty calls, so they form two undo groups, and one Undo reverts only the
        /// box.
        /// </summary>
        public void ApplyShift(int translateX, int translateY)
        {
            object moreInfoValue = MoreInfoObject.GetPropertyValue("FocusPosition");

            if ((moreInfoValue is PointInfo))
            {
                InternalSetProperty("FocusPosition", new PointInfo((moreInfoValue as PointInfo).X + translateX, (moreInfoValue as PointInfo).Y + translateY));
            }

            object moreInfoValueR = MoreInfoObject.GetPropertyValue("Rectangle");

            if ((moreInfoValueR is RectangleInfo))
            {
                RectangleInfo rectInfo = moreInfoValueR as RectangleInfo;
                // Keeps the size: Left 10, Top 20, Width 30 and Height 40 shifted by (5,5) gives
                // left 15, top 25, right 45 and bottom 65.
                InternalSetProperty("Rectangle", new RectangleInfo(rectInfo.Left + translateX, rectInfo.Top + translateY, rectInfo.Left + translateX + rectInfo.Width, rectInfo.Top + translateY + rectInfo.Height));
            }
        }

        /// <summary>
        /// Looks for a public instance property of that name on the runtime type; if there is none,
        /// the write goes to MoreInfoObject. Undo, Redo and RevertAll rely on this to replay any
        /// key.
        /// </summary>
        private void SetPropertyValue(string propertyName, object value)
        {
            PropertyInfo info = GetType().GetProperty(propertyName);
            if (info != null)
            {
                info.SetValue(this, value);
            }
            else
            {
                MoreInfoObject.SetPropertyValue(propertyName, value);
            }
        }

        /// <summary>
        /// Uses the same lookup order as SetPropertyValue, so reads and writes of a key reach the
        /// same object.
        /// </summary>
        private object GetPropertyValue(string propertyName)
        {
            PropertyInfo info = GetType().GetProperty(propertyName);
            if (info != null)
            {
                return info.GetValue(this);
            }
            else
            {
                return MoreInfoObject.GetPropertyValue(propertyName);
            }
        }

        /// <summary>
        /// Records a single-change undo group, writes the value and folds it into
        /// AccumulatedChanges, using the same reference-equality drop rule as Undo. With raise
        /// true, the value is written a second time and a notification is raised. Triggerd skips
        /// the recording.
        /// </summary>
        private void InternalSetProperty(string propertyName, object value, bool raise = true)
        {
            if (propertyName != "Triggerd")
            {
                object oldValue = GetPropertyValue(propertyName);
                UndoChanges.Push(new[]
                {
                  new AnnotationPropertyChange(propertyName, oldValue, value)
                });
                SetPropertyValue(propertyName, value);
                if (AccumulatedChanges.ContainsKey(propertyName))
                {
                    AccumulatedChanges[propertyName].NewValue = value;
                    if (AccumulatedChanges[propertyName].OldValue == AccumulatedChanges[propertyName].NewValue)
                    {
                        AccumulatedChanges.Remove(propertyName);
                    }
                }
                else
                {
                    AccumulatedChanges[propertyName] = new AnnotationPropertyChange(propertyName, oldValue, value);
                }
            }

            if (raise)
            {
                SetPropertyValue(propertyName, value);
                OnPropertyChanged(propertyName, true);
            }
        }

        /// <summary>
        /// Does the same write and net-change update but returns the change instead of pushing it,
        /// so callers can group several changes into one undo step.
        /// </summary>
        private AnnotationPropertyChange InternalSetPropertyAndGetChange(string propertyName, object value, bool raise = true)
        {
            object oldValue = GetPropertyValue(propertyName);
            AnnotationPropertyChange change = new AnnotationPropertyChange(propertyName, oldValue, value);
            SetPropertyValue(propertyName, value);
            if (AccumulatedChanges.ContainsKey(propertyName))
            {
                AccumulatedChanges[propertyName].NewValue = value;
                if (AccumulatedChanges[propertyName].OldValue == AccumulatedChanges[propertyName].NewValue)
                {
                    AccumulatedChanges.Remove(propertyName);
                }
            }
            else
            {
                AccumulatedChanges[propertyName] = new AnnotationPropertyChange(propertyName, oldValue, value);
            }

            if (raise)
            {
                OnPropertyChanged(propertyName, true);
            }

            return change;
        }

        /// <summary>
        /// Tracks if an annotation should be hard deleted on the server given that we have the actual annotation id
        /// </summary>
        public void Delete()
        {
            // Pushes a Remove group that Undo can reverse, and records the Remove net change that
            // ChangeInfos sends with value 1.
            UndoChanges.Push(new[]
            {
                new AnnotationPropertyChange("Remove", null, 1)
            });
            AccumulatedChanges["Remove"] = new AnnotationPropertyChange("Remove", null, 1);
            IsDeleted = true;
        }
        #endregion

        /// <summary>
        /// Returns a task that yields the attachment's local path, or null instead of a task when
        /// the add-on is off or the details have no filename. A known LocalPath or a cached file
        /// completes at once; otherwise a token request runs first and its callback fetches the
        /// file through the file cache.
        /// </summary>
        public Task<string> DownloadAttachment(string iv)
        {
            var taskCompleteSource = new TaskCompletionSource<string>();

            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDownloadAttachment || !(MoreInfoObject is IAnnotationMoreInfoHasFilename))
            {
                return null;
            }

            string filename = FilenameString;
            string contentType = (MoreInfoObject as IAnnotationMoreInfoHasFilename).MimeType;
            string localPath = (MoreInfoObject as IAnnotationMoreInfoHasFilename).LocalPath;
            if (string.IsNullOrWhiteSpace(localPath))
            {
                // The cache lookup is keyed by document, the form attachment cache type and iv.
                localPath = MvvmCross.Mvx.IoCProvider.Resolve<IFileCacheManager>().GetLocalPath(new FileCacheRequest(this.DocumentId, FileCacheType.FormAttachment, iv));
            }

            if (string.IsNullOrWhiteSpace(localPath))
            {
                var getTokenService = new GetAttachmentFileTokenWS
                {
                    RequestData = new GetAttachmentFileTokenRequest
                    {
                        annotationId = ID,
                        documentId = DocumentId,
                        strPageId = PageID
                    }
                };
                // Runs after the token request whether or not it failed.
                getTokenService.AddResponseCallback(async (ignore) =>
                {
                    var getAttachmentService = new GetAttachmentFileWS();
                    var parameters = new GetAttachmentFileRequest();
                    getAttachmentService.RequestData = parameters;
                    // Without a token, the file is requested directly by document, page and
                    // annotation IDs.
                    if (getTokenService.HasError)
                    {
                        parameters.documentId = DocumentId;
                        parameters.strPageId = PageID;
                        parameters.annotationId = ID;
                    }
                    else
                    {
                        // A bad checksum prompts the user unless the server says to ignore it.
                        if (getTokenService.ResponseData.ChecksumInvalid && getTokenService.ResponseData.IgnoreBadAttachChecksum == false)
                        {
                            var dialogService = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
                            var messageDialogViewModel = new MessageDialogViewModel()
                            {
                                Title = Strings.UI_INVALID_CHECKSUM_WARNING,
                                Message = Strings.UI_BAD_ATTACH_CHECKSUM_PROMPT,
                            };
                            // The dialog is waited for and its result read. When it is canceled,
                            // the token is released on the server and the task completes with
                            // null.
                            var dialogResult = await dialogService.ShowDialogAsync<MessageDialogResult>(messageDialogViewModel);
                            if (dialogResult.IsCanceled)
                            {
                                var del = new DeleteAttachmentFileByTokenWS
                                {
                                    RequestData = new DeleteAttachmentFileByTokenRequest
                                    {
                                        token = getTokenService.ResponseData.Token
                                    }
                                };
                                del.Send();
                                taskCompleteSource.SetResult(null);
                                return;
                            }
                        }

                        // With a token, the request carries it along with the filename and MIME
                        // type, and delete is set to "1".
                        parameters.filetoken = getTokenService.ResponseData.Token;
                        parameters.filename = filename;
                        parameters.mime = contentType;
                        parameters.delete = "1";
                    }

                    var fcs = Mvx.IoCProvider.Resolve<IFileCacheManager>();
                    var req = new FileCacheRequest(this.DocumentId, FileCacheType.FormAttachment, iv);
                    req.HttpRequest = getAttachmentService;
                    // Encryption of the cached copy follows the user setting and uses the same iv.
                    req.NeedEncryption = Mvx.IoCProvider.Resolve<IUserSettingsManager>().EncryptEdoc;
                    req.Iv = iv;
                    // The resulting path is stored as LocalPath, so later calls return it without
                    // a request. The task completes only when this callback runs.
                    fcs.RequestFile(req, (result) =>
                    {
                        (MoreInfoObject as IAnnotationMoreInfoHasFilename).LocalPath = result.Path;
                        taskCompleteSource.SetResult(result.Path);
                    }, null, null, true);
                });
                getTokenService.Send();
            }
            else
            {
                taskCompleteSource.SetResult(localPath);
            }

            return taskCompleteSource.Task;
        }

        /// <summary>
        /// Holds one property change as a name, an old value and a new value. Groups on the undo
        /// and redo stacks keep these unchanged, while entries in AccumulatedChanges have NewValue
        /// updated in place.
        /// </summary>
        public class AnnotationPropertyChange
        {
            public string Property { get; set; }

            public object OldValue { get; set; }

            public object NewValue { get; set; }

            /// <summary>
            /// Leaves all three values null.
            /// </summary>
            public AnnotationPropertyChange()
            {
            }

            public AnnotationPropertyChange(string property, object oldValue, object newValue)
            {
                Property = property;
                OldValue = oldValue;
                NewValue = newValue;
            }
        }
    }
}
