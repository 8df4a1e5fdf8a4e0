using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PMisuseAn.io;
using PMisuseAn.behaviour.adaptation;

namespace PMisuseAn
{
	/// <summary>
	/// Interaction logic for ThreatMitigationHistoryWindow.xaml
	/// </summary>
    public partial class ThreatMitigationHistoryWindow : Window
    {
        string subjectAgentName;
        private AdaptationDescriptorBindings ad_bindings;

        
        // the passed argument into this window designates the subject agent whose history of misuse
        // mitigation syntheses is shown
        public ThreatMitigationHistoryWindow(string subjectAgentName_)
        {
            // InitializeComponent must run first, because setTableSource uses
            // threatsMitigations_dataGrid, which exists only once the XAML is loaded.
            InitializeComponent();
            subjectAgentName = subjectAgentName_;
            setTableSource();
        }


        // link up from file based persistency for misuse mitigation "synthesis actions"
        private void setTableSource()
        {
            var interactionList = ThreatAdaptationActionDescSerialisationEngine.getStackedAdaptationList(subjectAgentName);

            // Both collections get the same bindings in the same order. adList feeds the grid and
            // ad_bindings feeds the export, so they are filled together.
            List<AdaptationDescriptorBinding> adList = new List<AdaptationDescriptorBinding>();
            ad_bindings = new AdaptationDescriptorBindings();


            foreach (int i in interactionList)
            {
                var tad = MisUseAnObjectsDB.getAdaptationDescription(i, subjectAgentName);
                var adBin = MisUseAnObjectsDB.getAdaptationProperties(tad);
                adList.Add(adBin);
                ad_bindings.Add(adBin);
            }

            // Opening the window replaces whatever was on the clipboard with the whole table,
            // headers included.
            threatsMitigations_dataGrid.ItemsSource = adList;
            // set the selection behaviour of entire dataGrid
            threatsMitigations_dataGrid.SelectionMode = DataGridSelectionMode.Extended;
            // set the entire table to all cells selected
            threatsMitigations_dataGrid.SelectAllCells();
            // set clipboard copy mode to include headers
            threatsMitigations_dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
            // put the selected cells onto the clipboard
            ApplicationCommands.Copy.Execute(null, threatsMitigations_dataGrid);


        }

        /// <summary>
        /// Exports ad_bindings as loaded when the window was built. Adaptations recorded later show
        /// up only after the window is reopened.
        /// </summary>
        private void export_b_Click(object sender, RoutedEventArgs e)
        {

            var exportToExcel = new ExportToExcel<AdaptationDescriptorBinding, AdaptationDescriptorBindings>();
            exportToExcel.dataToPrint = ad_bindings;
            exportToExcel.GenerateReport();
        }


    }

    // default collection
    public class AdaptationDescriptorBindings : List<AdaptationDescriptorBinding> { }
}
