/*
 * Hosts the document viewer screen, with a title bar, a toolbar and a container for the document.
 * Once the view model reports that it is initialized, the fragment adds a page pager with a
 * thumbnail grid, an e-document view, or both, to that container. It responds to view model
 * property changes: it ends title editing, expands the layout and hides side panels in non-normal
 * view modes, loads thumbnails for the visible range, and passes the selected annotation to open
 * panels. It also decides which related requests open in its side panel or as a dialog, and takes
 * over those that target this document. OnCreateView must run before OnActivityCreated, which
 * looks up views, builds the toolbar and subscribes to the view model; OnDestroy removes those
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.OS;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Views.Animations;
using MvvmCross.ViewModels;
using MvvmCross.Base;
using MvvmCross;
using Android.Graphics.Drawables;
using Android.Gestures;
using System.Linq;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.Network;
using Android.Content.PM;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Core;

namespace Obnevio.Mobile.Droid.View.Document
{
    using View = global::Android.Views.View;

    [BaseFragment.Panel(Identifier)]
    public class DocumentFragment : Base.BaseFragment<DocumentViewModel>,
        PopupWindow.IOnDismissListener, TextView.IOnEditorActionListener
    {
        /// <summary>
        /// Page pager inside the inflated cell_docviewpager layout; it stays null until
        /// DocumentInitialized runs with at least one page, so every caller checks it for null
        /// first.
        /// </summary>
        BindableViewPager _viewPager;
        FrameLayout _topbar;
        FrameLayout _bottombar;
        RelativeLayout _docViewerContainer;
        /// <summary>
        /// Holds the inflated pager layout, and the e-document view below it, after each is added
        /// to _docViewerContainer; a null value tells DocumentInitialized it still has to inflate
        /// and add that view.
        /// </summary>
        RelativeLayout _docViewPagerView;
        BindableEdocView _bindableEdocView;
        ImageButton _expandButton;
        ImageButton _shrinkButton;
        EditText _titleEditText;
        /// <summary>
        /// Thumbnail grid from the pager layout; its first and last visible positions set the range
        /// of thumbnails requested from the view model.
        /// </summary>
        MvvmCross.Platforms.Android.Binding.Views.MvxGridView _gridView;
        /// <summary>
        /// Toolbar row that AddActionItem fills with one weighted button cell per action.
        /// </summary>
        LinearLayout _normalBar;
        public const string Identifier = "document";
        public override string StackId { get { return Identifier; } }
        /// <summary>
        /// Stack id of the side panel that was visible when a non-normal view mode started, so it
        /// can be shown again when the mode returns to Normal.
        /// </summary>
        string _stackIdShowing;
        /// <summary>
        /// Whether the parent activity was already expanded when a non-normal view mode started;
        /// null when no such state is being tracked.
        /// </summary>
        private bool? _wasExpanded;
        /// <summary>
        /// Set when the thumbnails must be requested again; OnGridViewLayoutChange clears it and
        /// then loads the visible range.
        /// </summary>
        private bool _needLoadThumbnails;
        /// <summary>
        /// Set when the grid must scroll to the current page; the scroll happens on the grid's next
        /// layout pass, once the grid has a size.
        /// </summary>
        private bool _needScrollToCurrentPage;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Only the document container is looked up here; the rest of the views are looked up
            // in OnActivityCreated through this.View, and DocumentInitialized later adds the
            // viewer views into this container.
            var view = this.BindingInflate(Resource.Layout.cell_document, null);

            _docViewerContainer = view.FindViewById<RelativeLayout>(Resource.Id.docViewerContainer);

            return view;
        }

        /// <summary>
        /// Handles both Click and FocusChange on the title field. Editing starts only if it has not
        /// started yet and the field has focus, so a focus-loss event never enters edit mode.
        /// </summary>
        void OnTouchTitle(object sender, EventArgs e)
        {
            if (!this.ViewModel.IsEditingName && this._titleEditText.HasFocus)
            {
                this._titleEditText.SetCursorVisible(true);
                this.ViewModel.IsEditingName = true;
            }
        }

        /// <summary>
        /// Returning true consumes the keyboard's Done action on the title field and ends editing,
        /// and the IsEditingName handler then hides the keyboard. Any other view or action returns
        /// false, so the default handling runs.
        /// </summary>
        public bool OnEditorAction(TextView v, global::Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
            if (v == this._titleEditText && actionId == global::Android.Views.InputMethods.ImeAction.Done)
            {
                this.ViewModel.IsEditingName = false;
                return true;
            }
            return false;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            _topbar = this.View.FindViewById<FrameLayout>(Resource.Id.topbar);
            _bottombar = this.View.FindViewById<FrameLayout>(Resource.Id.bottombar);

            _titleEditText = this.View.FindViewById<EditText>(Resource.Id.titleEditText);
            // Turns off keyboard suggestions for the document title.
            this._titleEditText.InputType = InputTypes.TextFlagNoSuggestions;
            this._titleEditText.ClearFocus();
            // Handlers are attached only when renaming is enabled, and OnDestroy uses the same
            // condition to detach them. Without rename, a null key listener stops the field from
            // taking typed input.
            if (this.ViewModel.RenameEnabled)
            {
                this._titleEditText.Click += OnTouchTitle;
                this._titleEditText.FocusChange += OnTouchTitle;
                this._titleEditText.SetOnEditorActionListener(this);
            }
            else
            {
                this._titleEditText.KeyListener = null;
            }

            if (ViewModel != null)
            {
                // The view model may call this from any thread, so the pager change is run on the
                // UI thread. Title editing ends first. The pager is moved to page 0 and then to
                // the target without animation; for example, i = 5 goes 0 then 5, and i = 0 stays
                // at 0. Nothing happens if the pager has not been created yet.
                ViewModel.JumpToPageAction = (i) => Activity.RunOnUiThread(() =>
                    {
                        if (this.ViewModel.IsEditingName)
                        {
                            this.ViewModel.IsEditingName = false;
                        }
                        if (_viewPager != null)
                        {
                            _viewPager.SetCurrentItem(0, false);
                            if (i != 0)
                            {
                                _viewPager.SetCurrentItem(i, false);
                            }
                        }
                    });
                // If the view model was initialized before this view existed, the property change
                // has already fired. The cached views belong to an earlier view hierarchy, so they
                // are cleared, and DocumentInitialized then inflates fresh ones into the new
                // container.
                if (ViewModel.Initialized)
                {
                    _docViewPagerView = null;
                    _bindableEdocView = null;
                    DocumentInitialized();
                }
                ViewModel.CloseAnnotationPanelAction = CloseAnnotationPanel;
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }

            _expandButton = this.View.FindViewById<ImageButton>(Resource.Id.expandButton);
            _expandButton.Click += ToggleExpansionClick;
            _shrinkButton = this.View.FindViewById<ImageButton>(Resource.Id.shrinkButton);
            _shrinkButton.Click += ToggleExpansionClick;
            _shrinkButton.Visibility = ViewStates.Gone;
            // The expand button is shown only when the host is MainActivity and it reports
            // double-pane support; the shrink button starts hidden until the first expansion.
            if (this.Activity is MainActivity)
            {
                _expandButton.Visibility = (this.Activity as MainActivity)
                        .CanSupportDoublePane ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                _expandButton.Visibility = ViewStates.Gone;
            }

            _normalBar = this.View.FindViewById<LinearLayout>(Resource.Id.normalBar);
            LoadNormalBar();
        }

        /// <summary>
        /// Double-pane support and the expanded state can change with the configuration, so the
        /// expand and shrink buttons are recalculated.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            UpdateExpansionButton();
        }

        /// <summary>
        /// With double-pane support, exactly one of the expand and shrink buttons is visible,
        /// chosen by the activity's current expanded state; without it, both are hidden. When the
        /// host is not MainActivity, the buttons keep their current visibility.
        /// </summary>
        void UpdateExpansionButton()
        {
            if (this.Activity as MainActivity != null)
            {
                if ((this.Activity as MainActivity).CanSupportDoublePane)
                {
                    if (!(this.Activity as MainActivity).IsExpand())
                    {
                        _expandButton.Visibility = ViewStates.Visible;
                        _shrinkButton.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        _expandButton.Visibility = ViewStates.Gone;
                        _shrinkButton.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    _expandButton.Visibility = ViewStates.Gone;
                    _shrinkButton.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Both toggle buttons share this handler. Here the parent is found through
        /// ParentContainer, not Activity, and the buttons are refreshed after the toggle so that
        /// they match the new state.
        /// </summary>
        void ToggleExpansionClick(object sender, EventArgs e)
        {
            MainActivity mainActivity = this.ParentContainer as MainActivity;
            if (mainActivity != null)
            {
                mainActivity.ToggleExpandEvent(sender, e);
                this.UpdateExpansionButton();
            }
        }

        /// <summary>
        /// Each property name is checked in its own if block, so a single notification runs only
        /// the block that matches its name.
        /// </summary>
        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Initialized")
            {
                DocumentInitialized();
            }
            if (propertyChangedEventArgs.PropertyName == "CurrentViewMode")
            {
                var parent = this.ParentContainer as MainActivity;
                // Entering a non-normal mode: the visible side panel is remembered and hidden, and
                // the layout is forced to expand, with the earlier expanded state saved so that it
                // can be restored.
                if (ViewModel.CurrentViewMode != DocumentViewModel.ViewMode.Normal)
                {
                    this._stackIdShowing = this.VisibleSidePanelStackId;
                    this.HideSidePanelFragments();

                    if (parent != null)
                    {
                        this._wasExpanded = parent.IsExpand();
                        if (!parent.IsExpand())
                        {
                            parent.HandleExpand();
                        }
                    }
                }
                else
                {
                    // Back to Normal: the layout shrinks only if it was not expanded before the
                    // mode change and is expanded now; _wasExpanded is cleared only in that case.
                    // The remembered side panel is then shown again.
                    if (parent != null && this._wasExpanded.HasValue)
                    {
                        if (!this._wasExpanded.Value && parent.IsExpand())
                        {
                            parent.HandleShrink();
                            this._wasExpanded = null;
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(this._stackIdShowing))
                    {
                        this.ShowSidePanelFragmentByStackId(this._stackIdShowing);
                    }
                }
                // Keeps the viewer box below the top bar after every view mode change.
                RelativeLayout.LayoutParams layoutParams = this.View.FindViewById<View>(Resource.Id.docViewerContainerBox)
                    .LayoutParameters as RelativeLayout.LayoutParams;
                if (layoutParams != null)
                {
                    layoutParams.AddRule(LayoutRules.Below, Resource.Id.topbar);
                }
            }
            if (propertyChangedEventArgs.PropertyName == "IsEditingName" && this.ViewModel != null)
            {
                // Editing has ended: the cursor is hidden and the soft keyboard is closed for the
                // title field's window.
                if (!this.ViewModel.IsEditingName && this.ViewModel.RenameEnabled)
                {
                    this._titleEditText.SetCursorVisible(false);
                    var imm = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);
#pragma warning disable 0618
                    imm.HideSoftInputFromWindow(this._titleEditText.WindowToken, HideSoftInputFlags.None);
#pragma warning restore 0618
                }
            }
            if (propertyChangedEventArgs.PropertyName == "ShowThumbnails" || propertyChangedEventArgs.PropertyName == "Thumbnails")
            {
                // Thumbnails are not loaded here. The flags make the next grid layout pass scroll
                // to the current page and request the visible range, when the grid's positions are
                // valid.
                if (ViewModel.ShowThumbnails)
                {
                    _needLoadThumbnails = true;
                    _needScrollToCurrentPage = true;
                }
            }
            if (propertyChangedEventArgs.PropertyName == "ShouldPageScroll")
            {
                if (_viewPager != null)
                {
                    // Page swiping on the pager follows ShouldPageScroll, for example so it can be
                    // turned off while an annotation is being drawn.
                    _viewPager.EnableSwipe = ViewModel.ShouldPageScroll;
                }
            }
            if (propertyChangedEventArgs.PropertyName == "SelectedAnnotationInfo")
            {
                // The new selection is passed to the annotation metadata and sticky-note history
                // panels when they exist and have a view model; missing panels are skipped through
                // the null-conditional calls.
                this.FindPanelFragment<AnnotationMetadataFragment>()?.ViewModel?.ChangeAnnotationCommand.Execute(ViewModel.SelectedAnnotationInfo);
                this.FindPanelFragment<StickyNoteHistoryFragment>()?.ViewModel?.ChangeAnnotationCommand.Execute(ViewModel.SelectedAnnotationInfo);
            }
            if (propertyChangedEventArgs.PropertyName == "CurrentPageNum")
            {
                this.ScrollThumbnailToCurrentPage();
            }
            if (propertyChangedEventArgs.PropertyName == "RenameEnabled")
            {
                if (!this.ViewModel.RenameEnabled)
                {
                    // The hint color shows whether the title can be renamed: light gray when
                    // renaming is disabled, black when it is enabled.
                    this._titleEditText.SetHintTextColor(Color.LightGray);
                }
                else
                {
                    this._titleEditText.SetHintTextColor(Color.Black);
                }
            }
        }

        /// <summary>
        /// Builds the viewer views once the document is ready. Each guard adds a view only when its
        /// cached field is null, so repeated calls add no duplicates. A document can get the pager,
        /// the e-document view, or both.
        /// </summary>
        void DocumentInitialized()
        {
            if (ViewModel.NumPages > 0 && _docViewPagerView == null)
            {
                _docViewPagerView = this.BindingInflate(Resource.Layout.cell_docviewpager, null) as RelativeLayout;
                this._docViewerContainer.AddView(_docViewPagerView);
                _gridView = _docViewPagerView.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxGridView>(Resource.Id.thumbnailGridView);
                _gridView.ScrollStateChanged += OnGridViewScrollStateChanged;
                _gridView.LayoutChange += OnGridViewLayoutChange;

                _viewPager = _docViewPagerView.FindViewById<BindableViewPager>(Resource.Id.viewPager);
                _viewPager.SetClipChildren(false);

                // Sets the new pager to the view model's page by going to 0 first, then to the
                // page unless it is 0; both moves skip animation.
                if (ViewModel.CurrentPageNum != _viewPager.CurrentItem)
                {
                    _viewPager.SetCurrentItem(0, false);
                    if (ViewModel.CurrentPageNum != 0)
                    {
                        _viewPager.SetCurrentItem(ViewModel.CurrentPageNum, false);
                    }
                }
            }
            if (ViewModel.HasEdoc && _bindableEdocView == null)
            {
                _bindableEdocView = this.BindingInflate(Resource.Layout.cell_edocview, null) as BindableEdocView;
                // The e-document view gets the streaming mode before it is attached, and the view
                // model's save command is pointed at this view's SavePdf.
                _bindableEdocView.IsPdfStreaming = ViewModel.IsPdfStreaming;
                _docViewerContainer.AddView(_bindableEdocView);
                this.ViewModel.SavePdfLocalCommand = new MvvmCross.Commands.MvxCommand(() => _bindableEdocView.SavePdf());
            }
            // dismiss the edittext focus
            this.View.Touch += (sender, e) => ViewModel.IsEditingName = false;
        }

        /// <summary>
        /// A document opened from a linked document may go into the right panel only when
        /// FromLinkedDocId parses to a positive id: "42" gives true and "0" gives false. A value
        /// that does not parse, or a request without the key, falls back to the base rule.
        /// </summary>
        public override bool CanBePushedIntoRightPanel()
        {
            if (this.Request.ViewModelType == typeof(Core.ViewModel.Document.DocumentViewModel) &&
                this.Request.PresentationValues.ContainsKey("FromLinkedDocId"))
            {
                int parentDocId;
                if (int.TryParse(this.Request.PresentationValues["FromLinkedDocId"], out parentDocId))
                {
                    return parentDocId > 0;
                }
            }
            return base.CanBePushedIntoRightPanel();
        }

        /// <summary>
        /// Runs on every grid layout pass. A pending scroll to the current page happens first. A
        /// change in width or height, such as the height going from 800 to 600 on rotation, changes
        /// which cells are visible, so the thumbnails are requested again for the new range.
        /// </summary>
        void OnGridViewLayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            if (this._needScrollToCurrentPage)
            {
                this._needScrollToCurrentPage = false;
                this.ScrollThumbnailToCurrentPage();
            }
            if ((e.OldBottom - e.OldTop != e.Bottom - e.Top) ||
                (e.OldRight - e.OldLeft != e.Right - e.Left))
            {
                _needLoadThumbnails = true;
            }
            if (_needLoadThumbnails)
            {
                _needLoadThumbnails = false;
                LoadThumbnails();
            }
        }

        /// <summary>
        /// Asks the view model only for the thumbnails at the grid's first through last visible
        /// positions; nothing happens before the grid exists.
        /// </summary>
        public void LoadThumbnails()
        {
            if (_gridView != null)
            {
                ViewModel.LoadThumbnails(_gridView.FirstVisiblePosition, _gridView.LastVisiblePosition);
            }
        }

        /// <summary>
        /// Selects the current page in the grid only when it is a valid thumbnail index, for
        /// example page 3 of 10 thumbnails; a negative or too-large page leaves the grid as it is.
        /// </summary>
        public void ScrollThumbnailToCurrentPage()
        {
            if (this.ViewModel.Thumbnails != null && this.ViewModel.Thumbnails.Count > 0 &&
                this.ViewModel.CurrentPageNum >= 0 && this.ViewModel.CurrentPageNum < this.ViewModel.Thumbnails.Count)
            {
                try
                {
                    this._gridView.SetSelection(this.ViewModel.CurrentPageNum);
                }
                catch (Exception)
                {
                    // swallow this exception as the position may be out of bounds.
                }
            }
        }

        /// <summary>
        /// Thumbnails are requested once scrolling stops, not during a fling, so only the range
        /// where the grid settles is loaded.
        /// </summary>
        void OnGridViewScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            if (e.ScrollState == ScrollState.Idle)
            {
                LoadThumbnails();
            }
        }

        /// <summary>
        /// On phones, the top and bottom bars are hidden while a side panel is shown. The exception
        /// is portrait with the annotation panel visible, where they stay visible. New layout
        /// parameters then place the viewer box between the two bars, and to the left of the
        /// sliding panel when a side panel is visible on a tablet or in landscape.
        /// </summary>
        public override void LayoutSidePanelContainer()
        {
            base.LayoutSidePanelContainer();
            if (BaseApp.Device == DeviceType.Phone)
            {
                if (this.IsSidePanelFragmentContainerShowing)
                {
                    if (this.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait
                        && this.StackIdToContainer.ContainsKey("annotation")
                        && this.StackIdToContainer["annotation"].Visibility == ViewStates.Visible)
                    {
                        this._bottombar.Visibility = this._topbar.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        this._bottombar.Visibility = this._topbar.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    this._bottombar.Visibility = this._topbar.Visibility = ViewStates.Visible;
                }
            }
            var docViewerContainerBox = this.View.FindViewById<View>(Resource.Id.docViewerContainerBox);
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            layoutParams.AddRule(LayoutRules.Above, Resource.Id.bottombar);
            layoutParams.AddRule(LayoutRules.Below, Resource.Id.topbar);
            if (SidePanelContainer.Visibility != ViewStates.Gone)
            {
                if (BaseApp.Device == DeviceType.Tablet ||
                    this.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                {
                    layoutParams.AddRule(LayoutRules.LeftOf, Resource.Id.slidingPanel);
                }
            }
            // The layout parameters are replaced as a whole, so any rules added earlier to the
            // viewer box are dropped and only the ones set above remain.
            docViewerContainerBox.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Annotation, metadata, signature, business process detail, version history and link
        /// requests open in this fragment's side panel, a business process start opens as a dialog,
        /// and any other request uses the base placement.
        /// </summary>
        public override FragmentPlacement GetPreferredFragmentPlacement(MvvmCross.ViewModels.MvxViewModelRequest request)
        {
            if (request.ViewModelType == typeof(AnnotationViewModel) ||
                            request.ViewModelType == typeof(AnnotationDetailViewModel) ||
                            request.ViewModelType == typeof(AnnotationMetadataViewModel) ||
                            request.ViewModelType == typeof(StickyNoteHistoryViewModel) ||
                            request.ViewModelType == typeof(MetadataViewModel) ||
                            request.ViewModelType == typeof(FieldsViewModel) ||
                            request.ViewModelType == typeof(DigitalSignatureViewModel) ||
                            request.ViewModelType == typeof(Core.ViewModel.BusinessProcess.BusinessProcessDetailViewModel) ||
                            request.ViewModelType == typeof(PropertyViewModel) ||
                            request.ViewModelType == typeof(DocumentMetadataViewModel) ||
                            request.ViewModelType == typeof(Core.ViewModel.Metadata.VersionHistoryViewModel) ||
                            request.ViewModelType == typeof(Core.ViewModel.Metadata.LinksViewModel) ||
                            request.ViewModelType == typeof(Core.ViewModel.Metadata.CreateLinkViewModel)
                )
            {
                return FragmentPlacement.Sidepanel;
            }
            else if (request.ViewModelType == typeof(Core.ViewModel.BusinessProcess.BusinessProcessStartViewModel))
            {
                return FragmentPlacement.Dialog;
            }
            else
            {
                return base.GetPreferredFragmentPlacement(request);
            }
        }

        /// <summary>
        /// The base result is the default. A request whose fragment is already registered and
        /// visible acts as a toggle: it closes the side panels and counts as handled.
        /// </summary>
        public override bool ShouldIntercept(MvvmCross.ViewModels.MvxViewModelRequest request)
        {
            var ret = base.ShouldIntercept(request);
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            Type viewModelType = request.ViewModelType;
            if (Fragments.ContainsKey(request.ViewModelType) &&
                Fragments[viewModelType].Container.Visibility == ViewStates.Visible)
            {
                this.HideSidePanelFragments();
                ret = true;
            }
            else if (request.ViewModelType == typeof(AnnotationViewModel) ||
                request.ViewModelType == typeof(AnnotationDetailViewModel) ||
                request.ViewModelType == typeof(AnnotationMetadataViewModel) ||
                request.ViewModelType == typeof(StickyNoteHistoryViewModel))
            {
                // Annotation requests are taken over only for this document, by comparing the
                // DocumentId presentation value with the invariant-culture id string.
                if (request.PresentationValues["DocumentId"] == this.ViewModel.DocumentId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                {
                    ret = TryShowFragment(request);
                }
            }
            else if (BaseApp.Device == DeviceType.Tablet)
            {
                // On tablets, metadata-type requests are matched on EntryId instead, and shown in
                // this fragment's side panel when they target this document.
                if (request.ViewModelType == typeof(MetadataViewModel) ||
                            request.ViewModelType == typeof(FieldsViewModel) ||
                            request.ViewModelType == typeof(DigitalSignatureViewModel) ||
                            request.ViewModelType == typeof(PropertyViewModel) ||
                            request.ViewModelType == typeof(Core.ViewModel.BusinessProcess.BusinessProcessDetailViewModel) ||
                            request.ViewModelType == typeof(DocumentMetadataViewModel) ||
                            request.ViewModelType == typeof(Core.ViewModel.Metadata.VersionHistoryViewModel) ||
                            request.ViewModelType == typeof(Core.ViewModel.Metadata.LinksViewModel) ||
                            request.ViewModelType == typeof(Core.ViewModel.Metadata.CreateLinkViewModel)
                )
                {
                    if (request.PresentationValues["EntryId"] == this.ViewModel.DocumentId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        ret = TryShowFragment(request);
                    }
                }
                else if (request.ViewModelType == typeof(Core.ViewModel.BusinessProcess.BusinessProcessStartViewModel))
                {
                    // A business process start carries its entry ids as a JSON list of ints. It is
                    // handled here only for this document alone: "[17]" with DocumentId 17
                    // matches, while "[17,18]" does not.
                    var entryIdJsonString = request.PresentationValues["EntryIdsInJsonFormat"];
                    var entryIds = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().DeserializeObject<List<int>>(entryIdJsonString);
                    if (entryIds.Contains(this.ViewModel.DocumentId) && entryIds.Count == 1)
                    {
                        ret = TryShowFragment(request);
                    }
                }
            }
            return ret;
        }

        public override bool TryShowFragment(MvvmCross.ViewModels.MvxViewModelRequest request)
        {
            // After a fragment is shown, the layout expands if the expand button is visible, that
            // is, when double pane is supported and the layout is not expanded yet.
            var ret = base.TryShowFragment(request);
            if (ret && _expandButton.Visibility == ViewStates.Visible)
            {
                ToggleExpansionClick(this._expandButton, EventArgs.Empty);
            }
            return ret;
        }

        /// <summary>
        /// Handed to the view model as CloseAnnotationPanelAction; it closes the side panels only
        /// when the annotation panel is the visible one.
        /// </summary>
        private void CloseAnnotationPanel()
        {
            if (this.VisibleSidePanelStackId == "annotation")
            {
                this.HideSidePanelFragments();
            }
        }

        public override void OnDestroy()
        {
            // Removes the handlers added in OnActivityCreated under the same RenameEnabled
            // condition, and pauses the e-document view, if one was created, before base cleanup.
            if (this.ViewModel != null)
            {
                this.ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                if (this.ViewModel.RenameEnabled)
                {
                    this._titleEditText.FocusChange -= OnTouchTitle;
                    this._titleEditText.Click -= OnTouchTitle;
                }
            }
            if (_bindableEdocView != null)
            {
                _bindableEdocView.Pause();
            }
            base.OnDestroy();
        }

        /// <summary>
        /// The e-document view is paused before the base pause and resumed after the base resume,
        /// in OnResume.
        /// </summary>
        public override void OnPause()
        {
            if (_bindableEdocView != null)
            {
                _bindableEdocView.Pause();
            }
            base.OnPause();
        }

        /// <summary>
        /// Required by PopupWindow.IOnDismissListener; closing a popup needs no action here.
        /// </summary>
        public void OnDismiss()
        {}

        public override void OnResume()
        {
            base.OnResume();
            // On every resume, the view model is asked to keep this entry highlighted and to check
            // authentication; the e-document view resumes between these two calls.
            this.ViewModel.EnsureEntryHighlighted();
            if (_bindableEdocView != null)
            {
                _bindableEdocView.Resume();
            }
            this.ViewModel.EnsureAuthenticated();
        }

        /// <summary>
        /// Adds the view model's actions in order, then always adds Signature as the last of them.
        /// </summary>
        void LoadNormalBar()
        {
            foreach (var action in ViewModel.ToolbarActions)
            {
                AddActionItem(action);
            }
            AddActionItem(DocumentViewerToolbarAction.Signature);
        }

        /// <summary>
        /// Each action sets the boolean property bound to its visibility, the command bound to its
        /// click, an id passed to the ImageButton constructor, an icon and an accessibility label.
        /// Metadata and Fields share the same id value.
        /// </summary>
        void AddActionItem(DocumentViewerToolbarAction action)
        {
            var cBinding = "";
            var cAction = "";
            var resId = 0;
            var iconResId = 0;
            var label = "";
            switch (action)
            {
                case DocumentViewerToolbarAction.BusinessProcess:
                    cBinding = "CanBP";
                    cAction = "BusinessProcessCommand";
                    resId = Resource.Id.businessProcessButton;
                    iconResId = Resource.Drawable.AppBar_279_gear_white;
                    label = "BusinessProcess Button";
                    break;
                case DocumentViewerToolbarAction.Metadata:
                    cBinding = "CanDocumentMetadata";
                    cAction = "ShowDocumentMetadataCommand";
                    resId = Resource.Id.metadataButton;
                    iconResId = Resource.Drawable.AppBar_302_more_white;
                    label = "Metadata Button";
                    break;
                case DocumentViewerToolbarAction.Fields:
                    cBinding = "CanMetadata";
                    cAction = "ShowMetadataCommand";
                    resId = Resource.Id.metadataButton;
                    iconResId = Resource.Drawable.Icon_41_1_7_info_outline_white;
                    label = "Fields Button";
                    break;
                case DocumentViewerToolbarAction.Annotation:
                    cBinding = "CanModifyAnnotation";
                    cAction = "ModifyAnnotationCommand";
                    resId = Resource.Id.annotationButton;
                    iconResId = Resource.Drawable.AppBar_269_edit_white;
                    label = "Annotation Button";
                    break;
                case DocumentViewerToolbarAction.Offline:
                    cBinding = "CanMakeOffline";
                    cAction = "MakeOfflineCommand";
                    resId = Resource.Id.makeOfflineButton;
                    iconResId = Resource.Drawable.Action_37_0_4_save_white;
                    label = "Download Button";
                    break;
                case DocumentViewerToolbarAction.Stamp:
                    cBinding = "CanModifyAnnotation";
                    cAction = "NewStampCommand";
                    resId = Resource.Id.stampButton;
                    iconResId = Resource.Drawable.ic_stamp;
                    label = "Stamp Button";
                    break;
                case DocumentViewerToolbarAction.StickyNote:
                    cBinding = "CanModifyAnnotation";
                    cAction = "NewStickyNoteCommand";
                    resId = Resource.Id.stickyNoteButton;
                    iconResId = Resource.Drawable.ic_annotate_stickynote;
                    label = "Stickynote Button";
                    break;
                case DocumentViewerToolbarAction.Freehand:
                    cBinding = "CanModifyAnnotation";
                    cAction = "NewFreeHandCommand";
                    resId = Resource.Id.freehandButton;
                    iconResId = Resource.Drawable.AppBar_018_pencil_white;
                    label = "Freehand Button";
                    break;
                case DocumentViewerToolbarAction.Signature:
                    cBinding = "CanAddSignature";
                    cAction = "OpenSignaturePadCommand";
                    resId = 0;
                    iconResId = Resource.Drawable.ic_document_sign;
                    label = "Signature Button";
                    break;
            }
            var btnView = new RelativeLayout(Context);
            // Zero width with weight 1 gives every button cell an equal share of the bar's width.
            btnView.LayoutParameters = new LinearLayout.LayoutParams(0, global::Android.Views.ViewGroup.LayoutParams.MatchParent, 1);
            ImageButton imageButton = new ImageButton(Context, null, resId);
            // Each icon button is 32 dp square and centered in its cell.
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(Obnevio.Mobile.Droid.Setup.ConvertDpToPixel(32), Obnevio.Mobile.Droid.Setup.ConvertDpToPixel(32));
            layoutParams.AddRule(LayoutRules.CenterInParent);
            imageButton.LayoutParameters = layoutParams;
            imageButton.SetImageResource(iconResId);
            imageButton.ContentDescription = label;
            btnView.AddView(imageButton);
            // Each cell is inserted before the bar's last child, so a child already in the layout
            // stays at the end; with an empty bar the index is -1, which appends.
            _normalBar.AddView(btnView, _normalBar.ChildCount - 1);
            // The cell's visibility is bound to the boolean property through the Visibility
            // converter, and the button's click is bound to the view model command.
            this.AddBindings(new Dictionary<object, string>()
            {
                { btnView, "Visibility " + cBinding +",Converter=Visibility"},
                { imageButton, "Click " + cAction},
            });
            // The Annotation action also adds a second button, for the fallback annotation list.
            // Its visibility and click have their own bindings, and it has no content description.
            if (action == DocumentViewerToolbarAction.Annotation)
            {
                cBinding = "CanShowFallbackAnnotationList";
                cAction = "ShowAnnotationCommand";
                resId = Resource.Id.annotationListButton;
                iconResId = Resource.Drawable.AppBar_279_gear_white;

                var btnView2 = new RelativeLayout(Context);
                btnView2.LayoutParameters = new LinearLayout.LayoutParams(0, global::Android.Views.ViewGroup.LayoutParams.MatchParent, 1);
                imageButton = new ImageButton(Context, null, resId);
                layoutParams = new RelativeLayout.LayoutParams(Obnevio.Mobile.Droid.Setup.ConvertDpToPixel(32), Obnevio.Mobile.Droid.Setup.ConvertDpToPixel(32));
                layoutParams.AddRule(LayoutRules.CenterInParent);
                imageButton.LayoutParameters = layoutParams;
                imageButton.SetImageResource(iconResId);
                btnView2.AddView(imageButton);
                _normalBar.AddView(btnView2, _normalBar.ChildCount - 1);

                this.AddBindings(new Dictionary<object, string>()
                {
                    { btnView2, "Visibility " + cBinding + ",Converter=Visibility"},
                    { imageButton, "Click " + cAction},
                });
            }
        }
    }
}
