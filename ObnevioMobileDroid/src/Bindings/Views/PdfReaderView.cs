using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Com.Lormevik.Pdf;
using Com.Lormevik.Util;
using Com.Lormevik.View;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  using View = Android.Views.View;
  /// <summary>
  /// A ViewGroup that renders PDF document.
  /// </summary>
  public class PdfReaderView : ViewGroup, Com.Lormevik.View.PDFView.IPDFViewListener, Android.Widget.AdapterView.IOnItemClickListener, Android.Widget.PopupWindow.IOnDismissListener,
                               Android.Content.IDialogInterfaceOnMultiChoiceClickListener, Android.Content.IDialogInterfaceOnClickListener, Android.Content.IDialogInterfaceOnDismissListener
  {
    #region Fields

    private Com.Lormevik.View.PDFView _pdfView;
    private Com.Lormevik.Pdf.Document _document;
    private bool _rtol;
    private int _pageNo;

    /// <summary>
    /// This is the movement in pixels below which a signature touch still counts as a tap.
    /// </summary>
    private int _touchSlop;

    private TextView _pageStringTextView;
    private PopupWindow _popup_edit;
    private PopupWindow _popup_combo;
    private int _edit_type;
    private bool[] _checkedItems;
    private EditText _popup_edit_text;
    private readonly IOrientationUtil _orientationUtil = Mvx.IoCProvider.Resolve<IOrientationUtil>();

    /// <summary>
    /// A value of -1 means no page jump is pending.
    /// </summary>
    private int _gotoPageNo = -1;
    /// <summary>
    /// A value of -1 means no scale is pending.
    /// </summary>
    private float _scale = -1;

    private Com.Lormevik.Pdf.Page.Annotation _annotation;
    private PDFView.PDFPos _annotationPos;
    private PDFVPage _annotationPage;
    private float[] _annotationRect;
    private float[] _annotationRect0;
    private float _annotation_x0, _annotation_y0;

    private int _combo_selected_index = -1;
    
    private const int STA_NORMAL = 0;
    private const int STA_SELECT = 1;
    private const int STA_INK = 2;
    private const int STA_RECT = 3;
    private const int STA_ELLIPSE = 4;
    private const int STA_NOTE = 5;
    private const int STA_LINE = 6;
    private const int STA_STAMP = 7;
    private const int STA_ANNOT = 100;
    private int _status = STA_NORMAL;

    private const int LOCK_NONE = 0;
    private const int LOCK_ANNOTATION = 3;

    private const int EDIT_SINGLE_LINE = 1;
    private const int EDIT_SINGLE_LINE_PASSWORD = 2;
    private const int EDIT_MULTI_LINE = 3;

    private const int CHECK_BOX_UNCHECKED = 0;
    private const int CHECK_BOX_CHECKED = 1;
    private const int RADIO_BOX_UNCHECKED = 2;
    private const int RADIO_BOX_CHECKED = 3;

    private ObservableCollection<Signature> _signatures;
    private readonly Dictionary<Obnevio.Mobile.Core.Model.BusinessLayer.Upload.Signature, SignatureView> _signatureCache = new Dictionary<Signature, SignatureView>();
    private float _originTouchX;
    private float _originTouchY;
    private RectF _originRect;

    private bool _alwaysInTapRegion;
    private SignatureView _activeSignatureView;
    private bool _hitResizeHandle;

    #endregion

    #region Constructor

    public PdfReaderView(Context context)
      : base(context)
    {
      Initialize();
    }

    public PdfReaderView(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
      Initialize();
    }

    protected PdfReaderView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
      : base(javaReference, transfer)
    {
    }

    private void Initialize()
    {
      ViewConfiguration configuration = ViewConfiguration.Get(Context);
      _touchSlop = configuration.ScaledTouchSlop;
      // A ViewGroup skips OnDraw by default, and the PDF is painted in OnDraw.
      SetWillNotDraw(false);

      _pageStringTextView = new TextView(Context)
      {
        TextSize = 16f
      };
      _pageStringTextView.SetPadding(Setup.ConvertDpToPixel(11),
                                     Setup.ConvertDpToPixel(1),
                                     Setup.ConvertDpToPixel(11),
                                     Setup.ConvertDpToPixel(1));
      _pageStringTextView.SetTextColor(Android.Graphics.Color.White);
      _pageStringTextView.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(
                  Context, Resource.Color.Obnevio_Core_Light_Blue)));
      _pageStringTextView.Text = this.PageString;

      _popup_edit = new PopupWindow(LayoutInflater.From(Context).Inflate(Resource.Layout.Obnevio_Droid_pdfedit, null));
      _popup_edit.Focusable = true;
      _popup_edit.Touchable = true;

      _popup_combo = new PopupWindow(LayoutInflater.From(Context).Inflate(Resource.Layout.Obnevio_Droid_pdflist, null));
      _popup_combo.SetOnDismissListener(this);

      LayoutParams pageStringTextParams = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
      // The page counter takes child index 0. Signatures are appended after it, so they draw above
      // it.
      AddViewInLayout(_pageStringTextView, 0, pageStringTextParams);
    }

    #endregion

    #region Properties

    public bool IsPdfOpen { get; set; }
    public int CurrentPageIndex => _pageNo;
    public int TotalPages => _document.PageCount;
    public bool DisablePdfEdit { get; set; }

    /// <summary>
    /// This function returns the size of a page in device independent pixels.
    /// </summary>
    /// <param name="pageIndex"> The page index whose page size wants to be found. </param>
    /// <returns> This function returns the page size in Tuple where item1 is the page width and item2 is the page height. </returns>
    public Tuple<int, int> GetPageSize(int pageIndex)
    {
      Page page = _document.GetPage(pageIndex);
      float[] mediaBox = page.GetMediaBox();
      // The media box is [left, bottom, right, top]. For 0, 0, 595.3, 841.9 this returns (595,
      // 841), truncated.
      Tuple<int, int> pageSize = new Tuple<int, int>((int)(mediaBox[2] - mediaBox[0]), (int)(mediaBox[3] - mediaBox[1]));
      return pageSize;
    }

    #endregion

    #region Public Methods for Lormevik PDF

    /// <summary>
    /// This function tries to open a PDF document from doc. If successfully opened, PDF pages are displayed horizontally by the arrange class PDFViewHorz. This function also uses the rtol parameter for the PDF reader from left-to-right or right-to-left. 
    /// </summary>
    /// <param name="doc"> An opened PDF document to display. </param>
    /// <param name="rtol"> If True, displays PDF pages from right-to-left style. Otherwise, it displays PDF pages from left-to-right. </param>
    public void PDFOpen(Document doc, bool rtol)
    {
      // Closing first releases the previous view and removes the orientation handler, so reopening
      // never subscribes it twice.
      PDFClose();
      _document = doc;
      _rtol = rtol;
      // This is opaque light grey in ARGB. The unchecked cast to int keeps the bit pattern, which
      // becomes negative.
      uint backColor = 0xFFCCCCCC;
      _pdfView = new PDFViewHorz(Context);
      ((PDFViewHorz)_pdfView).VSetDirection(_rtol);
      _pdfView.VOpen(_document, 4, (int)backColor, this);
      _pdfView.VResize(Width, Height);
      IsPdfOpen = true;
      _pageStringTextView.Text = this.PageString;
      LayoutPageStringText();
      _orientationUtil.OrientationChange += OnOrientationChange;
      _orientationUtil.Enable();
    }

    /// <summary>
    /// This function will close the currently opened PDF document. 
    /// </summary>
    public void PDFClose()
    {
      IsPdfOpen = false;
      PDFCancel();
      _pageNo = 0;
      if (_pdfView != null)
      {
        _pdfView.VClose();
        _pdfView = null;
      }
      _document = null;
      // Removing a handler that was never added is a no-op in C#, so PDFClose is safe to call
      // before any PDFOpen.
      _orientationUtil.OrientationChange -= OnOrientationChange;
      _orientationUtil.Disable();
    }

    /// <summary>
    /// This function cancels the PDF view from selecting text and redraws the page. 
    /// </summary>
    public void PDFCancel()
    {
      Invalidate();
    }

    /// <summary>
    /// This function sets the scale value for the PDF document to be displayed on the view. 
    /// </summary>
    /// <param name="scale"> The scale value to apply to the PDF document view. </param>
    public void PDFSetScale(float scale)
    {
      if (_pdfView == null)
      {
        return;
      }
      // Before the view has a size, scale and page requests are stored and applied in
      // OnSizeChanged. A value of -1 means nothing is pending.
      if (_pdfView.VGetWinH() <= 0 || _pdfView.VGetWinW() <= 0)
      {
        _scale = scale;
      }
      else
      {
        _pdfView.VSetScale(scale, 0, 0);
      }
    }

    /// <summary>
    /// This function can be used to navigate to a specified page number for the opened PDF document. 
    /// </summary>
    /// <param name="pageno"> The page number to be navigated to. </param>
    public void PDFGotoPage(int pageno)
    {
      if (_pdfView == null)
      {
        return;
      }
      if (_pdfView.VGetWinH() <= 0 || _pdfView.VGetWinW() <= 0)
      {
        _gotoPageNo = pageno;
      }
      else
      {
        _pdfView.VGotoPage(pageno);
        Invalidate();
      }
    }

    /// <summary>
    /// This is a function to access the instance of PDF document object. 
    /// </summary>
    /// <returns> This function returns the Document instance. </returns>
    public Document PDFGetDoc()
    {
      return _document;
    }

    /// <summary>
    /// This function is used to set the page display mode. 
    /// </summary>
    /// <param name="style"> The mode to display the PDF documents. </param>
    public void PDFSetView(int style)
    {
      if (_pdfView != null)
      {
        _pdfView.VClose();
      }
      uint backColor = 0xFFCCCCCC;
      switch (style)
      {
        // Style 1 is horizontal, 2 is curl on white, 3 is dual with no cover pages, 4 and 6 are
        // dual with default layout, and all others are vertical.
        case 1:
          _pdfView = new PDFViewHorz(Context);
          ((PDFViewHorz)_pdfView).VSetDirection(_rtol);
          break;
        case 2:
          _pdfView = new PDFViewCurl(Context);
          backColor = 0xFFFFFFFF;
          break;
        case 3:
          _pdfView = new PDFViewDual(Context);
          bool[] covers = new bool[_document.PageCount];
          for (int i = 0; i < covers.Length; i++)
          {
            covers[i] = false;
          }
          ((PDFViewDual)_pdfView).VSetLayoutPara(null, covers, _rtol, true);
          break;
        case 4:
        case 6:
          _pdfView = new PDFViewDual(Context);
          ((PDFViewDual)_pdfView).VSetLayoutPara(null, null, _rtol, true);
          break;
        default:
          _pdfView = new PDFViewVert(Context);
          break;
      }
      _pdfView.VOpen(_document, 4, (int)backColor, this);
      PDFView.PDFPos pdfPos = _pdfView.VGetPos(0, 0);
      _pdfView.VResize(Width, Height);
      // A pending page jump wins over restoring the previous position.
      if (_gotoPageNo >= 0)
      {
        _pdfView.VGotoPage(_gotoPageNo);
        _gotoPageNo = -1;
      }
      else if (pdfPos != null)
      {
        _pdfView.VSetPos(pdfPos, 0, 0);
      }
      Invalidate();
    }

    /// <summary>
    /// Saves the PDF document after modifying any annotation. 
    /// </summary>
    public void PDFSave()
    {
      _document.Save();
    }

    private string PageString
    {
      get
      {
        if (_document != null && TotalPages != 0)
        {
          // The counter is shown 1-based, such as "3 / 10" for index 2. Without a document or
          // pages it falls back to the localized message.
          return (CurrentPageIndex + 1).ToString() + " / " + TotalPages.ToString();
        }
        else
        {
          return BaseApp.GetString("UI_DOCUMENT_NO_PAGES");
        }
      }
    }

    #endregion

    #region Event Handlers

    private void OnOrientationChange(int orientation)
    {
      int pageNo = _pageNo;
      // The page is captured now and re-applied a second later, after the rotated layout has
      // settled. Re-layout may otherwise leave another page in view.
      new Handler().PostDelayed(() => PDFGotoPage(pageNo), 1000);
    }

    /// <summary>
    /// This event is triggered when a page in the PDF view is double-tapped. 
    /// </summary>
    /// <param name="p0"> X coordinate of the tapped point. </param>
    /// <param name="p1"> Y coordinate of the tapped point. </param>
    public bool OnPDFDoubleTapped(float p0, float p1)
    {
      if (_status != STA_NORMAL)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// This event is triggered when a certain text or pattern is found in the opened PDF documents while also indicating whether the found text should be highlighted or not.
    /// </summary>
    /// <param name="p0"> Flag to indicate whether the found text should be highlighted or not. </param>
    public void OnPDFFound(bool p0)
    {
    }

    /// <summary>
    /// This event is triggered when the PDF view layout is changed which might require the page to be redrawn. 
    /// </summary>
    /// <param name="p0"> Flag to requests a more extensive redraw instead of normal drawing if true. </param>
    public void OnPDFInvalidate(bool p0)
    {
      // Page positions change with scroll and zoom, so signature views are re-placed on every
      // invalidate.
      LayoutSignatures();
      if (p0)
      {
        // PostInvalidate also works off the UI thread.
        PostInvalidate();
      }
      else
      {
        Invalidate();
      }
    }

    /// <summary>
    /// This events is triggered when a page in the PDF view is longed-pressed. 
    /// </summary>
    /// <param name="p0"> X coordinate of the long-pressed point. </param>
    /// <param name="p1"> Y coordinate of the long-pressed point. </param>
    public void OnPDFLongPressed(float p0, float p1)
    {
    }

    /// <summary>
    /// This event is triggered when the PDF page is changed. 
    /// </summary>
    /// <param name="p0"> Page number of the new page. </param>
    public void OnPDFPageChanged(int p0)
    {
      _pageNo = p0;
      _pageStringTextView.Text = this.PageString;
      LayoutPageStringText();
    }

    /// <summary>
    /// This event is occurred when a page is displayed in the PDF view. 
    /// </summary>
    /// <param name="p0"> Canvas instance containing the page being displayed. </param>
    /// <param name="p1"> PDF page view object containing the details of the page. </param>
    public void OnPDFPageDisplayed(Android.Graphics.Canvas p0, PDFVPage p1)
    {
    }

    /// <summary>
    /// This event is triggered when text selection is ending on a page in the PDF view. 
    /// </summary>
    public void OnPDFSelectEnd()
    {
    }

    /// <summary>
    /// This event is triggered when selected text is described for each page in a PDF view. 
    /// </summary>
    /// <param name="p0"> Canvas object of the page being displayed. </param>
    /// <param name="p1"> Array of left positions for each selected text. </param>
    /// <param name="p2"> Array of top or reference positions for each selected text. </param>
    public void OnPDFSelecting(Android.Graphics.Canvas p0, int[] p1, int[] p2)
    {
    }

    /// <summary>
    /// This event is triggered when a page in the PDF view is pressed. 
    /// </summary>
    /// <param name="p0"> X coordinate of the pressed point. </param>
    /// <param name="p1"> Y coordinate of the pressed point. </param>
    public void OnPDFShowPressed(float p0, float p1)
    {
    }

    /// <summary>
    /// This event is triggered when a page in the PDF view is single-tapped. 
    /// </summary>
    /// <param name="p0"> X coordinate of the tapped point. </param>
    /// <param name="p1"> Y coordinate of the tapped point. </param>
    public bool OnPDFSingleTapped(float p0, float p1)
    {
      if (_pdfView != null)
      {
        if (DisablePdfEdit)
        {
          return false;
        }
        if (_status == STA_NORMAL || _status == STA_ANNOT)
        {
          _annotationPos = _pdfView.VGetPos((int)p0, (int)p1);
          _annotationPage = _pdfView.VGetPage(_annotationPos.Pageno);
          Page page = _annotationPage.Page;
          if (page != null)
          {
            _annotation = page.GetAnnotFromPoint(_annotationPos.X, _annotationPos.Y);
          }
          else
          {
            _annotation = null;
          }
          // A tap on empty space still sets STA_ANNOT, but with LOCK_NONE. OnTouchEvent only
          // routes to OnTouchAnnot under LOCK_ANNOTATION, so page scrolling keeps working.
          if (_annotation == null)
          {
            _annotationPage = null;
            _annotationPos = null;
            _pdfView.VSetLock(LOCK_NONE);
            _status = STA_ANNOT;
          }
          else
          {
            _annotationRect = _annotation.GetRect();
            int px = _annotationPage.GetVX(_pdfView.VGetX());
            int py = _annotationPage.GetVY(_pdfView.VGetY());
            // PDF space has y growing upward while the view has y growing downward, so the PDF top
            // edge (index 3) becomes the view top (index 1) and the saved bottom edge becomes the
            // view bottom. The original rect[1] is kept in t because it is overwritten before
            // index 3 is computed.
            float t = _annotationRect[1];
            _annotationRect[0] = _annotationPage.ToDIBX(_annotationRect[0]) + px;
            _annotationRect[1] = _annotationPage.ToDIBY(_annotationRect[3]) + py;
            _annotationRect[2] = _annotationPage.ToDIBX(_annotationRect[2]) + px;
            _annotationRect[3] = _annotationPage.ToDIBY(t) + py;

            _pdfView.VSetLock(LOCK_ANNOTATION);
            _status = STA_ANNOT;

            if (!_annotation.ReadOnly)
            {
              // Form edits require a document that can be saved, while links and page jumps work
              // regardless. The order matters: text fields are tried first, then combos,
              // checkboxes and lists.
              if (_document.CanSave() && _annotation.EditType > 0)
              {
                OnEditText();
              }
              else if (_document.CanSave() && _annotation.ComboItemCount > 0)
              {
                OnComboList();
              }
              else if (_document.CanSave() && _annotation.CheckStatus >= 0)
              {
                OnCheckBox();
              }
              else if (_document.CanSave() && _annotation.ListItemCount >= 0)
              {
                OnListChoice();
              }
              else if (_annotation.URI != null)
              {
                OnURI();
              }
              else if (_annotation.Dest >= 0)
              {
                OnJumpPage();
              }
            }

            Invalidate();
          }
          return true;
        }
      }
      return false;
    }

    private void OnEditText()
    {
      int[] viewLocation = new int[2];
      GetLocationOnScreen(viewLocation);
      _popup_edit.Width = (int)(_annotationRect[2] - _annotationRect[0]);
      _popup_edit.Height = (int)(_annotationRect[3] - _annotationRect[1]);
      _popup_edit_text = _popup_edit.ContentView.FindViewById<EditText>(Resource.Id.Obnevio_Droid_edit);
      _popup_edit_text.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255));
      // The field's font size is in PDF units. Multiplying by the page scale gives screen pixels,
      // so the edit box matches the rendered field.
      float text_size = _annotation.EditTextSize * _annotationPage.Scale;
      _popup_edit_text.SetTextSize(ComplexUnitType.Px, text_size);
      _popup_edit_text.SetPadding(2, 2, 2, 2);
      // Losing focus commits the typed text to the field, re-renders the page and leaves
      // annotation mode.
      _popup_edit_text.FocusChange -= OnPopupEditFocusChange;
      _popup_edit_text.FocusChange += OnPopupEditFocusChange;

      switch (_annotation.EditType)
      {
        case EDIT_SINGLE_LINE:
          _popup_edit_text.SetSingleLine(true);
          _popup_edit_text.InputType = InputTypes.ClassText;
          break;
        case EDIT_SINGLE_LINE_PASSWORD:
          _popup_edit_text.SetSingleLine(true);
          _popup_edit_text.InputType = InputTypes.TextVariationPassword | InputTypes.ClassText;
          break;
        case EDIT_MULTI_LINE:
          _popup_edit_text.SetSingleLine(false);
          _popup_edit_text.InputType = InputTypes.TextFlagMultiLine | InputTypes.ClassText;
          break;
      }

      int maxLen = _annotation.EditMaxlen;
      if (maxLen > 0)
      {
        _popup_edit_text.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLen) });
      }
      else
      {
        // Fields without their own limit are capped at 1020 characters.
        _popup_edit_text.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(1020) });
      }

      String text = _annotation.EditText;
      _popup_edit_text.SetText(text.ToCharArray(), 0, text.Length);
      _popup_edit_text.SetSelection(text.Length);
      // This marks the edit popup, so the shared OnDismiss only commits combo choices when the
      // value is 2.
      _edit_type = 1;
      // The screen position is the view's screen origin plus the field's view rectangle.
      _popup_edit.ShowAtLocation(this, GravityFlags.NoGravity, ((int)_annotationRect[0]) + viewLocation[0], ((int)_annotationRect[1]) + viewLocation[1]);
    }

    private void OnPopupEditFocusChange(object sender, View.FocusChangeEventArgs args)
    {
      if (!args.HasFocus)
      {
        if (_popup_edit_text != null && _annotation != null)
        {
          _annotation.SetEditText(_popup_edit_text.Text);
        }
        _pdfView.VRenderSync(_annotationPage);
        PDFEndAnnot();
      }
    }

    public void OnPDFPageRendered(int p0)
    {
    }

    public void OnPDFZoomEnd()
    {
    }

    public void OnPDFZoomStart()
    {
    }

    public void OnItemClick(AdapterView parent, Android.Views.View view, int position, long id)
    {
      // Dismiss calls OnDismiss, which applies this index.
      _combo_selected_index = position;
      _popup_combo.Dismiss();
    }

    public void OnDismiss()
    {
      if (_edit_type == 2)
      {
        // Index -1 means the combo closed without a pick, so the field keeps its value.
        if (_combo_selected_index >= 0)
        {
          _annotation.SetComboItem(_combo_selected_index);
          _pdfView.VRenderSync(_annotationPage);
        }
        _combo_selected_index = -1;
        PDFEndAnnot();
      }
      _edit_type = 0;
    }

    private void OnComboList()
    {
      int[] viewLocation = new int[2];
      GetLocationOnScreen(viewLocation);
      String[] opts = new String[_annotation.ComboItemCount];
      for (int i = 0; i < opts.Length; i++)
      {
        opts[i] = _annotation.GetComboItem(i);
      }
      _popup_combo.Width = (int)(_annotationRect[2] - _annotationRect[0]);
      // Each row takes the field height minus 4 px, and the list is capped at 250 px. For a 24 px
      // field, 12 items give 240 px and 13 items are capped at 250.
      if ((_annotationRect[3] - _annotationRect[1] - 4) * opts.Length > 250)
      {
        _popup_combo.Height = 250;
      }
      else
      {
        _popup_combo.Height = (int)((_annotationRect[3] - _annotationRect[1] - 4) * opts.Length);
      }

      ComboList list = _popup_combo.ContentView.FindViewById<ComboList>(Resource.Id.Obnevio_Droid_combolistview);
      list.Set_opts(opts);
      list.OnItemClickListener = this;
      _edit_type = 2;
      _combo_selected_index = -1;
      // The list opens below the field, at its view bottom edge.
      _popup_combo.ShowAtLocation(this, GravityFlags.NoGravity, ((int)_annotationRect[0]) + viewLocation[0], ((int)_annotationRect[3]) + viewLocation[1]);
    }

    private void OnCheckBox()
    {
      switch (_annotation.CheckStatus)
      {
        case CHECK_BOX_UNCHECKED:
          _annotation.SetCheckValue(true);
          _annotation.SetModifyDate(GetCurrentDate());
          break;
        case CHECK_BOX_CHECKED:
          _annotation.SetCheckValue(false);
          _annotation.SetModifyDate(GetCurrentDate());
          break;
        case RADIO_BOX_UNCHECKED:
        // A radio button is selected whether it is currently on or off. A checkbox is toggled.
        case RADIO_BOX_CHECKED:
          _annotation.SetRadio();
          _annotation.SetModifyDate(GetCurrentDate());
          break;
      }
      _pdfView.VRenderSync(_annotationPage);
      PDFEndAnnot();
    }

    private void OnListChoice()
    {
      try
      {
        AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
        var opts = new string[_annotation.ListItemCount];
        for (int i = 0; i < opts.Length; i++)
        {
          opts[i] = _annotation.GetListItem(i);
        }
        int[] sels = _annotation.GetListSels();
        // The check array is seeded from the current selections, and the dialog callbacks update
        // it until dismiss.
        _checkedItems = new bool[opts.Length];
        foreach (int i in sels)
        {
          _checkedItems[i] = true;
        }
        if (_annotation.IsListMultiSel)
        {
          builder.SetMultiChoiceItems(opts, _checkedItems, this);
        }
        else
        {
          builder.SetSingleChoiceItems(opts, sels.Length > 0 ? sels[0] : -1, this);
        }
        Android.App.Dialog dialog = builder.Create();
        dialog.SetOnDismissListener(this);
        dialog.Show();
      }
      catch (Exception)
      {
      }
    }

    private void OnURI()
    {
      string uriStr = _annotation.URI;
      Intent intent = new Intent(Intent.ActionView);
      Android.Net.Uri uri = Android.Net.Uri.Parse(uriStr);
      intent.SetData(uri);
      Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
    }

    private void OnJumpPage()
    {
      _pdfView.VGotoPage(_annotation.Dest);
      Invalidate();
    }

    private string GetCurrentDate()
    {
      string format = "yyyyMMddHHmmssZ''";
      string format_string = DateTime.Now.ToString(format);
      // The "D:" prefix is the form PDF date strings take.
      return "D:" + format_string.Substring(0, format_string.Length - 3) + "'" + format_string.Substring(format_string.Length - 3);
    }

    public void OnClick(IDialogInterface dialog, int which, bool isChecked)
    {
      if (_checkedItems.Length > which)
      {
        _checkedItems[which] = isChecked;
      }
    }

    public void OnClick(IDialogInterface dialog, int which)
    {
      if (_checkedItems.Length > which)
      {
        // Single choice keeps exactly one entry set.
        Array.Clear(_checkedItems, 0, _checkedItems.Length);
        _checkedItems[which] = true;
      }
    }

    public void OnDismiss(IDialogInterface dialog)
    {
      List<int> checkedItems = new List<int>();
      for (int i = 0; i < _checkedItems.Length; i++)
      {
        if (_checkedItems[i])
        {
          checkedItems.Add(i);
        }
      }
      // An empty selection leaves the field as it was.
      if (checkedItems.Count > 0)
      {
        _annotation.SetListSels(checkedItems.ToArray());
        _annotation.SetModifyDate(GetCurrentDate());
      }
      _pdfView.VRenderSync(_annotationPage);
      PDFEndAnnot();
    }

    #endregion

    #region Pdf View Overrides

    /// <summary>
    /// This function is called by superclass to indicate a scroll operation should be processed. 
    /// </summary>
    public override void ComputeScroll()
    {
      if (_pdfView != null)
      {
        _pdfView.VComputeScroll();
      }
    }

    /// <summary>
    /// This function is called to draw the PDF view on a specified layout. 
    /// </summary>
    /// <param name="canvas"> Canvas object describing the layout to draw the page view. </param>
    protected override void OnDraw(Canvas canvas)
    {
      if (_pdfView == null)
      {
        return;
      }
      _pdfView.VDraw(canvas);
      base.OnDraw(canvas);
    }
    
    /// <summary>
    /// This function is called when the PDF view layout size is changed. it is used internally by the PDF view class.
    /// </summary>
    /// <param name="w"> The new width of the PDF view layout. </param>
    /// <param name="h"> The new height of the PDF view layout. </param>
    /// <param name="oldw"> The old width of the PDF view layout. </param>
    /// <param name="oldh"> The old height of the PDF view layout. </param>
    protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
    {
      base.OnSizeChanged(w, h, oldw, oldh);
      System.GC.Collect();
      if (_pdfView == null)
      {
        return;
      }
      // The position at the view's top-left corner is captured before resizing and restored
      // afterwards, so the same content stays in the corner. A pending page jump takes priority
      // over this.
      PDFView.PDFPos pdfPos = _pdfView.VGetPos(0, 0);
      _pdfView.VResize(w, h);
      if (_gotoPageNo >= 0)
      {
        _pdfView.VGotoPage(_gotoPageNo);
        _gotoPageNo = -1;
      }
      else if (pdfPos != null)
      {
        _pdfView.VSetPos(pdfPos, 0, 0);
      }
      // The deferred scale is applied after positioning and then cleared.
      if (_scale >= 0)
      {
        _pdfView.VSetScale(_scale, 0, 0);
        _scale = -1f;
      }
    }

    /// <summary>
    /// This function is called when there is a touch event. If the event is handled in the PDF view class, it will return a non-zero value. Otherwise, the event is passed to the native touch function to find out the event consequences.
    /// This function with the capability to handle touch annotations changes such as when an event might result in moving or editing an annotation items in the PDF view. The annotation changes are saved after finishing the changing process.
    /// </summary>
    /// <param name="e"> A MotionEvent describing touch event performed. </param>
    public override bool OnTouchEvent(MotionEvent e)
    {
      if (_pdfView == null)
        return false;
      // Touches go to the annotation drag first, then to signatures, then to the PDF view.
      if (_pdfView.VGetLock() == LOCK_ANNOTATION)
      {
        if (OnTouchAnnot(e))
        {
          return true;
        }
      }

      if (OnSignatureTouchEvent(e))
      {
        return true;
      }

      if (_pdfView != null)
      {
        return _pdfView.VTouchEvent(e);
      }
      return false;
    }

    /// <summary>
    /// This function is used to manage the touch events in the PDF view and modify the annotation if any change required.
    /// </summary>
    /// <param name="e"> A MotionEvent describing touch event performed. </param>
    private bool OnTouchAnnot(MotionEvent e)
    {
      if (_status == STA_ANNOT)
      {
        switch (e.ActionMasked)
        {
          // A Down inside the annotation snapshots its rectangle to start a drag. A Down outside
          // clears the snapshot so nothing moves, and the following Up only ends the annotation
          // mode.
          case MotionEventActions.Down:
            _annotation_x0 = e.GetX();
            _annotation_y0 = e.GetY();
            if (_annotation_x0 > _annotationRect[0] && _annotation_y0 > _annotationRect[1]
                && _annotation_x0 < _annotationRect[2] && _annotation_y0 < _annotationRect[3])
            {
              _annotationRect0 = new float[4];
              _annotationRect0[0] = _annotationRect[0];
              _annotationRect0[1] = _annotationRect[1];
              _annotationRect0[2] = _annotationRect[2];
              _annotationRect0[3] = _annotationRect[3];
            }
            else
            {
              _annotationRect0 = null;
            }
            break;
          case MotionEventActions.Move:
            if (_annotationRect0 != null)
            {
              float x = e.GetX();
              float y = e.GetY();
              // The new rectangle is the snapshot shifted by the finger's offset from the Down
              // point. Using the snapshot instead of the previous frame keeps the shift from
              // accumulating drift.
              _annotationRect[0] = _annotationRect0[0] + x - _annotation_x0;
              _annotationRect[1] = _annotationRect0[1] + y - _annotation_y0;
              _annotationRect[2] = _annotationRect0[2] + x - _annotation_x0;
              _annotationRect[3] = _annotationRect0[3] + y - _annotation_y0;
            }
            break;
          case MotionEventActions.Up:
          case MotionEventActions.Cancel:
            if (_annotationRect0 != null)
            {
              float x = e.GetX();
              float y = e.GetY();
              PDFView.PDFPos pdfPos = _pdfView.VGetPos((int)x, (int)y);
              _annotationRect[0] = _annotationRect0[0] + x - _annotation_x0;
              _annotationRect[1] = _annotationRect0[1] + y - _annotation_y0;
              _annotationRect[2] = _annotationRect0[2] + x - _annotation_x0;
              _annotationRect[3] = _annotationRect0[3] + y - _annotation_y0;
              
              // If the annotation is dropped on its own page, only its rectangle changes.
              // Otherwise it is re-homed with MoveToPage using the target page's coordinates, and
              // both pages are re-rendered so it vanishes from one and shows on the other.
              if (_annotationPage.PageNo == pdfPos.Pageno)
              {
                // This is the inverse of the mapping done on tap. The view bottom (index 3) yields
                // the lower PDF y and the view top (index 1) yields the upper one, so the stored
                // rectangle is again in PDF order [left, bottom, right, top].
                _annotationRect0[0] = _annotationPage.ToPDFX(_annotationRect[0], _pdfView.VGetX());
                _annotationRect0[1] = _annotationPage.ToPDFY(_annotationRect[3], _pdfView.VGetY());
                _annotationRect0[2] = _annotationPage.ToPDFX(_annotationRect[2], _pdfView.VGetX());
                _annotationRect0[3] = _annotationPage.ToPDFY(_annotationRect[1], _pdfView.VGetY());
                _annotation.SetRect(_annotationRect0[0], _annotationRect0[1], _annotationRect0[2], _annotationRect0[3]);
                _pdfView.VRenderSync(_annotationPage);
              }
              else
              {
                PDFVPage pdfPage = _pdfView.VGetPage(pdfPos.Pageno);
                Page page = pdfPage.Page;
                if (page != null)
                {
                  _annotationRect0[0] = pdfPage.ToPDFX(_annotationRect[0], _pdfView.VGetX());
                  _annotationRect0[1] = pdfPage.ToPDFY(_annotationRect[3], _pdfView.VGetY());
                  _annotationRect0[2] = pdfPage.ToPDFX(_annotationRect[2], _pdfView.VGetX());
                  _annotationRect0[3] = pdfPage.ToPDFY(_annotationRect[1], _pdfView.VGetY());
                  _annotation.MoveToPage(page, _annotationRect0);
                }
                _pdfView.VRenderSync(_annotationPage);
                _pdfView.VRenderSync(pdfPage);
              }
            }
            PDFEndAnnot();
            break;
        }
        Invalidate();
        // Every event is consumed while an annotation is active, so the page does not scroll under
        // a drag.
        return true;
      }
      return false;
    }
    
    /// <summary>
    /// This function disables the PDF view sensitively from finding PDF annotations. 
    /// </summary>
    public void PDFEndAnnot()
    {
      // Status is reset before the popups are dismissed. Their dismiss and focus-loss handlers
      // call PDFEndAnnot again, and those nested calls must return at this guard instead of
      // repeating the teardown.
      if (_status != STA_ANNOT)
      {
        return;
      }
      _annotationPage = null;
      _annotationPos = null;
      _annotation = null;
      _pdfView.VSetLock(LOCK_NONE);
      Invalidate();
      _status = STA_NORMAL;

      try
      {
        if ((_popup_edit != null) && _popup_edit.IsShowing)
        {
          _popup_edit.Dismiss();
        }
        if ((_popup_combo != null) && _popup_combo.IsShowing)
        {
          _popup_combo.Dismiss();
        }
      }
      catch (Exception)
      {
      }
    }
    #endregion
    #region LayoutSignature display

    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
      LayoutPageStringText();
      LayoutSignatures();
    }

    private void LayoutPageStringText()
    {
      // Zero specs mean unspecified size, so the counter wraps its text. It sits 8 dp from the
      // top-left corner.
      _pageStringTextView.Measure(0, 0);
      _pageStringTextView.Layout(Setup.ConvertDpToPixel(8),
                                 Setup.ConvertDpToPixel(8),
                                 Setup.ConvertDpToPixel(8) + _pageStringTextView.MeasuredWidth,
                                 Setup.ConvertDpToPixel(8) + _pageStringTextView.MeasuredHeight);
    }

    private void LayoutSignatures()
    {
      foreach (SignatureView signatureView in _signatureCache.Values)
      {
        LayoutSignatureView(signatureView);
      }
    }

    public ObservableCollection<Signature> Signatures
    {
      get => _signatures;
      set
      {
        if (_signatures != null)
        {
          _signatures.CollectionChanged -= this.OnSignaturesCollectionChanged;
        }

        _signatures = value;
        if (_signatures != null)
        {
          _signatures.CollectionChanged += this.OnSignaturesCollectionChanged;
        }
        Reload();
        RequestLayout();
      }
    }

    private void OnSignaturesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Move is ignored because collection order does not affect placement. Replace removes the
      // old items before adding the new ones.
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
        case NotifyCollectionChangedAction.Remove:
        case NotifyCollectionChangedAction.Replace:
          if (e.OldItems != null)
          {
            foreach (object item in e.OldItems)
            {
              this.RemoveSignature(item as Obnevio.Mobile.Core.Model.BusinessLayer.Upload.Signature);
            }
          }

          if (e.NewItems != null)
          {
            foreach (object item in e.NewItems)
            {
              this.AddSignature(item as Obnevio.Mobile.Core.Model.BusinessLayer.Upload.Signature);
            }
          }
          break;
        case NotifyCollectionChangedAction.Reset:
            this.Reload();
        break;
        default:
          break;
      }

      RequestLayout();
    }

    private void Reload()
    {
      Clear();

      if (Signatures == null)
      {
        return;
      }
      foreach (Obnevio.Mobile.Core.Model.BusinessLayer.Upload.Signature signature in Signatures)
      {
        AddSignature(signature);
      }
    }

    private void Clear()
    {
      foreach (SignatureView item in this._signatureCache.Values)
      {
        // Views are removed while the dictionary is only read, and the dictionary is cleared
        // afterwards.
        this.RemoveView(item);
      }
      _signatureCache.Clear();
    }

    private void AddSignature(Obnevio.Mobile.Core.Model.BusinessLayer.Upload.Signature signature)
    {
      if (signature == null)
      {
        return;
      }

      // Signatures are keys, so adding a duplicate does nothing. The current PDF scale is read, so
      // a view must be open.
      if (!_signatureCache.ContainsKey(signature))
      {
        SignatureView signatureView = new SignatureView(Context, signature, 0, _pdfView.VGetScale(), 1f);
        this._signatureCache[signature] = signatureView;
        // Adding in layout skips a layout request, so the view is positioned right away.
        AddViewInLayout(signatureView, -1, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
        LayoutSignatureView(signatureView);
      }
    }

    private void RemoveSignature(Obnevio.Mobile.Core.Model.BusinessLayer.Upload.Signature signature)
    {
      if (signature == null)
      {
        return;
      }

      if (_signatureCache.ContainsKey(signature))
      {
        SignatureView signatureView = _signatureCache[signature];
        this.RemoveView(signatureView);
        _signatureCache.Remove(signature);
      }
    }

    private void LayoutSignatureView(SignatureView signatureView)
    {
      if (_pdfView == null)
      {
        return;
      }
      // PDF DIB Coordiantes to Pdf view Rect
      signatureView.ScaleFactor = _pdfView.VGetScale();
      RectF realRect = signatureView.ContentRectangle;
      RectF rect = ConvertSignatureRectToViewRect(realRect, signatureView.Signature.PageNum);
      float paddingPixel = signatureView.PaddingPixel;
      // A negative inset grows the rectangle by the padding on each side. A 100x50 content area
      // with 10 px padding becomes 120x70.
      rect.Inset(-paddingPixel, -paddingPixel);
      signatureView.Layout((int)rect.Left, (int)rect.Top, (int)rect.Right, (int)rect.Bottom);
    }

    /// <summary>
    /// Transform signature rectangle coordinates (PDF coordinate system) into view coordinates of the pdf view.
    /// </summary>
    /// <param name="rect">Signature Rectangle</param>
    /// <param name="pageNum">Index of the page holding the signature</param>
    private RectF ConvertSignatureRectToViewRect(RectF rect, int pageNum)
    {
      PDFVPage pdfPage = _pdfView.VGetPage(pageNum);
      float[] mediaBox = _document.GetPage(pageNum).GetMediaBox();
      float mediaHeight = mediaBox[3] - mediaBox[1];
      float left = pdfPage.ToDIBX(rect.Left) + pdfPage.GetVX(_pdfView.VGetX());
      // Signature rectangles measure y downward from the page top. Subtracting from the media
      // height turns that into PDF y-up, and ToDIBY flips it back to view y-down. For a 842-high
      // page with rect.Top 100, the PDF y is 742, and the result lands near the top of the page
      // view. The value built from rect.Top is passed in the top slot of the RectF.
      float bottom = pdfPage.ToDIBY(mediaHeight - rect.Top) + pdfPage.GetVY(_pdfView.VGetY());
      float right = pdfPage.ToDIBX(rect.Right) + pdfPage.GetVX(_pdfView.VGetX());
      float top = pdfPage.ToDIBY(mediaHeight - rect.Bottom) + pdfPage.GetVY(_pdfView.VGetY());
      return new RectF(left, bottom, right, top);
    }

    // Returns the boundary of the drawing area of the given page index.
    // This function returns Rect object in Top Left Coordinate System.
    private RectF GetPageBoundary(int pageNum)
    {
      PDFVPage pdfPage = _pdfView.VGetPage(pageNum);
      float[] mediaBox = _document.GetPage(pageNum).GetMediaBox();
      float mediaWidth = mediaBox[2] - mediaBox[0];
      float mediaHeight = mediaBox[3] - mediaBox[1];
      float left = pdfPage.ToDIBX(0f) + pdfPage.GetVX(_pdfView.VGetX());
      // ToDIBY(0) is the page's lower edge in view space, so it has the larger y. The RectF is
      // built as (left, top, right, bottom), which yields a normal top-left rectangle.
      float bottom = pdfPage.ToDIBY(0f) + pdfPage.GetVY(_pdfView.VGetY());
      float right = pdfPage.ToDIBX(mediaWidth) + pdfPage.GetVX(_pdfView.VGetX());
      float top = pdfPage.ToDIBY(mediaHeight) + pdfPage.GetVY(_pdfView.VGetY());
      return new RectF(left, top, right, bottom);
    }

    private RectF ConvertViewRectToSignatureViewRect(RectF rect, int pageNum)
    {
      PDFVPage pdfPage = _pdfView.VGetPage(pageNum);
      float[] mediaBox = _document.GetPage(pageNum).GetMediaBox();
      float mediaHeight = mediaBox[3] - mediaBox[1];
      float left = pdfPage.ToPDFX(rect.Left, _pdfView.VGetX());
      float bottom = pdfPage.ToPDFY(rect.Bottom, _pdfView.VGetY());
      float right = pdfPage.ToPDFX(rect.Right, _pdfView.VGetX());
      float top = pdfPage.ToPDFY(rect.Top, _pdfView.VGetY());

      // This is the inverse of ConvertSignatureRectToViewRect. The view bottom maps to the lower
      // PDF y, and subtracting from the media height gives the distance from the page top. The
      // resulting Top therefore comes from the view top.
      return new RectF(left, mediaHeight - top, right, mediaHeight - bottom);
    }

    public ICommand SelectSignatureCommand { get; set; }

    #region TouchSignature

    public bool OnSignatureTouchEvent(MotionEvent motionEvent)
    {
      // Only a Down event can start a signature gesture. Other events arriving without an active
      // signature return false so the PDF view can scroll.
      if (motionEvent.Action != MotionEventActions.Down && _activeSignatureView == null)
      {
        return false;
      }
      switch (motionEvent.Action)
      {
        case MotionEventActions.Down:
          _activeSignatureView = GetSignatureViewAt(motionEvent.GetX(), motionEvent.GetY());
          if (_activeSignatureView == null)
            return false;
          else
          {
            _originTouchX = motionEvent.GetX();
            _originTouchY = motionEvent.GetY();
            _originRect = new RectF(_activeSignatureView.Left, _activeSignatureView.Top, _activeSignatureView.Right, _activeSignatureView.Bottom);
            _alwaysInTapRegion = true;
            _hitResizeHandle = _activeSignatureView.IsPointInResizeHandle((int)motionEvent.GetX(), (int)motionEvent.GetY());
          }
          return true;
        case MotionEventActions.Move:
          if (_alwaysInTapRegion)
          {
            // Squared distance is compared with squared slop to avoid a square root. With a slop
            // of 8 px, moving more than 64 in squared distance ends the tap.
            if (((motionEvent.GetX() - _originTouchX) * (motionEvent.GetX() - _originTouchX) + (motionEvent.GetY() - _originTouchY) * (motionEvent.GetY() - _originTouchY)) > _touchSlop * _touchSlop)
            {
              _alwaysInTapRegion = false;
            }
          }
          else
          {
            // The first real drag of an unselected signature selects it, so its border shows while
            // it moves.
            if (!_activeSignatureView.ShouldShowBorder)
            {
              SelectSignatureCommand?.Execute(_activeSignatureView.Signature);
            }
            UpdateNewCoordinate(motionEvent.GetX(), motionEvent.GetY());
          }
          return true;
        case MotionEventActions.Up:
          // A tap is an Up that comes within TapTimeout and never leaves the slop circle. It
          // selects the signature and leaves it where it is.
          if (motionEvent.EventTime - motionEvent.DownTime < ViewConfiguration.TapTimeout && _alwaysInTapRegion)
          {
            SelectSignatureCommand?.Execute(_activeSignatureView.Signature);
          }
          else
          {
            UpdateNewCoordinate(motionEvent.GetX(), motionEvent.GetY());
            
            RectF selectedSignatureRect = new RectF(_activeSignatureView.Left, _activeSignatureView.Top, _activeSignatureView.Right, _activeSignatureView.Bottom);
            // Removing the padding leaves only the content rectangle. LayoutSignatureView adds the
            // padding back with a negative inset, so storing padded bounds would make the
            // signature grow on every drag.
            selectedSignatureRect.Inset(_activeSignatureView.PaddingPixel, _activeSignatureView.PaddingPixel);
            selectedSignatureRect = ConvertViewRectToSignatureViewRect(selectedSignatureRect, _activeSignatureView.Signature.PageNum);
            // Rectangle takes left, top, width and height in the signature's top-down page
            // coordinates.
            _activeSignatureView.Signature.ApplyNewRectangle(new Core.Util.Rectangle(selectedSignatureRect.Left, selectedSignatureRect.Top, selectedSignatureRect.Width(), selectedSignatureRect.Height()));
          }
          ResetTouch();
          return true;
        case MotionEventActions.Cancel:
          // An interrupted gesture puts the view back where it started, matching the model.
          _activeSignatureView.Layout((int)_originRect.Left, (int)_originRect.Top, (int)_originRect.Right, (int)_originRect.Bottom);
          ResetTouch();
          return true;
        default:
          return true;
      }
    }

    private void UpdateNewCoordinate(float x, float y)
    {
      RectF pageBoundary = GetPageBoundary(_activeSignatureView.Signature.PageNum);
      float selectedOriginOffsetX = x - _originTouchX;
      float selectedOriginOffsetY = y - _originTouchY;
      if (!_hitResizeHandle)
      {
        float moveRegionLeft = _originRect.Left + selectedOriginOffsetX;
        // When moving, the content must stay on the page but the padding ring may hang over the
        // edge by PaddingPixel. Example: with the page left at 50 and padding 10, the view's Left
        // is clamped to 40.
        if (moveRegionLeft < pageBoundary.Left - _activeSignatureView.PaddingPixel)
        {
          moveRegionLeft = pageBoundary.Left - _activeSignatureView.PaddingPixel;
        }
        else if (moveRegionLeft + _originRect.Width() > pageBoundary.Right + _activeSignatureView.PaddingPixel)
        {
          moveRegionLeft = pageBoundary.Right + _activeSignatureView.PaddingPixel - _originRect.Width();
        }

        float moveRegionTop = _originRect.Top + selectedOriginOffsetY;
        if (moveRegionTop < pageBoundary.Top - _activeSignatureView.PaddingPixel)
        {
          moveRegionTop = pageBoundary.Top - _activeSignatureView.PaddingPixel;
        }
        else if (moveRegionTop + _originRect.Height() > pageBoundary.Bottom + _activeSignatureView.PaddingPixel)
        {
          moveRegionTop = pageBoundary.Bottom + _activeSignatureView.PaddingPixel - _originRect.Height();
        }

        _activeSignatureView.Layout((int)moveRegionLeft, (int)moveRegionTop, (int)(moveRegionLeft + _originRect.Width()), (int)(moveRegionTop + _originRect.Height()));
      }
      else
      {
        // adding padding to the Signature Width and Height will make it easier to increase its width/height when dragged to edges
        float ratio = (_originRect.Height() - 2 * _activeSignatureView.PaddingPixel) / (_originRect.Width() - 2 * _activeSignatureView.PaddingPixel);
        (float dx, float dy) = MathUtil.GetProjectionPoint(ratio, selectedOriginOffsetX, selectedOriginOffsetY);
        // When resizing, the top-left corner stays anchored at the original position. The drag is
        // projected onto the content's aspect-ratio line so width and height change together.
        // Padding is removed here and added back when laying out.
        float baseWidth = _originRect.Width() + dx - 2 * _activeSignatureView.PaddingPixel;
        float baseHeight = _originRect.Height() + dy - 2 * _activeSignatureView.PaddingPixel;
        float scaledRatio = 1;
        if (dx > 0)
        {
          // When growing, both sides are shrunk by one common factor so the content plus padding
          // stops at the page's right and bottom edges while keeping the aspect ratio. Example: a
          // base width of 300 with only 240 px of room gives a factor of 0.8.
          if (_originRect.Left + baseWidth + _activeSignatureView.PaddingPixel > pageBoundary.Right)
          {
            scaledRatio = (pageBoundary.Right - _originRect.Left - _activeSignatureView.PaddingPixel) / baseWidth;
          }
          if (_originRect.Top + baseHeight + _activeSignatureView.PaddingPixel > pageBoundary.Bottom)
          {
            scaledRatio = Math.Min(scaledRatio, (pageBoundary.Bottom - _originRect.Top - _activeSignatureView.PaddingPixel) / baseHeight);
          }
          baseWidth *= scaledRatio;
          baseHeight *= scaledRatio;
        }
        else
        {
          // When shrinking, the content is never made smaller than the resize handle, so the
          // handle stays grabbable.
          if (baseWidth < _activeSignatureView.ResizeHandleSizePixel)
          {
            baseWidth = _activeSignatureView.ResizeHandleSizePixel;
            baseHeight = baseWidth * ratio;
          }
          if (baseHeight < _activeSignatureView.ResizeHandleSizePixel)
          {
            baseHeight = _activeSignatureView.ResizeHandleSizePixel;
            baseWidth /= ratio;
          }
        }

        float width = baseWidth + 2 * _activeSignatureView.PaddingPixel;
        float height = baseHeight + 2 * _activeSignatureView.PaddingPixel;
        _activeSignatureView.Layout((int)_originRect.Left, (int)_originRect.Top, (int)(_originRect.Left + width), (int)(_originRect.Top + height));
      }
    }

    /// <summary>
    /// Clearing the active view makes later Move and Up events fall through to the PDF view.
    /// </summary>
    private void ResetTouch()
    {
      _activeSignatureView = null;
    }

    private SignatureView GetSignatureViewAt(float x, float y)
    {
      foreach (SignatureView signatureView in this._signatureCache.Values)
      {
        // The first enabled signature containing the point wins.
        if (signatureView.Enabled && signatureView.IsPointInView((int)x, (int)y))
        {
          return signatureView;
        }
      }
      return null;
    }

    #endregion
    #endregion

  }
}
