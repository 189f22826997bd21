/*
 * Builds a fixed four-page tutorial and keeps the shown page as an index into Pages. Back,
 * NextCommand and PageChangedCommand move that index, and the button visibility properties are
 * derived from the page it points to. Only PageChangedCommand also raises change notices for the
 * button visibility.
 */
using System.Collections.Generic;
using System.Windows.Input;

using MvvmCross.Commands;

using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel
{
	public class TutorialPage
	{
		public int PageNum { get; set; }
		public string ImagePath { get; set; }
		public string Title { get; set; }
		public string Text { get; set; }
		public bool ShouldShowButton { get; set; }
	}

    public class TutorialViewModel : BaseViewModel
    {
        public List<TutorialPage> Pages { get; private set; }

		public override void Back()
		{
			// On the first page (index 0) Back leaves the view instead of stepping back a page.
			if (CurrentPageNum >= 1)
			{
				CurrentPageNum--;
				RaisePropertyChanged(() => CurrentPageNum);
			}
			else
			{
				base.Back();
			}
		}

		public ICommand DoneCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					Messenger.Publish(new TutorialCloseMessage(this));
					OnCloseView(false, false);
				});
			}
		}

		public ICommand NextCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					// The index stops at TotalPageNum - 1, which is 3 for the four pages built
					// here.
					if (CurrentPageNum < TotalPageNum - 1)
					{
						CurrentPageNum++;
						RaisePropertyChanged(() => CurrentPageNum);
					}
				});
			}
		}


		public string OkButtonText
		{
			get
			{
                return Strings.UI_TUTORIAL_DONE;
			}
		}

        public string SkipButtonText
        {
            get
            {
                return Strings.UI_SKIP;
            }
        }
       
		public string NextButtonText
		{
			get
			{
                return Strings.UI_NEXT;
			}
		}

        public bool ShouldShowOk
        {
            // Reads Pages at CurrentPageNum, so the index must stay within 0 to Count - 1. Only
            // the page built with i == 3 returns true.
            get { return Pages[CurrentPageNum].ShouldShowButton; }
        }

		public bool ShouldShowSkipAndNext
		{
			get { return !ShouldShowOk; }
		}

		public TutorialViewModel()
        {
            Pages = new List<TutorialPage>();

            for (int i = 0; i < 4; i++)
            {
                // For i = 2, the image is "2-tablet.png" on a Pad and "2.png" otherwise. The
                // string keys use i + 1, giving UI_TUTORIAL_TITLE3 and UI_TUTORIAL_TEXT3.
                Pages.Add(new TutorialPage
                {
                    PageNum = i,
					ImagePath = string.Format(BaseApp.Device == DeviceType.Pad ? "{0}-tablet.png" : "{0}.png", i),
                    Title = BaseApp.GetString(string.Format("UI_TUTORIAL_TITLE{0}", (i + 1)), ""),
                    Text = BaseApp.GetString(string.Format("UI_TUTORIAL_TEXT{0}", (i + 1)), ""),
                    ShouldShowButton = i == 3
                });
            }
        }

        public int TotalPageNum
        {
            get { return Pages == null ? 0 : Pages.Count; }
        }

        public int CurrentPageNum { get; set; }

		public ICommand PageChangedCommand
		{
			get
			{
				return new MvxCommand<TutorialPage>((page) =>
				{
					// The index is taken from the page the view reports. The visibility properties
					// are raised again because they depend on that page.
					CurrentPageNum = page.PageNum;
					RaisePropertyChanged(() => CurrentPageNum);
					RaisePropertyChanged(() => ShouldShowOk);
					RaisePropertyChanged(() => ShouldShowSkipAndNext);
				});
			}
		}
    }

    public class TutorialLandscapeViewModel : TutorialViewModel
    {
        public TutorialLandscapeViewModel()
        {
        }
    }
}
