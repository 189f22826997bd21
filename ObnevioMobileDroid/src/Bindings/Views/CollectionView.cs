/*
 * Lays out adapter items in wrapping rows. Each item sits to the right of the previous one until
 * the next no longer fits in the width; then a new row starts, and each row is as tall as its
 * tallest item. OnMeasure and OnLayout both walk the adapter and ask it for a fresh view per item,
 * so the adapter must answer the same way on both passes. OnLayout replaces all children each time
 * and records them in _childViews, whose indexes equal adapter positions. Selection, click
 * handling and the ItemClick command all work from that list, and OnChanged and OnInvalidated
 * request a new layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Binding.Attributes;
using System.Windows.Input;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  using View = Android.Views.View;
  /// <summary>
  /// This class provides an android layout which will display items as a series of collection row views
  /// The android layout parameters for this are very flexible and uses OnMeasure/OnLayout to allow
  /// the items to be laid out like a grid but with and  variable number of columns in each row
  /// The number of columns per row is calculated by looking at each item in turn - the child itemtemplate 
  /// should resize in OnLayout (using FILL/WRAP as required)
  /// This method of determining the children's positions in OnMeasure means that there will be a performance penalty
  /// </summary>
  public class CollectionView : AdapterView, View.IOnClickListener, IDataSetObserver
  {
    /// <summary>
    /// The child currently marked selected, or null; it is reset on every layout.
    /// </summary>
    private View _selectedView;
    /// <summary>
    /// Created once, when an adapter is first set, and reused for later adapters.
    /// </summary>
    private SimpleDataSetObserver _mObserver;

    /// <summary>
    /// When inflated from XML, the view builds its own MvxAdapter.
    /// </summary>
    public CollectionView(Context context, IAttributeSet attrs)
        : this(context, attrs, new MvxAdapter(context))
    {
    }

    private readonly Queue<View> _usedViews = new Queue<View>();
    /// <summary>
    /// Children added in the last OnLayout, in adapter order and including Gone ones, so an index
    /// here is an adapter position.
    /// </summary>
    private readonly List<View> _childViews = new List<View>();

    public CollectionView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
    {
      // The adapter must be set before ItemTemplateId, whose setter writes to the adapter; the
      // template id comes from the XML attributes.
      Adapter = adapter;
      var resId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
      ItemTemplateId = resId;
    }

    public new IMvxAdapter Adapter
    {
      get { return (IMvxAdapter)RawAdapter; }
      set
      {
        var oldAdapter = Adapter;
        if (oldAdapter == value)
          return;

        // Swapping adapters carries the items and the template over, so the view keeps showing the
        // same data.
        if (value != null && oldAdapter != null)
        {
          value.ItemsSource = oldAdapter.ItemsSource;
          value.ItemTemplateId = oldAdapter.ItemTemplateId;
        }

        // Detaching the observer stops the old adapter's changes from reaching this view.
        if (oldAdapter != null)
          oldAdapter.UnregisterDataSetObserver(_mObserver);

        RawAdapter = (Java.Lang.Object)value;
        if (Adapter != null)
        {
          if (_mObserver == null)
            _mObserver = new SimpleDataSetObserver(this);

          Adapter.RegisterDataSetObserver(_mObserver);
        }

        Invalidate();
      }
    }

    [MvxSetToNullAfterBinding]
    public IEnumerable ItemsSource
    {
      // ItemsSource and ItemTemplateId both forward to the adapter, so they throw if Adapter is
      // null.
      get { return Adapter.ItemsSource; }
      set { Adapter.ItemsSource = value; }
    }

    public int ItemTemplateId
    {
      get { return Adapter.ItemTemplateId; }
      set { Adapter.ItemTemplateId = value; }
    }

    public ICommand ItemClick { get; set; }

    /// <summary>
    /// Returns a queued view for reuse, or null when the queue is empty.
    /// </summary>
    private View GetConvertView()
    {
      if (_usedViews.Count > 0)
      {
        return _usedViews.Dequeue();
      }

      return null;
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
      base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

      // The height spec is ignored. The width is taken as given whatever its mode, and a width of
      // zero falls back to Setup.ConvertDpToPixel(300).
      int myWidth = MeasureSpec.GetSize(widthMeasureSpec);

      if (myWidth == 0)
      {
        myWidth = Setup.ConvertDpToPixel(300);
      }

      // Example: a width of 300 with padding 10 on each side leaves 280. Three items 100 wide end
      // at 100, 200 and 300; the third passes 280, so it starts a second row.
      int requiredWidth = myWidth - PaddingLeft - PaddingRight;
      int widthSoFar = 0;
      int totalHeight = 0;
      int heightSoFarInRow = 0;

      for (int index = 0; index < Adapter.Count; index++)
      {
        // Creates a new view per item only to measure it; these views are not added as children.
        View child = Adapter.GetView(index, null, this);

        if (child.Visibility == ViewStates.Gone)
          continue;

        // A spec of 0 is unspecified mode, so the child reports its natural size.
        child.Measure(0, 0);

        // Children without margin parameters get wrap-content MarginLayoutParams, so their margins
        // can be read.
        if (!(child.LayoutParameters is MarginLayoutParams lp))
        {
          lp = GenerateDefaultLayoutParams() as MarginLayoutParams;
          child.LayoutParameters = lp;
        }

        int childWidth = child.MeasuredWidth + lp.LeftMargin + lp.RightMargin;
        int childHeight = child.MeasuredHeight + lp.TopMargin + lp.BottomMargin;

        // An item wider than the whole row takes a row on its own. At the start of a row
        // heightSoFarInRow is 0, so no empty row is added.
        if (widthSoFar + childWidth > requiredWidth)
        {
          totalHeight += heightSoFarInRow;
          heightSoFarInRow = 0;
          widthSoFar = 0;
        }

        heightSoFarInRow = System.Math.Max(heightSoFarInRow, childHeight);

        widthSoFar += childWidth;
      }

      // Adds the last row, which the loop never closes.
      totalHeight += heightSoFarInRow;
      heightSoFarInRow = 0;
      widthSoFar = 0;

      // The height is the sum of the row heights plus the vertical padding.
      SetMeasuredDimension(myWidth, totalHeight + PaddingTop + PaddingBottom);
    }

    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
      // Clears the selection before the old children are removed, so every layout pass drops any
      // selection.
      SetSelection(-1);

      // Children are rebuilt from the adapter on each pass.
      RemoveViewsInLayout(0, _childViews.Count);
      _childViews.Clear();
      _selectedView = null;

      // Unlike OnMeasure, x runs in view coordinates: it starts at PaddingLeft, and the limit is
      // the right edge less the right padding, so both passes wrap at the same item. With the
      // numbers from OnMeasure, the third item would end at 310 against a limit of 290.
      int requiredWidth = r - l - PaddingRight;
      int widthSoFar = PaddingLeft;
      int totalHeight = PaddingTop;
      int heightSoFarInRow = 0;

      for (int index = 0; index < Adapter.Count; index++)
      {
        View child = Adapter.GetView(index, null, this);

        _childViews.Add(child);
        child.SetOnClickListener(this);

        // Added before the Gone check, so Gone items keep their index in _childViews.
        AddViewInLayout(child, -1, child.LayoutParameters, true);

        if (child.Visibility == ViewStates.Gone)
          continue;

        child.Measure(0, 0);

        if (!(child.LayoutParameters is MarginLayoutParams lp))
        {
          lp = GenerateDefaultLayoutParams() as MarginLayoutParams;
          child.LayoutParameters = lp;
        }

        int childWidth = child.MeasuredWidth + lp.LeftMargin + lp.RightMargin;
        int childHeight = child.MeasuredHeight + lp.TopMargin + lp.BottomMargin;

        if (widthSoFar + childWidth > requiredWidth)
        {
          totalHeight += heightSoFarInRow;
          heightSoFarInRow = 0;
          widthSoFar = PaddingLeft;
        }

        // The position includes the item's left and top margins; the right and bottom edges come
        // from its measured size.
        child.Layout(widthSoFar + lp.LeftMargin, totalHeight + lp.TopMargin,
            (child.MeasuredWidth + widthSoFar + lp.LeftMargin), (child.MeasuredHeight + totalHeight + lp.TopMargin));

        heightSoFarInRow = System.Math.Max(heightSoFarInRow, childHeight);

        widthSoFar += childWidth;
      }
    }

    /// <summary>
    /// Returns null for a null or empty group.
    /// </summary>
    private View GetFirstChild(ViewGroup viewGroup)
    {
      if (viewGroup == null)
      {
        return null;
      }
      else if (viewGroup.ChildCount == 0)
      {
        return null;
      }

      return viewGroup.GetChildAt(0);
    }

    /// <summary>
    /// position is an index into _childViews and must be below its count; -1 only clears the
    /// selection.
    /// </summary>
    public override void SetSelection(int position)
    {
      // Selecting the view that is already selected returns early, so no deselect or reselect
      // callbacks fire.
      if (position >= 0 && _childViews[position] == _selectedView)
      {
        return;
      }

      if (_selectedView != null)
      {
        _selectedView.Selected = false;
        // For a group, the checked state, the activated state and the callback go to its first
        // child; for a plain view, the callback gets the view itself.
        if (_selectedView is ViewGroup)
        {
          View firstChild = GetFirstChild(_selectedView as ViewGroup);
          if (firstChild is ICheckable)
          {
            (firstChild as ICheckable).Checked = false;
          }

          // Activated is only set when both the app's target SDK and the device are at Honeycomb
          // or later.
          if ((int)Context.ApplicationInfo.TargetSdkVersion >= Build.VERSION_CODES.Honeycomb &&
              (int)Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.Honeycomb)
          {
            firstChild.Activated = false;
          }

          if (ViewSelectionChangeAction != null)
          {
            ViewSelectionChangeAction(firstChild, false);
          }
        }
        else if (ViewSelectionChangeAction != null)
        {
          ViewSelectionChangeAction(_selectedView, false);
        }
        _selectedView = null;
      }

      if (position >= 0)
      {
        View selectedView = _childViews[position];
        selectedView.Selected = true;
        if (selectedView is ViewGroup)
        {
          View firstChild = GetFirstChild(selectedView as ViewGroup);
          if (firstChild is ICheckable)
          {
            (firstChild as ICheckable).Checked = true;
          }

          if ((int)Context.ApplicationInfo.TargetSdkVersion >= Build.VERSION_CODES.Honeycomb &&
              (int)Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.Honeycomb)
          {
            firstChild.Activated = true;
          }

          if (ViewSelectionChangeAction != null)
          {
            ViewSelectionChangeAction(firstChild, true);
          }
        }
        else if (ViewSelectionChangeAction != null)
        {
          ViewSelectionChangeAction(selectedView, true);
        }

        _selectedView = selectedView;
      }
    }

    /// <summary>
    /// Called with the affected view, and true when it is selected or false when it is deselected.
    /// </summary>
    public Action<View, bool> ViewSelectionChangeAction { get; set; }

    /// <summary>
    /// Storage for the adapter; the Adapter property reads it as IMvxAdapter.
    /// </summary>
    protected override Java.Lang.Object RawAdapter
    {
      get;
      set;
    }

    public override View SelectedView => _selectedView;

    /// <summary>
    /// Keeps every child on MarginLayoutParams, which OnMeasure and OnLayout read margins from;
    /// existing parameters are wrapped so their width and height are kept.
    /// </summary>
    protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
    {
      if (p != null)
      {
        return new MarginLayoutParams(p);
      }

      return GenerateDefaultLayoutParams();
    }

    protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
    {
      return new MarginLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
    }

    public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
    {
      return new MarginLayoutParams(Context, attrs);
    }

    /// <summary>
    /// Returning false for other types makes the framework convert them through
    /// GenerateLayoutParams.
    /// </summary>
    protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
    {
      return p is MarginLayoutParams;
    }

    public int SelectedPosition
    {
      get
      {
        // Gives -1 when nothing is selected, otherwise the adapter position of the selected child.
        if (_selectedView == null)
          return -1;
        return _childViews.IndexOf(_selectedView);
      }
    }

    public void OnClick(View v)
    {
      // The clicked child's index in _childViews is its adapter position, so the same index both
      // selects the view and looks up the item.
      int position = _childViews.IndexOf(v);
      SetSelection(position);
      object item = Adapter.GetRawItem(position);
      // The command runs only for a non-null item, and only when CanExecute allows it.
      if (item != null && ItemClick != null && ItemClick.CanExecute(item))
      {
        ItemClick.Execute(item);
      }
    }

    /// <summary>
    /// A data change redraws and requests a layout, which rebuilds the children from the adapter.
    /// </summary>
    public void OnChanged()
    {
      Invalidate();
      RequestLayout();
    }

    public void OnInvalidated()
    {
      // Only requests a new layout.
      RequestLayout();
    }
  }
}
