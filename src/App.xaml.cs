using System.Windows;


namespace Emzi0767.MassMediaResizer6 {
    /// <summary>
    ///     Interaction logic for App.xaml.
    /// </summary>
    public partial class App : Application {
    }
}
