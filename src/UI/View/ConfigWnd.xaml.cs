using System.Windows;

namespace Rvt2Json.App.UI.View
{
    /// <summary>
    /// Asks which parameters to export. Cancel closes the window with DialogResult false.
    /// </summary>
    public partial class ConfigWnd : Window
    {
        public ConfigWnd()
        {
            InitializeComponent();
            CountText.Text = "Элементов в виде: " + ElemCountAll;
        }

        // Set by the command before the window is built.
        public static int ElemCountAll { get; set; }

        public bool InstanceChecked => InstanceBox.IsChecked == true;

        public bool TypeChecked => TypeBox.IsChecked == true;

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
