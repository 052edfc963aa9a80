/*
 * Specializes the page picker so Done sets only the range's start page and its thumbnail on the
 * shared range view model.
 */
using ObroTra.Util;
using System.Windows.Input;
using ObroTra.View;

namespace ObroTra.ViewModel
{
    public class RangeSelectStartPageViewModel : RangeSelectPageViewModel
    {
        public override ICommand ClickDone
        {
            get
            {
                var rangeSelectVM = ViewModelSession.Get<RangeSelectionViewModel>();
                
                return new RelayCommand(
                    () =>
                    {
                        rangeSelectVM.StartPage = Page;
                        rangeSelectVM.StartPageImage = Thumb;
                        RangeSelectionEditView.Instance.Hide();
                        PPSViewBase.Navigate<RangeSelectionView>();
                    },
                    () => (Page >= rangeSelectVM.Minimum && Page <= rangeSelectVM.EndPage)
                );
            }
        }
    }
}
