using System.Windows;
using System.Xml.Serialization;


namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
