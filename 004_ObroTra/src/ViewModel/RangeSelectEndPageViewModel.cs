/*
 * Specializes the page picker so Done sets only the range's end page and its thumbnail on the
 * shared range view model.
 */
using ObroTra.Util;
using ObroTra.View;
using System.Windows.Input;

namespace ObroTra.ViewModel
{
    public class RangeSelectEndPageViewModel : RangeSelectPageViewModel
    {
        public override ICommand ClickDone
        {
            get
            {
                var rangeSelectVM = ViewModelSession.Get<RangeSelectionViewModel>();

                return new RelayCommand(
                    () =>
                    {
                        rangeSelectVM.EndPage = Page;
                        rangeSelectVM.EndPageImage = Thumb;
                        RangeSelectionEditView.Instance.Hide();
                        PPSViewBase.Navigate<RangeSelectionView>();
                    },
                    () => (Page >= rangeSelectVM.StartPage && Page <= rangeSelectVM.Maximum)
                );
            }
        }
    }
}
