using System.Windows.Controls;

namespace ObroTra.View.Controls
{
    /// <summary>
    /// Shown in place of an entry box when the server refuses what was entered: the same text
    /// box, holding the entry, with the server's ErrorMessage under it.
    /// </summary>
    public partial class ErrorMessageControl
    {
        public ErrorMessageControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text box that takes over the entry.
        /// </summary>
        public TextBox TextBoxControl
        {
            get { return contentMessageTextBox; }
        }
    }
}
