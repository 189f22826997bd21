/*
 * Wraps a CompoundButton inflated from the view_switch layout and exposes its checked and enabled
 * state, plus two events. Clicked is raised on every click. IsCheckedChanged is raised only when
 * the checked state changes while the button is pressed, so setting IsChecked from code does not
 * raise it.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using System;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  public class CompoundButtonView : FrameLayout
  {
    private CompoundButton _switchButton;

    public CompoundButtonView(Context context)
        : base(context)
    {
      InitView(context);
    }

    public CompoundButtonView(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
      InitView(context);
    }

    public CompoundButtonView(Context context, IAttributeSet attrs, int defStyle)
        : base(context, attrs, defStyle)
    {
      InitView(context);
    }

    private void InitView(Context context)
    {
      // The inflated layout must contain a CompoundButton with id compoundButton, or the
      // subscriptions below throw.
      var button = Inflate(context, Resource.Layout.view_switch, null);
      AddView(button);

      _switchButton = button.FindViewById<CompoundButton>(Resource.Id.compoundButton);
      _switchButton.CheckedChange += CompoundButtonView_CheckedChange;
      _switchButton.Click += CompoundButtonView_Click;
    }

    /// <summary>
    /// Calls to DisableEventHandler and EnableEventHandler must be paired: each EnableEventHandler
    /// call adds one more subscription, and a second one would raise IsCheckedChanged twice.
    /// </summary>
    public void DisableEventHandler()
    {
      _switchButton.CheckedChange -= CompoundButtonView_CheckedChange;
    }

    public void EnableEventHandler()
    {
      _switchButton.CheckedChange += CompoundButtonView_CheckedChange;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _switchButton.CheckedChange -= CompoundButtonView_CheckedChange;
      }
      base.Dispose(disposing);
    }

    private void CompoundButtonView_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
      // Changes not made by a press are ignored.
      if (sender is CompoundButton && !((CompoundButton)sender).Pressed)
      {
        return;
      }

      FireIsCheckedChanged();
    }

    private void CompoundButtonView_Click(object sender, EventArgs e)
    {
      FireIsClicked();
    }

    public bool IsChecked
    {
      get { return _switchButton.Checked; }
      set { _switchButton.Checked = value; }
    }

    /// <summary>
    /// Enabled is forwarded to the inner button, not applied to this layout.
    /// </summary>
    public override bool Enabled
    {
      get { return _switchButton.Enabled; }
      set { _switchButton.Enabled = value; }
    }

    public event EventHandler IsCheckedChanged;
    public event EventHandler Clicked;

    protected void FireIsCheckedChanged()
    {
      if (IsCheckedChanged != null)
      {
        IsCheckedChanged(this, EventArgs.Empty);
      }
    }

    protected void FireIsClicked()
    {
      if (Clicked != null)
      {
        Clicked(this, EventArgs.Empty);
      }
    }
  }
}
