/*
 * Edits one attribute of the current cluster in a dialog opened from an actor, context interface
 * or emulation environment window; the constructor used records which caller to refresh, and the
 * editing constructors prefill all controls from an existing Attribute. Action buttons first check
 * the name, attributeAlreadyExist and allPrimaryCompsSelected, then copy the controls into an
 * Attribute and save it through MisUseAnObjectsDB. The relation lists are walked recursively: walk
 * methods write arrow lines and aggregation statements into Paragraphs, while list methods fill
 * att_aggregation_listBox with deletable check boxes. walkedRelations stops revisits, and
 * containedimplications and containedaggregations deduplicate list entries;
 * reloadImpliedFromToList resets all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PMisuseAn.io;
using PMisuseAn;
using System.Windows.Media.Effects;



namespace PMisuseAn
{
    public partial class AddActorAttributeWindow : Window
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this window; each constructor
        /// overwrites it, and only the constructor taking just an AddActorWindow sets it to true.
        /// </summary>
        public static bool isActorCall = false;
        /// <summary>
        /// The attribute being edited. It stays null after the blank-form constructors until a
        /// button handler or createSourceAtt creates it. The editing constructors set it to the
        /// caller's object, and the delete handlers remove entries from its lists in place.
        /// </summary>
        public Attribute source_attribute;
        /// <summary>
        /// Rebuilt from the controls each time allPrimaryCompsSelected succeeds.
        /// aggregates_from_to_b_Click saves this object and hands it to the aggregation window. It
        /// is created without relations or domain entries.
        /// </summary>
        public Attribute x_attribute;

        /// <summary>
        /// Each constructor sets exactly one of the three caller references. ok_actor_att_b_Click
        /// refreshes whichever are non-null, and del_b_Click needs aaw_ to be set.
        /// </summary>
        private AddActorWindow aaw_;
        private ContextInterface ci_;
        private EmulationEnvironmentWindow eew_;

        /// <summary>
        /// Holds the last name read by name_cb_selection_changed or key_pressed_name_cb. The button
        /// handlers and helpers declare local variables with the same name, and those hide this
        /// field inside them.
        /// </summary>
        private string attName;

        /// <summary>
        /// Each key is the walker's name, a bar and the attribute name, such as "listSymmetry|age".
        /// A key is added on entry, so a second call for the same walker and attribute returns at
        /// once. The set must be cleared before each full walk, which reloadImpliedFromToList and
        /// ok_actor_att_b_Click do.
        /// </summary>
        private HashSet<string> walkedRelations = new HashSet<string>();


        /// <summary>
        /// Holds relation strings already shown as check boxes, such as "a → b". This lets each
        /// relation appear once per reload even when it is reached from both ends.
        /// </summary>
        public List<string> containedimplications;
        /// <summary>
        /// Holds aggregation statements already shown in att_aggregation_listBox. It is shared by
        /// all list walkers and the two reload methods, and it is replaced with a new empty list
        /// when a reload starts.
        /// </summary>
        public List<string> containedaggregations;

        /// <summary>
        /// Public flag, read only by attributeAlreadyExist. This class never sets it to true, so
        /// unless it is set from outside, the duplicate-name check always passes.
        /// </summary>
        public bool isNewAttribute = false;
        /// <summary>
        /// Names of all attributes in the cluster, loaded once in each constructor. Attributes
        /// saved after that are not in it, so the duplicate test does not see them.
        /// </summary>
        private List<string> attributeNames;


        /// <summary>
        /// Opens a blank form for the emulation environment window; ok_actor_att_b_Click calls
        /// eew_.loadDomainAttributes after saving.
        /// </summary>
        public AddActorAttributeWindow(EmulationEnvironmentWindow eew)
        {
            
            InitializeComponent();
            this.eew_ = eew;
            isActorCall = false;
            // Fills the name combo with every attribute of the cluster, so that an existing
            // attribute can be picked.
            reloadAttInComboBox();
            // Loaded separately from the same cluster for the duplicate-name test in
            // attributeAlreadyExist.
            this.attributeNames = MisUseAnObjectsDB.loadAllAttributeNames(MainWindow.clusterName);
        }

        /// <summary>
        /// Opens a blank form for an actor window. After saving, the attribute is passed to
        /// aaw_.addActorAttributesTable.
        /// </summary>
        public AddActorAttributeWindow(AddActorWindow aaw)
        {
            InitializeComponent();
            this.aaw_ = aaw;
            // This is the only constructor that sets the shared flag to true; all the others reset
            // it to false.
            isActorCall = true;
            reloadAttInComboBox();
            this.attributeNames = MisUseAnObjectsDB.loadAllAttributeNames(MainWindow.clusterName);
        }

        /// <summary>
        /// Opens an existing attribute for editing from an actor window. The controls are filled
        /// from source_attribute, the name combo is locked and everything else is enabled. Because
        /// source_attribute is already non-null, the buttons update this same object rather than
        /// creating a new one.
        /// </summary>
        public AddActorAttributeWindow(AddActorWindow aaw, Attribute source_attribute_)
        {
            InitializeComponent();
            this.aaw_ = aaw;
            // Kept by reference: the delete handlers and the button handlers change this object
            // directly, so the changes are visible to whoever passed it in.
            this.source_attribute = source_attribute_;
            isActorCall = false;
            this.attributeNames = MisUseAnObjectsDB.loadAllAttributeNames(MainWindow.clusterName);

            reloadAttInComboBox();

            att_name_cb.Text = source_attribute.name;
            att_description.Text = source_attribute.description;
            // "" + enum yields the member name, such as "medium" for Sensitivity.medium. This is
            // the same text the button handlers compare against the selected combo item.
            attributeValue_cb.Text = "" + source_attribute.sensitivityLevel;
            obfuscation_level_cb.Text = "" + source_attribute.obfuscationLevel;

            // literalType holds one of three bracketed strings written by the button handlers. Any
            // other value, or an empty one, leaves every type radio button unchecked, and
            // allPrimaryCompsSelected then rejects the form until one is chosen.
            if (source_attribute.literalType.Equals("[numeric]"))
            {

                numeric_l.IsChecked = true;
            }
            else if (source_attribute.literalType.Equals("[string]"))
            {

                string_l.IsChecked = true;
            }
            else if (source_attribute.literalType.Equals("[boolean]"))
            {

                boolean_l.IsChecked = true;
            }

            // Uses the same pattern for the category strings, which must match exactly what the
            // button handlers write, case included.
            if (source_attribute.category.Equals("agentAttribute"))
            {

                categoryAgent.IsChecked = true;
            }
            else if (source_attribute.category.Equals("environmentalAttribute"))
            {
                categoryEnvironmental.IsChecked = true;
            }
            else if (source_attribute.category.Equals("regulatoryAttribute"))
            {
                categoryRegulatory.IsChecked = true;
            }

            // reloadImpliedFromToList clears att_aggregation_listBox and containedaggregations
            // again, so the box ends up holding what that relation walk writes. If the attribute
            // has no relations at all, the walk still lists the attribute's own aggregation
            // statements after loading them from the database.
            reloadAggregationList(source_attribute);
            reloadImpliedFromToList(source_attribute);
            // Domain entries go into a separate list box, att_domain_lb. Each entry gets a check
            // box that deletes it.
            reloadAttributeDomainList(source_attribute);

            // The name is the key for every database call and the identity the walkers compare, so
            // it is locked while editing. The other inputs are enabled explicitly below.
            att_name_cb.IsEnabled = false;
            att_description.IsEnabled = true;

            numeric_l.IsEnabled = true;
            string_l.IsEnabled = true;
            boolean_l.IsEnabled = true;

            categoryAgent.IsEnabled = true;
            categoryEnvironmental.IsEnabled = true;
            categoryRegulatory.IsEnabled = true;

            aggregates_from_to_b.IsEnabled = true;
            att_domain_b.IsEnabled = true;

            // With source_attribute already set, the buttons skip creating a new Attribute and
            // overwrite the fields of this one.
            ok_actor_att_b.IsEnabled = true;
        }

        /// <summary>
        /// Sets up editing the same way as the AddActorWindow version, but the emulation
        /// environment window is refreshed after OK.
        /// </summary>
        public AddActorAttributeWindow(EmulationEnvironmentWindow eew, Attribute source_attribute_)
        {
            InitializeComponent();
            this.eew_ = eew;
            this.source_attribute = source_attribute_;
            isActorCall = false;
            this.attributeNames = MisUseAnObjectsDB.loadAllAttributeNames(MainWindow.clusterName);

            reloadAttInComboBox();

            att_name_cb.Text = source_attribute.name;
            att_description.Text = source_attribute.description;
            attributeValue_cb.Text = "" + source_attribute.sensitivityLevel;
            obfuscation_level_cb.Text = "" + source_attribute.obfuscationLevel;

            if (source_attribute.literalType.Equals("[numeric]"))
            {

                numeric_l.IsChecked = true;
            }
            else if (source_attribute.literalType.Equals("[string]"))
            {

                string_l.IsChecked = true;
            }
            else if (source_attribute.literalType.Equals("[boolean]"))
            {

                boolean_l.IsChecked = true;
            }

            if (source_attribute.category.Equals("agentAttribute"))
            {

                categoryAgent.IsChecked = true;
            }
            else if (source_attribute.category.Equals("environmentalAttribute"))
            {
                categoryEnvironmental.IsChecked = true;
            }
            else if (source_attribute.category.Equals("regulatoryAttribute"))
            {
                categoryRegulatory.IsChecked = true;
            }

            reloadAggregationList(source_attribute);
            reloadImpliedFromToList(source_attribute);
            reloadAttributeDomainList(source_attribute);

            att_name_cb.IsEnabled = false;
            att_description.IsEnabled = true;

            numeric_l.IsEnabled = true;
            string_l.IsEnabled = true;
            boolean_l.IsEnabled = true;

            categoryAgent.IsEnabled = true;
            categoryEnvironmental.IsEnabled = true;
            categoryRegulatory.IsEnabled = true;

            aggregates_from_to_b.IsEnabled = true;
            att_domain_b.IsEnabled = true;

            ok_actor_att_b.IsEnabled = true;
        }

        /// <summary>
        /// Sets up editing the same way again; after OK, the context interface is refreshed through
        /// ci_.loadDomainAttributes.
        /// </summary>
        public AddActorAttributeWindow(ContextInterface ci, Attribute source_attribute_)
        {
            InitializeComponent();
            this.ci_ = ci;
            this.source_attribute = source_attribute_;
            isActorCall = false;
            attributeNames = MisUseAnObjectsDB.loadAllAttributeNames(MainWindow.clusterName);
            reloadAttInComboBox();

            att_name_cb.Text = source_attribute.name;
            att_description.Text = source_attribute.description;
            attributeValue_cb.Text = "" + source_attribute.sensitivityLevel;
            obfuscation_level_cb.Text = "" + source_attribute.obfuscationLevel;

            if (source_attribute.literalType.Equals("[numeric]"))
            {

                numeric_l.IsChecked = true;
            }
            else if (source_attribute.literalType.Equals("[string]"))
            {

                string_l.IsChecked = true;
            }
            else if (source_attribute.literalType.Equals("[boolean]"))
            {

                boolean_l.IsChecked = true;
            }

            if (source_attribute.category.Equals("agentAttribute"))
            {

                categoryAgent.IsChecked = true;
            }
            else if (source_attribute.category.Equals("environmentalAttribute"))
            {
                categoryEnvironmental.IsChecked = true;
            }
            else if (source_attribute.category.Equals("regulatoryAttribute"))
            {
                categoryRegulatory.IsChecked = true;
            }

            reloadAggregationList(source_attribute);
            reloadImpliedFromToList(source_attribute);
            reloadAttributeDomainList(source_attribute);

            att_name_cb.IsEnabled = false;
            att_description.IsEnabled = true;

            numeric_l.IsEnabled = true;
            string_l.IsEnabled = true;
            boolean_l.IsEnabled = true;

            categoryAgent.IsEnabled = true;
            categoryEnvironmental.IsEnabled = true;
            categoryRegulatory.IsEnabled = true;

            aggregates_from_to_b.IsEnabled = true;
            att_domain_b.IsEnabled = true;

            ok_actor_att_b.IsEnabled = true;
        }

        /// <summary>
        /// Opens a blank form for the context interface. The name combo stays enabled so that a new
        /// or existing name can be chosen.
        /// </summary>
        public AddActorAttributeWindow(ContextInterface ci)
        {
            InitializeComponent();
            this.ci_ = ci;
            isActorCall = false;
            this.attributeNames = MisUseAnObjectsDB.loadAllAttributeNames(MainWindow.clusterName);
            reloadAttInComboBox();
        }

        /// <summary>
        /// Saves the attribute from the current controls without closing the window. It runs the
        /// same four checks as the other buttons, in the same order: an empty name is reported
        /// before a duplicate, and a duplicate before a missing property. Only after all four pass
        /// does it create or update source_attribute, save it and lock the name.
        /// </summary>
        private void implied_from_to_b_Click(object sender, RoutedEventArgs e)
        {
            // A null name and a whitespace-only name give the same message. The null test comes
            // first so that Trim is never called on null.
            if (att_name_cb.Text == null)
            {
                MessageBox.Show("Missing attribute name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (att_name_cb.Text.Trim().Equals(""))
            {
                MessageBox.Show("Missing attribute name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (attributeAlreadyExist())
            {
                MessageBox.Show("Attribute Name duplicate !", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (!allPrimaryCompsSelected())
            {

                MessageBox.Show("unchecked property!", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            else
            {

                // A new Attribute is created only on the first save. Later clicks reuse it, so the
                // database sees the same object with updated fields.
                if (this.source_attribute == null)
                {
                    this.source_attribute = new Attribute();
                    source_attribute.clusterName = MainWindow.clusterName;
                }

                //Attribute Name
                String attName = null;

                // An item picked from the combo wins over typed text. The items are plain name
                // strings added by reloadAttInComboBox, so ToString returns the name.
                if (att_name_cb.SelectedItem != null)
                {
                    attName = att_name_cb.SelectedItem.ToString();
                }
                else
                {
                    attName = att_name_cb.Text;
                }

                attName = attName.Trim();
                attName = attName.TrimEnd('\n');
                attName = attName.TrimEnd('\r');

                //AttributeValue
                String sensitivityLevel = null;
                // The level combos are expected to hold ComboBoxItem entries with string Content;
                // a SelectedItem of any other type would make this cast throw.
                ComboBoxItem att_valueItem = (ComboBoxItem)this.attributeValue_cb.SelectedItem;
                if (att_valueItem != null)
                {
                    // sensitivityLevel stays null when nothing is selected.
                    // allPrimaryCompsSelected has already rejected that case, so the comparisons
                    // further down can call Equals on it.
                    sensitivityLevel = (String)att_valueItem.Content;
                    sensitivityLevel = sensitivityLevel.Trim();
                    sensitivityLevel = sensitivityLevel.TrimEnd('\n');
                    sensitivityLevel = sensitivityLevel.TrimEnd('\r');
                }

                String obfuscationLevel = null;
                ComboBoxItem level_valueItem = (ComboBoxItem)this.obfuscation_level_cb.SelectedItem;
                if (level_valueItem != null)
                {
                    obfuscationLevel = (string)level_valueItem.Content;
                    obfuscationLevel = obfuscationLevel.Trim();
                    obfuscationLevel = obfuscationLevel.TrimEnd('\n');
                    obfuscationLevel = obfuscationLevel.TrimEnd('\r');
                }

                //Description
                String attDescription = att_description.Text;
                // Only trailing newline characters are removed from the description; for example,
                // "text\r\n" becomes "text". Leading and inner whitespace is kept as typed.
                attDescription = attDescription.TrimEnd('\n');
                attDescription = attDescription.TrimEnd('\r');

                //literal type
                String attLiteralType = "";
                // The radio buttons are tested in a fixed order (string, numeric, boolean), and
                // the first checked one decides. The earlier check guarantees that one is checked,
                // so attLiteralType is not empty here.
                if (this.string_l.IsChecked == true)
                {
                    attLiteralType = "[string]";
                }
                else if (numeric_l.IsChecked == true)
                {
                    attLiteralType = "[numeric]";
                }
                else if (boolean_l.IsChecked == true)
                {
                    attLiteralType = "[boolean]";
                }

                //category
                String attCategory = "";
                // Category follows the same first-checked rule and uses the same strings that the
                // constructors and name handlers test for.
                if (this.categoryAgent.IsChecked == true)
                {
                    attCategory = "agentAttribute";
                }
                else if (categoryEnvironmental.IsChecked == true)
                {
                    attCategory = "environmentalAttribute";
                }
                else if (categoryRegulatory.IsChecked == true)
                {
                    attCategory = "regulatoryAttribute";
                }

                // Once the attribute is saved, its name can no longer be edited, so later saves
                // and relation edits stay on this attribute.
                att_name_cb.IsEnabled = false;
                source_attribute.name = attName;
                source_attribute.description = attDescription;
                source_attribute.literalType = attLiteralType;
                source_attribute.category = attCategory;

                // Maps the combo text to the enum by exact, case-sensitive match. Text that
                // matches none of the five names leaves the attribute's previous sensitivity
                // unchanged.
                if (sensitivityLevel.Equals("veryLow"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.veryLow;
                }
                else if (sensitivityLevel.Equals("low"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.low;
                }
                else if (sensitivityLevel.Equals("medium"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.medium;
                }
                else if (sensitivityLevel.Equals("high"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.high;
                }
                else if (sensitivityLevel.Equals("veryHigh"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.veryHigh;
                }

                if (obfuscationLevel.Equals("AccuratePrecise"))
                {
                    source_attribute.obfuscationLevel = Attribute.Obfuscation.AccuratePrecise;
                }
                else if (obfuscationLevel.Equals("AccurateImprecise"))
                {
                    source_attribute.obfuscationLevel = Attribute.Obfuscation.AccurateImprecise;
                }
                else if (obfuscationLevel.Equals("InaccuratePrecise"))
                {
                    source_attribute.obfuscationLevel = Attribute.Obfuscation.InaccuratePrecise;
                }
                else if (obfuscationLevel.Equals("InccurateImprecise"))
                {
                    source_attribute.obfuscationLevel = Attribute.Obfuscation.InccurateImprecise;
                }

                // Saves under the current cluster. The window stays open, so the user can go on to
                // add relations or domain entries.
                MisUseAnObjectsDB.addAttributeDB(source_attribute, MainWindow.clusterName);

                // The lists are created only if no reload has created them yet, so any entries
                // already present are kept.
                if (containedimplications == null)
                {
                    this.containedimplications = new List<string>();
                }

                if (containedaggregations == null)
                {
                    this.containedaggregations = new List<string>();
                }

            }
        }

        /// <summary>
        /// OK button: validates the form, copies the controls into source_attribute and saves it.
        /// It then builds a table row describing the attribute and its relation graph, refreshes
        /// the caller that opened the window and closes. The validation and field mapping match
        /// implied_from_to_b_Click step for step.
        /// </summary>
        private void ok_actor_att_b_Click(object sender, RoutedEventArgs e)
        {
            if (att_name_cb.Text == null)
            {
                MessageBox.Show("Missing attribute name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (att_name_cb.Text.Trim().Equals(""))
            {
                MessageBox.Show("Missing attribute name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (attributeAlreadyExist())
            {
                MessageBox.Show("Attribute Name duplicate !", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (!allPrimaryCompsSelected())
            {
                MessageBox.Show("unchecked property!", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else
            {
                if (this.source_attribute == null)
                {
                    this.source_attribute = new Attribute();
                    source_attribute.clusterName = MainWindow.clusterName;
                }

                //Attribute Name
                String attName = null;

                if (att_name_cb.SelectedItem != null)
                {
                    attName = att_name_cb.SelectedItem.ToString();
                }
                else
                {
                    attName = att_name_cb.Text;
                }
                attName = attName.Trim();
                attName = attName.TrimEnd('\n');
                attName = attName.TrimEnd('\r');

                //AttributeValue
                String sensitivityLevel = null;
                ComboBoxItem att_valueItem = (ComboBoxItem)this.attributeValue_cb.SelectedItem;
                if (att_valueItem != null)
                {
                    sensitivityLevel = (String)att_valueItem.Content;
                    sensitivityLevel = sensitivityLevel.Trim();
                    sensitivityLevel = sensitivityLevel.TrimEnd('\n');
                    sensitivityLevel = sensitivityLevel.TrimEnd('\r');
                }

                String obfuscationLevel = null;
                ComboBoxItem level_valueItem = (ComboBoxItem)this.obfuscation_level_cb.SelectedItem;
                if (level_valueItem != null)
                {
                    obfuscationLevel = (string)level_valueItem.Content;
                    obfuscationLevel = obfuscationLevel.Trim();
                    obfuscationLevel = obfuscationLevel.TrimEnd('\n');
                    obfuscationLevel = obfuscationLevel.TrimEnd('\r');
                }

                //Description
                String attDescription = att_description.Text;
                attDescription = attDescription.TrimEnd('\n');
                attDescription = attDescription.TrimEnd('\r');

                //literal type
                String attLiteralType = "";
                if (this.string_l.IsChecked == true)
                {


                    attLiteralType = "[string]";
                }
                else if (numeric_l.IsChecked == true)
                {

                    attLiteralType = "[numeric]";
                }
                else if (boolean_l.IsChecked == true)
                {

                    attLiteralType = "[boolean]";

                }

                //category
                String attCategory = "";
                if (this.categoryAgent.IsChecked == true)
                {

                    attCategory = "agentAttribute";
                }
                else if (categoryEnvironmental.IsChecked == true)
                {

                    attCategory = "environmentalAttribute";
                }
                else if (categoryRegulatory.IsChecked == true)
                {

                    attCategory = "regulatoryAttribute";
                }

                source_attribute.name = attName;
                source_attribute.description = attDescription;
                source_attribute.literalType = attLiteralType;
                source_attribute.category = attCategory;

                if (sensitivityLevel.Equals("veryLow"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.veryLow;
                }
                else if (sensitivityLevel.Equals("low"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.low;
                }
                else if (sensitivityLevel.Equals("medium"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.medium;
                }
                else if (sensitivityLevel.Equals("high"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.high;
                }
                else if (sensitivityLevel.Equals("veryHigh"))
                {
                    source_attribute.sensitivityLevel = Attribute.Sensitivity.veryHigh;
                }

                if (obfuscationLevel.Equals("AccuratePrecise"))
                {
                    source_attribute.obfuscationLevel = Attribute.Obfuscation.AccuratePrecise;
                }
                else if (obfuscationLevel.Equals("AccurateImprecise"))
                {
                    source_attribute.obfuscationLevel = Attribute.Obfuscation.AccurateImprecise;
                }
                else if (obfuscationLevel.Equals("InaccuratePrecise"))
                {
                    source_attribute.obfuscationLevel = Attribute.Obfuscation.InaccuratePrecise;
                }
                else if (obfuscationLevel.Equals("InccurateImprecise"))
                {
                    source_attribute.obfuscationLevel = Attribute.Obfuscation.InccurateImprecise;
                }

                // This is the first save; each caller branch below saves the same attribute again
                // before refreshing its caller.
                MisUseAnObjectsDB.addAttributeDB(source_attribute, MainWindow.clusterName);


                // A 6 by 6 image, used as the content of the row's delete button.
                Image i1 = new Image();
                i1.Height = 6;
                i1.Width = 6;

                Button del_b = new Button();
                // The button's Tag carries the attribute, so del_b_Click can find the matching
                // entry by name.
                del_b.Tag = source_attribute;
                del_b.Background = Brushes.WhiteSmoke;
                del_b.Content = i1;
                // del_b_Click removes the matching item from the actor window's list box, so it
                // relies on aaw_ being set.
                del_b.Click += new RoutedEventHandler(del_b_Click);

                // A Button is a UIElement, so it is wrapped in an InlineUIContainer to sit inside
                // the Paragraph of a table cell.
                InlineUIContainer inline = new InlineUIContainer();
                inline.Child = del_b;

                // The row's cells, in order: delete button, display name, private flag, relation
                // lines (par4) and aggregation statements (par5).
                TableRow tr = new TableRow();
                tr.Tag = source_attribute;
                Paragraph par1 = new Paragraph(inline);
                par1.FontSize = 10;
                par1.FontWeight = FontWeights.Light;
                tr.Cells.Add(new TableCell(par1));

                String attName_ = source_attribute.name;
                // "(PI)" marks a personally identifiable attribute in the displayed name. The
                // walkers use the same suffix, plus "(P*)" for private attributes.
                if (source_attribute.personallyIdentifiable)
                {
                    attName_ = attName_ + "(PI)";
                }
                // Shows the display name, including the optional (PI) suffix added just above.
                Paragraph par2 = new Paragraph(new Run(attName_));
                par2.FontSize = 10;
                par2.FontWeight = FontWeights.Light;
                tr.Cells.Add(new TableCell(par2));

                // bool.ToString gives "True" or "False" as the cell text.
                Paragraph par3 = new Paragraph(new Run(source_attribute.isPrivate.ToString()));
                par3.FontSize = 10;
                par3.FontWeight = FontWeights.Light;
                tr.Cells.Add(new TableCell(par3));

                // par4 collects relation lines and par5 collects aggregation statements. The
                // walkers append to both and check par4's text to avoid repeating a relation line.
                Paragraph par4 = new Paragraph();
                Paragraph par5 = new Paragraph();

                Attribute iter = null;
                // Keys left over from an earlier list walk in this window would make every walker
                // return at once, so the set is emptied before the row is built.
                walkedRelations.Clear();

                if (source_attribute != null)
                {
                    // Six blocks follow, one per relation list. A non-empty direct list runs the
                    // three direct walkers, and a non-empty _inv list runs the three inverse
                    // walkers. Because of walkedRelations, only the first block of each kind does
                    // any work. For example, with symmetry and implied_to both non-empty, the
                    // implied_to block calls the same three walkers, whose keys already exist, so
                    // they add nothing.
                    if (source_attribute.symmetry.Count > 0)
                    {
                        iter = source_attribute;

                        walkImpliedFrom(iter, par4, par5);
                        walkSymmetry(iter, par4, par5);
                        walkImpliedTo(iter, par4, par5);
                    }
                }

                if (source_attribute != null)
                {
                    // Inverse lists use the *Inv walkers, which print each pair with the
                    // attributes the other way round.
                    if (source_attribute.symmetry_inv.Count > 0)
                    {
                        iter = source_attribute;

                        walkImpliedFromInv(iter, par4, par5);
                        walkSymmetryInv(iter, par4, par5);
                        walkImpliedToInv(iter, par4, par5);
                    }
                }

                if (source_attribute != null)
                {
                    if (source_attribute.implied_to.Count > 0)
                    {
                        iter = source_attribute;

                        walkImpliedFrom(iter, par4, par5);
                        walkSymmetry(iter, par4, par5);
                        walkImpliedTo(iter, par4, par5);
                    }
                }

                if (source_attribute != null)
                {
                    if (source_attribute.implied_to_inv.Count > 0)
                    {
                        iter = source_attribute;

                        walkImpliedFromInv(iter, par4, par5);
                        walkSymmetryInv(iter, par4, par5);
                        walkImpliedToInv(iter, par4, par5);
                    }
                }

                if (source_attribute != null)
                {
                    if (source_attribute.implied_from.Count > 0)
                    {
                        iter = source_attribute;

                        walkImpliedFrom(iter, par4, par5);
                        walkSymmetry(iter, par4, par5);
                        walkImpliedTo(iter, par4, par5);
                    }
                }

                if (source_attribute != null)
                {
                    if (source_attribute.implied_from_inv.Count > 0)
                    {
                        iter = source_attribute;

                        walkImpliedFromInv(iter, par4, par5);
                        walkSymmetryInv(iter, par4, par5);
                        walkImpliedToInv(iter, par4, par5);
                    }
                }

                // The cells are styled after the walk, once par4 and par5 are complete.
                par4.FontSize = 10;
                par4.FontWeight = FontWeights.Light;
                tr.Cells.Add(new TableCell(par4));

                par5.FontSize = 10;
                par5.FontWeight = FontWeights.Light;
                tr.Cells.Add(new TableCell(par5));


                // Each non-null caller gets its own save and refresh. The actor window receives
                // the attribute for its table, while the context interface and the emulation
                // window reload their domain attributes.
                if (this.aaw_ != null)
                {
                    MisUseAnObjectsDB.addAttributeDB(source_attribute, MainWindow.clusterName);
                    aaw_.addActorAttributesTable(source_attribute);

                }


                if (this.ci_ != null)
                {
                    MisUseAnObjectsDB.addAttributeDB(source_attribute, MainWindow.clusterName);
                    this.ci_.loadDomainAttributes();

                }

                if (this.eew_ != null)
                {
                    MisUseAnObjectsDB.addAttributeDB(source_attribute, MainWindow.clusterName);
                    eew_.loadDomainAttributes();

                }

                // The window closes only on success; every failed check above returns with the
                // window still open.
                this.Close();

            }
        }

        /// <summary>
        /// Walks iter.implied_from. For each neighbour other than iter, it writes "neighbour →
        /// iter" into p4 unless p4's text already contains it, and adds the aggregation statements
        /// of iter and of the neighbour to p5. It then recurses into the neighbour along every
        /// non-empty relation list. A name gets (P*) when isPrivate is set and (PI) when
        /// personallyIdentifiable is set; for example, a personally identifiable a implying a
        /// private b gives "a(PI) → b(P*)".
        /// </summary>
        private void walkImpliedFrom(Attribute iter, Paragraph p4, Paragraph p5)
        {
            // HashSet.Add returns false for a key that is already present, so the walker does
            // nothing for an attribute it has handled since the last Clear.
            if (!walkedRelations.Add("walkImpliedFrom|" + iter.name)) return;


            foreach (Attribute att_ in iter.implied_from)
            {
                // Entries naming iter itself are skipped, so a self-loop prints nothing and does
                // not recurse.
                if (!(iter.name.Equals(att_.name)))
                {
                    String str_exp = att_.name;
                    if (att_.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (att_.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    str_exp = str_exp + " → " + iter.name;
                    if (iter.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (iter.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    // Whether a line is a duplicate is judged from p4's whole text, so a line
                    // written by any other walker in the same row counts too.
                    bool exists = containInPara(p4, str_exp);
                    if (!exists)
                    {

                        p4.Inlines.Add(new Run(str_exp));
                        p4.Inlines.Add(new LineBreak());
                    }

                    // Aggregation data for iter is loaded from the database for the current
                    // cluster before its aggregation_statements are read. This load repeats for
                    // every neighbour.
                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    // alladded only covers one attribute's statement list; it is renewed for the
                    // neighbour's list below.
                    List<String> alladded = new List<string>();

                    foreach (String agg in iter.aggregation_statements)
                    {
                        String newAggregate = agg;
                        // Empty strings are skipped, and a statement already written from this
                        // list is not written again.
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }


                    // Handles the neighbour's statements the same way, starting with a fresh
                    // alladded list.
                    MisUseAnObjectsDB.loadAggregateAttributes(att_, MainWindow.clusterName);
                    alladded = new List<string>();

                    foreach (String agg in att_.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }


                    // walkedRelations lets each walker handle a given attribute once per walk, so
                    // cycles such as a → b together with b → a end.
                    if (att_.implied_from.Count > 0)
                    {
                        // The recursion order is fixed: implied_from, symmetry, implied_to, then
                        // the three _inv lists, each only when the neighbour's list is non-empty.
                        // As a result, the lines in p4 follow a depth-first path from the starting
                        // attribute.
                        iter = att_;

                        walkImpliedFrom(iter, p4, p5);
                    }
                    if (att_.symmetry.Count > 0)
                    {
                        iter = att_;


                        walkSymmetry(iter, p4, p5);
                    }
                    if (att_.implied_to.Count > 0)
                    {
                        iter = att_;


                        walkImpliedTo(iter, p4, p5);
                    }
                    if (att_.implied_from_inv.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFromInv(iter, p4, p5);
                    }
                    if (att_.symmetry_inv.Count > 0)
                    {
                        iter = att_;


                        walkSymmetryInv(iter, p4, p5);
                    }
                    if (att_.implied_to_inv.Count > 0)
                    {
                        iter = att_;


                        walkImpliedToInv(iter, p4, p5);
                    }


                }
            }
        }

        /// <summary>
        /// Mirror of walkImpliedFrom over implied_from_inv. The line is written as
        /// "iter → neighbour", so the arrow points away from iter.
        /// </summary>
        private void walkImpliedFromInv(Attribute iter, Paragraph p4, Paragraph p5)
        {
            // Uses a key separate from walkImpliedFrom, so within one pass each of the six walkers
            // can walk a given attribute once.
            if (!walkedRelations.Add("walkImpliedFromInv|" + iter.name)) return;
            foreach (Attribute att_ in iter.implied_from_inv)
            {
                if (!(iter.name.Equals(att_.name)))
                {
                    // Here iter is on the left: a private iter x with neighbour y gives "x(P*) →
                    // y".
                    String str_exp = iter.name;
                    if (iter.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (iter.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    str_exp = str_exp + " → " + att_.name;
                    if (att_.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (att_.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    // The check against p4's text matters here because a relation reached from
                    // both ends can produce the same string. walkImpliedFrom on b with neighbour
                    // a, and this walker on a with neighbour b, both give "a → b".
                    bool exists = containInPara(p4, str_exp);
                    if (!exists)
                    {

                        p4.Inlines.Add(new Run(str_exp));
                        p4.Inlines.Add(new LineBreak());
                    }

                    // The aggregation statements of iter, then of the neighbour, follow exactly as
                    // in walkImpliedFrom.
                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    List<String> alladded = new List<string>();

                    foreach (String agg in iter.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }


                    MisUseAnObjectsDB.loadAggregateAttributes(att_, MainWindow.clusterName);
                    alladded = new List<string>();

                    foreach (String agg in att_.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }


                    // The neighbour is explored through all six walkers, in the same order
                    // walkImpliedFrom uses.
                    if (att_.implied_from.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFrom(iter, p4, p5);
                    }
                    if (att_.symmetry.Count > 0)
                    {
                        iter = att_;


                        walkSymmetry(iter, p4, p5);
                    }
                    if (att_.implied_to.Count > 0)
                    {
                        iter = att_;


                        walkImpliedTo(iter, p4, p5);
                    }
                    if (att_.implied_from_inv.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFromInv(iter, p4, p5);
                    }
                    if (att_.symmetry_inv.Count > 0)
                    {
                        iter = att_;


                        walkSymmetryInv(iter, p4, p5);
                    }
                    if (att_.implied_to_inv.Count > 0)
                    {
                        iter = att_;


                        walkImpliedToInv(iter, p4, p5);
                    }

                }
            }
        }

        /// <summary>
        /// Walks iter.symmetry and writes "iter ↔ neighbour" with the same (P*) and (PI) tags. It
        /// adds both attributes' aggregation statements to p5 and recurses into the neighbour. A
        /// symmetric pair found from both ends gives two lines, "a ↔ b" and "b ↔ a", because the
        /// duplicate test compares exact text.
        /// </summary>
        private void walkSymmetry(Attribute iter, Paragraph p4, Paragraph p5)
        {
            // Runs once per attribute per pass, like the other walkers.
            if (!walkedRelations.Add("walkSymmetry|" + iter.name)) return;

            foreach (Attribute att_ in iter.symmetry)
            {
                if (!(iter.name.Equals(att_.name)))
                {
                    String str_exp = iter.name;
                    if (iter.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (iter.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    // The two-headed arrow distinguishes symmetric pairs from implications in p4.
                    str_exp = str_exp + " ↔ " + att_.name;
                    if (att_.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (att_.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    // Uses the same substring test on p4 as the other walkers.
                    bool exists = containInPara(p4, str_exp);
                    if (!exists)
                    {

                        p4.Inlines.Add(new Run(str_exp));
                        p4.Inlines.Add(new LineBreak());
                    }

                    // The aggregation output matches the other walkers: iter's statements, then
                    // the neighbour's, with empty and repeated entries filtered from each list.
                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    List<String> alladded = new List<string>();

                    foreach (String agg in iter.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }


                    MisUseAnObjectsDB.loadAggregateAttributes(att_, MainWindow.clusterName);
                    alladded = new List<string>();

                    foreach (String agg in att_.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }

                    // The recursion covers all six lists of the neighbour, so symmetric, implied
                    // and inverse links are all followed from here.
                    if (att_.implied_from.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFrom(iter, p4, p5);
                    }
                    if (att_.symmetry.Count > 0)
                    {
                        iter = att_;


                        walkSymmetry(iter, p4, p5);
                    }
                    if (att_.implied_to.Count > 0)
                    {
                        iter = att_;


                        walkImpliedTo(iter, p4, p5);
                    }
                    if (att_.implied_from_inv.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFromInv(iter, p4, p5);
                    }
                    if (att_.symmetry_inv.Count > 0)
                    {
                        iter = att_;


                        walkSymmetryInv(iter, p4, p5);
                    }
                    if (att_.implied_to_inv.Count > 0)
                    {
                        iter = att_;


                        walkImpliedToInv(iter, p4, p5);
                    }

                }
            }
        }

        /// <summary>
        /// Mirror of walkSymmetry over symmetry_inv. It prints "neighbour ↔ iter".
        /// </summary>
        private void walkSymmetryInv(Attribute iter, Paragraph p4, Paragraph p5)
        {
            // Uses a key separate from walkSymmetry, so the direct and inverse symmetric walks of
            // the same attribute each run once.
            if (!walkedRelations.Add("walkSymmetryInv|" + iter.name)) return;

            foreach (Attribute att_ in iter.symmetry_inv)
            {
                if (!(iter.name.Equals(att_.name)))
                {
                    // The neighbour comes first: for neighbour p and iter q the line reads "p ↔
                    // q", the reverse of walkSymmetry's order.
                    String str_exp = att_.name;
                    if (att_.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (att_.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    str_exp = str_exp + " ↔ " + iter.name;
                    if (iter.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (iter.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }

                    // If walkSymmetry from p has already written "p ↔ q", the line is not written
                    // again.
                    bool exists = containInPara(p4, str_exp);
                    if (!exists)
                    {

                        p4.Inlines.Add(new Run(str_exp));
                        p4.Inlines.Add(new LineBreak());
                    }

                    // Aggregation statements are gathered for both ends, as in the other walkers.
                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    List<String> alladded = new List<string>();

                    foreach (String agg in iter.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }


                    MisUseAnObjectsDB.loadAggregateAttributes(att_, MainWindow.clusterName);
                    alladded = new List<string>();

                    foreach (String agg in att_.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }

                    if (att_.implied_from.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFrom(iter, p4, p5);
                    }
                    if (att_.symmetry.Count > 0)
                    {
                        iter = att_;


                        walkSymmetry(iter, p4, p5);
                    }
                    if (att_.implied_to.Count > 0)
                    {
                        iter = att_;


                        walkImpliedTo(iter, p4, p5);
                    }
                    if (att_.implied_from_inv.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFromInv(iter, p4, p5);
                    }
                    if (att_.symmetry_inv.Count > 0)
                    {
                        iter = att_;


                        walkSymmetryInv(iter, p4, p5);
                    }
                    if (att_.implied_to_inv.Count > 0)
                    {
                        iter = att_;


                        walkImpliedToInv(iter, p4, p5);
                    }
                }
            }
        }

        /// <summary>
        /// Walks implied_to and prints "iter → neighbour". The recursion rules are the same as in
        /// walkImpliedFrom.
        /// </summary>
        private void walkImpliedTo(Attribute iter, Paragraph p4, Paragraph p5)
        {
            // This is the key for the direct implied_to walk of this attribute.
            if (!walkedRelations.Add("walkImpliedTo|" + iter.name)) return;


            foreach (Attribute att_ in iter.implied_to)
            {
                if (!(iter.name.Equals(att_.name)))
                {
                    // The line is built as iter first, then the neighbour, each followed by its
                    // tags: a personally identifiable a implying b gives "a(PI) → b".
                    String str_exp = iter.name;
                    if (iter.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (iter.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    str_exp = str_exp + " → " + att_.name;
                    if (att_.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (att_.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    bool exists = containInPara(p4, str_exp);
                    if (!exists)
                    {

                        p4.Inlines.Add(new Run(str_exp));
                        p4.Inlines.Add(new LineBreak());
                    }

                    // The statements of iter, then of the neighbour, go through the same filtering
                    // as in walkImpliedFrom.
                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    List<String> alladded = new List<string>();

                    foreach (String agg in iter.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }

                    MisUseAnObjectsDB.loadAggregateAttributes(att_, MainWindow.clusterName);
                    alladded = new List<string>();

                    foreach (String agg in att_.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }


                    // Every non-empty list of the neighbour leads to the matching walker.
                    // walkedRelations ends the recursion once each walker has seen each reachable
                    // attribute name.
                    if (att_.implied_from.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFrom(iter, p4, p5);
                    }
                    if (att_.symmetry.Count > 0)
                    {
                        iter = att_;


                        walkSymmetry(iter, p4, p5);
                    }
                    if (att_.implied_to.Count > 0)
                    {
                        iter = att_;


                        walkImpliedTo(iter, p4, p5);
                    }
                    if (att_.implied_from_inv.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFromInv(iter, p4, p5);
                    }
                    if (att_.symmetry_inv.Count > 0)
                    {
                        iter = att_;


                        walkSymmetryInv(iter, p4, p5);
                    }
                    if (att_.implied_to_inv.Count > 0)
                    {
                        iter = att_;


                        walkImpliedToInv(iter, p4, p5);
                    }

                }
            }
        }

        /// <summary>
        /// Mirror of walkImpliedTo over implied_to_inv. It prints "neighbour → iter", matching the
        /// orientation of walkImpliedFrom.
        /// </summary>
        private void walkImpliedToInv(Attribute iter, Paragraph p4, Paragraph p5)
        {
            // This is the key for the inverse implied_to walk.
            if (!walkedRelations.Add("walkImpliedToInv|" + iter.name)) return;


            foreach (Attribute att_ in iter.implied_to_inv)
            {
                if (!(iter.name.Equals(att_.name)))
                {

                    // The neighbour is written on the left, so "b → a", read from a's
                    // implied_to_inv, matches the line walkImpliedTo writes from b.
                    String str_exp = att_.name;
                    if (att_.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (att_.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    str_exp = str_exp + " → " + iter.name;
                    if (iter.isPrivate)
                    {
                        str_exp = str_exp + "(P*)";
                    }
                    if (iter.personallyIdentifiable)
                    {
                        str_exp = str_exp + "(PI)";
                    }
                    bool exists = containInPara(p4, str_exp);
                    if (!exists)
                    {

                        p4.Inlines.Add(new Run(str_exp));
                        p4.Inlines.Add(new LineBreak());
                    }

                    // Aggregation handling is the same as in the other walkers.
                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    List<String> alladded = new List<string>();

                    foreach (String agg in iter.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }


                    MisUseAnObjectsDB.loadAggregateAttributes(att_, MainWindow.clusterName);
                    alladded = new List<string>();

                    foreach (String agg in att_.aggregation_statements)
                    {
                        String newAggregate = agg;
                        if (newAggregate.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String addedAgg in alladded)
                            {
                                String tmdQuotedAdded = addedAgg;
                                if (tmdQuotedAdded.Equals(newAggregate))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                alladded.Add(newAggregate);

                                p5.Inlines.Add(new Run(newAggregate));
                                p5.Inlines.Add(new LineBreak());
                            }

                        }

                    }

                    // Recurses into the neighbour across all six lists, as the other walkers do.
                    if (att_.implied_from.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFrom(iter, p4, p5);
                    }
                    if (att_.symmetry.Count > 0)
                    {
                        iter = att_;


                        walkSymmetry(iter, p4, p5);
                    }
                    if (att_.implied_to.Count > 0)
                    {
                        iter = att_;


                        walkImpliedTo(iter, p4, p5);
                    }
                    if (att_.implied_from_inv.Count > 0)
                    {
                        iter = att_;

                        walkImpliedFromInv(iter, p4, p5);
                    }
                    if (att_.symmetry_inv.Count > 0)
                    {
                        iter = att_;


                        walkSymmetryInv(iter, p4, p5);
                    }
                    if (att_.implied_to_inv.Count > 0)
                    {
                        iter = att_;


                        walkImpliedToInv(iter, p4, p5);
                    }
                }
            }
        }

        /// <summary>
        /// Dialog-side version of walkImpliedTo. Deduplication uses containedimplications instead of
        /// paragraph text, and each new aggregation statement becomes a CheckBox in
        /// att_aggregation_listBox whose Checked event deletes that statement.
        /// </summary>
        private void listImpliedTo(Attribute iter)
        {
            // This key is per pass; reloadImpliedFromToList clears the set before each pass, so
            // the list is rebuilt in full each time.
            if (!walkedRelations.Add("listImpliedTo|" + iter.name)) return;


            // Neighbours are visited in list order, which sets the order of check boxes in the
            // list box.
            foreach (Attribute att in iter.implied_to)
            {
                if (!(iter.name.Equals(att.name)))
                {
                    // The list text carries no (P*) or (PI) tags. The delete handlers split it at
                    // the arrow and compare each side with attribute names, and a tag would keep
                    // them from matching.
                    String str_exp = iter.name + " → " + att.name;
                    bool exists = false;

                    // containedimplications must be non-null before any list walker runs.
                    // reloadImpliedFromToList resets it first.
                    foreach (String current_constraint in containedimplications)
                    {
                        if (current_constraint.Equals(str_exp))
                        {
                            exists = true;
                            break;
                        }
                    }

                    // A relation is added once per reload; the same string reached from another
                    // walker or another path is skipped.
                    if (!exists)
                    {
                        containedimplications.Add(str_exp);

                        // Tag and Content hold the same string; the Checked handler reads Tag to
                        // learn which relation to delete.
                        CheckBox item4 = new CheckBox();
                        item4.Tag = str_exp;
                        item4.Content = str_exp;
                        // Checking the box starts deletion through del_impliedTo_Checked, which
                        // removes the named attribute from source_attribute.implied_to or
                        // implied_to_inv.
                        item4.Checked += new RoutedEventHandler(del_impliedTo_Checked);
                        att_aggregation_listBox.Items.Add(item4);
                    }

                    // iter's aggregation data is loaded for the cluster, and each non-empty
                    // statement not yet in containedaggregations gets its own check box.
                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    foreach (String aggregation in iter.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            // containedaggregations spans the whole reload, so a statement shared
                            // by several attributes appears only once.
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    // The neighbour's statements are listed the same way, against the same shared
                    // list.
                    MisUseAnObjectsDB.loadAggregateAttributes(att, MainWindow.clusterName);
                    foreach (String aggregation in att.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }


                    // Each walker handles a given attribute once per reload (walkedRelations), so
                    // a cycle of implications between distinct attributes ends.
                    if (att.implied_from.Count > 0)
                    {
                        // The neighbour is walked along every non-empty list, in the fixed order
                        // implied_from, symmetry, implied_to, then the _inv lists.
                        iter = att;

                        listImpliedFrom(iter);
                    }
                    if (att.symmetry.Count > 0)
                    {
                        iter = att;


                        listSymmetry(iter);
                    }
                    if (att.implied_to.Count > 0)
                    {
                        iter = att;


                        listImpliedTo(iter);
                    }
                    if (att.implied_from_inv.Count > 0)
                    {
                        iter = att;

                        listImpliedFromInv(iter);
                    }
                    if (att.symmetry_inv.Count > 0)
                    {
                        iter = att;


                        listSymmetryInv(iter);
                    }
                    if (att.implied_to_inv.Count > 0)
                    {
                        iter = att;


                        listImpliedToInv(iter);
                    }

                }
            }
        }

        /// <summary>
        /// Counterpart of listImpliedTo for implied_to_inv. The text "neighbour → iter" has the far
        /// attribute on the left.
        /// </summary>
        private void listImpliedToInv(Attribute iter)
        {
            // This is the key for the inverse implied_to listing.
            if (!walkedRelations.Add("listImpliedToInv|" + iter.name)) return;


            foreach (Attribute att in iter.implied_to_inv)
            {
                if (!(iter.name.Equals(att.name)))
                {
                    // For iter x and neighbour y this yields "y → x". If listImpliedTo from y has
                    // already added that text, containedimplications suppresses it.
                    String str_exp = att.name + " → " + iter.name;
                    bool exists = false;

                    foreach (String current_constraint in containedimplications)
                    {
                        if (current_constraint.Equals(str_exp))
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        containedimplications.Add(str_exp);

                        CheckBox item4 = new CheckBox();
                        item4.Tag = str_exp;
                        item4.Content = str_exp;
                        // Also routed to del_impliedTo_Checked.
                        item4.Checked += new RoutedEventHandler(del_impliedTo_Checked);
                        att_aggregation_listBox.Items.Add(item4);
                    }

                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    foreach (String aggregation in iter.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    // Lists the neighbour's statements, then recurses, as in listImpliedTo.
                    MisUseAnObjectsDB.loadAggregateAttributes(att, MainWindow.clusterName);
                    foreach (String aggregation in att.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }


                    if (att.implied_from.Count > 0)
                    {
                        iter = att;

                        listImpliedFrom(iter);
                    }
                    if (att.symmetry.Count > 0)
                    {
                        iter = att;


                        listSymmetry(iter);
                    }
                    if (att.implied_to.Count > 0)
                    {
                        iter = att;


                        listImpliedTo(iter);
                    }
                    if (att.implied_from_inv.Count > 0)
                    {
                        iter = att;

                        listImpliedFromInv(iter);
                    }
                    if (att.symmetry_inv.Count > 0)
                    {
                        iter = att;


                        listSymmetryInv(iter);
                    }
                    if (att.implied_to_inv.Count > 0)
                    {
                        iter = att;


                        listImpliedToInv(iter);
                    }

                }
            }
        }


        /// <summary>
        /// Lists iter.symmetry as "iter ↔ neighbour" check boxes routed to del_symmetry_Checked. It
        /// adds the aggregation statements of both ends and recurses like the other list walkers.
        /// </summary>
        private void listSymmetry(Attribute iter)
        {
            // This is the per-pass key for the symmetric listing.
            if (!walkedRelations.Add("listSymmetry|" + iter.name)) return;

            foreach (Attribute att in iter.symmetry)
            {
                if (!(iter.name.Equals(att.name)))
                {
                    // The exact-text test treats "a ↔ b" and "b ↔ a" as different, so a pair
                    // stored in both attributes' symmetry lists is shown twice.
                    String str_exp = iter.name + " ↔ " + att.name;
                    bool exists = false;

                    foreach (String current_constraint in containedimplications)
                    {
                        if (current_constraint.Equals(str_exp))
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        containedimplications.Add(str_exp);

                        CheckBox item4 = new CheckBox();
                        item4.Tag = str_exp;
                        item4.Content = str_exp;
                        // del_symmetry_Checked splits at ↔ and removes the right-hand name from
                        // source_attribute.symmetry, or from symmetry_inv if it is not found
                        // there.
                        item4.Checked += new RoutedEventHandler(del_symmetry_Checked);
                        att_aggregation_listBox.Items.Add(item4);
                    }

                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    foreach (String aggregation in iter.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    // The neighbour's aggregation statements follow, with the same shared
                    // deduplication as before.
                    MisUseAnObjectsDB.loadAggregateAttributes(att, MainWindow.clusterName);
                    foreach (String aggregation in att.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    // Recurses into the neighbour across all six lists.
                    if (att.implied_from.Count > 0)
                    {
                        iter = att;

                        listImpliedFrom(iter);
                    }
                    if (att.symmetry.Count > 0)
                    {
                        iter = att;


                        listSymmetry(iter);
                    }
                    if (att.implied_to.Count > 0)
                    {
                        iter = att;


                        listImpliedTo(iter);
                    }
                    if (att.implied_from_inv.Count > 0)
                    {
                        iter = att;

                        listImpliedFromInv(iter);
                    }
                    if (att.symmetry_inv.Count > 0)
                    {
                        iter = att;


                        listSymmetryInv(iter);
                    }
                    if (att.implied_to_inv.Count > 0)
                    {
                        iter = att;


                        listImpliedToInv(iter);
                    }

                }
            }
        }

        /// <summary>
        /// Counterpart of listSymmetry for symmetry_inv. It prints "neighbour ↔ iter".
        /// </summary>
        private void listSymmetryInv(Attribute iter)
        {
            // This is the key for the inverse symmetric listing.
            if (!walkedRelations.Add("listSymmetryInv|" + iter.name)) return;

            foreach (Attribute att in iter.symmetry_inv)
            {
                if (!(iter.name.Equals(att.name)))
                {
                    // The neighbour is on the left, matching walkSymmetryInv's order in the table
                    // row.
                    String str_exp = att.name + " ↔ " + iter.name;
                    bool exists = false;

                    foreach (String current_constraint in containedimplications)
                    {
                        if (current_constraint.Equals(str_exp))
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        containedimplications.Add(str_exp);

                        CheckBox item4 = new CheckBox();
                        item4.Tag = str_exp;
                        item4.Content = str_exp;
                        // These boxes are also deleted through del_symmetry_Checked.
                        item4.Checked += new RoutedEventHandler(del_symmetry_Checked);
                        att_aggregation_listBox.Items.Add(item4);
                    }

                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    foreach (String aggregation in iter.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    MisUseAnObjectsDB.loadAggregateAttributes(att, MainWindow.clusterName);
                    foreach (String aggregation in att.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    if (att.implied_from.Count > 0)
                    {
                        iter = att;

                        listImpliedFrom(iter);
                    }
                    if (att.symmetry.Count > 0)
                    {
                        iter = att;


                        listSymmetry(iter);
                    }
                    if (att.implied_to.Count > 0)
                    {
                        iter = att;


                        listImpliedTo(iter);
                    }
                    if (att.implied_from_inv.Count > 0)
                    {
                        iter = att;

                        listImpliedFromInv(iter);
                    }
                    if (att.symmetry_inv.Count > 0)
                    {
                        iter = att;


                        listSymmetryInv(iter);
                    }
                    if (att.implied_to_inv.Count > 0)
                    {
                        iter = att;


                        listImpliedToInv(iter);
                    }

                }
            }
        }

        /// <summary>
        /// Lists iter.implied_from as "neighbour → iter" check boxes routed to
        /// del_impliedFrom_Checked. It then lists the aggregation statements of both ends and
        /// recurses into the neighbour.
        /// </summary>
        private void listImpliedFrom(Attribute iter)
        {
            if (!walkedRelations.Add("listImpliedFrom|" + iter.name)) return;

            foreach (Attribute att in iter.implied_from)
            {
                if (!(iter.name.Equals(att.name)))
                {
                    // For iter b with neighbour a the text is "a → b", the same string
                    // listImpliedTo writes from a. A pair stored on both attributes is therefore
                    // shown once.
                    String str_exp = att.name + " → " + iter.name;
                    bool exists = false;

                    foreach (String current_constraint in containedimplications)
                    {
                        if (current_constraint.Equals(str_exp))
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        containedimplications.Add(str_exp);

                        CheckBox item4 = new CheckBox();
                        item4.Tag = str_exp;
                        item4.Content = str_exp;
                        // del_impliedFrom_Checked reads the left side of the arrow, which here is
                        // the neighbour's name.
                        item4.Checked += new RoutedEventHandler(del_impliedFrom_Checked);
                        att_aggregation_listBox.Items.Add(item4);
                    }

                    // Lists the aggregation statements of iter and the neighbour, as in the other
                    // list walkers.
                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    foreach (String aggregation in iter.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    MisUseAnObjectsDB.loadAggregateAttributes(att, MainWindow.clusterName);
                    foreach (String aggregation in att.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    // Recurses into the neighbour across all six lists, as the other list walkers
                    // do.
                    if (att.implied_from.Count > 0)
                    {
                        iter = att;

                        listImpliedFrom(iter);
                    }
                    if (att.symmetry.Count > 0)
                    {
                        iter = att;


                        listSymmetry(iter);
                    }
                    if (att.implied_to.Count > 0)
                    {
                        iter = att;


                        listImpliedTo(iter);
                    }
                    if (att.implied_from_inv.Count > 0)
                    {
                        iter = att;

                        listImpliedFromInv(iter);
                    }
                    if (att.symmetry_inv.Count > 0)
                    {
                        iter = att;


                        listSymmetryInv(iter);
                    }
                    if (att.implied_to_inv.Count > 0)
                    {
                        iter = att;


                        listImpliedToInv(iter);
                    }

                }
            }
        }

        /// <summary>
        /// Counterpart of listImpliedFrom for implied_from_inv. It prints "iter → neighbour",
        /// with the routing unchanged.
        /// </summary>
        private void listImpliedFromInv(Attribute iter)
        {
            // This is the key for the inverse implied_from listing.
            if (!walkedRelations.Add("listImpliedFromInv|" + iter.name)) return;

            foreach (Attribute att in iter.implied_from_inv)
            {
                if (!(iter.name.Equals(att.name)))
                {
                    // Here iter is on the left, as in walkImpliedFromInv.
                    String str_exp = iter.name + " → " + att.name;
                    bool exists = false;

                    foreach (String current_constraint in containedimplications)
                    {
                        if (current_constraint.Equals(str_exp))
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        containedimplications.Add(str_exp);

                        CheckBox item4 = new CheckBox();
                        item4.Tag = str_exp;
                        item4.Content = str_exp;
                        // Deletion goes through del_impliedFrom_Checked, the same handler
                        // listImpliedFrom uses.
                        item4.Checked += new RoutedEventHandler(del_impliedFrom_Checked);
                        att_aggregation_listBox.Items.Add(item4);
                    }

                    MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                    foreach (String aggregation in iter.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    MisUseAnObjectsDB.loadAggregateAttributes(att, MainWindow.clusterName);
                    foreach (String aggregation in att.aggregation_statements)
                    {
                        String eachAggrg = aggregation;
                        if (eachAggrg.Length > 0)
                        {
                            bool wasAdded = false;
                            foreach (String aggregated in containedaggregations)
                            {
                                String tmdQuotedAggregation = aggregated;
                                if (tmdQuotedAggregation.Equals(eachAggrg))
                                {
                                    wasAdded = true;
                                    break;
                                }
                            }

                            if (wasAdded == false)
                            {
                                containedaggregations.Add(eachAggrg);

                                CheckBox item = new CheckBox();
                                item.Tag = eachAggrg;
                                item.Content = eachAggrg;
                                item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                                att_aggregation_listBox.Items.Add(item);
                            }

                        }

                    }

                    if (att.implied_from.Count > 0)
                    {
                        iter = att;

                        listImpliedFrom(iter);
                    }
                    if (att.symmetry.Count > 0)
                    {
                        iter = att;


                        listSymmetry(iter);
                    }
                    if (att.implied_to.Count > 0)
                    {
                        iter = att;


                        listImpliedTo(iter);
                    }
                    if (att.implied_from_inv.Count > 0)
                    {
                        iter = att;

                        listImpliedFromInv(iter);
                    }
                    if (att.symmetry_inv.Count > 0)
                    {
                        iter = att;


                        listSymmetryInv(iter);
                    }
                    if (att.implied_to_inv.Count > 0)
                    {
                        iter = att;


                        listImpliedToInv(iter);
                    }

                }
            }
        }

        /// <summary>
        /// Deletes an implication chosen in the list box, after confirmation. It splits the check
        /// box text at →, takes the right-hand name and removes the first attribute with that name
        /// from source_attribute.implied_to, falling back to implied_to_inv, then rebuilds the
        /// list. For "a → b" it looks for b. Only the in-memory lists change; no database call is
        /// made here.
        /// </summary>
        public void del_impliedTo_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            String str_exp = (String)cb.Tag;
            // The owner is this window, so the confirmation stays on top of it.
            MessageBoxResult Result = MessageBox.Show(this, "delete " + str_exp, "Confirm delete", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (Result == MessageBoxResult.No)
            {
                // Unchecking raises Unchecked rather than Checked, so resetting the box does not
                // re-enter this handler.
                cb.IsChecked = false;
                return;
            }
            else
            {
                // Every check box routed here was built by a list walker and contains the arrow,
                // so arr has a second part.
                String[] arr = str_exp.Split('→');
                String str1 = arr[0].Trim();
                String att_name = arr[1].Trim();
                bool found = false;

                // RemoveAt is followed by break, so removing an entry never shifts the index of a
                // later comparison.
                for (int i = 0; i < source_attribute.implied_to.Count; i++)
                {
                    if (source_attribute.implied_to[i].name.Equals(att_name))
                    {
                        source_attribute.implied_to.RemoveAt(i);
                        found = true;
                        break;
                    }
                }

                // implied_to_inv is searched only when implied_to held no match, so at most one
                // entry is removed per confirmation.
                if (!found)
                {
                    for (int i = 0; i < source_attribute.implied_to_inv.Count; i++)
                    {
                        if (source_attribute.implied_to_inv[i].name.Equals(att_name))
                        {
                            source_attribute.implied_to_inv.RemoveAt(i);
                            break;
                        }
                    }
                }

                // Rebuilding clears the list box, which also removes the check box just used.
                reloadImpliedFromToList(source_attribute);
                
            }
        }

        /// <summary>
        /// Deletes one aggregation statement, after confirmation. The first exact match is removed
        /// from source_attribute.aggregation_statements, the statement is deleted from the database
        /// for the cluster, and the list box is rebuilt from source_attribute.
        /// </summary>
        public void del_aggregation_Checked(object sender, RoutedEventArgs e)
        {

            CheckBox cb = (CheckBox)sender;
            String str_exp = (String)cb.Tag;
            MessageBoxResult Result = MessageBox.Show(this, "delete " + str_exp, "Confirm delete", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (Result == MessageBoxResult.No)
            {
                cb.IsChecked = false;
                return;
            }
            else
            {

                // Only the first exact match is removed, and statements are compared as whole
                // strings.
                for (int i = 0; i < source_attribute.aggregation_statements.Count; i++)
                {
                    if (source_attribute.aggregation_statements[i].Equals(str_exp))
                    {
                        source_attribute.aggregation_statements.RemoveAt(i);
                        break;
                    }
                }


                // The database delete is keyed by statement text and cluster. It runs even when
                // source_attribute holds no copy of the statement, for example when the statement
                // was listed from a neighbour.
                MisUseAnObjectsDB.deleteAggregationStatement(str_exp, MainWindow.clusterName);

                // reloadAggregationList shows only source_attribute's own statements, so the
                // relation boxes listed by the walkers do not appear again until
                // reloadImpliedFromToList runs.
                reloadAggregationList(source_attribute);
            }
        }

        /// <summary>
        /// Deletes a symmetric relation after confirmation, following the same steps as
        /// del_impliedTo_Checked but splitting at ↔ and searching symmetry, then symmetry_inv.
        /// </summary>
        public void del_symmetry_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            String str_exp = (String)cb.Tag;
            MessageBoxResult Result = MessageBox.Show(this, "delete " + str_exp, "Confirm delete", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (Result == MessageBoxResult.No)
            {
                cb.IsChecked = false;
                return;
            }
            else
            {
                String[] arr = str_exp.Split('↔');
                String str1 = arr[0].Trim();
                // For "a ↔ b" the name searched for is b.
                String att_name = arr[1].Trim();
                bool found = false;

                for (int i = 0; i < source_attribute.symmetry.Count; i++)
                {
                    if (source_attribute.symmetry[i].name.Equals(att_name))
                    {
                        source_attribute.symmetry.RemoveAt(i);
                        found = true;
                        break;
                    }
                }

                // The inverse list is searched only when no direct entry matched.
                if (!found)
                {

                    for (int i = 0; i < source_attribute.symmetry_inv.Count; i++)
                    {
                        if (source_attribute.symmetry_inv[i].name.Equals(att_name))
                        {
                            source_attribute.symmetry_inv.RemoveAt(i);
                            break;
                        }
                    }
                }

                // Rebuilds the relation list, which removes the used check box along with the
                // rest.
                reloadImpliedFromToList(source_attribute);
            }
        }

        /// <summary>
        /// The left side of '→' is taken as the name, matching how listImpliedFrom writes
        /// "neighbour → iter".
        /// </summary>
        public void del_impliedFrom_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            String str_exp = (String)cb.Tag;
            MessageBoxResult Result = MessageBox.Show(this, "delete " + str_exp, "Confirm delete", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (Result == MessageBoxResult.No)
            {
                cb.IsChecked = false;
                return;
            }
            else
            {
                // Here the name is arr[0]: for "a → b" the attribute searched for is a, first in
                // implied_from, then in implied_from_inv.
                String[] arr = str_exp.Split('→');
                String str1 = arr[1].Trim();
                String att_name = arr[0].Trim();
                bool found = false;

                for (int i = 0; i < source_attribute.implied_from.Count; i++)
                {
                    if (source_attribute.implied_from[i].name.Equals(att_name))
                    {
                        source_attribute.implied_from.RemoveAt(i);
                        found = true;
                        break;
                    }
                }

                // The fallback to implied_from_inv runs only when implied_from held no match.
                if (!found)
                {
                    for (int i = 0; i < source_attribute.implied_from_inv.Count; i++)
                    {
                        if (source_attribute.implied_from_inv[i].name.Equals(att_name))
                        {
                            source_attribute.implied_from_inv.RemoveAt(i);
                            break;
                        }
                    }
                }

                // Rebuilds the list, as in the other delete handlers.
                reloadImpliedFromToList(source_attribute);
                
            }
        }

        /// <summary>
        /// Returns true when s_str occurs anywhere in the paragraph's plain text, line breaks
        /// included. Because this is a substring test, "a → b" also counts as present when "xa → b"
        /// is already there.
        /// </summary>
        private bool containInPara(Paragraph p4, String s_str)
        {
            bool contains = false;

            // A TextRange from ContentStart to ContentEnd reads every Run in the paragraph as one
            // string.
            TextRange textRange = new TextRange(
              p4.ContentStart,
              p4.ContentEnd
            );
            String input = textRange.Text;
            if (input.Contains(s_str))
            {
                contains = true;
            }

            return contains;
        }

        /// <summary>
        /// Returns true when the typed or selected name is already in attributeNames, but only
        /// while isNewAttribute is true. Otherwise it returns false at once, so editing an existing
        /// attribute is never reported as a duplicate.
        /// </summary>
        private bool attributeAlreadyExist()
        {

            if (isNewAttribute == false)
            {
                return false;
            }

            //Attribute Name
            String attName = null;

            // Reads the name as the button handlers do: the selected item first, the typed text
            // otherwise.
            if (this.att_name_cb.SelectedItem != null)
            {
                attName = this.att_name_cb.SelectedItem.ToString();
            }
            else
            {
                attName = this.att_name_cb.Text;
            }

            attName = attName.Trim();
            attName = attName.TrimEnd('\n');
            attName = attName.TrimEnd('\r');

            attName = attName.Trim();
            attName = attName.TrimEnd('\n');
            attName = attName.TrimEnd('\r');

            // The comparison is exact and case-sensitive, so "Age" and "age" count as different
            // names.
            foreach (String currentOrder in attributeNames)
            {
                if (currentOrder.Equals(attName))
                {

                    return true;
                }
            }


            return false;
        }

        private bool allPrimaryCompsSelected()
        {
            //Attribute Name
            String attName = null;

            if (this.att_name_cb.SelectedItem != null)
            {
                attName = this.att_name_cb.SelectedItem.ToString();
            }
            else
            {
                attName = this.att_name_cb.Text;
            }

            attName = attName.Trim();
            attName = attName.TrimEnd('\n');
            attName = attName.TrimEnd('\r');

            attName = attName.Trim();
            attName = attName.TrimEnd('\n');
            attName = attName.TrimEnd('\r');

            //AttributeValue
            String sensitivityLevel = null;
            // With no selection the level stays null, which makes the final test fail.
            ComboBoxItem att_valueItem = (ComboBoxItem)this.attributeValue_cb.SelectedItem;
            if (att_valueItem != null)
            {
                sensitivityLevel = (String)att_valueItem.Content;
                sensitivityLevel = sensitivityLevel.Trim();
                sensitivityLevel = sensitivityLevel.TrimEnd('\n');
                sensitivityLevel = sensitivityLevel.TrimEnd('\r');
            }

            String obfuscationLevel = null;
            ComboBoxItem level_valueItem = (ComboBoxItem)this.obfuscation_level_cb.SelectedItem;
            if (level_valueItem != null)
            {
                obfuscationLevel = (string)level_valueItem.Content;
                obfuscationLevel = obfuscationLevel.Trim();
                obfuscationLevel = obfuscationLevel.TrimEnd('\n');
                obfuscationLevel = obfuscationLevel.TrimEnd('\r');
            }

            //Description
            String attDescription = att_description.Text;

            //literal type
            String attLiteralType = "";
            // The type and category strings start empty and stay empty when nothing is checked,
            // which the Length tests below catch.
            if (this.string_l.IsChecked == true)
            {


                attLiteralType = "[string]";
            }
            else if (numeric_l.IsChecked == true)
            {

                attLiteralType = "[numeric]";
            }
            else if (boolean_l.IsChecked == true)
            {

                attLiteralType = "[boolean]";

            }

            //category
            String attCategory = "";
            if (this.categoryAgent.IsChecked == true)
            {

                attCategory = "agentAttribute";
            }
            else if (categoryEnvironmental.IsChecked == true)
            {

                attCategory = "environmentalAttribute";
            }
            else if (categoryRegulatory.IsChecked == true)
            {

                attCategory = "regulatoryAttribute";
            }

            // This branches on whether neither ci_ nor eew_ is set, that is, on the actor-window
            // constructors. Each branch requires all four selections.
            if (this.ci_ == null && this.eew_ == null)
            {
                if ((attLiteralType.Length > 0) && (attCategory.Length > 0) && (sensitivityLevel != null) && (obfuscationLevel != null))
                {
                    // A new object is built on each call, so values from an earlier check are
                    // never mixed in.
                    this.x_attribute = new Attribute();
                    x_attribute.name = attName;
                    x_attribute.description = attDescription;
                    x_attribute.literalType = attLiteralType;
                    x_attribute.category = attCategory;

                    if (sensitivityLevel.Equals("veryLow"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.veryLow;
                    }
                    else if (sensitivityLevel.Equals("low"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.low;
                    }
                    else if (sensitivityLevel.Equals("medium"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.medium;
                    }
                    else if (sensitivityLevel.Equals("high"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.high;
                    }
                    else if (sensitivityLevel.Equals("veryHigh"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.veryHigh;
                    }

                    if (obfuscationLevel.Equals("AccuratePrecise"))
                    {
                        x_attribute.obfuscationLevel = Attribute.Obfuscation.AccuratePrecise;
                    }
                    else if (obfuscationLevel.Equals("AccurateImprecise"))
                    {
                        x_attribute.obfuscationLevel = Attribute.Obfuscation.AccurateImprecise;
                    }
                    else if (obfuscationLevel.Equals("InaccuratePrecise"))
                    {
                        x_attribute.obfuscationLevel = Attribute.Obfuscation.InaccuratePrecise;
                    }
                    else if (obfuscationLevel.Equals("InccurateImprecise"))
                    {
                        x_attribute.obfuscationLevel = Attribute.Obfuscation.InccurateImprecise;
                    }

                    // The cluster is set so that aggregates_from_to_b_Click can save the object
                    // directly.
                    x_attribute.clusterName = MainWindow.clusterName;

                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                // Applies the same four requirements as the branch above.
                if ((attLiteralType.Length > 0) && (attCategory.Length > 0) && (sensitivityLevel != null) && (obfuscationLevel != null))
                {
                    this.x_attribute = new Attribute();
                    x_attribute.name = attName;
                    x_attribute.description = attDescription;
                    x_attribute.literalType = attLiteralType;
                    x_attribute.category = attCategory;

                    if (sensitivityLevel.Equals("veryLow"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.veryLow;
                    }
                    else if (sensitivityLevel.Equals("low"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.low;
                    }
                    else if (sensitivityLevel.Equals("medium"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.medium;
                    }
                    else if (sensitivityLevel.Equals("high"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.high;
                    }
                    else if (sensitivityLevel.Equals("veryHigh"))
                    {
                        x_attribute.sensitivityLevel = Attribute.Sensitivity.veryHigh;
                    }

                    if (obfuscationLevel.Equals("AccuratePrecise"))
                    {
                        x_attribute.obfuscationLevel = Attribute.Obfuscation.AccuratePrecise;
                    }
                    else if (obfuscationLevel.Equals("AccurateImprecise"))
                    {
                        x_attribute.obfuscationLevel = Attribute.Obfuscation.AccurateImprecise;
                    }
                    else if (obfuscationLevel.Equals("InaccuratePrecise"))
                    {
                        x_attribute.obfuscationLevel = Attribute.Obfuscation.InaccuratePrecise;
                    }
                    else if (obfuscationLevel.Equals("InccurateImprecise"))
                    {
                        x_attribute.obfuscationLevel = Attribute.Obfuscation.InccurateImprecise;
                    }

                    x_attribute.clusterName = MainWindow.clusterName;

                    return true;
                }
                else
                {
                    return false;
                }

            }



        }

        /// <summary>
        /// After confirmation, removes the first item in the actor window's attribute list box
        /// whose Tag attribute has the same name as the attribute on the clicked button.
        /// </summary>
        private void del_b_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult Result1 = MessageBox.Show("Confirm delete...", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (Result1 == MessageBoxResult.No)
            {
                return;
            }

            Button i = (Button)sender;
            // The Tag was set to source_attribute when the button was built in
            // ok_actor_att_b_Click.
            Attribute source_att = (Attribute)i.Tag;


            // m captures the count once. The method returns right after removing an item, so the
            // shrinking collection is never indexed past its end.
            for (int k = 0, m = aaw_.actor_atts_lb.Items.Count; k < m; k++)
            {
                // The items are expected to be ListBoxItems carrying an Attribute in Tag; an item
                // with a null Tag is skipped by the test below.
                ListBoxItem j = (ListBoxItem)aaw_.actor_atts_lb.Items.GetItemAt(k);
                Attribute att = (Attribute)j.Tag;

                if ((att != null) && (source_att != null))
                {
                    // Items are matched by name, not by object identity.
                    if (att.name.Equals(source_att.name))
                    {
                        aaw_.actor_atts_lb.Items.Remove(aaw_.actor_atts_lb.Items.GetItemAt(k));
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Opens the aggregation dialog for the current form. After the usual checks it locks the
        /// name, saves x_attribute (which allPrimaryCompsSelected has just rebuilt) and shows
        /// AddAggregateFromToAttributeWindow1 modally with this window and that attribute.
        /// </summary>
        private void aggregates_from_to_b_Click(object sender, RoutedEventArgs e)
        {
            if (att_name_cb.Text == null)
            {
                MessageBox.Show("Missing attribute name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (att_name_cb.Text.Trim().Equals(""))
            {
                MessageBox.Show("Missing attribute name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (attributeAlreadyExist())
            {
                MessageBox.Show("Attribute Name duplicate !", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (!allPrimaryCompsSelected())
            {
                MessageBox.Show("unchecked property!", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else
            {
                att_name_cb.IsEnabled = false;
                // x_attribute, not source_attribute, is saved and handed over, so relations or
                // domain entries held only in source_attribute are not part of this object.
                MisUseAnObjectsDB.addAttributeDB(this.x_attribute, MainWindow.clusterName);
                // ShowDialog blocks until the aggregation window closes.
                AddAggregateFromToAttributeWindow1 aaf = new AddAggregateFromToAttributeWindow1(this, this.x_attribute); aaf.Owner = (Window)this.Parent; aaf.ShowDialog();


            }

        }

        /// <summary>
        /// Appends the name of every attribute in the cluster to the name combo. It does not clear
        /// the combo first, and each constructor calls it once.
        /// </summary>
        private void reloadAttInComboBox()
        {
            List<Attribute> att_list = MisUseAnObjectsDB.loadAllAttributes(MainWindow.clusterName);

            foreach (Attribute k in att_list)
            {
                att_name_cb.Items.Add(k.name);

            }
        }

        /// <summary>
        /// Rebuilds att_aggregation_listBox from iter's relation graph. It resets state first, then
        /// runs up to six blocks that call the three direct or three inverse list walkers,
        /// depending on which lists are non-empty; walkedRelations makes repeated calls in later
        /// blocks return at once. If iter has no relations at all, its own aggregation statements
        /// are loaded and listed instead.
        /// </summary>
        private void reloadImpliedFromToList(Attribute iter)
        {

            // The box, both dedup lists and the walk keys are reset together, because leftovers
            // from the previous pass would hide or duplicate entries.
            att_aggregation_listBox.Items.Clear();
            containedimplications = new List<string>();
            walkedRelations.Clear();
            containedaggregations = new List<string>();

            // iter may be null. Every block tests for that first, so a null iter just leaves the
            // list empty.
            if (iter != null && iter.symmetry.Count > 0)
            {
                listImpliedFrom(iter);
                listSymmetry(iter);
                listImpliedTo(iter);
            }

            if (iter != null && iter.symmetry_inv.Count > 0)
            {
                listImpliedFromInv(iter);
                listSymmetryInv(iter);
                listImpliedToInv(iter);
            }

            // Example: an iter with only implied_to non-empty skips the two symmetry blocks. This
            // block then runs listImpliedFrom (an empty loop), listSymmetry (also empty) and
            // listImpliedTo, and the implied_from block below never runs.
            if (iter != null && iter.implied_to.Count > 0)
            {
                listImpliedFrom(iter);
                listSymmetry(iter);
                listImpliedTo(iter);
            }

            if (iter != null && iter.implied_to_inv.Count > 0)
            {
                listImpliedFromInv(iter);
                listSymmetryInv(iter);
                listImpliedToInv(iter);
            }

            if (iter != null && iter.implied_from.Count > 0)
            {
                listImpliedFrom(iter);
                listSymmetry(iter);
                listImpliedTo(iter);
            }

            if (iter != null && iter.implied_from_inv.Count > 0)
            {
                listImpliedFromInv(iter);
                listSymmetryInv(iter);
                listImpliedToInv(iter);
            }

            // Reached only when all six lists are empty; when any relation is present, the walkers
            // list iter's statements for each neighbour.
            if (iter != null && iter.implied_from.Count == 0 && iter.implied_from_inv.Count == 0 && iter.implied_to.Count == 0 && iter.implied_to_inv.Count == 0 && iter.symmetry.Count == 0 && iter.symmetry_inv.Count == 0)
            {


                // Statements are loaded from the database here because no walker has loaded them
                // for iter.
                MisUseAnObjectsDB.loadAggregateAttributes(iter, MainWindow.clusterName);

                // Unlike in the walkers, empty statements are not skipped in this branch.
                foreach (String aggregation in iter.aggregation_statements)
                {
                    bool wasAdded = false;
                    foreach (String aggregated in containedaggregations)
                    {
                        if (aggregated.Equals(aggregation))
                        {
                            wasAdded = true;
                            break;
                        }
                    }


                    if (wasAdded == false)
                    {
                        containedaggregations.Add(aggregation);

                        CheckBox item = new CheckBox();
                        item.Tag = aggregation;
                        item.Content = aggregation;
                        item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                        att_aggregation_listBox.Items.Add(item);
                    }
                }
            }

        }


        /// <summary>
        /// Shows att's aggregation statements as deletable check boxes, each once, using the
        /// statements already in memory. Unlike reloadImpliedFromToList, it makes no database call
        /// and lists no relations.
        /// </summary>
        public void reloadAggregationList(Attribute att)
        {

            att_aggregation_listBox.Items.Clear();

            // Deduplication starts from an empty list each time, matching the cleared list box.
            containedaggregations = new List<string>();



            // att must not be null. Its statements are listed in order, with exact repeats
            // skipped.
            foreach (String aggregation in att.aggregation_statements)
            {

                bool wasAdded = false;
                foreach (String aggregated in containedaggregations)
                {
                    if (aggregated.Equals(aggregation))
                    {
                        wasAdded = true;
                        break;
                    }
                }


                if (wasAdded == false)
                {
                    containedaggregations.Add(aggregation);

                    CheckBox item = new CheckBox();
                    item.Tag = aggregation;
                    item.Content = aggregation;
                    item.Checked += new RoutedEventHandler(del_aggregation_Checked);

                    att_aggregation_listBox.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Lists the att.domain entries in att_domain_lb, each as a check box whose Checked event
        /// deletes that entry through del_domain_Checked.
        /// </summary>
        public void reloadAttributeDomainList(Attribute att)
        {

            att_domain_lb.Items.Clear();


            foreach (String current in att.domain)
            {

                bool wasAdded = att_domain_lb.Items.Contains(current);
                if (wasAdded == false)
                {

                    // Tag holds the domain string so that the handler can find and delete it.
                    CheckBox item4 = new CheckBox();
                    item4.Tag = current;
                    item4.Content = current;
                    item4.Checked += new RoutedEventHandler(del_domain_Checked);

                    att_domain_lb.Items.Add(item4);
                }
            }
        }

        /// <summary>
        /// Deletes a domain entry after confirmation. It removes the first equal string from
        /// source_attribute.domain, deletes the constraint from the database by attribute name,
        /// entry and cluster, then rebuilds the domain list from source_attribute.
        /// </summary>
        private void del_domain_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            String domain = (String)cb.Tag;

            // Answering No unchecks the box without re-entering the handler, since unchecking
            // raises Unchecked.
            MessageBoxResult Result = MessageBox.Show(this, "delete " + domain, "Confirm delete", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (Result == MessageBoxResult.No)
            {
                cb.IsChecked = false;
                return;
            }
            else
            {
                for (int i = 0; i < source_attribute.domain.Count; i++)
                {
                    if (source_attribute.domain[i].Equals(domain))
                    {
                        source_attribute.domain.RemoveAt(i);
                        break;
                    }
                }

                // The database row is identified by source_attribute.name together with the domain
                // string and the cluster.
                MisUseAnObjectsDB.deleteConstraintAttribute(source_attribute.name, domain, MainWindow.clusterName);

                String attName = null;

                if (this.att_name_cb.SelectedItem != null)
                {
                    attName = this.att_name_cb.SelectedItem.ToString();
                }
                else
                {
                    attName = this.att_name_cb.Text;
                }


                // Rebuilt from source_attribute, so the list matches the in-memory attribute after
                // the removal.
                reloadAttributeDomainList(source_attribute);
            }
        }

        /// <summary>
        /// When a name is chosen in the combo, loads that attribute in full. If it exists, its
        /// type, category, levels and description are shown and locked, and its relation and domain
        /// lists are loaded. If the name is empty or unknown, the fields unlock and both lists are
        /// cleared so that a new attribute can be described.
        /// </summary>
        private void name_cb_selection_changed(object sender, SelectionChangedEventArgs e)
        {
            if (att_name_cb.SelectedItem != null)
            {
                attName = att_name_cb.SelectedItem.ToString();
            }
            else
            {
                attName = att_name_cb.Text;
            }

            // Trim removes surrounding whitespace before the lookup, so " age " looks up "age".
            attName = attName.Trim();
            attName = attName.TrimEnd('\n');
            attName = attName.TrimEnd('\r');


            Attribute found_att = null;

            // Count() on a string counts its characters. An empty name skips the database lookup
            // and leaves found_att null.
            if (attName.Count() > 0)
            {
                String attName_ = (String)attName;

                found_att = MisUseAnObjectsDB.loadAttributeFull(attName_, MainWindow.clusterName);

            }

            // found_att is kept local; source_attribute is not changed here.
            if (found_att != null)
            {

                if (found_att.literalType.Equals("[string]"))
                {

                    string_l.IsChecked = true;
                }
                else if (found_att.literalType.Equals("[numeric]"))
                {

                    numeric_l.IsChecked = true;
                }
                else if (found_att.literalType.Equals("[boolean]"))
                {

                    boolean_l.IsChecked = true;
                }

                // Locking the type radio buttons keeps a known attribute from being redefined
                // through this form.
                string_l.IsEnabled = false;
                numeric_l.IsEnabled = false;
                boolean_l.IsEnabled = false;

                if (found_att.category.Equals("environmentalAttribute"))
                {

                    categoryEnvironmental.IsChecked = true;
                }
                else if (found_att.category.Equals("regulatoryAttribute"))
                {
                    categoryRegulatory.IsChecked = true;
                }
                else if (found_att.category.Equals("agentAttribute"))
                {

                    categoryAgent.IsChecked = true;
                }

                categoryEnvironmental.IsEnabled = false;
                categoryRegulatory.IsEnabled = false;
                categoryAgent.IsEnabled = false;


                // The levels are shown by setting the combo Text and mirroring it in Tag; for
                // Sensitivity.high, both become "high".
                if (found_att.sensitivityLevel == Attribute.Sensitivity.veryLow)
                {
                    attributeValue_cb.Text = "veryLow";
                    attributeValue_cb.Tag = "veryLow";
                }
                else if (found_att.sensitivityLevel == Attribute.Sensitivity.low)
                {
                    attributeValue_cb.Text = "low";
                    attributeValue_cb.Tag = "low";
                }
                else if (found_att.sensitivityLevel == Attribute.Sensitivity.medium)
                {
                    attributeValue_cb.Text = "medium";
                    attributeValue_cb.Tag = "medium";
                }
                else if (found_att.sensitivityLevel == Attribute.Sensitivity.high)
                {
                    attributeValue_cb.Text = "high";
                    attributeValue_cb.Tag = "high";
                }
                else if (found_att.sensitivityLevel == Attribute.Sensitivity.veryHigh)
                {
                    attributeValue_cb.Text = "veryHigh";
                    attributeValue_cb.Tag = "veryHigh";
                }

                if (found_att.obfuscationLevel == Attribute.Obfuscation.AccuratePrecise)
                {
                    obfuscation_level_cb.Text = "AccuratePrecise";
                    obfuscation_level_cb.Tag = "AccuratePrecise";
                }
                else if (found_att.obfuscationLevel == Attribute.Obfuscation.AccurateImprecise)
                {
                    obfuscation_level_cb.Text = "AccurateImprecise";
                    obfuscation_level_cb.Tag = "AccurateImprecise";
                }
                else if (found_att.obfuscationLevel == Attribute.Obfuscation.InaccuratePrecise)
                {
                    obfuscation_level_cb.Text = "InaccuratePrecise";
                    obfuscation_level_cb.Tag = "InaccuratePrecise";
                }
                else if (found_att.obfuscationLevel == Attribute.Obfuscation.InccurateImprecise)
                {
                    obfuscation_level_cb.Text = "InccurateImprecise";
                    obfuscation_level_cb.Tag = "InccurateImprecise";
                }

                att_description.Text = found_att.description;
                att_description.IsEnabled = false;

                // The aggregation button is disabled for a known attribute; the domain button and
                // OK are left as they are.
                aggregates_from_to_b.IsEnabled = false;

                // Loads the relation and aggregation check boxes for the found attribute; their
                // delete handlers act on source_attribute.
                reloadImpliedFromToList(found_att);
                reloadAttributeDomainList(found_att);

            }
            else
            {
                // For an unknown or empty name, the inputs are unlocked for a new attribute and
                // stale lists from a previous lookup are cleared.
                string_l.IsEnabled = true;
                numeric_l.IsEnabled = true;
                boolean_l.IsEnabled = true;

                categoryEnvironmental.IsEnabled = true;
                categoryRegulatory.IsEnabled = true;
                categoryAgent.IsEnabled = true;

                att_description.IsEnabled = true;

                aggregates_from_to_b.IsEnabled = true;

                att_aggregation_listBox.Items.Clear();

                att_domain_lb.Items.Clear();
            }

        }

        /// <summary>
        /// Performs the same lookup and locking as name_cb_selection_changed, but on key input and
        /// using the combo's raw Text. A typed name is therefore matched as soon as it equals a
        /// stored one.
        /// </summary>
        private void key_pressed_name_cb(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The text is not trimmed here, so a trailing space makes the lookup miss and unlocks
            // the fields.
            attName = att_name_cb.Text;


            Attribute found_att = null;

            if (attName.Count() > 0)
            {
                String attName_ = (String)attName;

                // A database lookup runs on every key event that leaves the text non-empty.
                found_att = MisUseAnObjectsDB.loadAttributeFull(attName_, MainWindow.clusterName);

            }

            if (found_att != null)
            {

                if (found_att.literalType.Equals("[string]"))
                {

                    string_l.IsChecked = true;
                }
                else if (found_att.literalType.Equals("[numeric]"))
                {

                    numeric_l.IsChecked = true;
                }
                else if (found_att.literalType.Equals("[boolean]"))
                {

                    boolean_l.IsChecked = true;
                }

                string_l.IsEnabled = false;
                numeric_l.IsEnabled = false;
                boolean_l.IsEnabled = false;

                if (found_att.category.Equals("environmentalAttribute"))
                {

                    categoryEnvironmental.IsChecked = true;
                }
                else if (found_att.category.Equals("regulatoryAttribute"))
                {
                    categoryRegulatory.IsChecked = true;
                }
                else if (found_att.category.Equals("agentAttribute"))
                {

                    categoryAgent.IsChecked = true;
                }

                categoryEnvironmental.IsEnabled = false;
                categoryRegulatory.IsEnabled = false;
                categoryAgent.IsEnabled = false;


                if (found_att.sensitivityLevel == Attribute.Sensitivity.veryLow)
                {
                    attributeValue_cb.Text = "veryLow";
                    attributeValue_cb.Tag = "veryLow";
                }
                else if (found_att.sensitivityLevel == Attribute.Sensitivity.low)
                {
                    attributeValue_cb.Text = "low";
                    attributeValue_cb.Tag = "low";
                }
                else if (found_att.sensitivityLevel == Attribute.Sensitivity.medium)
                {
                    attributeValue_cb.Text = "medium";
                    attributeValue_cb.Tag = "medium";
                }
                else if (found_att.sensitivityLevel == Attribute.Sensitivity.high)
                {
                    attributeValue_cb.Text = "high";
                    attributeValue_cb.Tag = "high";
                }
                else if (found_att.sensitivityLevel == Attribute.Sensitivity.veryHigh)
                {
                    attributeValue_cb.Text = "veryHigh";
                    attributeValue_cb.Tag = "veryHigh";
                }

                if (found_att.obfuscationLevel == Attribute.Obfuscation.AccuratePrecise)
                {
                    obfuscation_level_cb.Text = "AccuratePrecise";
                    obfuscation_level_cb.Tag = "AccuratePrecise";
                }
                else if (found_att.obfuscationLevel == Attribute.Obfuscation.AccurateImprecise)
                {
                    obfuscation_level_cb.Text = "AccurateImprecise";
                    obfuscation_level_cb.Tag = "AccurateImprecise";
                }
                else if (found_att.obfuscationLevel == Attribute.Obfuscation.InaccuratePrecise)
                {
                    obfuscation_level_cb.Text = "InaccuratePrecise";
                    obfuscation_level_cb.Tag = "InaccuratePrecise";
                }
                else if (found_att.obfuscationLevel == Attribute.Obfuscation.InccurateImprecise)
                {
                    obfuscation_level_cb.Text = "InccurateImprecise";
                    obfuscation_level_cb.Tag = "InccurateImprecise";
                }

                att_description.Text = found_att.description;
                att_description.IsEnabled = false;

                aggregates_from_to_b.IsEnabled = false;

                reloadImpliedFromToList(found_att);
                reloadAttributeDomainList(found_att);

            }
            else
            {
                string_l.IsEnabled = true;
                numeric_l.IsEnabled = true;
                boolean_l.IsEnabled = true;

                categoryEnvironmental.IsEnabled = true;
                categoryRegulatory.IsEnabled = true;
                categoryAgent.IsEnabled = true;

                att_description.IsEnabled = true;

                aggregates_from_to_b.IsEnabled = true;

                att_aggregation_listBox.Items.Clear();

                att_domain_lb.Items.Clear();
            }
        }

        /// <summary>
        /// Opens the constraint dialog for domain entries. After the usual checks it locks the name
        /// and description, creates source_attribute from the controls if none exists yet, saves it
        /// and shows AddConstraintWindow modally for that attribute.
        /// </summary>
        private void att_domain_b_Click(object sender, RoutedEventArgs e)
        {
            if (att_name_cb.Text == null)
            {
                MessageBox.Show("Missing attribute name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (att_name_cb.Text.Trim().Equals(""))
            {
                MessageBox.Show("Missing attribute name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (attributeAlreadyExist())
            {
                MessageBox.Show("Attribute Name duplicate !", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (!allPrimaryCompsSelected())
            {
                MessageBox.Show("unchecked property!", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else
            {

                att_name_cb.IsEnabled = false;
                att_description.IsEnabled = false;

                // Only a missing attribute is built from the controls; an existing
                // source_attribute is saved as it is, without reading the current control values
                // into it.
                if (this.source_attribute == null)
                {
                    createSourceAtt();
                }
                MisUseAnObjectsDB.addAttributeDB(this.source_attribute, MainWindow.clusterName);
                // The dialog receives this window and the same source_attribute object.
                AddConstraintWindow ac1 = new AddConstraintWindow(this, this.source_attribute);
                ac1.Owner = (Window)this.Parent;
                ac1.ShowDialog();


            }

        }

        private void createSourceAtt()
        {
            // Creates the attribute, tagged with the current cluster, only when none exists yet.
            if (source_attribute == null)
            {
                source_attribute = new Attribute();
                source_attribute.clusterName = MainWindow.clusterName;
            }

            //Attribute Name
            String attName = null;

            if (this.att_name_cb.SelectedItem != null)
            {
                attName = this.att_name_cb.SelectedItem.ToString();
            }
            else
            {
                attName = this.att_name_cb.Text;
            }

            attName = attName.Trim();
            attName = attName.TrimEnd('\n');
            attName = attName.TrimEnd('\r');

            //AttributeValue
            String sensitivityLevel = "low";
            // Starts as "low" and takes the selected item's text if there is one.
            ComboBoxItem att_valueItem = (ComboBoxItem)this.attributeValue_cb.SelectedItem;
            if (att_valueItem != null)
            {
                sensitivityLevel = (String)att_valueItem.Content;
                sensitivityLevel = sensitivityLevel.Trim();
                sensitivityLevel = sensitivityLevel.TrimEnd('\n');
                sensitivityLevel = sensitivityLevel.TrimEnd('\r');
            }

            //Description
            String attDescription = att_description.Text;
            attDescription = attDescription.TrimEnd('\n');
            attDescription = attDescription.TrimEnd('\r');

            //literal type
            String attLiteralType = "";
            if (this.string_l.IsChecked == true)
            {


                attLiteralType = "[string]";
            }
            else if (numeric_l.IsChecked == true)
            {

                attLiteralType = "[numeric]";
            }
            else if (boolean_l.IsChecked == true)
            {

                attLiteralType = "[boolean]";

            }

            //category
            String attCategory = "";
            if (this.categoryAgent.IsChecked == true)
            {

                attCategory = "agentAttribute";
            }
            else if (categoryEnvironmental.IsChecked == true)
            {

                attCategory = "environmentalAttribute";
            }
            else if (categoryRegulatory.IsChecked == true)
            {

                attCategory = "regulatoryAttribute";
            }

            // The fields are copied after trimming, using the same type and category strings as
            // the other handlers.
            this.source_attribute.name = attName;
            this.source_attribute.description = attDescription;
            this.source_attribute.literalType = attLiteralType;
            this.source_attribute.category = attCategory;

            // Here the values flow from the attribute to the combos: Sensitivity.low sets both
            // Text and Tag to "low".
            if (source_attribute.sensitivityLevel == Attribute.Sensitivity.veryLow)
            {
                attributeValue_cb.Text = "veryLow";
                attributeValue_cb.Tag = "veryLow";
            }
            else if (source_attribute.sensitivityLevel == Attribute.Sensitivity.low)
            {
                attributeValue_cb.Text = "low";
                attributeValue_cb.Tag = "low";
            }
            else if (source_attribute.sensitivityLevel == Attribute.Sensitivity.medium)
            {
                attributeValue_cb.Text = "medium";
                attributeValue_cb.Tag = "medium";
            }
            else if (source_attribute.sensitivityLevel == Attribute.Sensitivity.high)
            {
                attributeValue_cb.Text = "high";
                attributeValue_cb.Tag = "high";
            }
            else if (source_attribute.sensitivityLevel == Attribute.Sensitivity.veryHigh)
            {
                attributeValue_cb.Text = "veryHigh";
                attributeValue_cb.Tag = "veryHigh";
            }

            if (source_attribute.obfuscationLevel == Attribute.Obfuscation.AccuratePrecise)
            {
                obfuscation_level_cb.Text = "AccuratePrecise";
                obfuscation_level_cb.Tag = "AccuratePrecise";
            }
            else if (source_attribute.obfuscationLevel == Attribute.Obfuscation.AccurateImprecise)
            {
                obfuscation_level_cb.Text = "AccurateImprecise";
                obfuscation_level_cb.Tag = "AccurateImprecise";
            }
            else if (source_attribute.obfuscationLevel == Attribute.Obfuscation.InaccuratePrecise)
            {
                obfuscation_level_cb.Text = "InaccuratePrecise";
                obfuscation_level_cb.Tag = "InaccuratePrecise";
            }
            else if (source_attribute.obfuscationLevel == Attribute.Obfuscation.InccurateImprecise)
            {
                obfuscation_level_cb.Text = "InccurateImprecise";
                obfuscation_level_cb.Tag = "InccurateImprecise";
            }
        }


    }
}
