/*
 * Backs the station login choice screen with three commands. Two of them switch to the activation
 * view or the credential login view. The third opens an external page in a new PPSBrowser.
 */
using ObroTra.Util;
using ObroTra.View;
using System.Windows.Input;

namespace ObroTra.ViewModel
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class StationLoginViewModel : ViewModelBase
    {
        public ICommand ClickActivationCodeButton
        {
            get
            {
                return new RelayCommand(
                    () => PPSViewBase.Navigate<ActivationView>()
                );
            }
        }

        public ICommand ClickCredentialsButton
        {
            get
            {
                return new RelayCommand(
                    () => PPSViewBase.Navigate<LoginView>()
                    );
            }
        }

        public ICommand ClickAbout
        {
            get
            {
                return new RelayCommand(
                    () => new PPSBrowser().Navigate("http://www.printservice.example/")
                    );
            }

        }
    }
}
